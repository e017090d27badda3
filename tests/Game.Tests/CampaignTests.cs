using System.Linq;
using UnityEngine;
using Xunit;

// Campaign screens (scene "Campaign") and the campaign manager's progress rules behind them.
public class CampaignTests : System.IDisposable
{
	// The campaign manager is static: leave no campaign behind for the battle tests.
	public void Dispose()
	{
		CampaignManager.Instance.PlayingCampaign = null;
		CampaignManager.Instance.PlayingScenario = null;
		CampaignManager.Instance.Nationality = null;
		Utilities.soundManager = null;
	}

	static void StartCampaign(string nationality)
	{
		CampaignManager.Instance.Nationality = nationality;
		CampaignManager.Instance.PlayingCampaign = null;
		CampaignManager.Instance.PlayingScenario = null;
		Play.Start("Campaign");
		EngineHost.RunSeconds(0.6f);
	}

	static string Label(string name) { return GameObject.Find(name).GetComponent<UILabel>().text; }

	// A scene object by path, active or not.
	static GameObject Child(string path)
	{
		string[] parts = path.Split(new[] { '/' }, 2);
		return GameObject.Find(parts[0]).transform.Find(parts[1]).gameObject;
	}

	static bool Shown(string name)
	{
		return EngineHost.AllObjects.Any(g => g.name == name && g.GetComponent<UIButton>() != null);
	}

	// List -> campaign detail -> play scenario -> opening dialog -> skip asks for FieldMain
	// with the campaign's first scenario as the playing one.
	[Fact]
	public void PlayingTheFirstUsCampaignGoesThroughItsDialogToTheBattle()
	{
		StartCampaign("USA");
		Assert.Equal("US campaigns", Label("lblTitleCampaign"));
		Assert.Equal("Boot Camp", Label("lblScenarioTitle"));

		Assert.True(NGUIDriver.Click("sprBtnPlay"));
		EngineHost.RunSeconds(0.6f);
		Assert.Equal("Boot Camp", Label("lblCampaignTitle"));
		Assert.Equal("6 Turns", Label("lblScenarioDuration"));
		Assert.Equal("Play Scenario", GameObject.Find("sprBtnPlayScenario").transform.GetChild(0).GetComponent<UILabel>().text);
		// The campaign's prize, shown by its button and closed by its background.
		Assert.True(NGUIDriver.Click("sprBtnPrize"));
		Assert.Equal("US_TILE_PRIZE", GameObject.Find("SpritePrize").GetComponent<UISprite>().spriteName);
		Assert.True(NGUIDriver.Click("Background"));
		EngineHost.RunSeconds(1.5f);
		Assert.DoesNotContain("button Background", NGUIDriver.Show());

		Assert.True(NGUIDriver.Click("sprBtnPlayScenario"));
		EngineHost.RunSeconds(2f);
		Assert.Equal("John", Label("txtName"));
		Assert.Empty(EngineHost.Exceptions);
		Assert.True(NGUIDriver.Click("sprBtnSkip"));
		EngineHost.Frame();

		Assert.Equal("FieldMain", Application.loadedLevelName);
		Assert.Equal("USA_C00", CampaignManager.Instance.PlayingCampaign.Name);
		Assert.Equal("USA_C00_1", CampaignManager.Instance.PlayingScenario.Name);
		Assert.Equal(PlayerSide.ALLIES, CampaignManager.Instance.PlayingScenario.GameState.OwnSide);
	}

	// A pack campaign stays locked: the store stand-in answers unpaid, so only Buy is offered.
	[Fact]
	public void APackCampaignOffersBuyInsteadOfPlay()
	{
		StartCampaign("USA");
		Assert.True(NGUIDriver.Click("USA_C01"));
		EngineHost.Frame();

		Assert.Equal("Across the Street", Label("lblScenarioTitle"));
		Assert.False(Shown("sprBtnPlay"));
		Assert.True(Shown("sprBtnBuy"));
		Assert.Empty(EngineHost.Exceptions);
	}

