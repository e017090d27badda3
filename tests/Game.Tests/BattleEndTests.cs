using System;
using System.Linq;
using UnityEngine;
using Xunit;

// The end of a battle (victory conditions, end-of-mission scene), the in-battle windows and the tutorial.
public class BattleEndTests : IDisposable
{
	// The campaign manager is static: leave no campaign behind for the other tests.
	public void Dispose()
	{
		CampaignManager.Instance.PlayingCampaign = null;
		CampaignManager.Instance.PlayingScenario = null;
		CampaignManager.Instance.Nationality = null;
	}

	static void StartCampaignBattle(string campaign, string scenario)
	{
		CampaignManager.Instance.Nationality = "USA";
		CampaignManager.Instance.PlayingCampaign = new Campaign { Src = campaign };
		CampaignManager.Instance.PlayingScenario = new Scenario { Src = scenario };
	}


	// The victory condition (TORLETRONEW4: occupy the square two ahead of the hidden Rangers) is met by
	// their move, the game's own check at the end of the activation ends the battle, the end-of-mission scene
	// shows the result and leads back to the campaign (ENG_C00, whose first scenario it is).
	[Fact]
	public void OccupyingTheCornerWinsAndTheEndOfMissionSceneShowsTheVictory()
	{
		StartCampaignBattle("ENG_C00", "TORLETRONEW4");
		CampaignManager.Instance.Nationality = "ENG";
		GAME_WORLD world = BattleTests.StartBattle("TORLETRONEW4");
		GameState gs = world.GAME_Model.gameState;
		cGameUnit rangers = BoardCombatTests.FirstToAct(world, "US_RANGERS");
		BoardTests.DragTo(world, rangers, gs.GetMapSquareAt(new MapPoint(0, 4)));
		EngineHost.RunSeconds(4);

		Assert.True(NGUIDriver.Click("btn_BACK"));
		Assert.Equal(PlayerSide.ALLIES, gs.Winner);
		Assert.Equal(ReasonForVictory.VICTORY_CONDITION_REACHED, gs.ReasonForVictory);
		EngineHost.RunSeconds(4);
		Assert.Equal("EndMission", Application.loadedLevelName);
		Assert.Equal(gs.OwnArmy.TotalWinPoints, CampaignManager.Instance.GetScenarioPoints());

		EngineHost.RunSeconds(6);
		string shown = NGUIDriver.Show();
		Assert.Contains("lblTitle1: MISSION COMPLETE!", shown);
		Assert.Contains("lblResult: Primary objective reached!", shown);
		Assert.Contains("lblPointsTOT: " + gs.OwnArmy.TotalWinPoints.ToString("#,##0"), shown);
		Assert.True(NGUIDriver.Click("btn_BACK"));
		EngineHost.RunSeconds(1);
		// The campaign screen shows the scenario's points and opens on the next one, unlocked.
		Assert.Equal("Campaign", Application.loadedLevelName);
		Assert.Equal(gs.OwnArmy.TotalWinPoints.ToString(), GameObject.Find("TORLETRONEW4").transform.Find("lblScenarioPoints").GetComponent<UILabel>().text);
		Assert.Equal("The Crossroads", GameObject.Find("PanelCampaignsRoot/PanelCampaignsDetail/lblScenarioTitle").GetComponent<UILabel>().text);
		Assert.False(GameObject.Find("TORLETRONEW2").transform.Find("sprLock").gameObject.activeSelf);
		Assert.Empty(EngineHost.Exceptions);
	}

