using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Parse;
using UnityEngine;
using Xunit;

// The online screens as a player uses them, on the host's scene table against the stand-in PBEM
// server: the main menu's login panel, the lobby (scene PlayOnline), the purchase turn (scene
// MpPurchase) and the game switcher. The server answers on worker threads, so waits run frames.
public class OnlineScreensTests
{
	// A fresh server and a manager that knows nothing of earlier games.
	static MultiplayerManager Connect()
	{
		PbemServer.Reset();
		ParseStore.Clear();
		MultiplayerManager mm = MultiplayerManager.Instance;
		mm.BaseHref = PbemServer.Start();
		mm.IsAuthenticated = false;
		mm.PlayingScenario = null;
		mm.PlayingGamesList = null;
		mm.GamesLists = null;
		mm.GamesListsForSwitcher = null;
		mm.ListChallenges = null;
		mm.DownloadedScenarioInstance = null;
		mm.DownloadedScenarioInstanceForSwitcher = null;
		mm.IsUploadedScenario = false;
		mm.IsUploadingInstance = false;
		mm.AcceptChallengeErrorCode = 0;
		PanelMPBar.startingPanel = null;
		return mm;
	}

	// Accounts and the switch between the two players are set up through the manager's own calls.
	static void Account(string login)
	{
		var done = new TaskCompletionSource<int>();
		MultiplayerManager.OnFinishedRegisterEvent h = (s, a) => done.TrySetResult(a.ErrorCode);
		MultiplayerManager.Instance.OnFinishedRegister += h;
		MultiplayerManager.Instance.Register(new MainParams { login = login, password = "pw-" + login, email = login + "@example.org", serialNum = "new" });
		Assert.True(done.Task.Wait(10000));
		MultiplayerManager.Instance.OnFinishedRegister -= h;
		Assert.Equal(0, done.Task.Result);
	}

	// Lets the requests still running for the player before finish, and drops their answers.
	static void Settle()
	{
		MultiplayerManager mm = MultiplayerManager.Instance;
		for (int i = 0; i < 6; i++)
		{
			lock (mm.clientReading_lock) { }
			Thread.Sleep(50);
		}
		mm.GamesLists = null;
		mm.GamesListsForSwitcher = null;
		mm.ListChallenges = null;
	}

	// The games of the player logged in, as the server lists them.
	static GamesList[] ServerGames()
	{
		string[] answer = MultiplayerManager.Instance.CallServerFunction(ServerFunction.GamesList).Split('\n');
		return Pathfinding.Serialization.JsonFx.JsonReader.Deserialize<MultiplayerManager.GamesListResult>("{\"result\": " + answer[1] + "}").result.ToArray();
	}

	static void LogIn(string login)
	{
		Settle();
		var done = new TaskCompletionSource<int>();
		MultiplayerManager.OnFinishedAuthenticateEvent h = (s, a) => done.TrySetResult(a.ErrorCode);
		MultiplayerManager.Instance.OnFinishedAuthenticate += h;
		MultiplayerManager.Instance.Authenticate(new MainParams { login = login, password = "pw-" + login, serialNum = "new" });
		Assert.True(done.Task.Wait(10000));
		MultiplayerManager.Instance.OnFinishedAuthenticate -= h;
		Assert.Equal(0, done.Task.Result);
	}

	// Runs frames (letting the server threads answer) until the condition holds.
	static bool Until(Func<bool> condition, int frames = 300)
	{
		for (int i = 0; i < frames && !condition(); i++)
		{
			EngineHost.Frame();
			Thread.Sleep(5);
		}
		return condition();
	}

	static bool Shown(string name) { return EngineHost.AllObjects.Any(g => g.name == name); }

	static string Label(string path) { return At(path).GetComponent<UILabel>().text; }