	// A battle left after the computer's turn (in-game options, main menu) was saved as it
	// went and is continued at that turn; resigning (confirmed in the message box) drops the save.
	[Fact]
	public void AHalfPlayedScenarioIsResumedAndResigningStartsItOver()
	{
		// The first launch clears the preferences once; the Steam check then ends it, and the
		// program is started again at the campaign (and again after the return to the menu).
		Play.Start("MainMenu");
		EngineHost.QuitRequested = false;
		CampaignManager cm = CampaignManager.Instance;
		cm.Nationality = "GER";
		Application.LoadLevel("Campaign");
		EngineHost.RunSeconds(0.6f);
		Assert.True(NGUIDriver.Click("sprBtnPlay"));
		EngineHost.RunSeconds(0.6f);
		Assert.True(NGUIDriver.Click("sprBtnPlayScenario"));
		EngineHost.RunSeconds(2f);
		Assert.True(NGUIDriver.Click("sprBtnSkip"));
		EngineHost.RunSeconds(1f);
		GameState gs = BattleTests.ToOwnActivation(Settings.GAMEWORLD);
		Assert.True(NGUIDriver.Click("btnMenu"));
		Assert.True(NGUIDriver.Click("btnReturnMainMenu"));
		EngineHost.Frame();
		Assert.Equal("MainMenu", Application.loadedLevelName);
		EngineHost.QuitRequested = false;
		cm.Nationality = "GER";
		Application.LoadLevel("Campaign");
		EngineHost.RunSeconds(0.6f);
		Assert.True(NGUIDriver.Click("sprBtnPlay"));
		EngineHost.RunSeconds(0.6f);
		Assert.Equal("Continue Scenario", GameObject.Find("sprBtnPlayScenario").transform.GetChild(0).GetComponent<UILabel>().text);
		Assert.True(NGUIDriver.Click("sprBtnResignScenario"));
		Assert.True(NGUIDriver.Click("sprBtnNo"));
		Assert.NotNull(cm.GetSavedScenario("TORLETRO1"));
		Assert.True(NGUIDriver.Click("sprBtnPlayScenario"));
		Assert.Equal(Phase.ACTIVATION, cm.PlayingScenario.GameState.Phase);
		Assert.Equal(gs.TurnCount, cm.PlayingScenario.GameState.TurnCount);

		EngineHost.RunSeconds(2f);
		Assert.True(NGUIDriver.Click("sprBtnBack"));
		EngineHost.RunSeconds(0.6f);
		Assert.True(NGUIDriver.Click("sprBtnResignScenario"));
		Assert.True(NGUIDriver.Click("sprBtnYes"));
		Assert.Null(cm.GetSavedScenario("TORLETRO1"));
		Assert.Equal("Play Scenario", GameObject.Find("sprBtnPlayScenario").transform.GetChild(0).GetComponent<UILabel>().text);
		Assert.False(Shown("sprBtnResignScenario"));
		Assert.Empty(EngineHost.Exceptions);
	}

	static Scenario Finish(string scenarioName, bool won)
	{
		Scenario scenario = new Scenario { Src = scenarioName };
		CampaignManager.Instance.PlayingScenario = scenario;
		GameState gs = scenario.GameState;
		gs.ReasonForVictory = ReasonForVictory.VICTORY_CONDITION_REACHED;
		gs.Winner = won ? gs.OwnSide : (gs.OwnSide == PlayerSide.GERMAN ? PlayerSide.ALLIES : PlayerSide.GERMAN);
		return scenario;
	}

	static string DetailTitle() { return Label("PanelCampaignsRoot/PanelCampaignsDetail/lblScenarioTitle"); }

