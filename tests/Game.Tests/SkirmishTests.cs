using System;
using System.Linq;
using UnityEngine;
using Xunit;

// The skirmish menu (scene "Skirmish"): map, side and hour, both armies, then the game asks for FieldMain.
// The battle itself is FieldMain's; here the test stands in for its outcome where the game saves it.
public class SkirmishTests : IDisposable
{
	// The chosen skirmish and side outlive the scene as statics; each test starts as the program does.
	public SkirmishTests() { PanelQuickMenu.Scenario = null; PanelQuickMenu.SideIndex = 0; }
	public void Dispose() { PanelQuickMenu.Scenario = null; PanelQuickMenu.SideIndex = 0; }

	static PanelQuickMenu Menu { get { return UnityEngine.Object.FindObjectOfType<PanelQuickMenu>(); } }

	static string Label(string name) { return GameObject.Find(name).GetComponent<UILabel>().text; }

	static void OpenSkirmish()
	{
		PanelQuickMenu.Scenario = null;
		Application.LoadLevel("Skirmish");
		EngineHost.RunSeconds(2);
	}

	// Play (own army), Next (enemy army), Play: the game builds the battle and asks for FieldMain.
	static void PlayChosenMap()
	{
		Assert.True(NGUIDriver.Click("sprBtnPlay"));
		EngineHost.Frame();
		Assert.Equal("NEXT", Label("lblPlay"));
		Assert.True(NGUIDriver.Click("sprBtnPlay"));
		EngineHost.Frame();
		Assert.Equal("PLAY", Label("lblPlay"));
		Assert.True(NGUIDriver.Click("sprBtnPlay"));
		Assert.True(Application.isLoadingLevel);
	}

	// What the battle's end hands to PanelQuickMenu.SaveProgress (BasicGameStateEndScenario).
	static bool EndBattle(bool won, bool sideObjective = false)
	{
		GameState g = PanelQuickMenu.Scenario.GameState;
		g.Winner = won ? g.OwnSide : g.OwnSide.Value.Enemy();
		g.ConditionSet.FindAll<Condition>(c => c.Action == ConditionAction.OCCUPY).ForEach(c => c.TriggerCount = sideObjective ? 1 : 0);
		return PanelQuickMenu.SaveProgress();
	}

	[Fact]
	public void PlayTakesTheChosenMapSideHourAndArmiesIntoTheBattle()
	{
		Play.Start("Skirmish");
		EngineHost.RunSeconds(2);
		Assert.Equal("1. The House Across The Street", Label("lblMapTitle"));

		Assert.True(NGUIDriver.Click("arrow1"));
		Assert.True(NGUIDriver.Click("SideContainer1/Checkmark"));
		Assert.True(NGUIDriver.Type("hourSlider", "0.5"));
		EngineHost.RunSeconds(2);
		Assert.Equal("2. The Orchard", Label("lblMapTitle"));
		Assert.Equal("10:00 ", Label("lblHour"));

		PlayChosenMap();
		EngineHost.Frame();

		Assert.Equal("FieldMain", Application.loadedLevelName);
		GameState g = PanelQuickMenu.Scenario.GameState;
		Assert.Equal("The Orchard", g.Map.Name);
		Assert.Equal(PlayerSide.ALLIES, g.OwnSide);
		Assert.Equal(3, g.ScenarioTimeOfDay);
		Assert.Equal("US_ARMY_0", g.OwnArmy.Name);
		Assert.Equal("GE_ARMY_0", g.EnemyArmy.Name);
		Assert.Equal(Phase.DEPLOY, g.Phase);
		Assert.Equal(4, g.LastTurn);
		Condition victory = g.ConditionSet.Conditions.First();
		Assert.Equal(ConditionAction.POINTS, victory.Action);
		Assert.Equal(ConsequenceAction.VICTORY, victory.FindAll<Consequence>().Single().Action);
		Assert.All(g.OwnArmy.Units.Concat(g.EnemyArmy.Units), u => Assert.NotNull(u.Square));
		Assert.Equal(1, PanelQuickMenu.MapIndex);
	}