	// The active object whose path ends with that one.
	static GameObject At(string path)
	{
		GameObject[] found = EngineHost.AllObjects.Where(g =>
		{
			string p = g.name;
			for (Transform t = g.transform.parent; t != null; t = t.parent) p = t.name + "/" + p;
			return ("/" + p).EndsWith("/" + path);
		}).ToArray();
		Assert.True(found.Length == 1, "no single " + path + "\n" + NGUIDriver.Show());
		return found[0];
	}

	// The lobby of the player logged in; its refresh button (two seconds after the last request)
	// asks for both lists again, and the cells of that list come.
	static void OpenLobby(string login, string grid)
	{
		OpenLobbyEmpty(login);
		Assert.True(NGUIDriver.Click("sprBtnRefresh"));
		Assert.True(Until(() => Cells(grid) > 0));
	}

	// The cells of a lobby list, on the open tab or not.
	static int Cells(string grid)
	{
		string panel = grid == "gridScrMyGames" ? "panelMyGames/scrMyGames/" : "panelChallenges/scrChallenges/";
		return GameObject.Find("PanelMPBar").transform.Find(panel + grid).childCount;
	}

	static void Click(string name, int frames = 2)
	{
		Assert.True(NGUIDriver.Click(name), "no button " + name + "\n" + NGUIDriver.Show() + string.Join("\n", EngineHost.Exceptions));
		for (int i = 0; i < frames; i++) EngineHost.Frame();
	}

	// anna offers the scenario of that cell on side 2; bert accepts it in his lobby.
	static void ChallengeAccepted(string scenarioCell)
	{
		OpenLobbyEmpty("anna");
		Click("sprBtnNewChallenge");
		Click("gridScrScenarios/" + scenarioCell);
		Click("ToggleSide2");
		Click("sprBtnIssueChallenge");
		OpenLobby("bert", "gridScrChallenges");
		Click("sprBtnChallenges");
		Click("sprBtnAcceptChallenge");
		Assert.True(Until(() => Shown("sprBtnPlayGame") || Shown("lblWaiting")));
	}

	// (The login panel stores the login in the player's preferences, which Play.Start makes anew.)
	static void OpenLobbyEmpty(string login)
	{
		LogIn(login);
		Play.Start("PlayOnline");
		ScoreManager.Window.LoginLastId = login;
		EngineHost.RunSeconds(2.1f);
	}

	[Fact]
	public void MultiplayerButtonRegistersThroughTheLoginPanelAndOpensTheLobby()
	{
		MultiplayerManager mm = Connect();
		Play.Start("LevelZero");
		// The menu's Steam check asks to quit after its first frame; the clicks come behind it.
		Assert.True(Until(() => EngineHost.QuitRequested, 5));
		Assert.Equal("MainMenu", Application.loadedLevelName);

		Click("btnMultiplayer");
		Assert.True(Shown("winLogin"));
		Assert.True(NGUIDriver.Type("inputLogin", "anna"));
		Assert.True(NGUIDriver.Type("inputPassword", "pw-anna"));
		Assert.True(NGUIDriver.Type("inputEmail", "anna@example.org"));
		Click("btnRegister");

		Assert.True(Until(() => Application.loadedLevelName == "PlayOnline"));
		Assert.True(mm.IsAuthenticated);
		Assert.Equal("anna", mm.OwnName);
		Assert.Equal("anna", ScoreManager.Window.LoginLastId);
		Assert.Equal("pw-anna", ScoreManager.Window.LoginLastPassword);
		Assert.Empty(EngineHost.Exceptions);
	}

