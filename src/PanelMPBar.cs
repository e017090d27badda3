/*
 * Runs the multiplayer lobby screen, which has three tabbed panels: the player's running games,
 * open challenges, and a form for issuing a new challenge from the multiplayer scenarios. Calls to
 * MultiplayerManager only start a request. Replies arrive later as fields on the manager
 * (GamesLists, ListChallenges, DownloadedScenarioInstance, error codes). Update polls those
 * fields, clears each one so it is handled once, and rebuilds the grids of cells from it. Every
 * NGUI button and cell routes its click to Button_Click, which dispatches by object name or parent
 * name. A challenge's or game's MiscData joins ranking positions and scenario XML with "$$$", and
 * several methods depend on that layout.
 */
using UnityEngine;
using System.Linq;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Xml;
using Assets.Scripts.__GUI.__Windows.WinSkirmishEditor;

public class PanelMPBar : MonoBehaviour
{
	public GameObject PrefabGameCell;
	public GameObject PrefabChallengeCell;
    public GameObject PrefabScenarioCell;
	public GameObject PrefabMapPreviewer;
    public Color ColorSelected;
    public Color ColorUnselected;

	
	private UIButton sprBtnMyGames;
	private UIButton sprBtnChallenges;
	private UIButton sprBtnNewChallenge;
	private UIButton sprBtnBack;
    private UIButton sprBtnRefresh;
	
	private UIPanel panelMyGames;
	private UIPanel panelChallenges;
	private UIPanel panelNewChallenge;
	/// <summary>
	/// Parallel to buttons: the button at index i opens the panel at index i, and both Button_Click
	/// and ActivatePanel depend on that order.
	/// </summary>
	private UIPanel[] panels;
	private UIButton[] buttons;
	
	/// <summary>
	/// Resolved when the component is constructed, so the manager singleton must exist before this
	/// object loads.
	/// </summary>
	private MultiplayerManager multiplayerManager = MultiplayerManager.Instance;
	
	/// <summary>
	/// Holds the tint of the two side icons as read from the last cell built by either list
	/// rebuild. PaintChallengeCell uses it to restore unselected cells.
	/// </summary>
	private Color[] armyColors = new Color[2];
    /// <summary>
    /// Tint of the lock icon, read from the last challenge cell built and restored by
    /// PaintChallengeCell when a cell is deselected.
    /// </summary>
    private Color lockColor = new Color();

	/// <summary>
	/// The last received lists, kept so click handlers can find an entry from the ChallengeID
	/// stored in a cell's name.
	/// </summary>
	private MultiplayerManager.GamesListResult gamesList;
	private MultiplayerManager.ListChallengesResult challengesList;
	
	private GameObject gridScrMyGames;
	private GameObject gridScrScenarios;
	private GameObject gridScrChallenges;
	/// <summary>
	/// After UpdateScenarioList this is in ascending title order, and each scenario cell's name is
	/// its index in this list.
	/// </summary>
	private List<XmlNode> scenarioNodes = new List<XmlNode>();
    /// <summary>
    /// Either 1 or 2, set by the side toggles and sent as ChallengerSide when a challenge is
    /// issued.
    /// </summary>
    private int selectedSide = 1;

    /// <summary>
    /// Seconds without a games request before Update triggers an automatic Refresh.
    /// </summary>
    private static int UpdateInterval = 20;
    /// <summary>
    /// Time of the last games request. Both the 2-second throttle in Refresh and the 20-second auto
    /// refresh in Update measure from this value.
    /// </summary>
    private float lastGamesScheduledUpdateTime = 0;
    private float lastChallengesScheduledUpdateTime = 0;
    /// <summary>
    /// Set before this scene loads. "Challenges" or "NewChallenge" opens that tab, and any other
    /// value opens My Games. Start clears it so the next visit opens the default tab.
    /// </summary>
    public static string startingPanel;

    public GameObject winHelp;

    private bool isDownloadingChallenge;
    /// <summary>
    /// Name of the selected challenge cell, which is its ChallengeID as text. It is null when
    /// nothing is selected and is cleared on every panel switch.
    /// </summary>
    private string selectedChallenge;
    /// <summary>
    /// Same as selectedChallenge, but for cells in the games grid.
    /// </summary>
    private string selectedGame;
	
	// Use this for initialization
	void Start () {
		
		bool isChallengeMode = false;
		
		// The scene objects are resolved by name before the authentication check, so they must
		// exist in the scene even when the player is sent back.
		panelMyGames = GameObject.Find("panelMyGames").GetComponent<UIPanel>();
		sprBtnMyGames = GameObject.Find("sprBtnMyGames").GetComponent<UIButton>();
		panelChallenges = GameObject.Find("panelChallenges").GetComponent<UIPanel>();
		sprBtnChallenges = GameObject.Find("sprBtnChallenges").GetComponent<UIButton>();
		panelNewChallenge = GameObject.Find("panelNewChallenge").GetComponent<UIPanel>();
		sprBtnNewChallenge = GameObject.Find("sprBtnNewChallenge").GetComponent<UIButton>();
		sprBtnBack = GameObject.Find("sprBtnBack").GetComponent<UIButton>();
        sprBtnBack = GameObject.Find("sprBtnRefresh").GetComponent<UIButton>();

        buttons = new UIButton[] {sprBtnMyGames, sprBtnChallenges, sprBtnNewChallenge};
        panels = new UIPanel[] {panelMyGames, panelChallenges, panelNewChallenge};
		
		gridScrMyGames = GameObject.Find ("gridScrMyGames");
		gridScrScenarios = GameObject.Find ("gridScrScenarios");
		gridScrChallenges = GameObject.Find ("gridScrChallenges");		
		
		// Without an authenticated session no request is made and the player is returned to the
		// main menu.
		if (!multiplayerManager.IsAuthenticated)
		{
			SMSceneManager smSceneManager = GameEnvironment.Instance.SceneManager;
			smSceneManager.LoadLevel("MainMenu", "Transitions/SMBlindsTransition");
			return;
		}
		
		Refresh();

        // Built once here. The list appends to scenarioNodes without clearing it.
        UpdateScenarioList();
        if (startingPanel == "Challenges")
        {
            ActivatePanel(panelChallenges);
        }
        else if (startingPanel == "NewChallenge")
        {
            ActivatePanel(panelNewChallenge);
        }
        else
        {
            ActivatePanel(panelMyGames);
        }
        // Cleared after use so a later visit does not reopen the same tab.
        startingPanel = null;

        OpenWinHelp();
	}


