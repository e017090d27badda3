/*
 * Drives a sliding panel that lists multiplayer games and lets the user jump into one. Each frame
 * Update keeps a filtered copy of GameSwitcherManager.Manager.games and rebuilds the table rows
 * only when a hash of those games changes. It also moves the window between hidden, minimized and
 * maximized positions, depending on how many games remain and whether the field scene is waiting.
 * A row's play button may first upload the current game through UploadInstance; PlayGame then
 * requests a download, and a later Update turns the downloaded XML into a Scenario and loads the
 * purchase or field scene.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;

public class GameSwitcher : MonoBehaviour {
	public enum Status {
		HIDDEN,
		MINIMIZED,
		MAXIMIZED
	}
	
    GameObject window;
    UILabel lblNumber;
    List<GamesList> games;
	UITable gridScrMyGames;
	
	public Status status;

    public GameObject PrefabGameCell;
	
	/// <summary>
	/// Local window positions, indexed in the same order as Status: hidden at x -550, minimized at
	/// -425 and maximized at the origin. HideWindow, Minimize and Maximize tween to these entries.
	/// </summary>
	Vector3[] positionForStatus = new Vector3[]{
		new Vector3(-550, 0, 0),
		new Vector3(-425, 0, 0),
		new Vector3(0, 0, 0)
	};
	
	/// <summary>
	/// Start replaces this with two entries. UpdateGamesList overwrites them with each row's two
	/// side-sprite colors, so after a rebuild they hold the colors from the last row.
	/// </summary>
	public Color[] armyColors;
	
	/// <summary>
	/// Starts true. Update flips it only when the no-games condition changes, so the container is
	/// shown or hidden once per change rather than every frame.
	/// </summary>
	bool showMpLinks = true;
	bool isScenarioXmlLoaded;

	/// <summary>
	/// From MINIMIZED the window maximizes; from MAXIMIZED or HIDDEN it minimizes.
	/// </summary>
	public void OnClickTab() {
		if(this.status == Status.MINIMIZED)
			Maximize();
		else
			Minimize();
	}
	
	public void OnClickClose() {
		Minimize();
	}
	
	// Use this for initialization
	void Start () {
        window = transform.Find("Anchor/Window").gameObject;
        lblNumber = window.transform.Find("btnShow/Label").GetComponent<UILabel>();
		gridScrMyGames = window.transform.Find("games/scrGames/tblGames").GetComponent<UITable>();
		armyColors = new Color[2];

		// Snaps straight to the hidden position, because HideWindow does nothing while status is
		// already HIDDEN, which is the default enum value.
		window.transform.localPosition = positionForStatus[0];
        // Must be set before any Minimize or Maximize call, since both play a sound through it.
        audioSource = GetComponent<AudioSource>();
		HideWindow();
	}
	
	// Update is called once per frame
	void Update () {
		if(this.games != null) {
			// True only on FieldMain with a multiplayer scenario loaded, the basic game state in
			// its wait state, and no other games to list.
			bool canShowMpLinks =
				SMTransition.LastLoadedLevel == "FieldMain"
					&& MultiplayerManager.Instance.PlayingScenario != null
					&& Settings.GAMEWORLD != null
					&& Settings.GAMEWORLD.CIM != null
					&& Settings.GAMEWORLD.CIM.GameStateBasic != null
					&& Settings.GAMEWORLD.CIM.GameStateBasic.CurrentState == Settings.GAMEWORLD.CIM.GameStateBasic.S_BasicGameStateWait
					&& this.games.Count == 0;
			
			// On the rising edge the panel shows the no-games container and maximizes. Each return
			// ends the frame's work, so the remaining checks wait for a later frame.
			if(canShowMpLinks && !this.showMpLinks) {
				this.showMpLinks = true;
				window.transform.Find("noGamesContainer").gameObject.SetActive(true);
				Maximize();
				return;
			}
			else if(!canShowMpLinks && this.showMpLinks) {
				this.showMpLinks = false;
				window.transform.Find("noGamesContainer").gameObject.SetActive(false);
				return;
			}
			
			// With no games and no links to show, a visible window slides away.
			if(this.games.Count == 0 && this.status != Status.HIDDEN && !showMpLinks) {
                HideWindow();
                return;
            }
            
            // When games appear while hidden, Minimize snaps the window to the hidden position and
            // springs it in.
            if(this.games.Count > 0 && this.status == Status.HIDDEN) {
                Minimize();
                return;
            }
		}
		
		//  Checking whether there is a just uploaded scenario instance.
		if(this.IsUploadingInstance && MultiplayerManager.Instance.IsUploadedScenario) {
			IsUploadingInstance = false;
			this.HasUploadedInstance = true;
			MultiplayerManager.Instance.IsUploadedScenario = false;
			MultiplayerManager.Instance.IsUploadingInstance = false;
			WinMessage.Hide();
			
			if(this.onUploadedInstance != null)
				this.onUploadedInstance();
			this.onUploadedInstance = null;
			return;
		}
		
		//  Checking whether there is a just downloaded scenario instance.
		if(MultiplayerManager.Instance.DownloadedScenarioInstanceForSwitcher != null)
		{
			// The XML is consumed once: nulling the manager field stops the next frame from
			// loading it again.
			WinMessage.Show("Preparing the battlefield...", false, true, null, null, null, "Please Wait");
			string scenario = MultiplayerManager.Instance.DownloadedScenarioInstanceForSwitcher;
			MultiplayerManager.Instance.DownloadedScenarioInstanceForSwitcher = null;
			Scenario downloadedInstance = new Scenario();
			downloadedInstance.LoadFromXml(scenario);
			// Sides are 1-based in GamesList and 0-based in PlayerSide; for example, TurnSide 2
			// becomes (PlayerSide)1. Play buttons are only active on the user's turn, so the turn
			// side is taken as the user's own side.
			downloadedInstance.GameState.OwnSide = (PlayerSide) (this.currentGame.TurnSide - 1);
			ResetStaticScenarios();
			MultiplayerManager.Instance.PlayingGamesList = this.currentGame;
			MultiplayerManager.Instance.PlayingScenario = downloadedInstance;
			
			SMSceneManager sceneManager = GameEnvironment.Instance.SceneManager;
			// A game still in its purchase phase goes to the purchase scene; any other phase goes
			// to the field.
			if (downloadedInstance.GameState.Phase == Phase.PURCHASE) {
				sceneManager.LoadLevel("MpPurchase", "Transitions/SMFadeTransition");
			} else {
				sceneManager.LoadLevel("FieldMain", "Transitions/SMFadeTransition");
			}
			
			return;
		}
		
        // UpdateGames always stores a new list, so this only returns early while both lists are
        // null. Otherwise UpdateGames runs and its hash check decides whether anything is rebuilt.
        if (this.games == GameSwitcherManager.Manager.games) {
			return;
		}
		
        UpdateGames();
	}

	#region AudioClips
	
	/*
	Click on button
	*/
	public AudioClip audioOnClick;
	
	/*
	Click on tab, hover
	*/
	public AudioClip audioOnStart;
	
    AudioSource audioSource;
    #endregion
    #region Animation
    /// <summary>
    /// Moves the window in local space with iTween over time seconds.
    /// </summary>
    private void TweenTo(Vector3 position, iTween.EaseType easeType, float time = 0.5f) {
		iTween.MoveTo(window, iTween.Hash("position", position, "time", time, "easetype", easeType, "islocal", true));
	}
	
	private void HideWindow()
	{
		if(this.status != Status.HIDDEN)
		{
        	this.status = Status.HIDDEN;
			TweenTo(positionForStatus[0], iTween.EaseType.easeInOutQuad, 0.5f);
		}
	}
	
	/// <summary>
	/// From MAXIMIZED the window slides back to the tab position. From any other status it restarts
	/// at the hidden position and springs in over one second with the start sound.
	/// </summary>
	void Minimize() {
		if(this.status == Status.MAXIMIZED) {
			TweenTo(positionForStatus[1], iTween.EaseType.easeOutCubic, 0.5f);
			audioSource.PlayOneShot(audioOnClick);
		} else {
			window.transform.localPosition = positionForStatus[0];
			TweenTo(positionForStatus[1], iTween.EaseType.spring, 1.0f);
            audioSource.PlayOneShot(audioOnStart);
		}

        this.status = Status.MINIMIZED;
	}

	void Maximize()
	{
        this.status = Status.MAXIMIZED;
		TweenTo(positionForStatus[2], iTween.EaseType.easeOutCubic, 0.5f);

        audioSource.PlayOneShot(audioOnClick);
    }
    #endregion

    void UpdateGames() {
		// The hash covers ChallengeIDs with turn number, turn player and turn side, in order. A
		// change to any of them rebuilds the rows.
		var hashBefore = GetGamesHash(games);
		// Leaves out the game currently being played, but only when both the playing scenario and
		// its games list are set.
		this.games = GameSwitcherManager.Manager.games
						.Where(x => MultiplayerManager.Instance.PlayingScenario == null || MultiplayerManager.Instance.PlayingGamesList == null || x.ChallengeID != MultiplayerManager.Instance.PlayingGamesList.ChallengeID)
						.ToList();
		var hashAfter = GetGamesHash(games);
		// An unchanged hash means the same games in the same order and turn state, so the label
		// and rows stay as they are.
		if(hashBefore == hashAfter) {
			return;
		}
		
		lblNumber.text = games.Count.ToString();
		
		UpdateGamesList(games);
	}
	
	public void UpdateGamesList(List<GamesList> games) {
		// Children are first copied into a list so the transform is not changed while it is being
		// enumerated. DestroyImmediate removes them before Reposition lays out the new rows.
		var children = new List<GameObject>();
		foreach (Transform child in gridScrMyGames.transform) children.Add(child.gameObject);
      	children.ForEach(child => DestroyImmediate(child));

		foreach(var game in games)
		{
			GameObject newGame = NGUITools.AddChild(gridScrMyGames.gameObject, PrefabGameCell);
			UIWidget collider = newGame.GetComponent<UIWidget>();
			// The row is named after its ChallengeID; OnPlayGame reads it back from the button's
			// parent name.
			collider.name = game.ChallengeID.ToString();
			bool isYourTurn = game.TurnPlayer == ScoreManager.Window.LoginLastId;
			EventDelegate evPlay = new EventDelegate(this, "OnPlayGame");
			
			UILabel lblTitle = collider.transform.Find("sprTitle/lblTitle").GetComponent<UILabel>();
			lblTitle.text = game.GameName;

			UILabel lblTurn = collider.transform.Find("lblTurn").GetComponent<UILabel>();
			lblTurn.text = "Turn " + game.TurnNum;

			for (int i = 1; i <= 2; i++) {
				var sprArmy = collider.transform.Find("sprIconTurnSide"+i).gameObject;
				sprArmy.SetActive(game.TurnSide == i);
				armyColors[i - 1] = sprArmy.GetComponent<UISprite>().color;
			}
			
			UILabel lblOpponent = collider.transform.Find("lblOpponent").GetComponent<UILabel>();
			// Takes the first player whose name differs from the logged-in id as the opponent.
			lblOpponent.text = game.Players.Find(x => ScoreManager.Window.LoginLastId != x.Name).Name;

			// MiscData holds rankings joined by "$$$" in side order. For example, "12$$$7" with
			// the opponent on side 2 gives index 1 and ranking 7.
			int rankingOpponent = int.Parse(game.MiscData.Split(new string[] { "$$$" }, StringSplitOptions.None)[game.Players.Find(x => ScoreManager.Window.LoginLastId != x.Name).Side - 1]);
			UITexture texIcon = collider.transform.Find("texIcon").GetComponent<UITexture>();
			texIcon.mainTexture = Ranking.GetRanking(rankingOpponent).Texture;

			Transform btnRecall = collider.transform.Find("sprBtnPlayGame");
			btnRecall.GetComponent<UIButton>().onClick.Add(evPlay);
			// The play button is active only on rows where it is the user's turn.
			btnRecall.gameObject.SetActive(isYourTurn);
		}
		
		gridScrMyGames.GetComponent<UITable>().Reposition();
		gridScrMyGames.transform.parent.GetComponent<UIScrollView>().ResetPosition();
	}
	
	
	/// <summary>
	/// Empty for a null or empty list. A single game uses the same
	/// ChallengeID:TurnNum:TurnPlayer:TurnSide form that Aggregate joins with commas, such as
	/// "5:3:userA:1,9:1:userB:2".
	/// </summary>
	private string GetGamesHash(List<GamesList> games) {
		if(games == null || games.Count == 0) {
			return string.Empty;
		}
		if(games.Count == 1) {
			return games[0].ChallengeID + ":" + games[0].TurnNum + ":" + games[0].TurnPlayer + ":" + games[0].TurnSide;
		}
		return games.Select(x => x.ChallengeID + ":" + x.TurnNum + ":" + x.TurnPlayer + ":" + x.TurnSide).Aggregate((a, b) => a + "," + b);
	}
	
	/*
	Upload Instance
	*/
	
	bool HasUploadedInstance;
	bool IsUploadingInstance;
	System.Action onUploadedInstance;
	/// <summary>
	/// Ignored while an upload is pending. The callback is stored here and run by Update once
	/// MultiplayerManager reports the upload as finished.
	/// </summary>
	public void UploadInstance(System.Action onUploadedInstance) {
		if(IsUploadingInstance) return;
		
		var gameState = Settings.GAMEWORLD.GAME_Model.gameState;
	
  		WinMessage.Show("Uploading current game...", false, true, null, null, null, "Heroes of Normandie");
		IsUploadingInstance = true;
		HasUploadedInstance = false;
		this.onUploadedInstance = onUploadedInstance;
		
		var myPlayer = MultiplayerManager.Instance.PlayingGamesList.Players.Find(x => x.Name == MultiplayerManager.Instance.MainParams.login);
		var opponentPlayer = MultiplayerManager.Instance.PlayingGamesList.Players.Find(x => x.Name != MultiplayerManager.Instance.MainParams.login);
		
		Debug.Log("UPLOADING FROM GAMESWITCHER: " + opponentPlayer.Name + " " + gameState.TurnSide);
		Debug.Log("GS: " + gameState.ToXmlString());
			
		// The next turn number is the current count plus one. The next player and side are the
		// user's own when it is currently their side's turn, otherwise the opponent's. The
		// winner's enum value plus one gives a 1-based side, and 0 means no winner.
		MultiplayerManager.Instance.UploadScenarioInstance(
			new UploadInstanceGETParameters() {
				GameOver = gameState.IsGameOver ? 1 : 0,
				InstanceID = MultiplayerManager.Instance.PlayingGamesList.InstanceID,
				TurnNum = gameState.TurnCount+1,
				PlayerNext = gameState.TurnSide == gameState.OwnSide.Value ? myPlayer.Name : opponentPlayer.Name,
				SideNext = gameState.TurnSide == gameState.OwnSide.Value ? myPlayer.Side : opponentPlayer.Side,
				Resigned = gameState.ReasonForVictory == ReasonForVictory.OPPONENT_RESIGNED ? 1 : 0,
				WinningSide = gameState.Winner.HasValue ? (int) gameState.Winner.Value + 1 : 0
			},
			gameState.FindAncestor<Scenario>()
		);
	}
	
	/*
	Play games from switcher
	*/
	void OnPlayGame() {
		// Clicks are ignored while an upload or a switcher download is in progress.
		if(IsUploadingInstance) {
			return;
		}
		if (MultiplayerManager.Instance.IsDownloadingScenarioInstanceForSwitcher) {
			return;
		}
		
		var btn = UIButton.current;
		if(btn == null) {
			return;
		}

        // The button's parent is the row widget named with the ChallengeID in UpdateGamesList.
        int challengeId = int.Parse(btn.transform.parent.name);
		this.currentGame = games.Find(x => x.ChallengeID == challengeId);
		
		/*
		Checking is the turn has been completed.
		*/
		var gameState = Settings.GAMEWORLD == null ? null : Settings.GAMEWORLD.GAME_Model == null ? null : Settings.GAMEWORLD.GAME_Model.gameState;
		// If it is still the user's turn in a running multiplayer game, the switch waits for a
		// confirmation, then uploads the current game and plays the chosen one from the upload
		// callback.
		if(gameState != null && gameState.IsMultiplayer && gameState.TurnSide == gameState.OwnSide) {
			WinMessage.Show(
				"You didn't press PROCEED, so your turn is not complete, yet! Do you really want to switch game?",
				false, false, null, null,
				() => {
					this.UploadInstance(() => {
						PlayGame(this.currentGame);
					});
				}, "Incomplete Turn!", true
			);
		} else {
			PlayGame(this.currentGame);
		}
    }
    
    GamesList currentGame;
    /// <summary>
    /// A null game is ignored. currentGame is remembered so that Update can set the side and games
    /// list when the download arrives.
    /// </summary>
    public void PlayGame(GamesList game) {
    	if(game != null) {
    		this.currentGame = game;
    		WinMessage.Show("Downloading the game...", false, true, null, null, null, "Please Wait");
			MultiplayerManager.Instance.DownloadScenarioInstanceForSwitcher(
				new DownloadInstance() {
					InstanceID = game.InstanceID
				}
			);
    	}
    }
	
	/// <summary>
	/// Clears the static scenario state before opening PlayOnline on the chosen panel.
	/// </summary>
	public void OpenSceneNewChallenge() {
		ResetStaticScenarios();
		PanelMPBar.startingPanel = "NewChallenge";
		GameEnvironment.Instance.SceneManager.LoadLevel("PlayOnline", "Transitions/SMFadeTransition");
	}
	
	public void OpenSceneChallenges() {
		ResetStaticScenarios();
		PanelMPBar.startingPanel = "Challenges";
		GameEnvironment.Instance.SceneManager.LoadLevel("PlayOnline", "Transitions/SMFadeTransition");
	}

	/// <summary>
	/// Clears every static scenario reference so the next scene starts without a scenario in play.
	/// </summary>
	public void ResetStaticScenarios() {
		MultiplayerManager.Instance.PlayingScenario = null;
		PanelQuickMenu.Scenario = null;
		CampaignManager.Instance.PlayingCampaign = null;
		CampaignManager.Instance.PlayingScenario = null;
		Settings.SCENARIO_LOADSAVEDGAME = false;
		Settings.SCENARIO_CURRENT_NAME = null;
	}
}