	static void OpenDetailAndPick(string scenario)
	{
		Assert.True(NGUIDriver.Click("sprBtnPlay"));
		EngineHost.RunSeconds(0.6f);
		Assert.True(NGUIDriver.Click(scenario));
		EngineHost.Frame();
	}

	// Winning stores points (kept only when beaten) and objectives, which unlock the next scenario;
	// a loss (or a double defeat) stores nothing and the next scenario stays locked.
	[Fact]
	public void AWinStoresPointsKeepsTheBestAndUnlocksTheNextScenario()
	{
		StartCampaign("GER");
		CampaignManager cm = CampaignManager.Instance;
		Campaign campaign = new Campaign { Src = "GER_C00" };
		cm.PlayingCampaign = campaign;

		Assert.False(cm.SaveProgress(Finish("TORLETRO1", false)));
		Assert.Equal(int.MinValue, cm.GetScenarioPoints("TORLETRO1"));
		Assert.Equal(-1, cm.GetCampaignLastCompletedScenario(campaign));
		// Both sides lose at the last turn (no winner): saved as a loss too.
		Scenario bothLost = Finish("TORLETRO1", false);
		bothLost.GameState.Winner = null;
		bothLost.GameState.ReasonForVictory = ReasonForVictory.DOUBLE_DEFEAT;
		Assert.False(cm.SaveProgress(bothLost));
		Assert.Equal(int.MinValue, cm.GetScenarioPoints("TORLETRO1"));
		OpenDetailAndPick("TORLETRO2");
		Assert.Equal("Counterattack", DetailTitle());
		Assert.True(NGUIDriver.Click("sprBtnBack"));
		EngineHost.RunSeconds(0.6f);

		Assert.True(cm.SaveProgress(Finish("TORLETRO1", true)));
		int points = cm.GetScenarioPoints("TORLETRO1");
		Assert.Equal(CampaignManager.PointsForVictory, points);
		Assert.Equal(0, cm.GetScenarioObjectives("TORLETRO1"));
		Assert.Equal(0, cm.GetCampaignLastCompletedScenario(campaign));
		Assert.False(cm.IsCampaignCompleted(campaign));
		Assert.Equal(points, cm.GetCampaignPoints(campaign));

		cm.SetScenarioPoints("TORLETRO1", points + 1);
		Assert.False(cm.SaveProgress(Finish("TORLETRO1", true)));
		Assert.Equal(points + 1, cm.GetScenarioPoints("TORLETRO1"));

		OpenDetailAndPick("TORLETRO2");
		Assert.Equal("The Crossroads Again", DetailTitle());
		Assert.Empty(EngineHost.Exceptions);
	}

	// Reached after a battle, which leaves the battle's sound manager behind.
	static void StartEndCampaign(Campaign campaign)
	{
		CampaignManager.Instance.PlayingCampaign = campaign;
		Play.Start("EndCampaign");
		GameObject snd = new GameObject("snd");
		Utilities.soundManager = new SoundManager(snd.AddComponent<AudioSource>(), snd.AddComponent<AudioSource>());
	}

	// At the campaign's end: its score and empty ribbon, then Back shows the won prize (checked as
	// the campaign is complete) and closing it returns to the main menu.
	[Fact]
	public void TheEndOfACampaignShowsItsScoreThenItsPrizeThenTheMainMenu()
	{
		StartEndCampaign(new Campaign { Src = "USA_C00" });
		CampaignManager.Instance.SetScenarioPoints("USA_C00_1", 1200);
		EngineHost.RunSeconds(4f);
		Assert.Equal("1200", Label("lblScore"));
		Assert.False(Child("Panel_EndCampaign/sprGold").activeSelf);
		Assert.Equal("rib_camp_empty_US", Child("Panel_EndCampaign/texRibbon2/sprMiniRib").GetComponent<UISprite>().spriteName);

		Assert.True(NGUIDriver.Click("btn_BACK"));
		EngineHost.Frame();
		Assert.Equal("US_TILE_PRIZE", GameObject.Find("SpritePrize").GetComponent<UISprite>().spriteName);
		Assert.True(Child("winPrize/Container/SpriteCheck").activeSelf);
		Assert.Equal("EndCampaign", Application.loadedLevelName);
		Assert.True(NGUIDriver.Click("Background"));
		EngineHost.Frame();
		Assert.Equal("MainMenu", Application.loadedLevelName);
		Assert.Empty(EngineHost.Exceptions);
	}

