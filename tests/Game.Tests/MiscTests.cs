using System.Diagnostics;
using System.Linq;
using System.Threading;
using Parse;
using UnityEngine;
using Xunit;
using Debug = UnityEngine.Debug;

// Awards and ranking, the online leaderboard, the store, the unit encyclopedia and crash reports, opened as the
// game opens them (the main menu's buttons, behind its Steam check).
public class MiscTests
{
	static Transform Child(Component root, string path) { return root.transform.Find(path); }

	static void Frames(float seconds)
	{
		Stopwatch clock = Stopwatch.StartNew();
		for (int i = 0; i < (int)(seconds * 30); i++)
		{
			EngineHost.Frame();
			if (clock.ElapsedMilliseconds < 10000) Thread.Sleep(1);
		}
	}

	static ParseUser SignUp(string name)
	{
		var user = new ParseUser { Username = name, Password = "pw-" + name };
		user.SignUpAsync().Wait();
		return user;
	}

	// A player with the US boot camp won opens the awards from the main menu: that campaign's ribbon is awarded,
	// the others stay empty, and the rank list marks the player's rank and hides the ranks above it.
	[Fact]
	public void RankingButtonOpensTheAwardsWithTheWonCampaignsRibbonAndThePlayersRank()
	{
		Play.Start("MainMenu");
		ParseStore.Clear();
		ScoreManager.Window.ParseUserObject = SignUp("anna");
		CampaignManager.Instance.SetScenarioPoints("USA_C00_1", 600);

		Assert.True(NGUIDriver.Click("btnRanking"));
		Frames(0.5f);
		Assert.Equal("Leaderboard", Application.loadedLevelName);
		Frames(7);

		vWinLeaderboard win = Object.FindObjectOfType<vWinLeaderboard>();
		Transform us = Child(win, "CMP0");
		Assert.Equal("ribbon_USA_C00", Child(us, "texRibbon1").GetComponent<UISprite>().spriteName);
		Assert.Equal(Color.green, Child(us, "lblRibbon1").GetComponent<UILabel>().color);
		Assert.Equal("mil_ribbon_empty", Child(us, "texRibbon2").GetComponent<UISprite>().spriteName);
		Assert.Equal(Color.red, Child(us, "lblRibbon2").GetComponent<UILabel>().color);
		Assert.Equal("mil_ribbon_empty", Child(win, "CMP1/texRibbon1").GetComponent<UISprite>().spriteName);

		Assert.Equal("Corporal", Child(win, "WinRanking/lblRankName").GetComponent<UILabel>().text);
		Transform grid = Child(win, "panelRank/grid");
		Assert.True(grid.parent.gameObject.activeSelf);
		Assert.Equal(new[] { "Unknown", "Unknown", "Unknown", "Corporal", "Private" },
			grid.Cast<Transform>().Select(row => Child(row, "lblName").GetComponent<UILabel>().text));
		Assert.Equal(Color.yellow, Child(grid, "Rank4/lblName").GetComponent<UILabel>().color);
		Assert.Same(Child(grid, "Rank4").gameObject, grid.GetComponent<UICenterOnChild>().centeredObject);

		Assert.True(NGUIDriver.Click("btnHelp"));
		Assert.True(Child(win, "panelHelpAwards").gameObject.activeInHierarchy);
		Assert.True(NGUIDriver.Click("panelHelpAwards/btnClose"));
		Assert.False(Child(win, "panelHelpAwards").gameObject.activeSelf);
		Assert.Empty(EngineHost.Exceptions);
	}

	// Without a Parse user the leaderboard is refused with a message and the menu stays.
	[Fact]
	public void RankingButtonWithoutAParseUserAsksToLogInAndStaysInTheMenu()
	{
		Play.Start("MainMenu");
		ScoreManager.Window.ParseUserObject = null;

		Assert.True(NGUIDriver.Click("btnRanking"));
		Frames(1);

		Assert.Equal("MainMenu", Application.loadedLevelName);
		Assert.Contains("You must login", NGUIDriver.Show());
	}