	// The Skirmish screen's map picked by the named arrow button (and side, when named), played with the default armies;
	// setup may set the built battle's state before FieldMain loads it.
	static GAME_WORLD StartMapBattle(string arrow, string side = null, Action<GameState> setup = null)
	{
		Play.Start("Skirmish");
		EngineHost.RunSeconds(2);
		Assert.True(NGUIDriver.Click(arrow));
		if (side != null) Assert.True(NGUIDriver.Click(side));
		EngineHost.RunSeconds(2);
		PlayChosenMap();
		if (setup != null) setup(PanelQuickMenu.Scenario.GameState);
		EngineHost.RunSeconds(1);
		return Settings.GAMEWORLD;
	}

	// On the second map the computer deploys its army in its rows (its infantry only on cover)
	// and the battle goes on to the orders.
	[Fact]
	public void OnTheOrchardTheComputerDeploysAndTheBattleGoesOnToTheOrders()
	{
		GAME_WORLD world = StartMapBattle("arrow1");
		GameState gs = world.GAME_Model.gameState;
		Assert.Equal("The Orchard", gs.Map.Name);
		Assert.True(NGUIDriver.Click("btn_OK_MISSION"));
		BattleTests.RunUntil(world, "BasicGameStateDeploy");
		Assert.True(NGUIDriver.Click("btn_BACK"));
		BattleTests.RunUntil(world, "BasicGameStateOrders");
		Assert.All(gs.EnemyArmy.Units, u => Assert.Contains(u.Square, gs.EnemyArmy.DeploymentSquares));
		Assert.Empty(EngineHost.Exceptions);
	}

	// The Farmyard's two houses in the middle rows are side objectives worth the win: the first
	// activation's Grenadiers and hero moved into them win by play, and back on the menu the map shows its best score.
	[Fact]
	public void OnTheFarmyardUnitsMovedIntoBothHousesWinAndTheMapShowsItsBestScore()
	{
		GAME_WORLD world = StartMapBattle("arrow3");
		GameState gs = world.GAME_Model.gameState;
		Assert.True(NGUIDriver.Click("btn_OK_MISSION"));
		BattleTests.RunUntil(world, "BasicGameStateDeploy");
		Assert.True(NGUIDriver.Click("btn_BACK"));
		BattleTests.ToOwnActivation(world);
		Assert.Null(gs.Winner);
		foreach (var move in new[] { ("GE_INF_GRENADIERS", 1), ("GE_HERO_LUDWIG", 4) })
		{
			cGameUnit unit = world.OwnArmy.Units.Cast<cGameUnit>().Single(u => u.unit.Name == move.Item1);
			EngineHost.RunSeconds(1);
			for (int i = 0; i < 600 && !unit.isSelectable(); i++) EngineHost.RunFrames(1);
			BoardTests.DragTo(world, unit, gs.GetMapSquareAt(new MapPoint(move.Item2, 4)));
			EngineHost.RunSeconds(6);
			BattleTests.RunUntil(world, "BasicGameStateActive");
		}
		Assert.True(NGUIDriver.Click("btn_BACK"));
		Assert.Equal(PlayerSide.GERMAN, gs.Winner);
		EngineHost.RunSeconds(10);
		Assert.Equal("EndMission", Application.loadedLevelName);
		Assert.True(NGUIDriver.Click("btn_BACK"));
		EngineHost.RunSeconds(2);
		Assert.Equal("4. The Farmyard", Label("lblMapTitle"));
		Assert.Equal(gs.OwnArmy.TotalWinPoints + " points", Label("lblHiScore"));
		Assert.Equal("", Label("lblNotCompleted"));
	}