    /// <summary>
    /// Shows the help window only the first time. Only the existence of the PlayerPrefs key is
    /// checked, so the stored "OK" value itself is never read.
    /// </summary>
    private void OpenWinHelp()
    {
        if (!PlayerPrefs.HasKey(Settings.GAME_SETTINGS_WINHELPPARAM_MP.ToString()))
        {
            winHelp.SetActive(true);
            vWindow_HelpMe winHelpScript = winHelp.GetComponent<vWindow_HelpMe>();
            if (winHelpScript != null)
            {
                winHelpScript.ShowWindow(true);
            }
            PlayerPrefs.SetString(Settings.GAME_SETTINGS_WINHELPPARAM_MP.ToString(), "OK");
        }
    }

    /// <summary>
    /// Counts list replies since the last Refresh. The refresh icon keeps spinning until the second
    /// reply arrives: Refresh sets it to 0, the first reply makes it 1 (1 &lt; 2, still spinning),
    /// and the second makes it 2 (the spin stops).
    /// </summary>
    private int infoFound = 0;


    /// <summary>
    /// Stamps the request time before sending. The reply is picked up later by Update from
    /// multiplayerManager.GamesLists.
    /// </summary>
    private void GetGamesList()
    {
        lastGamesScheduledUpdateTime = Time.time;
        multiplayerManager.GetGamesList();
    }

    /// <summary>
    /// Same pattern as GetGamesList. The reply appears in multiplayerManager.ListChallenges.
    /// </summary>
    private void ListAllChallenges()
    {
        lastChallengesScheduledUpdateTime = Time.time;
        multiplayerManager.ListAllChallenges();
    }

    /// <summary>
    /// Finds the refresh button by name on first use, then turns the TweenRotation on its "Texture"
    /// child on or off.
    /// </summary>
    private void SetRefreshRotation(bool mustRotate)
    {
        if (sprBtnRefresh == null)
        {
            sprBtnRefresh = GameObject.Find("sprBtnRefresh").GetComponent<UIButton>();
        }

        if (sprBtnRefresh != null)
        {
            sprBtnRefresh.transform.Find("Texture").GetComponent<TweenRotation>().enabled = mustRotate;
        }
    }
	
	/// <summary>
	/// Polls the manager once per frame. Each reply field is copied and then set to null so it is
	/// processed only once.
	/// </summary>
	void Update () {
		if (multiplayerManager.IsUploadedScenario)
		{
			multiplayerManager.IsUploadedScenario = false;
			Refresh();
		}
        
        // A non-zero code means the last accept request failed. It is reset to 0 after showing the
        // message so the dialog appears only once.
        if (multiplayerManager.AcceptChallengeErrorCode != 0)
        {
            WinMessage.Show(MultiplayerManager.GetServerMessageDescription(multiplayerManager.AcceptChallengeErrorCode), true, false, null, null, null, "Server Error", false);
            multiplayerManager.AcceptChallengeErrorCode = 0;
        }
		
		if (multiplayerManager.GamesLists != null)
		{
            // Either of the two replies advances infoFound, so the order of arrival does not
            // matter.
            SetRefreshRotation(++infoFound < 2);

            gamesList = multiplayerManager.GamesLists;
			multiplayerManager.GamesLists = null;

            // A reply with no list becomes an empty list, so the filtering, sorting and signature
            // code below never see null.
            if (gamesList.result == null)
            {
                gamesList.result = new List<GamesList>();
            }


            // Remove finished games that have been seen
            gamesList.result.RemoveAll(x => x.GameOver && x.Players.Any(y => y.Viewed && y.Name == multiplayerManager.MainParams.login));
            

            // Orders the games as follows: finished games first (true sorts before false because y
            // is compared with x), then games where it is the local player's turn, then the latest
            // LastTurnDate first. Example: two unfinished games where it is our turn, dated Monday
            // and Tuesday, list Tuesday first.
            gamesList.result.Sort((x,y) =>
                {
                    int c = y.GameOver.CompareTo(x.GameOver);
                    if (c != 0) return c;
                    c = (y.TurnPlayer == multiplayerManager.MainParams.login).CompareTo(x.TurnPlayer == multiplayerManager.MainParams.login);
                    if (c != 0) return c;
                    c = y.LastTurnDate.CompareTo(x.LastTurnDate);
                    return c;
                }
            );
			
			UpdateGamesList(gamesList);
		}
		
		if (multiplayerManager.ListChallenges != null)
		{
			SetRefreshRotation(++infoFound < 2);

			challengesList = multiplayerManager.ListChallenges;
			multiplayerManager.ListChallenges = null;
			
			if (challengesList.result == null)
			{
				challengesList.result = new List<ListChallenges>();
			}
			
			// Orders the challenges as follows: challenges issued by other players come before our
			// own (false sorts before true here), then public before private, then the newest
			// IssueDate first.
			challengesList.result.Sort((x,y) =>
				{
					int c = (x.ChallengerName == multiplayerManager.MainParams.login).CompareTo(y.ChallengerName == multiplayerManager.MainParams.login);
					if (c != 0) return c;
					c = x.Private.CompareTo(y.Private);
					if (c != 0) return c;
					c = y.IssueDate.CompareTo(x.IssueDate);
					return c;
				}
			);
			
			UpdateChallengesList(challengesList);
		}
		
		// Set after the download started by sprBtnPlayGame completes. The scenario becomes the
		// playing scenario and the matching game scene is loaded.
		if (multiplayerManager.DownloadedScenarioInstance != null)
		{
			WinMessage.Show("Preparing the battlefield...", false, true, null, null, null, "Please Wait", false);
			
			string downloadedScenario = multiplayerManager.DownloadedScenarioInstance;
			multiplayerManager.DownloadedScenarioInstance = null;
			
			Scenario s = new Scenario();
			s.LoadFromXml(downloadedScenario);
			// TurnSide is 1-based while PlayerSide is indexed from 0. For example, TurnSide 2
			// becomes PlayerSide 1. The game was opened because it was our turn, so the turn side
			// is our side.
			s.GameState.OwnSide = (PlayerSide?)(multiplayerManager.PlayingGamesList.TurnSide - 1);
			multiplayerManager.PlayingScenario = s;
			
			SMSceneManager sceneManager = GameEnvironment.Instance.SceneManager;
			if (s.GameState.Phase == Phase.PURCHASE)
			{
				sceneManager.LoadLevel("MpPurchase", "Transitions/SMFadeTransition");
			}
			else
			{
                sceneManager.LoadLevel("FieldMain", "Transitions/SMFadeTransition");
			}
		}

        // Automatic refresh once 20 seconds have passed since the last games request.
        if (Time.time - lastGamesScheduledUpdateTime > UpdateInterval)
        {
            Refresh();
        }
	}