	// The campaign's board lists the stored scores best first, marks the player's row, and the player's own cell
	// shows the local points and the place counted above them.
	[Fact]
	public void LeaderboardShowsACampaignsScoresBestFirstWithThePlayersPlace()
	{
		Play.Start("Leaderboard");
		ParseStore.Clear();
		ParseUser anna = SignUp("anna"), bert = SignUp("bert");
		foreach (var s in new[] { new { user = anna, score = 900 }, new { user = bert, score = 1200 } })
		{
			var score = new ParseObject("Score");
			score["user"] = s.user;
			score["leaderboard"] = "USA_C00";
			score["score"] = s.score;
			score.SaveAsync().Wait();
		}
		ScoreManager.Window.ParseUserObject = anna;
		ScoreManager.Window.LoginLastId = "anna";
		CampaignManager.Instance.SetScenarioPoints("USA_C00_1", 900);
		Frames(0.5f);

		Assert.True(NGUIDriver.Click("btnLeaderboard"));
		Frames(0.5f);
		Assert.True(NGUIDriver.Click("USA_C00"));
		WinLeaderboard board = Object.FindObjectOfType<WinLeaderboard>();
		Transform grid = board.GetGameObjectChild("gridScrScores").transform;
		Transform mine = board.GetGameObjectChild("yourScoreCell").transform;
		Stopwatch clock = Stopwatch.StartNew();
		while ((grid.childCount < 2 || Child(mine, "lblRank").GetComponent<UILabel>().text == "...") && clock.ElapsedMilliseconds < 10000)
			Frames(0.1f);

		Assert.Equal(new[] { "bert", "anna" }, grid.Cast<Transform>().Select(row => Child(row, "lblPlayerName").GetComponent<UILabel>().text));
		Assert.Equal(new[] { "1,200", "900" }, grid.Cast<Transform>().Select(row => Child(row, "lblScore").GetComponent<UILabel>().text));
		Assert.Equal(new[] { false, true }, grid.Cast<Transform>().Select(row => Child(row, "sprBackgroundSel").gameObject.activeSelf));
		Assert.Equal("900", Child(mine, "lblScore").GetComponent<UILabel>().text);
		Assert.Equal("2", Child(mine, "lblRank").GetComponent<UILabel>().text);
		Assert.False(board.GetGameObjectChild("lblLoadingScores").GetComponent<UILabel>().enabled);
		Assert.Empty(EngineHost.Exceptions);
	}

	// The points the main menu's score sync uploads are listed per campaign (the sum of its scenarios) and per
	// scenario, with the player's row marked (the synced Parse user is kept across the load).
	[Fact]
	public void LeaderboardListsTheSyncedPointsPerCampaignAndPerScenario()
	{
		Play.Start("MainMenu");
		ParseStore.Clear();
		CampaignManager.Instance.SetScenarioPoints("TORLETRO1", 700);
		CampaignManager.Instance.SetScenarioPoints("TORLETRO2", 900);
		ScoreManager.Window.ParseUserObject = null;
		ScoreManager.Window.LoginLastId = "anna";
		ScoreManager.Window.SynchronizeCurrentUser();
		Stopwatch clock = Stopwatch.StartNew();
		while (Reports("Score") < 3 && clock.ElapsedMilliseconds < 10000) Frames(0.1f);
		Assert.True(NGUIDriver.Click("btnRanking"));
		Frames(1);
		Assert.True(NGUIDriver.Click("btnLeaderboard"));
		Frames(0.5f);
		Transform grid = Object.FindObjectOfType<WinLeaderboard>().GetGameObjectChild("gridScrScores").transform;
		foreach (var pick in new[] { new[] { "GER_C00", "1,600" }, new[] { "scenarioCell2", "900" } })
		{
			Assert.True(NGUIDriver.Click(pick[0]));
			while (grid.childCount == 0 && clock.ElapsedMilliseconds < 10000) Frames(0.1f);
			Transform row = Assert.Single(grid.Cast<Transform>());
			Assert.Equal(pick[1], Child(row, "lblScore").GetComponent<UILabel>().text);
			Assert.True(Child(row, "sprBackgroundSel").gameObject.activeSelf);
		}
		Assert.Empty(EngineHost.Exceptions);
	}