	// The panel shows the server's refusal and the menu stays; a stored login is tried quietly at
	// the start, so the multiplayer button then opens the lobby straight away.
	[Fact]
	public void LoginPanelShowsRefusalsAndAStoredLoginOpensTheLobbyWithoutIt()
	{
		MultiplayerManager mm = Connect();
		Account("anna");
		Play.Start("LevelZero");
		Until(() => EngineHost.QuitRequested, 5);

		Click("btnMultiplayer");
		NGUIDriver.Type("inputLogin", "anna");
		NGUIDriver.Type("inputPassword", "guess");
		Click("btnLogin");
		Assert.True(Until(() => Label("lblMessage") != ""));
		Assert.Equal("Wrong user name or password.", Label("lblMessage"));
		Assert.False(mm.IsAuthenticated);
		Assert.True(Shown("winLogin"));

		NGUIDriver.Type("inputPassword", "other");
		Click("btnRegister");
		Assert.True(Until(() => Label("lblMessage") != ""));
		Assert.Equal("This user name is already taken.", Label("lblMessage"));
		Assert.Equal("MainMenu", Application.loadedLevelName);
		Assert.True(string.IsNullOrEmpty(ScoreManager.Window.LoginLastId));

		ScoreManager.Window.LoginLastId = "anna";
		ScoreManager.Window.LoginLastPassword = "pw-anna";
		Application.LoadLevel("MainMenu");
		Assert.True(Until(() => mm.IsAuthenticated));
		Click("btnMultiplayer", 10);
		Assert.Equal("PlayOnline", Application.loadedLevelName);
		Assert.Empty(EngineHost.Exceptions);
	}

	// The lobby's three tabs: a challenge issued from the scenario list is offered to the other
	// player, who previews its map and accepts it; it then stands in both players' games, with the
	// first turn for the side that the scenario lets start.
	[Fact]
	public void LobbyIssuesAChallengeThatTheOpponentPreviewsAndAcceptsAsTheirGame()
	{
		Connect();
		Account("anna");
		Account("bert");
		OpenLobbyEmpty("anna");
		Click("sprBtnNewChallenge");
		Click("gridScrScenarios/1");
		Assert.Equal("Online: The House", Label("lblPreviewScenarioTitle"));
		Click("ToggleSide2");
		Click("sprBtnIssueChallenge");
		Assert.True(Until(() => Shown("sprBtnCancelChallenge")));
		Assert.False(Shown("sprBtnAcceptChallenge"));

		OpenLobby("bert", "gridScrChallenges");
		Click("sprBtnChallenges");
		Assert.Equal("anna", Label("gridScrChallenges/1/lblOpponent"));
		Click("gridScrChallenges/1");
		Assert.Equal("Online: The House", Label("lblPreviewScenarioTitle"));
		MapPreviewer preview = GameObject.Find("MapPreviewerContainer").GetComponentInChildren<MapPreviewer>();
		Assert.NotEmpty(preview.Tiles);
		Click("sprBtnAcceptChallenge");
		Assert.True(Until(() => Shown("sprBtnPlayGame")));
		Assert.Equal("anna", Label("gridScrMyGames/1/lblOpponent"));
		Assert.False(Shown("lblWaiting"));
		Assert.Equal(1, ServerGames().Single().Players.Single(p => p.Name == "bert").Side);

		OpenLobby("anna", "gridScrMyGames");
		Assert.Equal("bert", Label("gridScrMyGames/1/lblOpponent"));
		Assert.True(Shown("lblWaiting"));
		Assert.False(Shown("sprBtnPlayGame"));
		Assert.Empty(EngineHost.Exceptions);
	}

	// A challenge password shorter than four letters is refused before it is sent; a wrong one is
	// refused by the server and the lobby shows why; the challenger can withdraw the challenge.
	[Fact]
	public void PrivateChallengesCheckTheirPasswordAndTheChallengerCancels()
	{
		MultiplayerManager mm = Connect();
		Account("anna");
		Account("bert");
		OpenLobbyEmpty("anna");
		Click("sprBtnNewChallenge");
		NGUIDriver.Type("txtChallengePassword", "abc");
		Click("sprBtnIssueChallenge");
		Assert.True(Shown("winMessage"));
		Assert.Equal("abc", GameObject.Find("txtChallengePassword").GetComponent<UIInput>().value);
		Click("sprMsgBtnClose");
		NGUIDriver.Type("txtChallengePassword", "secret");
		Click("sprBtnIssueChallenge");
		Assert.True(Until(() => Shown("sprBtnCancelChallenge")));

		OpenLobby("bert", "gridScrChallenges");
		Click("sprBtnChallenges");
		Click("sprBtnAcceptChallenge");
		Assert.True(Shown("txtInput"));
		NGUIDriver.Type("txtInput", "guess");
		Click("sprBtnOk", 3);
		Assert.True(Shown("winMessage"));
		Assert.Equal("Wrong challenge password.", Label("winMessage/lblMessage"));
		Click("sprMsgBtnClose");

		OpenLobby("anna", "gridScrChallenges");
		Click("sprBtnChallenges");
		Click("sprBtnCancelChallenge");
		Click("sprBtnOk");
		Assert.False(Shown("sprBtnCancelChallenge"));
		Assert.Equal("0\n[]", mm.CallServerFunction(ServerFunction.ListChallenges));
		Assert.Empty(EngineHost.Exceptions);
	}

