/*
 * Keeps one persistent object that settles whether this build is outdated for multiplayer, then,
 * while authenticated, makes sure the switcher window exists and keeps the games list fresh. The
 * outdated state comes from a PlayerPrefs cache or, failing that, from a Parse Config object,
 * asked again every intervalCheckOutdated seconds until it answers. Outside PlayOnline the manager
 * requests the games list every intervalCheckGames seconds. On other frames, a received result is
 * filtered and stored in games, which GameSwitcher reads.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Parse;

public class GameSwitcherManager: MonoBehaviour {
	static GameSwitcherManager manager;
	public float intervalCheckGames = 10;
	public float intervalCheckOutdated = 10;
	
    #region Manager
    
    /*
	Retrieving an instance of GameSwitcherManager, creating it if it doesn't exist.
	*/
	public static GameSwitcherManager Manager {
		// Created lazily on a bare GameObject; that component's Start then renames it and
		// registers it.
		get {
			if (manager == null) {
				var go = new GameObject() as GameObject;
				manager = go.AddComponent("GameSwitcherManager") as GameSwitcherManager;
			}
			return manager;
		}
		set { manager = value; }
    }
    #endregion

    GameSwitcher gameSwitcher;

    public GameSwitcher SwitcherWindow
    {
        get
        {
            return GetSwitcherWindowOrCreateIt();
        }
    }

    /*
	Retrieving an instance of GameSwitcher, or creating it if it doesn't exist.
	*/
    public GameSwitcher GetSwitcherWindowOrCreateIt()
    {
        // Instantiates the Resources prefab under the first UIRoot found, if there is one, and
        // resets the scale to one after parenting.
        if (gameSwitcher == null)
        {
            var original = Resources.Load<GameObject>("GameSwitcher");
            var gameObject = Instantiate(original) as GameObject;
            var uiRoot = FindObjectOfType<UIRoot>();
            if (uiRoot != null)
            {
                gameObject.transform.parent = uiRoot.transform;
            }
            gameObject.transform.localScale = Vector3.one;
            gameObject.name = "GameSwitcher";
            gameSwitcher = gameObject.GetComponent<GameSwitcher>();
        }
        return gameSwitcher;
    }
    
    // Use this for initialization
    void Start () {
		// Any later instance finds the renamed survivor and destroys itself, so only the first one
		// persists across scenes.
		if(GameObject.Find("_GameSwitcherManager")) {
			Destroy(this.gameObject);
		} else {
			DontDestroyOnLoad(this.gameObject);
			this.name = "_GameSwitcherManager";
			Manager = this;
		}
		
		// A cached server version above this build marks it outdated at once; otherwise the value
		// stays null so Update asks the server.
		IsOutdated = PlayerPrefs.GetInt("lastMPVersion", 0) > CrashReporter.Version ? true : (bool?) null;
	}
	
	bool isAuthenticated;
	public bool? IsOutdated;
	public float lastCheckOutdated = -1;
	public float lastCheckGames = 0;
	
	// Update is called once per frame
	void Update () {
		if(!IsOutdated.HasValue) {
			// The initial -1 makes the first frame query at once.
			if(lastCheckOutdated < 0 || Time.time - lastCheckOutdated > intervalCheckOutdated) {
				lastCheckOutdated = Time.time;
				new ParseQuery<ParseObject>("Config").FirstAsync().ContinueWith(x => {
					if(x.IsCompleted && x.Exception == null) {
						// The Parse continuation goes through ThreadManager.AddTask before it
						// touches PlayerPrefs and IsOutdated.
						ThreadManager.AddTask(() => {
							var lastMPVersion = x.Result.Get<int>("MPVersion");
							PlayerPrefs.SetInt("lastMPVersion", lastMPVersion);
							IsOutdated = lastMPVersion > CrashReporter.Version;
						});
					}
				});
			}
			// Nothing else runs until the version is known.
			return;
		}
		
		if(IsOutdated.Value) {
			if(SMTransition.LastLoadedLevel == "PlayOnline") {
				ShowWarningAboutOutdatedVersion(
					() => {
						GameEnvironment.Instance.SceneManager.LoadLevel("LevelZero", "Transitions/SMFadeTransitionNormal");
					}
				);
			}
			return;
		}
		
		if(!MultiplayerManager.Instance.IsAuthenticated) {
			return;
		}
		
		/*
		This is not an outdated game and we are authenticated ... let's get Games:
		*/
		
		// Creating SwitcherWindow object!
		GetSwitcherWindowOrCreateIt();
				
		//  Checking for new games!
		if(SMTransition.LastLoadedLevel != "PlayOnline" && Time.time - this.lastCheckGames > this.intervalCheckGames) {
			CheckGames();
			this.lastCheckGames = Time.time;
		} else {
			var lgResult = MultiplayerManager.Instance.GamesListsForSwitcher;
			if(lgResult != null && lgResult.result != null) {
				// Keeps games where it is the logged-in user's turn, that are not over, and whose
				// user entry is not marked Viewed. The result is then cleared so it is processed
				// once.
				this.games = lgResult.result.Where(x => x.TurnPlayer == ScoreManager.Window.LoginLastId && !x.GameOver && !x.Players.Any(y => y.Viewed && y.Name == ScoreManager.Window.LoginLastId)).ToList();
				MultiplayerManager.Instance.GamesListsForSwitcher = null;
			}
		}
	}
	
	public bool ShowWarningAboutOutdatedVersion(Action onClose) {
		// An unknown state counts as not outdated, so no warning is shown.
		var isOutdated = IsOutdated.HasValue ? IsOutdated.Value : false;
        if(isOutdated) {
        	WinMessage.Show("A new version of the game is available. Please, upgrade it to play in Multiplayer mode.", true, false, onClose, null, null, "Heroes of Normandie", false);
        }
        return isOutdated;
	}

	public List<GamesList> games;
	
	void CheckGames() {
	 	//  Get List of Games
		MultiplayerManager.Instance.GetGamesList();
	}
}