    /// <summary>
    /// Ignored if a games request went out less than 2 seconds ago. ActivatePanel and several
    /// handlers call it, and this keeps bursts of calls from sending duplicate requests. Both lists
    /// are always requested together.
    /// </summary>
    public void Refresh()
    {
        if (Time.time - lastGamesScheduledUpdateTime > 2)
        {
            infoFound = 0;
            SetRefreshRotation(true);
            GetGamesList();
            ListAllChallenges();
        }
    }
	
	/// <summary>
	/// Shared click handler for the tabs, the toggles, every cell and the buttons inside cells. The
	/// checks are not exclusive, so one click can match a name check and a parent check. All clicks
	/// are ignored while a message window is open.
	/// </summary>
	public void Button_Click()
	{

        if (WinMessage.IsShown())
        {
            return;
        }

		GameObject clickedObject = UIButton.current.gameObject;
		
		if (clickedObject.name == "sprBtnBack")
		{
			SMSceneManager smSceneManager = GameEnvironment.Instance.SceneManager;
			smSceneManager.LoadLevel("MainMenu", "Transitions/SMBlindsTransition");
			return;
		}
		if (clickedObject.name == "ToggleSide1")
		{
			selectedSide = 1;
		}
		if (clickedObject.name == "ToggleSide2")
		{
			selectedSide = 2;
		}
		if (clickedObject.name == "sprBtnAcceptChallenge")
		{
			// Buttons inside a cell are children of that cell, and the cell's name is the
			// ChallengeID, so the parent's name identifies the challenge.
			int challengeId = Int32.Parse(clickedObject.transform.parent.name);
			ListChallenges challenge = challengesList.result.Find(x => x.ChallengeID == challengeId);
			
			if (challenge.Private)
			{
                // For a private challenge, the password is taken from the message window's input
                // field when the player confirms.
                WinMessage.Show(string.Empty, true, false, null, "Password", () =>
                        {
                            AcceptChallenge(challenge, WinMessage.FindWindow().InputValue);
                            WinMessage.Hide();
                        },
                    "Accept Challenge");
				
			}
			else
			{
				AcceptChallenge(challenge, null);
			}			
		}
		if (clickedObject.name == "sprBtnCancelChallenge")
		{
			int challengeId = Int32.Parse(clickedObject.transform.parent.name);
			ListChallenges challenge = challengesList.result.Find(x => x.ChallengeID == challengeId);
			WinMessage.Show("Do you really want to cancel this challenge?", true, false, null, null,
				() => {
					WinMessage.Hide();
					CancelChallenge(challenge);
				},
				"Confirm"
			);
		}
		if (clickedObject.name == "sprBtnResignGame")
		{
			int challengeId = Int32.Parse(clickedObject.transform.parent.name);
			GamesList game = gamesList.result.Find(x => x.ChallengeID == challengeId);
			WinMessage.Show("Do you really want to resign this game? You will lose!", true, false, null, null,
				() => {
					WinMessage.Hide();
					ResignGame(game);
				},
				"Confirm"
			);
		}
		if (clickedObject.name == "sprBtnPlayGame")
		{
            // Only starts the download. Update finishes the job when DownloadedScenarioInstance is
            // filled.
            WinMessage.Show("Downloading the game...", false, true, null, null, null, "Please Wait");
			
			int challengeId = Int32.Parse(clickedObject.transform.parent.name);
			GamesList game = gamesList.result.Find(x => x.ChallengeID == challengeId);
			// Stored so Update can work out OwnSide from this game's TurnSide once the download
			// arrives.
			multiplayerManager.PlayingGamesList = game;
			multiplayerManager.DownloadScenarioInstance(new DownloadInstance {
				InstanceID = game.InstanceID
			});
		}
		
		// Tabs behaviour
		for (int i = 0; i < buttons.Length; i++)
		{
			bool thisButtonClicked = buttons[i].name == clickedObject.name;
			if (thisButtonClicked)
			{
				ActivatePanel(panels[i]);
			}
		}
        if (clickedObject.name == "sprBtnIssueChallenge")
        {
            IssueNewChallenge();
        }
		
		if (clickedObject.name == "sprBtnRefresh")
		{
			Refresh();
		}
		
		// A click on a cell itself, rather than a button inside it, has the grid as its parent and
		// selects the cell for preview.
		if (clickedObject.transform.parent.name == "gridScrChallenges")
		{
			SelectChallenge(clickedObject.GetComponent<UISprite>());
		}

        if (clickedObject.name == "sprBtnHelp" && winHelp != null)
        {
            vWindow_HelpMe winHelpScript = winHelp.GetComponent<vWindow_HelpMe>();
            if (winHelpScript != null)
            {
                winHelpScript.ShowWindow(true);
            }
        }

        Debug.Log("Pressed button with parent " + clickedObject.transform.parent.name);
        if (clickedObject.transform.parent.name == "gridScrMyGames")
        {
            SelectGame(clickedObject.GetComponent<UISprite>());
        }
        
	}