	// The Boot Camp is the US campaign's last scenario: won (three Germans off the board, as an
	// elimination leaves them), the end of the activation ends it, and Back on the end-mission window opens the
	// end of the campaign, whose prize window opens only on its Back and closes to the main menu.
	[Fact]
	public void WinningACampaignsLastScenarioLeadsToTheEndOfTheCampaignAndItsPrize()
	{
		StartCampaignBattle("USA_C00", "USA_C00_1");
		GAME_WORLD world = BattleTests.StartBattle("USA_C00_1");
		Assert.True(NGUIDriver.Click("btn_OK_MISSION"));
		BattleTests.RunUntil(world, "BasicGameStateOrders");
		EngineHost.RunSeconds(5);
		Assert.True(NGUIDriver.Click("sprBackMessage"));
		EngineHost.RunSeconds(5);
		Assert.True(NGUIDriver.Click("sprBackMessage"));
		Assert.True(NGUIDriver.Click("btnProceed"));
		Assert.True(NGUIDriver.Click("btnAuto"));
		Assert.True(NGUIDriver.Click("btnProceed"));
		BattleTests.RunUntil(world, "BasicGameStateActive");
		GameState gs = world.GAME_Model.gameState;
		foreach (Unit german in gs.Armies[0].Units.Take(3)) german.Square = null;

		Assert.True(NGUIDriver.Click("btn_BACK"));
		Assert.Equal(PlayerSide.ALLIES, gs.Winner);
		EngineHost.RunSeconds(10);
		Assert.Equal("EndMission", Application.loadedLevelName);
		Assert.True(NGUIDriver.Click("btn_BACK"));
		EngineHost.RunSeconds(4);
		Assert.Equal("EndCampaign", Application.loadedLevelName);
		Assert.DoesNotContain("button Background", NGUIDriver.Show());
		Assert.True(NGUIDriver.Click("btn_BACK"));
		EngineHost.Frame();
		Assert.Equal("US_TILE_PRIZE", GameObject.Find("SpritePrize").GetComponent<UISprite>().spriteName);
		Assert.StartsWith("You won JOHN", GameObject.Find("lblTitle2").GetComponent<UILabel>().text);
		Assert.True(NGUIDriver.Click("Background"));
		EngineHost.Frame();
		Assert.Equal("MainMenu", Application.loadedLevelName);
		Assert.Empty(EngineHost.Exceptions);
	}

	// The in-game options over a campaign battle: close plays on, restart reloads the battle
	// from its start, abandon drops the saved battle and goes back to the campaign.
	[Fact]
	public void TheInGameOptionsCloseRestartAndAbandonACampaignBattle()
	{
		StartCampaignBattle("USA_C01", "TORLETRONEW2");
		GAME_WORLD world = BattleTests.StartBattle("TORLETRONEW2");
		BattleTests.ToOwnActivation(world);
		Assert.True(NGUIDriver.Click("btnMenu"));
		Assert.Equal("BasicGameStateMenuOptions", world.CIM.GameStateBasic.CurrentState.GetType().Name);
		Assert.True(NGUIDriver.Click("btnClose"));
		Assert.Equal("BasicGameStateActive", world.CIM.GameStateBasic.CurrentState.GetType().Name);

		Assert.True(NGUIDriver.Click("btnMenu"));
		Assert.True(NGUIDriver.Click("btnRestart"));
		EngineHost.RunSeconds(2);
		Assert.Equal("FieldMain", Application.loadedLevelName);
		GameState gs = Settings.GAMEWORLD.GAME_Model.gameState;
		Assert.NotSame(world, Settings.GAMEWORLD);
		Assert.Equal(Phase.ORDER, gs.Phase);
		Assert.Equal(1, gs.TurnCount);

		BattleTests.ToOwnActivation(Settings.GAMEWORLD);
		Assert.True(NGUIDriver.Click("btnMenu"));
		Assert.True(CampaignManager.Instance.SaveProgress());
		Assert.True(PlayerPrefs.HasKey(CampaignManager.ScenarioPrefix + "TORLETRONEW2"));
		Assert.True(NGUIDriver.Click("btnAbandon"));
		EngineHost.Frame();
		Assert.Equal("Campaign", Application.loadedLevelName);
		Assert.Empty(EngineHost.Exceptions);
		Assert.False(PlayerPrefs.HasKey(CampaignManager.ScenarioPrefix + "TORLETRONEW2"));
	}

