/*
 * Drives the main menu scene. Start checks the Steam client, shows the build version, wipes stored
 * preferences when their reset counter is outdated, and clears any leftover multiplayer and
 * campaign selection. It then applies the graphics level and, when a remembered login exists,
 * authenticates before Init brings up the ranking window and buttons. Button handlers either slide
 * NGUI panels in and out with TweenPosition and a slide sound, or leave through loadScene, which
 * fades the music before the scene manager switches scenes. PlayMenu_Click and Options_Click
 * dispatch on the name of the pressed button.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;

using UnityEngine;
using Microsoft.Win32;
using Steamworks;

public class MenuStart : MonoBehaviour 
{
	private SMSceneManager sm;

	private bool go;
	private UIWidget chkRain, chkDust, chkShadows;
	
	public UIPanel Panel_Welcome;
    public UIPanel Panel_Options;
	public PanelLogin Panel_Login;
    public UIPanel Panel_Buttons;
	public UIPanel Panel_Rogue;
	
	public GameObject winRanking;

    /// <summary>
    /// Preferences stored under a lower DataReset_Version are wiped once: a stored 17 is below 18,
    /// so all keys are deleted and 18 is written, and the next start skips the wipe.
    /// </summary>
    private const int DataReset_Counter = 18;

    private System.DateTime expiryDate = new System.DateTime(2015, 9, 30);

    public bool shouldOpenMultiplayer = false;

      /// <summary>
      /// Because this is a constant, the Steam check in Start comes down to
      /// SteamManager.Initialized alone.
      /// </summary>
      private const bool isSteamBuild = true;
	
	void Start () 
	{
		// Any exception from the Steam calls also quits, just as an uninitialised Steam manager
		// does.
		try
		{
			if (isSteamBuild && !SteamManager.Initialized)
			{
				Application.Quit();
			}
			else
			{
				string name2 = SteamFriends.GetPersonaName();
				Debug.Log("STEAM NAME " + name2);
			}
		}
		catch
		{
			Application.Quit();
		}

		UILabel l = GameObject.Find("lblVersion").GetComponent<UILabel>();
		// Version is divided by 100 and shown with two decimals, e.g. 123 reads "Version: 1.23".
		l.text = "Version: " + (CrashReporter.Version / 100.0f).ToString("0.00");

        if (PlayerPrefs.GetInt("DataReset_Version", 0) < DataReset_Counter)
	    {
	        // The remembered login is read before DeleteAll and written back afterwards, so the
	        // wipe keeps it.
	        string lastId = ScoreManager.Window.LoginLastId;
	        string lastPsw = ScoreManager.Window.LoginLastPassword;

            Debug.Log("Removing Prefs!");
	        PlayerPrefs.DeleteAll();

            PlayerPrefs.SetInt("DataReset_Version", DataReset_Counter);
	        ScoreManager.Window.LoginLastId = lastId;
	        ScoreManager.Window.LoginLastPassword = lastPsw;
	    }
		
		sm = GameEnvironment.Instance.SceneManager;
        cGameUnitSound GameUnitSounder = GetComponent<cGameUnitSound>();

        // Reset any multiplayer and campaign state
        MultiplayerManager.Instance.PlayingScenario = null;
        // Returning to this menu drops any scenario, campaign or save selection left over from an
        // earlier game.
        PanelQuickMenu.Scenario = null;
        CampaignManager.Instance.PlayingCampaign = null;
	    CampaignManager.Instance.PlayingScenario = null;
	    Settings.SCENARIO_LOADSAVEDGAME = false;
        Settings.SCENARIO_CURRENT_NAME = null;
		
		SET_GAMEQUALITYLEVEL_BYSETTINGS();
	    
	    ScoreManager.Window.SynchronizeCurrentUser();

        // A login is only attempted when not already authenticated and a previous login is stored;
        // the login panel receives the same credentials, with avoidLoginAction set to true.
        if (!MultiplayerManager.Instance.IsAuthenticated && ScoreManager.Window.HasLastLogin)
        {
            // we don't have to login, we are quickly trying to login if we have to
            Panel_Login.avoidLoginAction = true;
            Panel_Login.authID = ScoreManager.Window.LoginLastId;
            Panel_Login.authPassword = ScoreManager.Window.LoginLastPassword;

            MultiplayerManager.Instance.Authenticate(new MainParams()
            {
                login = ScoreManager.Window.LoginLastId,
                password = ScoreManager.Window.LoginLastPassword,

                serialNum = "new"
            });
        }
	    Init();
	}

    /// <summary>
    /// Clears the multiplayer request, starts the ranking window's entrance and shows the menu
    /// buttons; it is also passed to the login panel as the callback after a quick login.
    /// </summary>
    public void Init()
    {
        shouldOpenMultiplayer = false;

        winRanking.SetActive(true);
        StartCoroutine(routine_BringUpWinRanking());

        Panel_Buttons.gameObject.SetActive(true);
        GameObject exitBtn = GameObject.Find("btn_EXIT");
        bool showQuitButton = false;


        {
            showQuitButton = true;
        }

		// showQuitButton is always true at this point, so the exit button is activated.
		exitBtn.gameObject.SetActive(showQuitButton);
    }

    /// <summary>
    /// The window is switched on just long enough to fetch its vWinRanking component, then switched
    /// off again before the 1.25 second wait.
    /// </summary>
    private IEnumerator routine_BringUpWinRanking()
    {
        winRanking.gameObject.SetActive(true);

        vWinRanking script = winRanking.GetComponent<vWinRanking>();
        winRanking.gameObject.SetActive(false);

        yield return new WaitForSeconds(1.25f);
        script.UpdateValues();

        yield return new WaitForEndOfFrame();

        script.UpdateTweenPosition();

        Vector3 correctStartPosition = winRanking.transform.localPosition;
        // The tween's from position, not the current transform position, is kept as the resting
        // place.
        correctStartPosition = winRanking.GetComponent<TweenPosition>().from;

        Vector3 animationStartPos = correctStartPosition;

        // The window starts 200 units to the right of that resting place and animates back to it.
        animationStartPos.x += 200f;

        winRanking.transform.localPosition = animationStartPos;
        script.LaunchAnimation_EnterFromPosition(animationStartPos, correctStartPosition);
        yield return new WaitForEndOfFrame();
    }

    /// <summary>
    /// Maps the stored graphics level 0 to 4 onto the quality names FAST, SIMPLE, GOOD, BEAUTIFUL
    /// and FANTASTIC, then selects the matching entry in QualitySettings.
    /// </summary>
    public void SET_GAMEQUALITYLEVEL_BYSETTINGS()
	{
		int level = Settings.GET_GRAPHICS_LEVEL();
		
		string levelString = string.Empty;
		     if (level == 0)	levelString = "FAST";
		else if (level == 1)	levelString = "SIMPLE";
		else if (level == 2)	levelString = "GOOD";
		else if (level == 3)	levelString = "BEAUTIFUL";
		else if (level == 4)	levelString = "FANTASTIC";
		
		Debug.Log("Setting level " + levelString);
	
		string[] names = QualitySettings.names;
		for (int i = 0; i < names.Length; i++)
		{
	    	// Names are compared case-insensitively, so level 2 matches a quality named "Good";
	    	// the loop does not stop at a match, so a later duplicate name wins.
	    	if(names[i].ToUpper() == levelString.ToUpper())
			{
	        	QualitySettings.SetQualityLevel(i, true);
			}
		}
	}
	
	/// <summary>
	/// Shared by the rain and dust checkboxes: the name of the triggering button's object decides
	/// which setting receives valore, and any other name, or no current button, changes nothing.
	/// </summary>
	public void Button_Checkbox(bool valore)
	{
		if (UIButton.current != null)
		{
		    GameObject go = UIButton.current.gameObject;
		    if (go != null)
		    {
		        if(go.name == "chkRain")
		            Settings.QUALITY_RAIN = valore;
		        else if(go.name == "chkDust")
		            Settings.QUALITY_DUST = valore;
		    }
		}
	}
	
	void PlaySound(string tipo, string clipName, UIPanel panel)
	{
		// Builds a Resources path such as GAME_SOUNDS/BASIC/slide_19 from the upper-cased type and
		// the clip name.
		string soundPath = "GAME_SOUNDS/" + tipo.ToUpper() + "/";
		AudioClip clip = null;
		clip = Resources.Load(soundPath + clipName) as AudioClip;
		AudioSource AM = panel.GetComponent<AudioSource>();
		// The panel's AudioSource is enabled first, since a disabled source does not play.
		AM.enabled = true;
		AM.PlayOneShot(clip);
	}

	#region STARTMENU

	public void QuitToDesktop()
	{
		Input.ResetInputAxes();
		Application.Quit();
	}

	/// <summary>
	/// Activates the welcome panel and slides it in over one second; btnBack and ShowLogin slide it
	/// out again with PlayReverse.
	/// </summary>
	public void Button_MenuPlay()
	{
		Panel_Welcome.gameObject.SetActive(true);
		TweenPosition anim = Panel_Welcome.GetComponent<TweenPosition>();
		
		anim.duration = 1f;
		anim.PlayForward();
		
		PlaySound("BASIC",eSoundsBASIC.slide_19.ToString(), Panel_Welcome);
	}

	/// <summary>
	/// These scene buttons go through loadScene, so the music fades before the switch.
	/// </summary>
	public void Button_Campaign()
	{
		StartCoroutine(loadScene("MainMenuCampaign2", "Transitions/SMFadeTransition"));
	}
	
	public void Button_ScenarioEditor()
	{
        StartCoroutine(loadScene("ScenarioEditorFinalUser", "Transitions/SMFadeTransition"));
	}

	public void Button_Store()
	{
        StartCoroutine(loadScene("Store", "Transitions/SMFadeTransition"));
	}
	
	public void Button_Skirmish()
	{
        StartCoroutine(loadScene("Skirmish", "Transitions/SMFadeTransition"));
	}
	
	public void Button_InfoUnits()
	{
		StartCoroutine(loadScene("InfoUnits", "Transitions/SMFadeTransition"));
	}
	
	public void Button_PlayOnline()
	{
		StartCoroutine(loadScene("PlayOnline", "Transitions/SMFadeTransition"));
	}
	
	public void Button_Ranking()
	{
        // The leaderboard needs a logged-in user object; otherwise a message is shown whose first
        // callback opens the login panel.
        if (ScoreManager.Window.ParseUserObject != null)
        {
            StartCoroutine(loadScene("Leaderboard", "Transitions/SMFadeTransitionNormal"));
        }
        else
        {
            WinMessage.Show("You must login to access the leaderboard",

            true, false, // withCancelButton, withChangePlayerButton

            () =>
            {
                ShowLogin();
            },
            null,
            null,

            "Heroes of Normandie", // DIALOG TITLE

            false);
        }
	}

    /// <summary>
    /// Slides the welcome panel out, hides the options and buttons, and opens the login panel;
    /// PlayMenu_Click repeats the same steps for a multiplayer request when no login is stored.
    /// </summary>
    public void ShowLogin()
    {
        TweenPosition anim = Panel_Welcome.GetComponent<TweenPosition>();
        anim.PlayReverse();

        PlaySound("BASIC", eSoundsBASIC.slide_09.ToString(), Panel_Welcome);

        Panel_Options.gameObject.SetActive(false);
        Panel_Buttons.gameObject.SetActive(false);
        Panel_Login.gameObject.SetActive(true);

        Panel_Login.ShowLogin(null);
    }
	
	public void Button_Story()
	{
        StartCoroutine(loadScene("Credits", "Transitions/SMFadeTransitionNormal"));
	}
	
	public void Button_Quit()
	{

        // Unlike the ranking message, the quit action is passed in the third callback slot, with
        // the final flag true.
        WinMessage.Show("Are you sure you want to quit to desktop?",

            true, false, // withCancelButton, withChangePlayerButton

            null,
            null,

            () =>
            {
                QuitToDesktop();
            },

            "Quit the game", // DIALOG TITLE

            true);
	}

    /// <summary>
    /// vWinMainOptions.Show runs before the panel slides in over one second.
    /// </summary>
    public void Button_Options()
    {
        Panel_Options.gameObject.SetActive(true);
        vWinMainOptions anim = Panel_Options.GetComponent<vWinMainOptions>();

        anim.Show();

        TweenPosition animT = Panel_Options.GetComponent<TweenPosition>();

        animT.duration = 1f;
        animT.PlayForward();

        PlaySound("BASIC", eSoundsBASIC.slide_19.ToString(), Panel_Options);
    }
	#endregion
	
	#region PLAYMENU_WITH_SCN
	
	// PlayMenu Click
	public void PlayMenu_Click()
	{
		// Dispatches on the sender's object name, so UIButton.current must be set when this runs.
		GameObject go = UIButton.current.gameObject;
		
		if(go.name == "btnCampaign")
		{
			StartCoroutine(loadScene("MainMenuCampaign2", "Transitions/SMFadeTransitionNormal"));
		}
		else if(go.name == "btnTutorial")
		{
			// The tutorial runs the USA campaign source USA_C00 through the Campaign scene.
			CampaignManager.Instance.Nationality = NationalityEnum.USA.ToString();
			CampaignManager.Instance.PlayingCampaign = new Campaign() { Src = "USA_C00" };
            StartCoroutine(loadScene("Campaign", "Transitions/SMFadeTransitionNormal"));
		}
		else if(go.name == "btnMultiplayer")
		{
		    // shouldOpenMultiplayer is raised before any branch, including the ones that only
		    // start a login.
		    shouldOpenMultiplayer = true;

            // There are three cases: an authenticated user loads PlayOnline, a stored login is
            // retried with Init as the callback (which clears shouldOpenMultiplayer again), and no
            // stored login opens the login panel.
            if (ScoreManager.Window.IsAuthenticated)
            {
                StartCoroutine(loadScene("PlayOnline", "Transitions/SMFadeTransition"));
            }
            else if (ScoreManager.Window.HasLastLogin)
            {
                // we don't have to login, we are quickly trying to login if we have to
                Panel_Login.AttemptLogin(new System.Action(Init));
            }
            else
            {
                Debug.Log("HAS NO LOGIN");

                TweenPosition anim = Panel_Welcome.GetComponent<TweenPosition>();
                anim.PlayReverse();

                PlaySound("BASIC", eSoundsBASIC.slide_09.ToString(), Panel_Welcome);

                Panel_Options.gameObject.SetActive(false);
                Panel_Buttons.gameObject.SetActive(false);
                Panel_Login.gameObject.SetActive(true);

                Panel_Login.ShowLogin(null);
            }
		}
		else if(go.name == "btnSkirmish")
		{
            StartCoroutine(loadScene("Skirmish", "Transitions/SMFadeTransitionNormal"));
		}
		else if(go.name == "btnBack")
		{
		    TweenPosition anim = Panel_Welcome.GetComponent<TweenPosition>();
		    anim.PlayReverse();

			PlaySound("BASIC",eSoundsBASIC.slide_09.ToString(), Panel_Welcome);
		}
        else if (go.name == "btnUSA")
        {
            // The story buttons call the scene manager directly, so unlike loadScene they skip the
            // music fade.
            CampaignManager.Instance.PlayingCampaign = new Campaign() { Src = "USA_S" };
            sm.LoadLevel("CampaignStory", "Transitions/SMFadeTransitionNormal");
        }
        else if (go.name == "btnGER")
        {
            CampaignManager.Instance.PlayingCampaign = new Campaign() { Src = "GER_S" };
            sm.LoadLevel("CampaignStory", "Transitions/SMFadeTransitionNormal");
        }
	}
	// PlayMenu Click
	public void Options_Click()
	{
		GameObject go = UIButton.current.gameObject;
		
		// OK slides the panel out, saves the option values and then reapplies the graphics level
		// read from Settings.
		if(go.name == "btnOK")
		{
            TweenPosition anim = Panel_Options.GetComponent<TweenPosition>();
            anim.PlayReverse();

			PlaySound("BASIC",eSoundsBASIC.slide_09.ToString(), Panel_Options);
		    Panel_Options.GetComponent<vWinMainOptions>().SaveValues();
		    SET_GAMEQUALITYLEVEL_BYSETTINGS();

		    if (vWinMainOptions.justChangedLanguage)
		    {
                // The flag is cleared before LevelZero reloads, so the reload happens once per
                // language change.
                vWinMainOptions.justChangedLanguage = false;

		        SMSceneManager SM = GameEnvironment.Instance.SceneManager;
                SM.LoadLevel("LevelZero", "Transitions/SMFadeTransitionNormal");
            }
		}
		else if(go.name == "btnBack")
		{
            TweenPosition anim = Panel_Options.GetComponent<TweenPosition>();
            anim.PlayReverse();

			PlaySound("BASIC", eSoundsBASIC.slide_09.ToString(), Panel_Options);
		}
	}

    /// <summary>
    /// Opens the login window from the options panel and clears shouldOpenMultiplayer, as Init
    /// does.
    /// </summary>
    public void ChangePlayer_Click()
    {
		PlaySound("BASIC",eSoundsBASIC.slide_09.ToString(), Panel_Options);

        Panel_Buttons.gameObject.SetActive(false);
        Panel_Login.gameObject.SetActive(true); 

        Panel_Login.winLogin.SetActive(true);
        shouldOpenMultiplayer = false;
        Panel_Login.ShowLogin(null);
        Panel_Options.gameObject.GetComponent<TweenPosition>().PlayReverse();
    }
    #endregion
	
	// LEVELS
	public void Button_Scen1()
	{
		// Clears online and campaign selection so TORLETRONEW1 starts as a new game in FieldMain.
		MultiplayerManager.Instance.PlayingScenario = null;
		CampaignManager.Instance.PlayingScenario = null;
		Settings.SCENARIO_LOADSAVEDGAME = false;
		Settings.SCENARIO_CURRENT_NAME = "TORLETRONEW1";
		MultiplayerManager.Instance.PlayingScenario = null;
		MultiplayerManager.Instance.PlayingGamesList = null;
		// Loads FieldMain straight away, with no music fade.
		sm.LoadLevel("FieldMain", "Transitions/SMFadeTransition");
	}
	
	public void Button_Scen2()
	{
		// Clears online and campaign selection so TORLETRONEW2 starts as a new game in FieldMain.
		MultiplayerManager.Instance.PlayingScenario = null;
		CampaignManager.Instance.PlayingScenario = null;
		Settings.SCENARIO_LOADSAVEDGAME = false;
		Settings.SCENARIO_CURRENT_NAME = "TORLETRONEW2";
		MultiplayerManager.Instance.PlayingScenario = null;
        MultiplayerManager.Instance.PlayingGamesList = null;
		sm.LoadLevel("FieldMain", "Transitions/SMFadeTransition");
	}
	
	public void Button_Scen3()
	{
		// Clears online and campaign selection so TORLETRONEW3 starts as a new game in FieldMain.
		MultiplayerManager.Instance.PlayingScenario = null;
		CampaignManager.Instance.PlayingScenario = null;
		Settings.SCENARIO_LOADSAVEDGAME = false;
		Settings.SCENARIO_CURRENT_NAME = "TORLETRONEW3";
		MultiplayerManager.Instance.PlayingScenario = null;
        MultiplayerManager.Instance.PlayingGamesList = null;
		sm.LoadLevel("FieldMain", "Transitions/SMFadeTransition");
	}
	
	public void fadeoutMusic()
	{
		cGameUnitSound GameUnitSounder = GetComponent<cGameUnitSound>();
		GameUnitSounder.FadeOut(.4f);
	}
	
	/// <summary>
	/// Starts a 0.4 second music fade, waits 0.2 seconds and then loads the scene.
	/// </summary>
	public IEnumerator loadScene(string sceneName, string transitionName)
	{
		fadeoutMusic();
		yield return new WaitForSeconds(.2f);
		
		// The scene manager is fetched again here instead of using the cached field.
		sm = GameEnvironment.Instance.SceneManager;
		sm.LoadLevel(sceneName, transitionName);		
	}
	
	private void OnGUI()
	{
		// GetKey stays true while Escape is held, so Button_Quit is called on every OnGUI pass for
		// as long as the key is down.
		if (Input.GetKey(KeyCode.Escape))
	    {
	        Button_Quit();
	    }
	}

    /// <summary>
    /// On the Windows player and editor, compares a value stored in the machine registry with the
    /// text of serialreg.txt in the registered install folder; every other platform returns true.
    /// </summary>
    public bool IsCopyProtectionOk()
    {
        if (Application.platform == RuntimePlatform.WindowsPlayer 
            || Application.platform == RuntimePlatform.WindowsEditor)
        {
            try
            {
                string serial = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Matrix Games\Heroes of Normandie")
                                     .GetValue("authorized")
                                     .ToString();

                string installedPath = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Matrix Games\Heroes of Normandie")
                                         .GetValue("installed to")
                                         .ToString();
                // Trailing backslashes are removed so the joined file path has exactly one
                // separator.
                installedPath = installedPath.TrimEnd('\\');
            
                string txtSerial = File.ReadAllText(installedPath + @"\serialreg.txt");

                // The comparison is exact, so any difference in whitespace or case fails.
                return (txtSerial == serial) ? true : false;
            }
            catch
            {
                // A missing key or value, or an unreadable file, throws and ends up here as a
                // failure.
                return false;
            }
        }
        return true;
    }

    public bool IsTrialExpired()
    {
        return false;
    }
}