    /// <summary>
    /// Builds a challenge from the selected scenario. The server receives the full scenario XML,
    /// and MiscData carries a reduced copy used for previews and for accepting.
    /// </summary>
    public void IssueNewChallenge()
    {
        UIInput txtChallengePassword = GameObject.Find("txtChallengePassword").GetComponent<UIInput>();
        string password = txtChallengePassword.value;
        // An empty password makes a public challenge. A non-empty one must be at least 4
        // characters, or the challenge is not sent.
        if (!string.IsNullOrEmpty(password))
        {
            if (password.Length < 4)
            {
                WinMessage.Show(LabelTranslator.Translate("__InvalidChallengePassword"), true, false,
                    null, null, null, "Heroes of Normandie");
                return;
            }
        }
        txtChallengePassword.value = string.Empty;

        Scenario fullScenario = new Scenario();
        fullScenario.LoadFromXml(scenarioNodes[selectedScenario], null, true, false);
        // The reduced copy keeps the title, description, state id, phase, turn side, map, and each
        // army's id, points and required packs. That is enough for PreviewScenario and for the
        // pack check in AcceptChallenge.
        Scenario smallerScenario = new Scenario
        {
            Title = fullScenario.Title,
            Descr = fullScenario.Descr
        };
        smallerScenario.AddChild(new GameState { Id = fullScenario.GameState.Id });
        smallerScenario.GameState.Phase = fullScenario.GameState.Phase;
        smallerScenario.GameState.TurnSide = fullScenario.GameState.TurnSide;
        smallerScenario.GameState.AddChild(new Map { Id = fullScenario.GameState.Map.Id });

        smallerScenario.GameState.Map.LoadFromXml(fullScenario.GameState.Map.ToXmlString());

        // Copies two armies, at indices 0 and 1, which matches SidesNum = 2 below.
        for (int i = 0; i < 2; i++)
        {
            smallerScenario.GameState.Armies[i].Id = fullScenario.GameState.Armies[i].Id;
            smallerScenario.GameState.Armies[i].Points = fullScenario.GameState.Armies[i].Points;
            smallerScenario.GameState.Armies[i].RequiredPacks = fullScenario.GameState.Armies[i].GetRequiredPacks().ToArray();
        }

        IssueChallenge issueChallenge = new IssueChallenge
        {
            InitialTurnNum = 1,
            GameName = smallerScenario.Title,
            SidesNum = 2,
            ChallengerSide = selectedSide,
            PlayersNum = 2,
            ChallengePassword = password
        };

        // MiscData takes the form "rank$$$xml". For example, a ranking of 12 gives "12$$$<scenario
        // xml>". UpdateChallengesList reads part 0 as the challenger's ranking.
        string xmlScenario = CampaignManager.Instance.PlayerRanking.Rank + "$$$" + smallerScenario.ToXmlString();
        issueChallenge.MiscData = xmlScenario;

        multiplayerManager.IssueChallenge(issueChallenge, fullScenario.ToXmlString());
        ActivatePanel(panelChallenges);
        // These calls go straight to the manager, so they skip the 2-second throttle in Refresh.
        multiplayerManager.GetGamesList();
        multiplayerManager.ListAllChallenges();
    }

    /// <summary>
    /// Removes the game from the local list and rebuilds the grid first, so the game disappears at
    /// once. It then downloads the game with a blocking server call, applies a resign end-turn
    /// action and uploads the result as a finished game.
    /// </summary>
    public void ResignGame(GamesList game)
    {
        // Before uploading the new game, we remove the old one from the games list, since it is viewed this way
        GamesList gameToDelete = gamesList.result.Find(x => x.ChallengeID == game.ChallengeID);
        gamesList.result.Remove(gameToDelete);
        UpdateGamesList(gamesList);
        

        // Download game
        string downloadedScenario = multiplayerManager.CallServerFunction(ServerFunction.DownloadInstance, new DownloadInstance { InstanceID = game.InstanceID });
        Scenario scenario = new Scenario();
        scenario.LoadFromXml(downloadedScenario);
        // Queued actions are replayed and the queue is emptied before the resign action, so the
        // uploaded state contains the resign as the latest action.
        scenario.GameState.ActionsQueue.DoActions(false);
        scenario.GameState.ActionsQueue.RemoveAll();
        scenario.GameState.OwnSide = (PlayerSide?)(gameToDelete.TurnSide - 1);
        scenario.GameState.DoBackup();
        // Resign
        EndTurnAction action = new EndTurnAction(scenario.GameState) { HasResigned = true };
        action.DoAction(true);
        // Upload again
        Debug.Log ("SCENARIO: " + scenario.ToXmlString());
        // The opponent is the first player whose name differs from the login. They become both the
        // next player and the winning side.
        multiplayerManager.UploadScenarioInstance(new UploadInstanceGETParameters
        {
            GameOver = 1,
            InstanceID = game.InstanceID,
            TurnNum = game.TurnNum,
            PlayerNext = game.Players.Find(x => x.Name != multiplayerManager.MainParams.login).Name,
            WinningSide = game.Players.Find(x => x.Name != multiplayerManager.MainParams.login).Side
        },
            scenario
        );
    }

    public void AcceptChallenge(ListChallenges challenge, string password = null)
    {
        Scenario scenario = new Scenario();
        // The challenge's MiscData takes the form "rank$$$xml", so part 1 is the reduced scenario
        // XML.
        string fullChallengeXml = challenge.MiscData.Split(new string[] { "$$$" }, StringSplitOptions.None)[1];
        scenario.LoadFromXml(fullChallengeXml);
        scenario.ShouldReferenceSrc = false; //don't mess with the original xml repository, we are creating a game instance 
        // Side is 1-based, so subtracting 1 gives the army index of the other player.
        int opponentSideIndex = challenge.Players.Find(x => x.Name != multiplayerManager.MainParams.login).Side - 1;
        
        // If GetPacksToUnlock returns any pack codes for that army, acceptance stops at the
        // purchase prompt below.
        int[] requiredPacks = scenario.GetPacksToUnlock(scenario.GameState.Armies[opponentSideIndex].RequiredPacks);
        string upstreamMiscData = challenge.MiscData.Split(new string[] { "$$$" }, StringSplitOptions.None)[0];

        string myRanking = CampaignManager.Instance.PlayerRanking.Rank.ToString();
        // Orders the rankings by side, so the side-1 player's ranking comes first. For example,
        // with the challenger ranked 12 on side 1 and ourselves ranked 30, the result is
        // "12$$$30$$$xml". With the challenger on side 2 it is "30$$$12$$$xml". The XML is
        // appended last, where GetScenarioFromMiscData looks for it.
        string finalMiscData = opponentSideIndex == 0 ? upstreamMiscData + "$$$" + myRanking : myRanking + "$$$" + upstreamMiscData;
        finalMiscData += "$$$" + fullChallengeXml;
        if (requiredPacks.Length > 0)
        {
            // Matches pack codes to purchase items so the message can list their names. Confirming
            // the message opens the store for the first required pack only.
            List<PurchaseItem> requiredPurchaseItems = XmlGameEntity.GetAllFromRepository<PurchaseItem>(true, false);
            requiredPurchaseItems = requiredPurchaseItems.Where(x => Array.IndexOf(requiredPacks, x.Code) != -1).ToList();
            WinMessage.Show("To play this game you need to buy the following pack(s):"
                + string.Join(", ", requiredPurchaseItems.Select(x => x.Name).ToArray()) + ".",
                true, false, null, null, () => {
                    PanelStore.LoadSceneForPurchaseItem(requiredPacks[0]);
				}, "Heroes of Normandie");

			return;
        }


        PlayerSide ourSide = scenario.GameState.TurnSide;
        // ourSide + 1 converts the turn side to the 1-based Side. If Players[0] holds the starting
        // turn they are named as next player, and otherwise the local login is.
        string opponentName = (challenge.Players[0].Side == (int)ourSide + 1 ? challenge.Players[0].Name : multiplayerManager.MainParams.login);
        multiplayerManager.AcceptChallenge(new AcceptChallenge
        {
            ChallengeID = challenge.ChallengeID,
            PlayerSide = (challenge.Players[0].Side == 1 ? 2 : 1),
            PlayerNext = opponentName,
            PreviousMiscDataCRC32 = challenge.MiscDataCRC32,
            ChallengePassword = password,
            MiscData = finalMiscData
        },
        null);

        GetGamesList();
        ActivatePanel(panelMyGames);
    }