	// The enemy's condition met at the end of the own activation is a defeat: nothing is scored and
	// the end-of-mission scene tells why (TORLETRONEW4: the BAR squad leaves the post the Germans must not find held,
	// into the house, out of the enemy's sight).
	[Fact]
	public void LeavingThePostToTheEnemyIsADefeatThatScoresNothing()
	{
		StartCampaignBattle("USA_C01", "TORLETRONEW4");
		GAME_WORLD world = BattleTests.StartBattle("TORLETRONEW4");
		GameState gs = world.GAME_Model.gameState;
		cGameUnit bar = BoardCombatTests.FirstToAct(world, "US_BAR_SQUAD");
		BoardTests.DragTo(world, bar, gs.GetMapSquareAt(new MapPoint(4, 4)));
		EngineHost.RunSeconds(4);

		Assert.True(NGUIDriver.Click("btn_BACK"));
		Assert.Equal(PlayerSide.GERMAN, gs.Winner);
		Assert.Equal(ReasonForVictory.VICTORY_CONDITION_REACHED, gs.ReasonForVictory);
		EngineHost.RunSeconds(10);
		Assert.Equal("EndMission", Application.loadedLevelName);
		Assert.Equal(int.MinValue, CampaignManager.Instance.GetScenarioPoints());
		string shown = NGUIDriver.Show();
		Assert.Contains("lblTitle1: DEFEAT!", shown);
		Assert.Contains("lblResult: The Enemy has reached his Primary objective!", shown);
		Assert.Empty(EngineHost.Exceptions);
	}

	// The rules behind the end: a wreck counts as eliminated; at the last turn the default winner
	// takes a battle nobody won, without one both sides lose; the end of turn's undo reopens the game.
	[Fact]
	public void WrecksCountAsEliminatedAndTheLastTurnEndsTheGame()
	{
		GameState gs = new Scenario { Src = "TORLETRONEW2" }.GameState;
		Unit[] germans = gs.Armies[0].Units.ToArray();
		germans[0].Square = null;
		germans[1].Square = null;
		germans[3].CurrentSide = germans[3].BackSide;
		Assert.True(germans[3].CurrentSide.IsWreck);
		new EndTurnAction(gs).DoAction(false);
		Assert.Equal(PlayerSide.ALLIES, gs.Winner);
		Assert.Equal(ReasonForVictory.VICTORY_CONDITION_REACHED, gs.ReasonForVictory);

		foreach (PlayerSide? byDefault in new PlayerSide?[] { PlayerSide.GERMAN, null })
		{
			gs = new Scenario { Src = "TORLETRONEW2" }.GameState;
			gs.TurnCount = gs.LastTurn;
			gs.DefaultWinner = byDefault;
			EndTurnAction end = new EndTurnAction(gs);
			end.DoAction(false);
			Assert.True(gs.IsGameOver);
			Assert.Equal(byDefault, gs.Winner);
			Assert.Equal(byDefault == null ? ReasonForVictory.DOUBLE_DEFEAT : ReasonForVictory.VICTORY_CONDITION_NOT_REACHED, gs.ReasonForVictory);
			end.UndoAction(false);
			Assert.False(gs.IsGameOver);
		}
	}

	static string Speech()
	{
		EngineHost.RunSeconds(5);
		GameObject label = EngineHost.AllObjects.FirstOrDefault(g => g.name == "lblSpeech");
		return label == null ? null : label.GetComponent<UILabel>().text;
	}

