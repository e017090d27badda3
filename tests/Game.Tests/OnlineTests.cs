using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Parse;
using UnityEngine;
using Xunit;

// Online scores through Parse, and online play against the stand-in PBEM server through
// MultiplayerManager's own calls and events.
public class OnlineTests
{
	/// <summary>
	/// The upper bound on every wait in this file, in milliseconds.
	/// </summary>
	const int TimeoutMs = 10000;

	static MultiplayerManager Connect()
	{
		PbemServer.Reset();
		MultiplayerManager.Instance.BaseHref = PbemServer.Start();
		return MultiplayerManager.Instance;
	}

	// Register answers on the manager's own thread through OnFinishedRegister.
	static Auth Register(string login, string password)
	{
		// TrySetResult does not throw if a second answer arrives after the first has already
		// completed the task.
		var done = new TaskCompletionSource<Auth>();
		MultiplayerManager.OnFinishedRegisterEvent handler = (sender, auth) => done.TrySetResult(auth);
		// The handler is attached before Register is called, so a fast answer cannot be missed.
		// The finally block detaches it so handlers do not pile up on the singleton.
		MultiplayerManager.Instance.OnFinishedRegister += handler;
		try
		{
			MultiplayerManager.Instance.Register(new MainParams { login = login, password = password, email = login + "@example.org", serialNum = "new" });
			// Wait returns false on timeout, which fails the test before Result is read, so Result
			// never blocks.
			Assert.True(done.Task.Wait(TimeoutMs), "no answer to Register");
			return done.Task.Result;
		}
		finally { MultiplayerManager.Instance.OnFinishedRegister -= handler; }
	}

	// Authenticate (then the serial look-up) answers through OnFinishedAuthenticate.
	static SerialInformation LogIn(string login, string password)
	{
		var done = new TaskCompletionSource<SerialInformation>();
		MultiplayerManager.OnFinishedAuthenticateEvent handler = (sender, info) => done.TrySetResult(info);
		MultiplayerManager.Instance.OnFinishedAuthenticate += handler;
		try
		{
			MultiplayerManager.Instance.Authenticate(new MainParams { login = login, password = password, serialNum = "new" });
			Assert.True(done.Task.Wait(TimeoutMs), "no answer to Authenticate");
			return done.Task.Result;
		}
		finally { MultiplayerManager.Instance.OnFinishedAuthenticate -= handler; }
	}

	// GetGamesList and ListAllChallenges fill their result on the manager's thread.
	static T WaitFor<T>(Func<T> result) where T : class
	{
		// Polls every 10 ms until the result is non-null or TimeoutMs has passed. A null left
		// after the timeout fails at Assert.NotNull. Callers clear the property first so a stale
		// result is not taken.
		var clock = Stopwatch.StartNew();
		T value;
		while ((value = result()) == null && clock.ElapsedMilliseconds < TimeoutMs)
			Thread.Sleep(10);
		Assert.NotNull(value);
		return value;
	}

	// The skirmish wins of a logged-in player are signed up and uploaded by ScoreManager (its Parse
	// answers handled on the main thread by ThreadManager) and come back through LeaderboardHook's
	// own query and ranking count.
	[Fact]
	public void ScoresTheGameUploadsComeBackOnItsLeaderboard()
	{
		Play.Start("Leaderboard");
		ParseStore.Clear();
		LeaderboardHook hook = LeaderboardHook.FindWindow();
		EngineHost.RunFrames(1);
		// Two maps won with 3 and 2 points give the single uploaded score of 5 checked below.
		PanelQuickMenu.SetSkirmishWin(0, 0, 3);
		PanelQuickMenu.SetSkirmishWin(1, 0, 2);
		ScoreManager.Window.LoginLastId = "anna";
		ScoreManager.Window.SynchronizeCurrentUser();

		var clock = Stopwatch.StartNew();
		List<ParseObject> scores = null;
		// The query is sent again until it returns something, because the upload may not be
		// visible yet. The inner loop pumps frames until that query's callback has set scores.
		while ((scores == null || scores.Count == 0) && clock.ElapsedMilliseconds < TimeoutMs)
		{
			// Cleared before each query, so the inner loop waits for this query's answer and not
			// the previous one's.
			scores = null;
			hook.GetScores("Skirmish", found => scores = found);
			while (scores == null && clock.ElapsedMilliseconds < TimeoutMs)
				Frame();
		}
		Assert.NotNull(scores);
		ParseObject score = Assert.Single(scores);
		Assert.Equal("anna", score.Get<string>("username"));
		Assert.Equal(5, score.Get<int>("score"));

		hook.GetCurrentRanking("Skirmish", 4);
		// The same stopwatch bounds this wait, so both waits together share one 10-second budget.
		while (hook.Ranking == null && clock.ElapsedMilliseconds < TimeoutMs)
			Frame();
		Assert.Equal(1, hook.Ranking);
	}

	/// <summary>
	/// Runs one frame so main-thread work such as the Parse callbacks can run. The short sleep
	/// gives the background threads time to move.
	/// </summary>
	static void Frame()
	{
		EngineHost.RunFrames(1);
		Thread.Sleep(5);
	}