    /// <summary>
    /// Removes the cell locally before the blocking server call, so the list updates at once. The
    /// final Refresh may be skipped by the 2-second throttle.
    /// </summary>
    public void CancelChallenge(ListChallenges challenge)
    {
        ListChallenges challengeToDelete = challengesList.result.Find(x => x.ChallengeID == challenge.ChallengeID);
        challengesList.result.Remove(challengeToDelete);
        UpdateChallengesList(challengesList);

        multiplayerManager.CallServerFunction(ServerFunction.CancelChallenge, new CancelChallengeGETParameters<int>(challenge.ChallengeID));
        Refresh();
    }

	
	/// <summary>
	/// Shows only the matching panel, compared by name, and checks its tab toggle. It then resets
	/// the grids, clears any selection and preview, and re-renders both lists. The New Challenge
	/// panel also gets the "Challenge" preview texts.
	/// </summary>
	public void ActivatePanel(UIPanel panelToActivate)
	{

        // Runs first. Because it is throttled, switching tabs quickly does not resend the
        // requests.
        Refresh();
		
		for (int i = 0; i < panels.Length; i++)
		{			
			// Show panel
			bool thisPanelActivated = panels[i].name == panelToActivate.name;			
			panels[i].gameObject.SetActive(thisPanelActivated);
			
			// Select button
			if(thisPanelActivated)
			{
				buttons[i].GetComponent<UIToggle>().value = true;
			}
		}

        gridScrMyGames.GetComponent<UIGrid>().repositionNow = true;
        gridScrMyGames.transform.parent.GetComponent<UIScrollView>().ResetPosition();
        gridScrChallenges.GetComponent<UIGrid>().repositionNow = true;
        gridScrChallenges.transform.parent.GetComponent<UIScrollView>().ResetPosition();
        

        gridScrScenarios.GetComponent<UIGrid>().repositionNow = true;
        gridScrScenarios.transform.parent.GetComponent<UIScrollView>().ResetPosition();


        selectedChallenge = null;
        selectedGame = null;
        string panelType = (panelToActivate == panelMyGames ? "Game" : "Challenge");
        GameObject.Find("lblPreviewScenarioTitle").GetComponent<UILabel>().text = panelType + " Preview";
        GameObject.Find("lblPreviewMainText").GetComponent<UILabel>().text = "Select a " + panelType + " to preview it.";
        GameObject previewerContainer = GameObject.Find("MapPreviewerContainer");
        // Removes the previous map preview so no stale map shows while nothing is selected.
        if (previewerContainer.transform.childCount > 0)
        {
            Transform child = previewerContainer.transform.GetChild(0);
            child.name = "__todelete__";
            DestroyImmediate(child.gameObject);
        }
		
		// The update methods return early when the list's signature is unchanged, so these calls
		// only rebuild when the data differs from what is displayed.
		if (challengesList != null && challengesList.result != null)
		{
			UpdateChallengesList(challengesList);
		}
		
		if (gamesList != null && gamesList.result != null)
		{
			UpdateGamesList(gamesList);
		}

        // Army points stay hidden until a scenario, challenge or game is selected.
        GameObject armyPointsContainer = GameObject.Find("armyPoints");
        if (armyPointsContainer != null)
        {
            armyPointsContainer.GetComponent<UIWidget>().alpha = 0;
        }
	}

    /// <summary>
    /// Loads the scenarios whose ISMULTIPLAYER attribute is 'TRUE' and sorts them by descending
    /// TITLE. Cells are created in that order and named with an index counting down, and then the
    /// list is reversed. Example with titles A, B and C: the sort gives C, B, A; the cells are
    /// named C "2", B "1", A "0"; reversing gives A, B, C, so each cell's name is its index in
    /// scenarioNodes.
    /// </summary>
    public void UpdateScenarioList()
    {
        XmlNodeList xmlElementCollection = XmlGameEntity.GetXmlRepository<Scenario>().SelectNodes("//SCENARIO[@ISMULTIPLAYER='TRUE']");
        foreach (XmlNode node in xmlElementCollection)
        {
            scenarioNodes.Add(node);
        }

        scenarioNodes.Sort((x, y) =>
        {
            return y.Attributes["TITLE"].Value.CompareTo(x.Attributes["TITLE"].Value);
        });

        int i = scenarioNodes.Count;
        foreach (XmlNode node in scenarioNodes)
        {
            --i;
            GameObject child = NGUITools.AddChild(gridScrScenarios.gameObject, PrefabScenarioCell);
            UIWidget scenarioCell = child.GetComponent<UIWidget>();

            EventDelegate onScenarioClick = new EventDelegate(this, "OnSelectedScenario");
            scenarioCell.GetComponent<UIButton>().onClick.Add(onScenarioClick);

            UILabel label = scenarioCell.transform.Find("lblTitle").GetComponent<UILabel>();
            label.text = node.Attributes["TITLE"].Value;
            scenarioCell.name = i.ToString();

            scenarioCell.ResizeCollider();
        }
        scenarioNodes.Reverse();

        gridScrScenarios.GetComponent<UIGrid>().repositionNow = true;
        gridScrScenarios.transform.parent.GetComponent<UIScrollView>().ResetPosition();

        // After the reverse, index 0 is the lowest title, and it is preselected.
        SelectScenario(0);
    }