	// A story campaign shows its gold instead of points; without a prize Back goes straight home.
	[Fact]
	public void TheEndOfAStoryCampaignShowsGoldAndWithoutAPrizeGoesHome()
	{
		StartEndCampaign(new Campaign { Src = "USA_S", GoldEarned = new[] { 120, 35 } });
		EngineHost.RunSeconds(4f);
		Assert.Equal("155", Label("lblScore"));
		Assert.True(Child("Panel_EndCampaign/sprGold").activeSelf);
		Assert.False(Child("Panel_EndCampaign/texRibbon2/sprMiniRib").activeSelf);

		Assert.True(NGUIDriver.Click("btn_BACK"));
		EngineHost.Frame();
		Assert.Equal("MainMenu", Application.loadedLevelName);
		Assert.Empty(EngineHost.Exceptions);
	}

	// The story campaign screen shows the saved story, and Play goes through the opening
	// dialog to the recruitment, whose army (a platoon, its slots filled from the pool) reaches the battle.
	[Fact]
	public void PlayingTheUsStoryCampaignGoesThroughItsDialogToTheBattle()
	{
		CampaignManager.Instance.Nationality = "USA";
		CampaignManager.Instance.PlayingCampaign = new Campaign { Src = "USA_S" };
		CampaignManager.Instance.PlayingScenario = null;
		Play.Start("CampaignStory");
		EngineHost.RunSeconds(0.6f);
		Assert.Equal("Behind the Lines", Label("lblCampaignTitle"));
		Assert.Equal("Play", Child("PanelCampaignBar/sprBtnPlay/Label").GetComponent<UILabel>().text);
		Assert.Equal("0", Label("lblBestScore"));
		Assert.DoesNotContain(EngineHost.AllObjects, g => g.name == "winHelpCampaignOver");

		Assert.True(NGUIDriver.Click("sprBtnPlay"));
		EngineHost.RunSeconds(2f);
		Assert.Equal("John", Label("txtName"));
		Assert.Empty(EngineHost.Exceptions);
		Assert.True(NGUIDriver.Click("sprBtnSkip"));
		EngineHost.Frame();
		Assert.Equal("RecruitmentTileStory", Application.loadedLevelName);

		string slot = "SCENARIO/GAMESTATE[0]/ARMY[1]/RECRUITMENT_TILE[0]/RECRUITMENT_SLOT";
		Assert.True(NGUIDriver.Click("D0B1S0L0C0030-US_TILE_PLATOON"));
		Assert.True(NGUIDriver.Click(slot + "[0]"));
		Assert.Single(EngineHost.AllObjects, g => g.name == "D0B1C0015-US_OPT_INF");
		Assert.True(NGUIDriver.Click("D0B1C0015-US_OPT_INF"));
		Assert.True(NGUIDriver.Click(slot + "[2]"));
		Assert.True(NGUIDriver.Click("D0B1C0040-US_OPT_TANK"));
		Assert.Equal("115", Label("lblGoldAmount"));
		Assert.True(NGUIDriver.Click("sprBtnPlay"));
		EngineHost.RunSeconds(1f);

		Assert.Equal("FieldMain", Application.loadedLevelName);
		Assert.Equal("USA_S_1", CampaignManager.Instance.PlayingScenario.Name);
		Assert.Equal(new[] { "US_INF_RIFLEMEN", "US_SHERMAN" }, Settings.GAMEWORLD.GAME_Model.gameState.OwnArmy.Units.Select(u => u.Name).OrderBy(n => n));
		Assert.Empty(EngineHost.Exceptions);
	}