	// The Orchard as the Allies: the battle's item (drawn on a random square of the middle rows) is put on the square
	// the test names, and the prize it unlocks (drawn from the side's prizes) is made the veteran, as StartNewGame makes it.
	static GAME_WORLD StartOrchardWithTheItemAt(Func<GameState, MapSquare> square)
	{
		return StartMapBattle("arrow1", "SideContainer1/Checkmark", g =>
		{
			Consequence unlock = g.ConditionSet.Conditions.SelectMany(c => c.Consequences).Single(c => c.Action == ConsequenceAction.OPTIONS_UNLOCK);
			RecruitmentOption prize = (RecruitmentOption)unlock.Actors[0], veteran = new RecruitmentOption { Src = "US_RECRUT_VETERAN", IsLocked = true };
			RecruitmentSlot slot = prize.FindAncestor<RecruitmentSlot>();
			slot.RemoveChild(prize);
			slot.AddChild(veteran);
			unlock.Actors = new XmlGameEntity[] { veteran };
			g.Items.Single().Square = square(g);
		});
	}

	// John's veteran is the prize of the item: not his before a unit picks the item up (here John, moving onto
	// it), his after; a shot of his that misses (every roll does, under his suppression markers) offers the reroll, which
	// is taken: the shot is rolled again, at the cost of the veteran.
	[Fact]
	public void TheItemUsedUnlocksTheVeteranWhoseRerollAMissOffersAndTakes()
	{
		GAME_WORLD world = StartOrchardWithTheItemAt(g =>
		{
			MapPoint john = g.OwnArmy.Units.Single(u => u.Name == "US_HERO_JOHN").Square.Position;
			return g.GetMapSquareAt(new MapPoint(john.X, john.Y + 1));
		});
		GameState gs = world.GAME_Model.gameState;
		cGameUnit john = world.OwnArmy.Units.Cast<cGameUnit>().Single(u => u.unit.Name == "US_HERO_JOHN");
		Assert.True(NGUIDriver.Click("btn_OK_MISSION"));
		BattleTests.RunUntil(world, "BasicGameStateDeploy");
		Assert.True(NGUIDriver.Click("btn_BACK"));
		BattleTests.RunUntil(world, "BasicGameStateOrders");
		BoardCombatTests.OrderedFirst(world, "US_HERO_JOHN");
		Assert.Null(john.GetVeteranOption());

		foreach (Unit u in gs.EnemyArmy.Units) u.IsActivated = true;
		BoardTests.DragTo(world, john, gs.Items.Single().Square);
		BattleTests.RunUntil(world, "BasicGameStateSpottedEvent");
		Assert.True(NGUIDriver.Click("btn_OK_EVENT"));
		BattleTests.RunUntil(world, "BasicGameStateActive");
		RecruitmentOption veteran = john.GetVeteranOption();
		Assert.Equal("US_RECRUT_VETERAN", veteran.Name);

		john.unit.SuppressedCount = 4;
		ShootingAction offered = john.unit.UsableWeapons[0].GetShootingEnumerator(john.unit).EnumerateAsList(true).First();
		Assert.True(offered.MinRollRequired > 6);
		Vector3 t = Camera.main.WorldToScreenPoint(world.GAME_Scenario.GetUnitByUnitInBothArmies(offered.Target, false).transform.position);
		TouchDriver.Drag(t.x, t.y, t.x, t.y);
		BattleTests.RunUntil(world, "BasicGameStateFireBox");
		EngineHost.RunSeconds(1);
		Assert.True(NGUIDriver.Click("btnDice"));
		for (int i = 0; i < 20 && !NGUIDriver.Show().Contains("veteran(s) left"); i++) EngineHost.RunSeconds(1);
		Assert.Contains("lblMessage: You have 1 veteran(s) left.\\nDo you want to reroll?", NGUIDriver.Show());
		Assert.True(NGUIDriver.Click("btn_REROLL"));
		BoardCombatTests.TapUntilActive(world);

		ShootingAction fired = world.GAME_Model.arrExecutedActions.OfType<ShootingAction>().Last();
		Assert.Equal(john.unit, fired.Shooter);
		Assert.Equal(new XmlGameEntity[] { null, veteran }, fired.AttackerDiceRolls.DiceRolls.Select(r => r.ReasonForReroll));
		Assert.Equal(0, veteran.Count);
		Assert.Empty(EngineHost.Exceptions);
	}