	// Resigning (after the confirmation) uploads the game as over, lost by the player who resigns.
	[Fact]
	public void ResigningAGameUploadsItAsOverWonByTheOpponent()
	{
		MultiplayerManager mm = Connect();
		Account("anna");
		Account("bert");
		ChallengeAccepted("1");
		Click("sprBtnResignGame");
		Click("sprBtnOk");
		Assert.False(Shown("sprBtnPlayGame"));
		Assert.True(Until(() => !mm.IsUploadingInstance));

		LogIn("anna");
		GamesList game = ServerGames().Single();
		Assert.True(game.GameOver);
		Assert.Equal("bert", game.LastMovePlayer);
		Assert.Equal("anna", game.TurnPlayer);
		Assert.Empty(EngineHost.Exceptions);
	}

	// The side-bar tile of that recruitment tile in the purchase screen.
	static string SideBarTile(string tile)
	{
		return EngineHost.AllObjects.Single(g => g.transform.parent != null && g.transform.parent.name == "tblSideBar" && g.name.EndsWith("-" + tile)).name;
	}

	// An online game starts with both players buying their armies in turn (scene MpPurchase): each
	// purchase is uploaded and hands the turn over, an army without orders is refused, and once
	// both have bought, the player of the initiative side opens the battle.
	[Fact]
	public void PurchaseTurnsAreUploadedAndHandTheGameOverUntilTheBattle()
	{
		MultiplayerManager mm = Connect();
		Account("anna");
		Account("bert");
		ChallengeAccepted("0");
		Click("sprBtnPlayGame");
		Assert.True(Until(() => Application.loadedLevelName == "MpPurchase"));
		EngineHost.Frame();
		Assert.Equal(PlayerSide.GERMAN, mm.PlayingScenario.GameState.OwnSide);

		Click("sprBtnPlay");
		Assert.True(Shown("winMessage"));
		Assert.False(mm.IsUploadingInstance);
		Click("sprMsgBtnClose");
		Click(SideBarTile("GE_TILE_PLATOON"));
		Click("sprBtnPlay");
		Assert.True(Until(() => Application.loadedLevelName == "PlayOnline"));
		Assert.Equal("anna", ServerGames().Single().TurnPlayer);
		Assert.Empty(EngineHost.Exceptions);

		OpenLobby("anna", "gridScrMyGames");
		Click("sprBtnPlayGame");
		Assert.True(Until(() => Application.loadedLevelName == "MpPurchase"));
		EngineHost.Frame();
		GameState bought = mm.PlayingScenario.GameState;
		Assert.Equal(PlayerSide.ALLIES, bought.OwnSide);
		Assert.True(bought.Armies[0].HasPurchased);
		Assert.Equal("GE_TILE_PLATOON", bought.Armies[0].RecruitmentTiles.Single().Name);
		Click(SideBarTile("US_TILE_PLATOON"));
		Click("sprBtnPlay");
		Assert.True(Until(() => Application.loadedLevelName == "PlayOnline"));
		Assert.Equal("bert", ServerGames().Single().TurnPlayer);
		Assert.Empty(EngineHost.Exceptions);

		OpenLobby("bert", "gridScrMyGames");
		Click("sprBtnPlayGame");
		Assert.True(Until(() => SMTransition.LastLoadedLevel == "FieldMain"));
		Assert.Equal(Phase.DEPLOY, mm.PlayingScenario.GameState.Phase);
		Assert.Equal(PlayerSide.GERMAN, mm.PlayingScenario.GameState.OwnSide);
		Assert.Equal(2, mm.PlayingScenario.GameState.Armies.Count(a => a.HasPurchased));
	}