	// Story saves: a loss keeps the gold as last points and wipes the saved story, a win of the last
	// scenario stores the best gold, adds it to the campaign and completes the campaign.
	[Fact]
	public void StoryProgressIsWipedOnALossAndCompletedOnAWin()
	{
		StartCampaign("USA");
		CampaignManager cm = CampaignManager.Instance;
		cm.PlayingCampaign = cm.GetStoryModeCampaign("USA_S");
		cm.SaveStoryModeScenario(cm.PlayingCampaign, cm.GetStoryModeScenario("USA_S"));
		Assert.True(PlayerPrefs.HasKey(CampaignManager.StoryScenarioPrefix + "USA_S"));

		Scenario lost = Finish("USA_S_1", false);
		cm.SaveProgress(lost);
		Assert.True(cm.HasCampaignLastPoints("USA_S"));
		Assert.False(PlayerPrefs.HasKey(CampaignManager.StoryScenarioPrefix + "USA_S"));

		cm.PlayingCampaign = cm.GetStoryModeCampaign("USA_S");
		Scenario won = Finish("USA_S_1", true);
		int gold = won.GameState.OwnArmy.TotalGoldEarned;
		Assert.True(gold > 0);
		Assert.True(cm.SaveProgress(won));
		Assert.Equal(gold, cm.GetScenarioPoints("USA_S"));
		Assert.True(cm.IsCampaignCompleted(cm.PlayingCampaign));
		Assert.Equal(200 + gold, cm.PlayingCampaign.Gold);
	}

	// winEndRogue: after a story loss the story screen shows the lost campaign's gold once, then the
	// window closes.
	[Fact]
	public void AfterAStoryLossTheStoryScreenShowsTheGoldOnceAndCloses()
	{
		StartCampaign("USA");
		CampaignManager cm = CampaignManager.Instance;
		cm.PlayingCampaign = new Campaign { Src = "USA_S", GoldEarned = new[] { 40, 25 } };
		cm.SaveProgress(Finish("USA_S_1", false));
		cm.PlayingCampaign = new Campaign { Src = "USA_S" };
		Application.LoadLevel("CampaignStory");
		EngineHost.RunSeconds(0.6f);

		GameObject win = GameObject.Find("winHelpCampaignOver");
		Assert.NotNull(win.GetComponent<vWindow_EndRogueLost>());
		Assert.Equal("65", Label("lblScoreNumer"));
		Assert.False(cm.HasCampaignLastPoints("USA_S"));
		Assert.True(NGUIDriver.Click("Background"));
		EngineHost.RunSeconds(1.5f);
		Assert.False(win.activeSelf);
		Assert.Empty(EngineHost.Exceptions);
	}