    /// <summary>
    /// The cell's name is its index in scenarioNodes, set in UpdateScenarioList.
    /// </summary>
    public void OnSelectedScenario()
    {
        GameObject go = UIButton.current.gameObject;
        SelectScenario(Int32.Parse(go.name));
    }

    /// <summary>
    /// Sets the index that IssueNewChallenge reads and previews the full scenario from its XML
    /// node.
    /// </summary>
    private void SelectScenario(int i)
    {
        selectedScenario = i;

        XmlNode node = scenarioNodes[selectedScenario];

        GameObject.Find("armyPoints").GetComponent<UIWidget>().alpha = 1;
        Scenario s = new Scenario();
        s.LoadFromXml(node, null, true, false);
        this.PreviewScenario(s);
    }

    private int selectedScenario = 0;
    /// <summary>
    /// A join of an empty list gives an empty string, which differs from this placeholder, so the
    /// first reply is always rendered even when it is empty.
    /// </summary>
    private string oldChallengesString = "[NO CHALLENGES]";
    private string oldGamesString = "[NO GAMES]";

	/// <summary>
	/// The signature is the comma-joined ChallengeIDs in sorted order. Only a change in the set or
	/// order of IDs rebuilds the cells, and changes to other fields alone are not redrawn.
	/// </summary>
	public void UpdateChallengesList(MultiplayerManager.ListChallengesResult challengesList)
    {
        string newChallengesString = string.Join(",", challengesList.result.Select(x => x.ChallengeID.ToString()).ToArray());
        if (oldChallengesString == newChallengesString)
        {
			return;
        }
        oldChallengesString = newChallengesString;

        List<ListChallenges> resultArray = challengesList.result;

		// Old cells are collected into a list first and then destroyed, rather than destroyed
		// while iterating over the transform.
		List<GameObject> children = new List<GameObject>();
		foreach (Transform child in gridScrChallenges.transform)
            children.Add(child.gameObject);
		
		children.ForEach(child => Destroy(child));
		
		foreach (ListChallenges challenge in resultArray)
		{
			GameObject child = NGUITools.AddChild(gridScrChallenges.gameObject, PrefabChallengeCell);
			UIWidget challengeCell = child.GetComponent<UIWidget>();
			challengeCell.name = "" + challenge.ChallengeID;

			// Another player's challenge shows Accept, and our own shows Cancel. The two buttons
			// are never both active.
			bool mustAccept = challenge.ChallengerName != multiplayerManager.MainParams.login;
			
			UILabel lblTitle = challengeCell.transform.Find("sprTitle/lblTitle").GetComponent<UILabel>();
			lblTitle.text = challenge.GameName;

			UILabel lblTurn = challengeCell.transform.Find("lblTurn").GetComponent<UILabel>();
			lblTurn.text = "Turn " + challenge.InitialTurnNum;

			// Only the icon whose number equals Players[0].Side is active. The tints of both icons
			// are captured for PaintChallengeCell.
			for(int i = 1; i <= 2; i++)
            {
                GameObject goSprIconTurnSide = challengeCell.transform.Find("sprIconTurnSide" + i ).gameObject;
                goSprIconTurnSide.SetActive(challenge.Players[0].Side == i);
                armyColors[i-1] = goSprIconTurnSide.GetComponent<UISprite>().color;
			}

            // One delegate serves the cell and both buttons. Button_Click tells them apart by name
            // or by the cell grid parent.
            EventDelegate onChallengeClick = new EventDelegate(this, "Button_Click");
            challengeCell.GetComponent<UIButton>().onClick.Add(onChallengeClick);

			Transform sprBtnAcceptChallenge = challengeCell.transform.Find("sprBtnAcceptChallenge");
			sprBtnAcceptChallenge.GetComponent<UIButton>().onClick.Add(onChallengeClick);
			sprBtnAcceptChallenge.gameObject.SetActive(mustAccept);

			Transform sprBtnCancelChallenge = challengeCell.transform.Find("sprBtnCancelChallenge");
			sprBtnCancelChallenge.GetComponent<UIButton>().onClick.Add(onChallengeClick);
			sprBtnCancelChallenge.gameObject.SetActive(!mustAccept);
			
			// The lock icon is the first child of each button and is shown only on private
			// challenges.
			lockColor = sprBtnAcceptChallenge.transform.GetChild(0).GetComponent<UITexture>().color;
			sprBtnAcceptChallenge.transform.GetChild(0).gameObject.SetActive(challenge.Private);
			sprBtnCancelChallenge.transform.GetChild(0).gameObject.SetActive(challenge.Private);

			UILabel lblOpponent = challengeCell.transform.Find("lblOpponent").GetComponent<UILabel>();
			lblOpponent.text = challenge.Players[0].Name;
			
			// Part 0 of MiscData is the challenger's ranking position, written by
			// IssueNewChallenge.
			int challengerRankingPosition = Int32.Parse(challenge.MiscData.Split(new string[] { "$$$" }, StringSplitOptions.None)[0]);
			UITexture texIcon = challengeCell.transform.Find("texIcon").GetComponent<UITexture>();
			texIcon.mainTexture = Ranking.GetRanking(challengerRankingPosition).Texture;
            
            PaintChallengeCell(challengeCell.GetComponent<UISprite>());
        }

        gridScrChallenges.GetComponent<UIGrid>().repositionNow = true;
        gridScrChallenges.transform.parent.GetComponent<UIScrollView>().ResetPosition();

	}
	
	/// <summary>
	/// Looks up the selected cell by name in the grid. It returns null if there is no selection or
	/// if a rebuild has removed that cell.
	/// </summary>
	public UISprite selectedChallengeCell
	{
		get
		{
			if(selectedChallenge == null) { return null; }
			Transform cell = gridScrChallenges.transform.FindChild (selectedChallenge);
			return cell != null ? cell.GetComponent<UISprite>() : null;
		}
	}