	// The boot-camp tutorial: a click advances the briefing's messages; the step left unread
	// there is the computer's, played on its copy of the game and marked in the battle's too, so its
	// order phase ends and the own order phase shows the next step's messages.
	[Fact]
	public void TheTutorialMessagesAdvanceAndTheComputersStepEndsItsOrderPhase()
	{
		StartCampaignBattle("USA_C00", "USA_C00_1");
		GAME_WORLD world = BattleTests.StartBattle("USA_C00_1");
		Assert.Equal("Welcome to boot camp, soldier!", Speech());
		Assert.True(NGUIDriver.Click("sprBackMessage"));
		Assert.Equal("Your units wait for your orders at the bottom of the board.", Speech());

		Assert.True(NGUIDriver.Click("btn_OK_MISSION"));
		BattleTests.RunUntil(world, "BasicGameStateOrders");
		Assert.Equal("Each order star lets one unit act.", Speech());
		Assert.DoesNotContain("btnAuto", NGUIDriver.Show());
		Assert.True(NGUIDriver.Click("sprBackMessage"));
		Assert.Equal("Place your orders, then activate the units.", Speech());
		Assert.Empty(EngineHost.Exceptions);
	}

	// The computer gives its orders to its hero (a personal order) before a unit with a good
	// target, or its order action is invalid and its turn never ends (the boot camp's second turn).
	[Fact]
	public void TheComputerRanksItsHerosPersonalOrderAboveAGoodTarget()
	{
		AIPlayer ai = new AIPlayer { PlayerSide = PlayerSide.GERMAN, GameState = new Scenario { Src = "USA_C00_1" }.GameState };
		var units = ai.GameState.Armies[0].Units;
		double mg = ai.EvaluateUnitOrderSelectionPriority(units[2], new ActionValue { Value = 900 });
		Assert.True(ai.EvaluateUnitOrderSelectionPriority(units[0], new ActionValue()) > mg);
	}

	// Outside any mode there is nothing to abandon; the options return to the main menu.
	[Fact]
	public void OutsideAModeTheOptionsOnlyReturnToTheMainMenu()
	{
		GAME_WORLD world = BattleTests.StartBattle("TORLETRONEW2");
		BattleTests.ToOwnActivation(world);
		Assert.True(NGUIDriver.Click("btnMenu"));
		Assert.True(NGUIDriver.Click("btnAbandon"));
		EngineHost.Frame();
		Assert.Equal("FieldMain", Application.loadedLevelName);
		Assert.Equal("BasicGameStateMenuOptions", world.CIM.GameStateBasic.CurrentState.GetType().Name);
		Assert.True(NGUIDriver.Click("btnReturnMainMenu"));
		EngineHost.Frame();
		Assert.Equal("MainMenu", Application.loadedLevelName);
	}

	static bool Active(string name) { return EngineHost.AllObjects.Any(g => g.name == name); }

	// The phase banner names the phase; its help shows the turn sequence with the current
	// step marked (orders, then activation) and closes again.
	[Fact]
	public void ThePhaseBannerAndItsTurnSequenceHelpFollowThePhase()
	{
		GAME_WORLD world = BattleTests.StartBattle("TORLETRONEW2");
		Assert.True(NGUIDriver.Click("btn_OK_MISSION"));
		BattleTests.RunUntil(world, "BasicGameStateOrders");
		EngineHost.RunSeconds(1);
		Assert.Contains("lblTitle_US: ORDER PHASE", NGUIDriver.Show());
		Assert.Contains("lblSubTitle: Orders - before activation 1", NGUIDriver.Show());
		Assert.False(Active("Panel_TurnSequence"));
		Assert.True(NGUIDriver.Click("btnHelp"));
		Assert.True(Active("sprArrow1"));
		Assert.False(Active("sprArrow2"));
		Assert.True(NGUIDriver.Click("btnClose"));
		Assert.False(Active("Panel_TurnSequence"));

		Assert.True(NGUIDriver.Click("btnAuto"));
		Assert.True(NGUIDriver.Click("btnProceed"));
		BattleTests.RunUntil(world, "BasicGameStateActive");
		EngineHost.RunSeconds(1);
		Assert.Contains("lblTitle_US: ACTIVATION PHASE", NGUIDriver.Show());
		Assert.Contains("lblSubTitle: Activation ", NGUIDriver.Show());
		Assert.True(NGUIDriver.Click("btnHelp"));
		Assert.False(Active("sprArrow1"));
		Assert.True(Active("sprArrow2"));
		Assert.Empty(EngineHost.Exceptions);
	}