	// Recruiting with gold in the German story's shop (refused when short, buy, undo, redo, an option
	// for a slot), then Play saves the story and asks for the battle (GER_S_1), where after the own deployment
	// the computer (the Allies) deploys its infantry on its rows' cover and the orders follow.
	[Fact]
	public void TheStoryShopRecruitsWithGoldAndPlaySavesTheStoryForTheBattle()
	{
		CampaignManager.Instance.PlayingCampaign = new Campaign { Src = "GER_S" };
		Play.Start("RecruitmentTileStory");
		Assert.Equal("200", Label("lblGoldAmount"));
		Assert.Equal("Mission 1", Label("lblRogueMissionNumber"));

		// Too little gold: the tile is refused.
		Campaign campaign = CampaignManager.Instance.PlayingCampaign;
		campaign.Gold = 20;
		Assert.True(NGUIDriver.Click("D0B1S0L0C0030-GE_TILE_PLATOON"));
		Assert.Equal(20, campaign.Gold);
		Assert.Empty(CampaignManager.Instance.PlayingScenario.GameState.OwnArmy.RecruitmentTiles);
		campaign.Gold = 200;

		Assert.True(NGUIDriver.Click("D0B1S0L0C0030-GE_TILE_PLATOON"));
		Assert.Equal("170", Label("lblGoldAmount"));
		Assert.True(NGUIDriver.Click("sprBtnUndo"));
		Assert.Equal("200", Label("lblGoldAmount"));
		Assert.True(NGUIDriver.Click("sprBtnRedo"));
		Assert.Equal("170", Label("lblGoldAmount"));
		Assert.True(NGUIDriver.Click("SCENARIO/GAMESTATE[0]/ARMY[0]/RECRUITMENT_TILE[0]/RECRUITMENT_SLOT[1]"));
		Assert.True(NGUIDriver.Click("D0B1C0015-GE_OPT_INF"));
		Assert.Empty(EngineHost.Exceptions);

		Assert.True(NGUIDriver.Click("sprBtnPlay"));
		EngineHost.Frame();
		Assert.Equal("FieldMain", Application.loadedLevelName);
		Campaign saved = CampaignManager.Instance.GetStoryModeCampaign("GER_S");
		Assert.Equal(155, saved.Gold);
		Assert.True(saved.HasBegun);
		Scenario next = CampaignManager.Instance.GetStoryModeScenario("GER_S");
		Assert.Equal(Phase.DEPLOY, next.GameState.Phase);
		Assert.Contains(next.GameState.OwnArmy.RecruitmentTiles, x => x.Name == "GE_TILE_PLATOON");

		EngineHost.RunSeconds(1f);
		GAME_WORLD world = Settings.GAMEWORLD;
		Assert.True(NGUIDriver.Click("btn_OK_MISSION"));
		BattleTests.RunUntil(world, "BasicGameStateDeploy");
		Assert.True(NGUIDriver.Click("btn_BACK"));
		BattleTests.RunUntil(world, "BasicGameStateOrders");
		Assert.All(world.GAME_Model.gameState.EnemyArmy.Units.Where(u => u.UnitType == UnitType.INFANTRY), u => Assert.True(u.Square.DefenseBonus > 0));
		Assert.Empty(EngineHost.Exceptions);
	}

	// A story battle won (the battle itself is FieldMain's) is scored in gold on the
	// end-of-mission screen; winning the campaign's last scenario leads on to the campaign's end.
	[Fact]
	public void WinningTheLastStoryBattleShowsTheGoldThenTheCampaignEnd()
	{
		CampaignManager.Instance.PlayingCampaign = new Campaign { Src = "USA_S" };
		Play.Start("RecruitmentTileStory");
		Assert.True(NGUIDriver.Click("D0B1S0L0C0030-US_TILE_PLATOON"));
		Assert.True(NGUIDriver.Click("sprBtnPlay"));
		EngineHost.RunSeconds(1f);
		GameState gs = Settings.GAMEWORLD.GAME_Model.gameState;
		gs.ReasonForVictory = ReasonForVictory.VICTORY_CONDITION_REACHED;
		gs.Winner = gs.OwnSide;
		CampaignManager.Instance.SaveProgress();
		EngineHost.Exceptions.Clear();

		Application.LoadLevel("EndMissionStory");
		EngineHost.RunSeconds(8f);
		Assert.Equal("ROGUE MISSION COMPLETE!", Label("lblTitle1"));
		Assert.Equal("Primary objective reached!", Label("lblResult"));
		Assert.Equal(gs.OwnArmy.TotalGoldEarned.ToString(), Label("lblPointsTOT"));
		Assert.True(CampaignManager.Instance.IsCampaignCompleted(CampaignManager.Instance.PlayingCampaign));

		Assert.True(NGUIDriver.Click("btn_BACK"));
		EngineHost.Frame();
		Assert.Equal("EndCampaign", Application.loadedLevelName);
		Assert.Empty(EngineHost.Exceptions);
	}
}