	// The online version the service's config names (Parse) is checked on the main thread.
	static void OnlineVersion(int version)
	{
		ParseStore.Clear();
		var config = new ParseObject("Config");
		config["MPVersion"] = version;
		config.SaveAsync().Wait();
	}

	// A newer online version than the game's stops online play: the lobby shows the warning, and
	// closing it restarts the game from LevelZero.
	[Fact]
	public void AnOutdatedGameIsSentFromTheLobbyBackToTheStart()
	{
		Connect();
		OnlineVersion(CrashReporter.Version + 1);
		Account("anna");
		OpenLobbyEmpty("anna");
		new GameObject("ThreadManager").AddComponent<ThreadManager>();
		Assert.True(Until(() => Shown("winMessage")));
		Assert.Equal("A new version of the game is available. Please, upgrade it to play in Multiplayer mode.", Label("winMessage/lblMessage"));
		Assert.Equal(CrashReporter.Version + 1, PlayerPrefs.GetInt("lastMPVersion", 0));
		Click("sprMsgBtnClose");
		Assert.True(Until(() => Application.loadedLevelName == "LevelZero" || Application.loadedLevelName == "MainMenu", 5));
	}

	// Outside the lobby the switcher's manager asks for the games every ten seconds and keeps the
	// ones waiting for the player that the player has not opened yet.
	[Fact]
	public void OutsideTheLobbyTheSwitcherKeepsTheGamesWaitingForThePlayer()
	{
		Connect();
		OnlineVersion(CrashReporter.Version);
		Account("anna");
		Account("bert");
		ChallengeAccepted("0");
		OpenLobbyEmpty("anna");
		Click("sprBtnNewChallenge");
		Click("gridScrScenarios/1");
		Click("ToggleSide2");
		Click("sprBtnIssueChallenge");
		OpenLobby("bert", "gridScrChallenges");
		new GameObject("ThreadManager").AddComponent<ThreadManager>();
		Click("sprBtnChallenges");
		Click("sprBtnAcceptChallenge");
		Assert.True(Until(() => Cells("gridScrMyGames") == 2));
		Click("gridScrMyGames/1/sprBtnPlayGame");
		Assert.True(Until(() => Application.loadedLevelName == "MpPurchase"));
		Assert.True(Until(() => GameSwitcherManager.Manager.IsOutdated == false));

		EngineHost.RunSeconds(10);
		Assert.True(Until(() => GameSwitcherManager.Manager.games != null && GameSwitcherManager.Manager.games.Count == 1));
		Assert.Equal("Online: The House", GameSwitcherManager.Manager.games.Single().GameName);
	}

	// In the battle of an online game the chat button opens the chat panel with the game's chat
	// messages, and its close button hides it again.
	[Fact]
	public void InTheOnlineBattleTheChatButtonOpensTheChat()
	{
		Connect();
		Account("anna");
		Account("bert");
		ChallengeAccepted("1");
		Click("sprBtnPlayGame");
		Assert.True(Until(() => Application.loadedLevelName == "FieldMain"));
		EngineHost.RunSeconds(2);
		Click("btn_OK_MISSION");
		EngineHost.RunSeconds(2);
		Assert.False(Shown("lblMessages"));

		Click("btnChat");
		Assert.True(vChatWindow.IsShown);
		Assert.True(Shown("lblMessages"));
		Assert.Equal("", Label("Panel_Chat/lblMessages"));
		Click("Panel_Chat/btnClose");
		Assert.False(vChatWindow.IsShown);
		Assert.False(Shown("lblMessages"));
	}
}