	// The unit info window, opened as a right click on a unit opens it (the state's context
	// info), describes that unit, infantry or vehicle, and closes with its button.
	[Fact]
	public void TheUnitInfoWindowDescribesTheUnitClickedAndCloses()
	{
		GAME_WORLD world = BattleTests.StartBattle("TORLETRONEW2");
		Assert.True(NGUIDriver.Click("btn_OK_MISSION"));
		BattleTests.RunUntil(world, "BasicGameStateOrders");
		foreach (var shown in new[] { new[] { "US_INF_RIFLEMEN", "A squad of Riflemen.", "INFANTRY" }, new[] { "US_SHERMAN", "M4 Sherman medium tank.", "TANK" } })
		{
			cGameUnit unit = world.OwnArmy.Units.Cast<cGameUnit>().Single(u => u.unit.Name == shown[0]);
			world.CIM.GameStateBasic.CurrentState.Event_RMB(new System.Collections.Hashtable { { Settings.TAG_UNIT, unit.gameObject } }, new System.Collections.Hashtable());
			Assert.Contains("lblName: " + shown[1], NGUIDriver.Show());
			Assert.Contains("lblType: " + shown[2], NGUIDriver.Show());
			// Infantry shows its front and back sides, a tank one picture.
			Assert.Equal(shown[2] == "INFANTRY", Active("tex_Side2"));
			Assert.Equal(shown[2] == "TANK", Active("tex_SideTank"));
		}
		Assert.True(NGUIDriver.Click("btnClose"));
		Assert.False(Active("lblName"));
		Assert.Empty(EngineHost.Exceptions);
	}

	// A double click on the active unit's fire button opens that weapon's info window; it
	// closes with its button and opens again.
	[Fact]
	public void TheWeaponInfoWindowOpensFromTheFireButton()
	{
		GAME_WORLD world = BattleTests.StartBattle("TORLETRONEW2");
		BattleTests.ToOwnActivation(world);
		EngineHost.RunSeconds(1);
		Assert.True(NGUIDriver.Click("btnFire1"));
		Assert.True(NGUIDriver.Click("btnFire1"));
		string shown = NGUIDriver.Show();
		Assert.Contains("lblDescr: Machinegun", shown);
		Assert.Contains("lblMessageBottom: This weapon has no special abilities", shown);
		Assert.True(NGUIDriver.Click("btnClose"));
		Assert.DoesNotContain("lblDescr: Machinegun", NGUIDriver.Show());
		Assert.True(NGUIDriver.Click("btnFire1"));
		Assert.True(NGUIDriver.Click("btnFire1"));
		Assert.Contains("lblDescr: Machinegun", NGUIDriver.Show());
		Assert.Empty(EngineHost.Exceptions);
	}

	// A right click on an empty square opens the square info window with its terrain; it
	// closes with its button.
	[Fact]
	public void TheSquareInfoWindowDescribesTheSquareUnderThePointer()
	{
		GAME_WORLD world = BattleTests.StartBattle("TORLETRONEW2");
		Assert.True(NGUIDriver.Click("btn_OK_MISSION"));
		BattleTests.RunUntil(world, "BasicGameStateOrders");
		Camera camera = GameObject.FindWithTag("MainCamera").GetComponent<Camera>();
		EngineHost.MousePosition = camera.WorldToScreenPoint(world.GAME_Scenario.MapManager.GetWorldPosition_Square(0, 0));
		world.CIM.GameStateBasic.CurrentState.Event_RMB(new System.Collections.Hashtable(), new System.Collections.Hashtable());
		Assert.Contains("lblDescr: CLEAR", NGUIDriver.Show());
		Assert.Contains("lblDescr2: Square clear.", NGUIDriver.Show());
		Assert.True(NGUIDriver.Click("Panel_Info_Unit_Square/btnClose"));
		Assert.DoesNotContain("lblDescr2", NGUIDriver.Show());
		Assert.Empty(EngineHost.Exceptions);
	}
}