    public UISprite selectedGameCell
    {
        get
        {
            if (selectedGame == null) { return null; }
            Transform cell = gridScrMyGames.transform.FindChild(selectedGame);
            return cell != null ? cell.GetComponent<UISprite>() : null;
        }
    }
	
	/// <summary>
	/// Reads the old selected cell before changing selectedChallenge, so the old cell can be
	/// repainted as unselected.
	/// </summary>
	public void SelectChallenge(UISprite challengeCell)
	{
        Debug.Log("Selecting Challenge " + challengeCell.gameObject.name);
        UISprite oldSelectedChallengeCell = selectedChallengeCell;
        selectedChallenge = challengeCell.gameObject.name;

        if (oldSelectedChallengeCell != null)
        {
            PaintChallengeCell(oldSelectedChallengeCell);
        }

		if (challengeCell != null)
        {
            PaintChallengeCell(challengeCell);
            GameObject.Find("armyPoints").GetComponent<UIWidget>().alpha = 1;

            if (challengesList != null && challengesList.result != null)
			{
				// The cell name is the ChallengeID as text. The preview uses the reduced scenario
				// stored in MiscData.
				ListChallenges item = challengesList.result.Find(x => x.ChallengeID.ToString() == challengeCell.name);
				Scenario s = GetScenarioFromMiscData(item.MiscData);
				if (s != null)
				{
					PreviewScenario(s);
				}
			}			
        }

	}

    /// <summary>
    /// Same as SelectChallenge, for game cells. It finds the game by the ChallengeID in the cell
    /// name.
    /// </summary>
    public void SelectGame(UISprite gameCell)
    {
        Debug.Log("Selecting Game " + gameCell.gameObject.name);
        UISprite oldSelectedGameCell = selectedGameCell;
        selectedGame = gameCell.gameObject.name;

        if (oldSelectedGameCell != null)
        {
            PaintGameCell(oldSelectedGameCell);
        }

        if (gameCell != null)
        {
            PaintGameCell(gameCell);
            GameObject.Find("armyPoints").GetComponent<UIWidget>().alpha = 1;

            if (gamesList != null && gamesList.result != null)
            {
                GamesList item = gamesList.result.Find(x => x.ChallengeID.ToString() == gameCell.name);
                Scenario s = GetScenarioFromMiscData(item.MiscData);
                if (s != null)
                {
                    PreviewScenario(s);
                }
            }
        }

    }

    /// <summary>
    /// Fills the preview labels and camera from the scenario, and replaces any existing map preview
    /// with a new MapPreviewer instance. The title falls back to Name when Title is null.
    /// </summary>
    public void PreviewScenario(Scenario scenario)
    {
        GameObject.Find("lblPreviewScenarioTitle").GetComponent<UILabel>().text = (scenario.Title ?? scenario.Name);
        GameObject.Find("lblPreviewMainText").GetComponent<UILabel>().text = scenario.Descr;

        foreach (Army army in scenario.GameState.Armies)
        {
            // Each army writes to the label whose number is its PlayerSide value. The format
            // "#,##0" turns 1500 into "1,500".
            GameObject.Find("lblArmyPoints" + (int) army.PlayerSide).GetComponent<UILabel>().text = army.Points.ToString("#,##0");
        }

        Map map = scenario.GameState.Map;
        // Integer division. For example, a 28 by 20 map gives 28 / 7 = 4, so the camera z becomes
        // -(5 + 40) = -45.
        int distFromCenter = Mathf.Max(map.Width, map.Height) / 7;

        Transform camera = GameObject.Find("PreviewerCamera").transform;
        camera.position = new Vector3(camera.position.x, camera.position.y, -(5 + distFromCenter * 10));

        GameObject previewerContainer = GameObject.Find("MapPreviewerContainer");
        if (previewerContainer.transform.childCount > 0)
        {
            Transform child = previewerContainer.transform.GetChild(0);
            child.name = "__todelete__";
            DestroyImmediate(child.gameObject);
        }

        GameObject goMapPreviewer = Instantiate(PrefabMapPreviewer) as GameObject;
        goMapPreviewer.transform.parent = previewerContainer.transform;
        goMapPreviewer.transform.localRotation = new Quaternion();
        MapPreviewer mapPreviewer = goMapPreviewer.GetComponent<MapPreviewer>();
        mapPreviewer.LoadScenario(scenario.GameState.Map);
        // Offsets the previewer by the map size. The same 28 by 20 map is placed at (-21, 13, 0).
        goMapPreviewer.transform.position = new Vector3(-(map.Width - 7), map.Height - 7, 0);
        mapPreviewer.ShowBuildings();
    }

    /// <summary>
    /// Takes the last "$$$" part as the scenario XML. This works both for challenges ("rank$$$xml")
    /// and for accepted games ("rank$$$rank$$$xml"). It returns null if there is no separator.
    /// </summary>
    public Scenario GetScenarioFromMiscData(string miscData)
    {
        string[] miscDataArray = miscData.Split(new string[] { "$$$" }, StringSplitOptions.None);
        if (miscDataArray.Length < 2)
        {
            return null;
        }
        Scenario scenarioPreview = new Scenario();
        scenarioPreview.LoadFromXml(miscDataArray[miscDataArray.Length - 1]);
        return scenarioPreview;
    }

	/// <summary>
	/// For a selected cell, the highlight is shown, the icons turn white and the labels become
	/// white with a black outline. Otherwise, the captured icon and lock tints return and the
	/// labels become black with a white outline. Only labels that are direct children of the cell
	/// are changed.
	/// </summary>
	public void PaintChallengeCell(UISprite challengeCell)
    {
		bool isSelected = selectedChallenge == challengeCell.gameObject.name;
		
		GameObject sprSelected = challengeCell.transform.Find("sprSelected").gameObject;
		sprSelected.SetActive(isSelected);
		
		UILabel[] labels = challengeCell.GetComponentsInChildren<UILabel>();

		challengeCell.transform.Find("sprIconTurnSide1").GetComponent<UISprite>().color = (isSelected ? Color.white : armyColors[0]);
		challengeCell.transform.Find("sprIconTurnSide2").GetComponent<UISprite>().color = (isSelected ? Color.white : armyColors[1]);
		
		// Lock icon color - "sprBtnAcceptChallenge/sprLock"
		Transform lockIcon = challengeCell.transform.Find("sprBtnAcceptChallenge/sprLock");
		if (lockIcon != null) {
			lockIcon.GetComponent<UITexture>().color = (isSelected ? Color.white : lockColor);
		}
		lockIcon = challengeCell.transform.Find("sprBtnCancelChallenge/sprLock");
		if (lockIcon != null) {
			lockIcon.GetComponent<UITexture>().color = (isSelected ? Color.white : lockColor);
		}
		if (isSelected)
		{
			foreach (UILabel lbl in labels)
			{
				if (lbl.transform.parent != challengeCell.transform)
				{
                    continue;							
				}
				
				lbl.color = Color.white;
				lbl.effectColor = Color.black;
			}
		} else {
			foreach (UILabel lbl in labels)
			{
				if (lbl.transform.parent != challengeCell.transform)
				{
                    continue;							
				}
				
				lbl.color = Color.black;
				lbl.effectColor = Color.white;
			}			
		}
    }