	[Fact]
	public void PlayersRegisterLogInAndTheAcceptedChallengeIsListedAsTheirGame()
	{
		MultiplayerManager mm = Connect();
		Assert.Equal(0, Register("anna", "pw-anna").ErrorCode);
		Assert.Equal(0, Register("bert", "pw-bert").ErrorCode);

		Assert.Equal(0, LogIn("anna", "pw-anna").ErrorCode);
		Assert.True(mm.IsAuthenticated);
		Assert.Equal("anna", mm.OwnName);
		Assert.True(mm.IssueChallenge(new IssueChallenge { GameName = "Hill 112", InitialTurnNum = 1, SidesNum = 2, PlayersNum = 2, ChallengerSide = 1, MiscData = "12$$$<Scenario />" }, "<Scenario />"));

		// Logging in as bert replaces anna's session on the shared manager, so OwnName changes.
		Assert.Equal(0, LogIn("bert", "pw-bert").ErrorCode);
		Assert.Equal("bert", mm.OwnName);
		mm.ListChallenges = null;
		mm.ListAllChallenges();
		ListChallenges challenge = WaitFor(() => mm.ListChallenges).result.Single();
		Assert.Equal("anna", challenge.ChallengerName);
		Assert.Equal("Hill 112", challenge.GameName);

		// Hands back the checksum the listing reported for the challenge's MiscData. PlayerNext
		// makes anna the turn player checked below.
		Assert.True(mm.AcceptChallenge(new AcceptChallenge { ChallengeID = challenge.ChallengeID, PlayerSide = 2, PlayerNext = "anna", PreviousMiscDataCRC32 = challenge.MiscDataCRC32, MiscData = "12$$$30$$$<Scenario />" }, null));
		mm.GamesLists = null;
		mm.GetGamesList();
		GamesList game = WaitFor(() => mm.GamesLists).result.Single();
		Assert.Equal("Hill 112", game.GameName);
		Assert.Equal("anna", game.TurnPlayer);
		Assert.Equal(new[] { "anna", "bert" }, game.Players.Select(p => p.Name).OrderBy(n => n));
		Assert.Equal("12$$$30$$$<Scenario />", game.MiscData);
	}

	// Refusals come back as error codes that the game turns into its own messages.
	[Fact]
	public void WrongPasswordTakenNameAndWrongChallengePasswordAreRefused()
	{
		MultiplayerManager mm = Connect();
		Assert.Equal(0, Register("anna", "pw-anna").ErrorCode);
		Auth taken = Register("anna", "other");
		Assert.Equal("This user name is already taken.", MultiplayerManager.GetServerMessageDescription(taken.ErrorCode));

		SerialInformation refused = LogIn("anna", "wrong");
		Assert.False(mm.IsAuthenticated);
		Assert.Equal("Wrong user name or password.", MultiplayerManager.GetServerMessageDescription(refused.ErrorCode));

		Assert.Equal(0, LogIn("anna", "pw-anna").ErrorCode);
		Assert.True(mm.IssueChallenge(new IssueChallenge { GameName = "Private", InitialTurnNum = 1, SidesNum = 2, PlayersNum = 2, ChallengerSide = 1, ChallengePassword = "secret", MiscData = "12$$$<Scenario />" }, "<Scenario />"));
		// bert registers only after anna's password-protected challenge exists, so the listing
		// holds just that one challenge.
		Assert.Equal(0, Register("bert", "pw-bert").ErrorCode);
		Assert.Equal(0, LogIn("bert", "pw-bert").ErrorCode);
		mm.ListChallenges = null;
		mm.ListAllChallenges();
		ListChallenges challenge = WaitFor(() => mm.ListChallenges).result.Single();
		Assert.False(mm.AcceptChallenge(new AcceptChallenge { ChallengeID = challenge.ChallengeID, PlayerSide = 2, PlayerNext = "anna", ChallengePassword = "guess", MiscData = "12$$$30$$$<Scenario />" }, null));
		// A refused accept reports its code in AcceptChallengeErrorCode rather than ErrorCode.
		Assert.Equal("Wrong challenge password.", MultiplayerManager.GetServerMessageDescription(mm.AcceptChallengeErrorCode));
	}

	// A challenge issued while the server cannot be reached is refused with an error code, not a crash.
	[Fact]
	public void AChallengeIssuedWhileTheServerIsUnreachableIsRefused()
	{
		MultiplayerManager mm = Connect();
		string server = mm.BaseHref;
		mm.BaseHref = "http://127.0.0.1:1/";
		try
		{
			Assert.False(mm.IssueChallenge(new IssueChallenge { GameName = "Hill 112", InitialTurnNum = 1, SidesNum = 2, PlayersNum = 2, ChallengerSide = 1, MiscData = "12$$$<Scenario />" }, "<Scenario />"));
			Assert.NotEqual(0, mm.ErrorCode);
		}
		finally { mm.BaseHref = server; }
	}

	// The store stand-in answers unpaid: a pack campaign stays to buy, also after the purchase the
	// store screen starts, while the base game's campaign is open; a pack the store has sold opens.
	[Fact]
	public void PackCampaignsStayLockedUntilTheStoreHasSoldThePack()
	{
		Campaign pack = XmlGameEntity.GetAllFromRepository<Campaign>(false, false).Single(c => c.Name == "USA_C01");
		Campaign baseGame = XmlGameEntity.GetAllFromRepository<Campaign>(false, false).Single(c => c.Name == "USA_C00");
		string id = XmlGameEntity.GetAllFromRepository<PurchaseItem>().Single(p => p.Code == pack.Pack).PurchaseId;

		// Starting a purchase alone leaves the pack locked.
		Unibiller.initiatePurchase(id);
		Assert.Equal(Campaign.CampaignState.BUY_TO_UNLOCK, pack.Status);
		Assert.Equal(Campaign.CampaignState.UNLOCKED, baseGame.Status);
		try
		{
			Unibiller.SetBoughtForTest(id, true);
			Assert.Equal(Campaign.CampaignState.UNLOCKED, pack.Status);
		}
		finally { Unibiller.SetBoughtForTest(id, false); }
	}
}