	// Closing the campaign board lifts its darkening overlay; opened again, the overlay stays on over the board.
	[Fact]
	public void ClosingTheLeaderboardLiftsTheBlackenerAndReopeningKeepsIt()
	{
		Play.Start("Leaderboard");
		ParseStore.Clear();
		ScoreManager.Window.ParseUserObject = SignUp("anna");
		Frames(0.5f);

		Assert.True(NGUIDriver.Click("btnLeaderboard"));
		Frames(2);
		UISprite blackener = Child(Object.FindObjectOfType<WinLeaderboard>(), "sprBlackener").GetComponent<UISprite>();
		Assert.True(blackener.enabled);

		Assert.True(NGUIDriver.Click("btnCloseLeaderboard"));
		Frames(2);
		Assert.False(blackener.enabled);

		Assert.True(NGUIDriver.Click("btnLeaderboard"));
		Frames(2);
		Assert.True(blackener.enabled);
		Assert.Empty(EngineHost.Exceptions);
	}

	// The store lists the packs at their prices; buying asks the store, which answers unpaid, and a restore finds
	// nothing, so every pack stays for sale.
	[Fact]
	public void StoreListsThePacksAndNeitherBuyingNorRestoringOwnsOne()
	{
		Play.Start("MainMenu");
		Assert.True(NGUIDriver.Click("btnStore"));
		Frames(1);
		Assert.Equal("Store", Application.loadedLevelName);

		PanelStore store = Object.FindObjectOfType<PanelStore>();
		Transform packs = Child(store, "scrPurchaseItems/gridScrPurchaseItems");
		Assert.Equal(new[] { "$4.99", "$2.99" }, packs.Cast<Transform>().Select(cell => Child(cell, "sprBtnBuyItem/Label").GetComponent<UILabel>().text));
		Assert.Equal("Across the Street", Child(store, "lblPreviewTitle").GetComponent<UILabel>().text);

		Assert.True(NGUIDriver.Click("2/sprBtnBuyItem"));
		Assert.True(NGUIDriver.Click("sprBtnRestorePurchases"));
		Frames(0.5f);

		Assert.Equal("The Crossroads", Child(store, "lblPreviewTitle").GetComponent<UILabel>().text);
		Assert.Equal(0, Unibiller.GetPurchaseCount("pack.crossroads"));
		foreach (Transform cell in packs)
		{
			Assert.True(Child(cell, "sprBtnBuyItem").gameObject.activeSelf);
			Assert.False(Child(cell, "lblBought").gameObject.activeSelf);
		}
		Assert.Empty(EngineHost.Exceptions);
	}

	// A screen that needs a pack opens the store on it; the next opening starts on the first pack again.
	[Fact]
	public void StoreOpenedForAPackSelectsItOnce()
	{
		Play.Start("MainMenu");
		PanelStore.LoadSceneForPurchaseItem(2);
		Frames(1);

		Assert.Equal("The Crossroads", Object.FindObjectOfType<PanelStore>().transform.Find("lblPreviewTitle").GetComponent<UILabel>().text);
		Assert.Equal(1, PanelStore.StartingPurchaseItem);
	}