    /// <summary>
    /// Selection is shown through the alpha of sprSelected (0.56 when selected, 0 otherwise) rather
    /// than by activating it. Only the selected branch changes the side icon colours.
    /// </summary>
    public void PaintGameCell(UISprite gameCell)
    {
        Debug.Log("Is selected " + (selectedGame == gameCell.gameObject.name));
        Debug.Log("Selected Game " + selectedGame + ", gameCell = " + gameCell.gameObject.name + "points ");

        bool isSelected = selectedGame == gameCell.gameObject.name;

        GameObject sprSelected = gameCell.transform.Find("sprSelected").gameObject;
        sprSelected.GetComponent<UISprite>().alpha = isSelected ? 0.56f : 0;

        UILabel[] labels = gameCell.GetComponentsInChildren<UILabel>();

        if (isSelected)
        {
            gameCell.transform.Find("sprIconTurnSide1").GetComponent<UISprite>().color = Color.white;
            gameCell.transform.Find("sprIconTurnSide2").GetComponent<UISprite>().color = Color.white;
            foreach (UILabel lbl in labels)
            {
                if (lbl.transform.parent != gameCell.transform)
                {
                    continue;
                }

                lbl.color = Color.white;
                lbl.effectColor = Color.black;
            }
        }
        else
        {
            foreach (UILabel lbl in labels)
            {
                if (lbl.transform.parent != gameCell.transform)
                {
                    continue;
                }

                lbl.color = Color.black;
                lbl.effectColor = Color.white;
            }
        }
    }

    /// <summary>
    /// The signature pairs each ChallengeID with its TurnSide, so a change of turn rebuilds the
    /// cells even when the set of games is the same.
    /// </summary>
    public void UpdateGamesList(MultiplayerManager.GamesListResult gamesList)
    {
        string newGamesString = string.Join(",", gamesList.result.Select(x => x.ChallengeID.ToString() + "/" + x.TurnSide).ToArray());
        if (oldGamesString == newGamesString)
        {
            return;
        }
        oldGamesString = newGamesString;

        List<GamesList> resultArray = gamesList.result;
		
		List<GameObject> children = new List<GameObject>();
		foreach (Transform child in gridScrMyGames.transform)
			children.Add(child.gameObject);
		
		children.ForEach(child => Destroy(child));

        foreach (GamesList game in resultArray)
		{
			GameObject child = NGUITools.AddChild(gridScrMyGames.gameObject, PrefabGameCell);
			UIWidget gameCell = child.GetComponent<UIWidget>();
            gameCell.name = "" + game.ChallengeID;

			// When it is our turn, Play and Resign are shown. Otherwise only the waiting label is
			// shown.
			bool isMyself = game.TurnPlayer == multiplayerManager.MainParams.login;
			
			EventDelegate onChallengeClick = new EventDelegate(this, "Button_Click");
			gameCell.GetComponent<UIButton>().onClick.Add(onChallengeClick);
			
			UILabel lblTitle = gameCell.transform.Find("sprTitle/lblTitle").GetComponent<UILabel>();
			lblTitle.text = game.GameName;
			
			UILabel lblTurn = gameCell.transform.Find("lblTurn").GetComponent<UILabel>();
			lblTurn.text = "Turn " + game.TurnNum;

            for (int i = 1; i <= 2; i++)
            {
                GameObject goSprIconTurnSide = gameCell.transform.Find("sprIconTurnSide" + i).gameObject;
                goSprIconTurnSide.SetActive(game.TurnSide == i);
                armyColors[i - 1] = goSprIconTurnSide.GetComponent<UISprite>().color;
            }

			UILabel lblOpponent = gameCell.transform.Find("lblOpponent").GetComponent<UILabel>();
			lblOpponent.text = game.Players.Find(x => multiplayerManager.MainParams.login != x.Name).Name;

            // Side of the first player whose name differs from ScoreManager.Window.LoginLastId. It
            // is 1-based.
            int playerSide = game.Players.Find(x => ScoreManager.Window.LoginLastId != x.Name).Side;
            
			// The rankings in MiscData are ordered by side, as built in AcceptChallenge. For
			// example, side 2 reads part 1.
			int opponentRankingPosition = Int32.Parse(game.MiscData.Split(new string[] { "$$$" }, StringSplitOptions.None)[playerSide - 1]);
			UITexture texIcon = gameCell.transform.Find("texIcon").GetComponent<UITexture>();
			texIcon.mainTexture = Ranking.GetRanking(opponentRankingPosition).Texture;
			
			GameObject lblWaiting = gameCell.transform.Find("lblWaiting").gameObject;
			lblWaiting.SetActive(!isMyself);

            Transform sprBtnPlayGame = gameCell.transform.Find("sprBtnPlayGame");
            Transform sprBtnResignGame = gameCell.transform.Find("sprBtnResignGame");

            sprBtnPlayGame.GetComponent<UIButton>().onClick.Add(onChallengeClick);
            sprBtnResignGame.GetComponent<UIButton>().onClick.Add(onChallengeClick);

			sprBtnPlayGame.gameObject.SetActive(isMyself);
			sprBtnResignGame.gameObject.SetActive(isMyself);

            PaintGameCell(gameCell.GetComponent<UISprite>());
        }

        gridScrMyGames.GetComponent<UIGrid>().repositionNow = true;
        gridScrMyGames.transform.parent.GetComponent<UIScrollView>().ResetPosition();
	}
}