	// The item on a free square of the Allies' deployment rows; the Riflemen deployed onto it pick it up when
	// the deployment ends: the event window tells of the prize, the used item leaves the board and the orders follow.
	[Fact]
	public void AUnitDeployedOntoTheItemPicksItUpAndTheOrdersFollowTheEvent()
	{
		GAME_WORLD world = StartOrchardWithTheItemAt(g => g.OwnArmy.DeploymentSquares.First(s => g.GetUnitAt(s.Position) == null));
		GameState gs = world.GAME_Model.gameState;
		Assert.True(NGUIDriver.Click("btn_OK_MISSION"));
		BattleTests.RunUntil(world, "BasicGameStateDeploy");
		EngineHost.RunSeconds(1.5f);
		cGameUnit riflemen = world.OwnArmy.Units.Cast<cGameUnit>().Single(u => u.unit.Name == "US_INF_RIFLEMEN");
		cGameItem item = world.GAME_Scenario.Items.Single();
		BoardTests.DragTo(world, riflemen, item.item.Square);
		Assert.Equal(item.item.Square, riflemen.unit.Square);
		Assert.True(item.gameObject.activeSelf);

		Assert.True(NGUIDriver.Click("btn_BACK"));
		BattleTests.RunUntil(world, "BasicGameStateSpottedEvent");
		Assert.Equal("Us recrut veteran", Label("lblTitleEvent"));
		Assert.False(item.gameObject.activeSelf);
		Assert.True(NGUIDriver.Click("btn_OK_EVENT"));
		BattleTests.RunUntil(world, "BasicGameStateOrders");
		Assert.Equal(Phase.ORDER, gs.Phase);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void TheNextWidthOpensOnlyWhenEveryMapOfTheWidthBeforeIsWon()
	{
		Play.Start("Skirmish");
		string[] maps = { "The House Across The Street", "The Orchard", "The Mill", "The Farmyard" };
		for (int i = 0; i < maps.Length; i++)
		{
			OpenSkirmish();
			// The menu opens on the first map not won yet.
			Assert.Equal((i + 1) + ". " + maps[i], Label("lblMapTitle"));
			if (i == maps.Length - 1)
			{
				Assert.True(NGUIDriver.Click("MapContainer1/Checkmark"));
				EngineHost.RunSeconds(2);
				Assert.Equal("Locked", Label("lblNotCompleted"));
				Assert.True(NGUIDriver.Click("sprBtnPlay"));
				EngineHost.Frame();
				Assert.True(Menu.panelQuickMenu.activeSelf);
				Assert.False(Menu.panelPurchase.gameObject.activeSelf);
				Assert.True(NGUIDriver.Click("MapContainer0/Checkmark"));
				Assert.True(NGUIDriver.Click("arrow3"));
				EngineHost.RunSeconds(2);
				Assert.Equal("4. The Farmyard", Label("lblMapTitle"));
			}
			PlayChosenMap();
			Assert.True(EndBattle(won: true));
		}
		Assert.Equal(PanelQuickMenu.PointsForCompleted[0], PanelQuickMenu.GetSkirmishRankingPoints());

		OpenSkirmish();
		Assert.Equal("1. The Crossroads", Label("lblMapTitle"));
		Assert.Equal("Not Completed", Label("lblNotCompleted"));
		PlayChosenMap();
		Assert.Equal(PanelQuickMenu.ArmyPointsForMapWidth[1], PanelQuickMenu.Scenario.GameState.OwnArmy.Points);
	}

	[Fact]
	public void OnlyAWonBattleIsSavedAndOnlyABetterScoreReplacesIt()
	{
		Play.Start("Skirmish");
		EngineHost.RunSeconds(2);
		PlayChosenMap();

		Assert.False(EndBattle(won: false));
		Assert.Null(PanelQuickMenu.GetSkirmishWin(0, 0));
		Assert.True(EndBattle(won: true));
		int? plain = PanelQuickMenu.GetSkirmishWin(0, 0);
		Assert.True(EndBattle(won: true, sideObjective: true));
		Assert.Equal(plain + PanelQuickMenu.PointsForSideObjective, PanelQuickMenu.GetSkirmishWin(0, 0));
		Assert.False(EndBattle(won: true));
		Assert.Equal(plain + PanelQuickMenu.PointsForSideObjective, PanelQuickMenu.GetSkirmishWin(0, 0));
		Assert.Equal(new int?[] { plain + 150, null, null, null }, PanelQuickMenu.SkirmishWins.Take(4));

		// Back from the battle the menu shows the best score of that map.
		Application.LoadLevel("Skirmish");
		EngineHost.RunSeconds(2);
		Assert.Equal("1. The House Across The Street", Label("lblMapTitle"));
		Assert.Equal((plain + 150) + " points", Label("lblHiScore"));
		Assert.Equal("", Label("lblNotCompleted"));
	}

	[Fact]
	public void TheArmyPurchaseSpendsAndRefundsTheWidthsGoldBudget()
	{
		Play.Start("Skirmish");
		EngineHost.RunSeconds(2);
		Assert.True(NGUIDriver.Click("sprBtnPlay"));
		EngineHost.Frame();
		Army own = PanelQuickMenu.Scenario.GameState.OwnArmy;
		int gold = PanelQuickMenu.ArmyPointsForMapWidth[0] - own.UsedPoints;
		Assert.Equal(gold, int.Parse(Label("lblGoldAmount")));

		// Selling the platoon refunds it and its options; bought back from the side bar it comes with empty slots.
		RecruitmentTile platoon = own.RecruitmentTiles.Single(t => t.VisibleInEditor);
		int options = platoon.RecruitmentOptions.Sum(o => o.Cost);
		Assert.True(NGUIDriver.Click("D0S0C0030-GE_TILE_PLATOON"));
		EngineHost.Frame();
		Assert.Equal(gold + platoon.Cost + options, int.Parse(Label("lblGoldAmount")));
		Assert.False(own.RecruitmentTiles.Contains(platoon));
		Assert.True(NGUIDriver.Click("D0B1S0L0C0030-GE_TILE_PLATOON"));
		EngineHost.Frame();
		Assert.Equal(gold + options, int.Parse(Label("lblGoldAmount")));
		Assert.Empty(platoon.RecruitmentOptions);

		// An empty slot, then an option from the side bar for it.
		Assert.True(NGUIDriver.Click(platoon.RecruitmentSlots[0].ToString()));
		EngineHost.Frame();
		Assert.True(NGUIDriver.Click("D0B1C0015-GE_OPT_INF"));
		EngineHost.Frame();
		Assert.Equal(gold + options - 15, int.Parse(Label("lblGoldAmount")));
		Assert.Equal("GE_OPT_INF", platoon.RecruitmentSlots[0].RecruitmentOption.Name);

		// Next shows the enemy army read-only; back twice returns to the map screen.
		Assert.True(NGUIDriver.Click("sprBtnPlay"));
		EngineHost.Frame();
		Assert.Equal("PLAY", Label("lblPlay"));
		Assert.False(Menu.panelPurchase.allowEditing);
		Assert.True(NGUIDriver.Click("sprBtnBack"));
		Assert.True(NGUIDriver.Click("sprBtnBack"));
		EngineHost.Frame();
		Assert.True(Menu.panelQuickMenu.activeSelf);
		Assert.False(Menu.panelPurchase.gameObject.activeSelf);
	}
}