	// The encyclopedia opens on the German list with Hanz's sheet, a tapped unit shows its own sheet; the book lists
	// the rules topics, and a topic shows its tips (translated), one highlighted at a time, cycling until one is picked by hand.
	[Fact]
	public void EncyclopediaShowsHanzThenTheRulesTopicsAndTheirTips()
	{
		Play.Start("MainMenu");
		Assert.True(NGUIDriver.Click("btnInfoUnits"));
		Frames(1);
		Assert.Equal("InfoUnits", Application.loadedLevelName);

		vWinInfo_Unit_Wiki sheet = Object.FindObjectOfType<vWinInfo_Unit_Wiki>();
		Assert.Equal("Leutnant Hanz and his command squad.", Child(sheet, "lblName").GetComponent<UILabel>().text);
		Assert.Equal("INFANTRY", Child(sheet, "lblType").GetComponent<UILabel>().text);
		Assert.Equal("Wounded Side", Child(sheet, "lblSideBack").GetComponent<UILabel>().text);
		Assert.Equal("Rifles", Child(sheet, "sprWeapon1/lblDescr").GetComponent<UILabel>().text);
		foreach (var card in new[] { new[] { "unitCard(Clone)0", "Ludwig, a veteran Feldwebel." }, new[] { "unitCard(Clone)2", "A squad of Grenadiers." } })
		{
			TouchDriver.Tap(card[0]);
			Assert.Equal(card[1], Child(sheet, "lblName").GetComponent<UILabel>().text);
		}

		Assert.True(NGUIDriver.Click("btnBOOK"));
		Frames(1);
		vWinPanelTopics topics = Object.FindObjectOfType<vWinPanelTopics>();
		Assert.Equal(new[] { "Ambush", "Firing", "Assault", "Suppressive Fire", "Line of Sight", "Zoc", "Buildings", "Turn Phases" },
			topics.Grid.transform.Cast<Transform>().Select(t => Child(t, "Label").GetComponent<UILabel>().text));

		Assert.True(NGUIDriver.Click("TopicItem2"));
		vWinInfoRules rules = Object.FindObjectOfType<vWinInfoRules>();
		Assert.Equal("Firing", Child(rules, "Background/Title/Descr").GetComponent<UILabel>().text);
		Assert.Equal(new[] { true, true, true, false }, Enumerable.Range(1, 4).Select(i => Child(rules, "widInfo" + i).gameObject.activeSelf));
		Assert.Equal("If the total reaches the target's defense the target is hit.", Child(rules, "widInfo3/lblInfo").GetComponent<UILabel>().text);
		Assert.True(Child(rules, "widInfo1/sprInfoBackActive").gameObject.activeSelf);
		Frames(2.2f);
		Assert.True(Child(rules, "widInfo2/sprInfoBackActive").gameObject.activeSelf);

		Assert.True(NGUIDriver.Click("sprArrowLeft"));
		Assert.True(NGUIDriver.Click("sprArrowLeft"));
		Frames(2.5f);
		Assert.True(Child(rules, "widInfo3/sprInfoBackActive").gameObject.activeSelf);
		Assert.False(Child(rules, "widInfo1/sprInfoBackActive").gameObject.activeSelf);

		Assert.True(NGUIDriver.Click("btnGER"));
		Frames(1.5f);
		Assert.False(topics.gameObject.activeSelf);
		Assert.Empty(EngineHost.Exceptions);
	}

	// The older main menu opens the encyclopedia by its place in the build order.
	[Fact]
	public void OlderMenuOpensTheEncyclopediaByBuildOrder()
	{
		Play.Start("MainMenu");
		new GameObject("MainMenuManager").AddComponent<MainMenuManager>().OnInfoUnitsButton();
		EngineHost.Frame();

		Assert.Equal("InfoUnits", Application.loadedLevelName);
		Assert.NotNull(Object.FindObjectOfType<InfoUnitsPanelHandler>());
	}

	// In battle the unit tutorial pages step forward and back (wrapping at the ends) and its buttons switch to
	// the tank pages, which start again at their first page.
	[Fact]
	public void UnitTutorialPagesWrapAndSwitchToTheTankPages()
	{
		Settings.SCENARIO_LOADSAVEDGAME = false;
		Settings.SCENARIO_CURRENT_NAME = "TORLETRONEW1";
		Play.Start("FieldMain");
		EngineHost.RunSeconds(1);
		vNguiWindowsManager windows = Settings.GAMEWORLD.CIM.NguiWindowsManager;
		vWinTutorial_INF inf = (vWinTutorial_INF)windows.GetWindow(vWinTutorial_INF.Name);
		vWinTutorial_TANK tank = (vWinTutorial_TANK)windows.GetWindow(vWinTutorial_TANK.Name);
		inf.Show();

		Assert.True(NGUIDriver.Click("Panel_Tutorial_INF/btnForward"));
		Assert.Equal("Attack VS Infantry", Child(inf, "lblTitle").GetComponent<UILabel>().text);
		Assert.True(NGUIDriver.Click("Panel_Tutorial_INF/btnBackward"));
		Assert.True(NGUIDriver.Click("Panel_Tutorial_INF/btnBackward"));
		Assert.Equal("Life", Child(inf, "lblTitle").GetComponent<UILabel>().text);
		Assert.True(Child(inf, "sprArrow6").gameObject.activeSelf);
		Assert.False(Child(inf, "sprArrow1").gameObject.activeSelf);

		Assert.True(NGUIDriver.Click("Panel_Tutorial_INF/btnTANK"));
		Assert.False(Child(inf, "btnClose").gameObject.activeSelf);
		Assert.True(Child(tank, "btnClose").gameObject.activeSelf);
		Assert.Equal("Movement", Child(tank, "lblTitle").GetComponent<UILabel>().text);
		Assert.True(NGUIDriver.Click("Panel_Tutorial_TANK/btnBackward"));
		Assert.Equal("Defensive value of the unit", Child(tank, "lblTitle").GetComponent<UILabel>().text);
		Assert.DoesNotContain(EngineHost.Exceptions, e => e.StackTrace.Contains("vWinTutorial_"));
	}

	static int Reports(string className)
	{
		return ParseObject.GetQuery(className).FindAsync().Result.Count();
	}

	// In any scene started, logged errors and exceptions go to Parse with the player and the scene, Parse's own
	// connection errors are not reported, and a run sends at most four; Ctrl+R, even after those four, sends a manual report and says so when it is saved.
	[Fact]
	public void ErrorsAreReportedToParseAtMostFourTimesAndAManualReportIsConfirmed()
	{
		CrashReporter.IsRegistered = false; // static, set by the previous tests' starts
		CrashReporter.ReportedMessages = 0;
		Play.Start("Skirmish");
		ParseStore.Clear();
		CrashReporter.ReportedMessages = 0;

		Debug.LogError("SSL connection timeout at api.parse.com");
		Debug.LogException(new System.Exception("boom"));
		Stopwatch clock = Stopwatch.StartNew();
		while (Reports("CrashReport8") < 1 && clock.ElapsedMilliseconds < 10000) Thread.Sleep(10);
		ParseObject report = ParseObject.GetQuery("CrashReport8").FindAsync().Result.Single();
		Assert.Contains("boom", report.Get<string>("condition"));
		Assert.Equal("Anonymous", report.Get<string>("sender"));
		Assert.Equal(CrashReporter.Version, report.Get<int>("betaVersion"));

		for (int i = 0; i < 5; i++) Debug.LogError("error " + i);
		Thread.Sleep(200);
		Assert.Equal(4, Reports("CrashReport8"));

		EngineHost.PressKey(KeyCode.LeftControl);
		EngineHost.PressKey(KeyCode.R);
		EngineHost.Frame();
		Assert.Contains("We're sending your report!", NGUIDriver.Show());
		while (!NGUIDriver.Show().Contains("Your report has been sent.") && clock.ElapsedMilliseconds < 10000) Frames(0.1f);
		Assert.Contains("Your report has been sent.", NGUIDriver.Show());
		Assert.Equal(1, Reports("CrashReportManual"));
		Assert.Equal(0, CrashReporter.ReportedMessages);
	}
}
