/*
 * Three NGUI windows and two plain data holders. vWinLeaderboard runs a timed sequence of
 * coroutines. Start hides its widgets and launches Show. Show slides the main panel up, fills the
 * three nation campaign bars, the three skirmish blocks and the multiplayer stats, then starts
 * MakeShow. MakeShow reveals earned ribbons one by one and then hands off to routine_ShowRanks,
 * which slides in the rank list. guiCmpInfo and guiMainCmpBar carry the widgets and completion
 * state that SetupCampaign fills and MakeShow reads. vWinMainOptions copies Settings into its
 * controls on Show and writes them back in SaveValues. vWinMessageWait replays a tween on its
 * Texture child whenever its buttons are shown.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System;
using System.Collections.Generic;

public class vWinLeaderboard : vNguiWindow
{
	/// <summary>
	/// Hides the base class's static Name with this window's identifier.
	/// </summary>
	public static new string Name = "vWinLeaderboard";
	private Camera camera2D;
	private Camera camera3D;
	private UILabel TITLE;
	private UITexture Background;

    private UIPanel Panel_MAIN;
    private UIPanel Panel_Achievements;
	/// <summary>
	/// Indices 0 to 2 are the nation campaign bars in USA, GER, ENG order, index 3 is the
	/// multiplayer block and index 4 holds the three skirmish containers, so the array needs at
	/// least five entries.
	/// </summary>
	public UIWidget[] CMP;


	private vWinRanking winRanking;

	/// <summary>
	/// One entry per nation in the same order as CMP 0 to 2. SetupCampaign writes the entries and
	/// MakeShow reads them.
	/// </summary>
	private guiMainCmpBar[] mainBars; 
	private UISprite BackgroundInside;
	private List<Campaign> lstCampaigns;
    private SoundManager soundman;
	/// <summary>
	/// Name of the particle child object looked up under every ribbon and mini ribbon sprite.
	/// </summary>
	private string effectName = "NGUI_Psys_sparks_FAST";
	/// <summary>
	/// Both stay zero until Show computes them. End is the local position of PivotPos1 and start is
	/// 200 units to its left; routine_ShowRanks slides the scroll view between them.
	/// </summary>
	private Vector3 panelRankStart = Vector3.zero;
	private Vector3 panelRankEnd = Vector3.zero;
	public UIPanel panelRank;
	public UIPanel panelHelpAwards;
	public UITable tblAchievements;

	private void Start()
	{
		// Panel is assigned first because every later child lookup goes through it.
		this.Panel = transform.GetComponent<UIPanel>();
        Panel_MAIN = Panel.transform.FindChild("Panel_MAIN").GetComponent<UIPanel>();
		Panel_Achievements = Panel_MAIN.transform.FindChild("Panel_Achievements").GetComponent<UIPanel>();
		this.TITLE = getLabel("TITLE");
		this.Background = getTexture("Background");
		this.winRanking = this.Panel.GetComponentInChildren<vWinRanking>();
        AudioSource aus = base.GetComponent<AudioSource>();
        // The same AudioSource is passed for both constructor arguments.
        this.soundman = new SoundManager(aus, aus);
		HideAllButtons();
		StartCoroutine(Show());
	}
	
	IEnumerator Show()
	{
		// The pivot position and the panel setup are read only after the first frame has finished
		// plus a further 0.1 s.
		yield return new WaitForEndOfFrame();
		yield return new WaitForSeconds(0.1f);

		GameObject goPivotPos1 = panelRank.transform.FindChild("PivotPos1").gameObject;
		panelRankEnd = goPivotPos1.transform.localPosition;
		// Example: if PivotPos1 sits at (50, 10, 0), the slide starts at (-150, 10, 0).
		panelRankStart = panelRankEnd;
		panelRankStart.x -=200;
		// The rank panel stays hidden until routine_ShowRanks turns it on, and the help panel
		// until btnHelp is clicked.
		panelRank.gameObject.SetActive(false);
		panelHelpAwards.gameObject.SetActive(false);

		this.TITLE.gameObject.SetActive(true);
		this.Background.gameObject.SetActive(true);

		// Puts the main panel one screen height below its rest position. The tween then brings its
		// local position back to zero over 1 s, after a 0.5 s delay, with easeOutQuart.
		this.Panel_MAIN.transform.localPosition = new Vector3(0,-Screen.height,0);
		Vector3 to = Vector3.zero;
		// Stops any tween still running on the panel so two moves cannot fight over its position.
		iTween.Stop(Panel_MAIN.gameObject);
		iTween.MoveTo(Panel_MAIN.gameObject,iTween.Hash("position",to, "time",1f, "delay",0.5f, "islocal",true, "easetype",iTween.EaseType.easeOutQuart));
        winRanking.LaunchAnimation_FlipAvatar(2f, 0.5f);

		// Runs straight away, while the slide-in is still under way.
		SetupCampaignPanels();
	}

	private void SetupCampaignPanels()
	{
		// The loop reads strNazioni[i], so numCampaigns must not exceed the three names. mainBars
		// is sized from the array, not from this count.
		int numCampaigns = 3;
		string[] strNazioni = { "USA", "GER", "ENG" };
		this.mainBars = new guiMainCmpBar[strNazioni.Length];
		
		for (int i = 0; i < numCampaigns; i++)
		{
			SetupCampaign(i, strNazioni[i]);
		}

		// Turns on the multiplayer block (CMP[3]) and the skirmish block (CMP[4]), whose children
		// are filled below.
		CMP[3].gameObject.SetActive(true);
		CMP[4].gameObject.SetActive(true);
		UIWidget[] skbars = new UIWidget[3];
		skbars[0] = CMP[4].transform.FindChild("Container1").GetComponent<UIWidget>();
		skbars[1] = CMP[4].transform.FindChild("Container2").GetComponent<UIWidget>();
		skbars[2] = CMP[4].transform.FindChild("Container3").GetComponent<UIWidget>();

        // Each skirmish width needs this many wins to count as completed and award its points.
        int req = 4;
		for (int i = 0; i < 3; i++)
		{
			UISprite iconLabel = skbars[i].transform.FindChild("sprMiniRib").transform.GetComponent<UISprite>();
			// A null win count is shown as 0. The method is called twice when the value is
			// present.
			int wins = (PanelQuickMenu.GetSkirmishWinCountForWidth(i) == null ) ? 0 : PanelQuickMenu.GetSkirmishWinCountForWidth(i).Value;
			int points = PanelQuickMenu.PointsForCompleted[i];
            // Example: i = 1 with 3 wins is below 4, so the sprite becomes "SK_2_BW" and the
            // earned points shown are 0.
            bool hasCompletedChallenge = wins >= req;
			string icon = "SK_" + (i+1);
			if (hasCompletedChallenge)
			{
				iconLabel.spriteName = icon;
			}
			else
			{
				iconLabel.spriteName = icon + "_BW";
			}

			UILabel winsLabel = skbars[i].transform.FindChild("lblWins").transform.GetComponent<UILabel>();
			// The text uses NGUI colour tags: [RRGGBB] starts a colour and [-] restores the
			// previous one.
			winsLabel.text = "[00FF00]" + wins + "[-] of [AA0000]" + req + "[-] required";
			int actualpoints = (hasCompletedChallenge) ?  points : 0;
			UILabel pointsLabel = skbars[i].transform.FindChild("lblPoints").transform.GetComponent<UILabel>();
			// The "#,###" format turns 12500 into "12,500" and turns 0 into an empty string.
			pointsLabel.text = "[00FF00]" + actualpoints.ToString("#,###") + "[-] of [AA0000]" + points.ToString("#,###") + "[-]";
		}

		UILabel mpWins = CMP[3].transform.FindChild("lblWins").transform.GetComponent<UILabel>();
		UILabel mpPoints = CMP[3].transform.FindChild("lblPoints").transform.GetComponent<UILabel>();
		mpWins.text = CampaignManager.Instance.PlayerMultiplayerWins.ToString();
		// The same "#,###" format applies, so zero points appear as just " points".
		mpPoints.text = CampaignManager.Instance.PlayerMultiplayerPoints.ToString("#,###") + " points";

		// The ribbon reveal starts 1 s after the panels are filled.
		StartCoroutine(MakeShow(1f));
	}

	/// <summary>
	/// Builds the bar for CMP[idx] from its named child widgets. Slot 0 gets the nation's Order 0
	/// campaign and slot 1 its Order 1 campaign. The finished bar is stored in mainBars[idx] at the
	/// end.
	/// </summary>
	private void SetupCampaign(int idx, string nation)
	{
		this.CMP[idx].gameObject.SetActive(true);
		guiMainCmpBar mainBar = this.mainBars[idx];
		mainBar = new guiMainCmpBar();
		mainBar.idx = idx;
		mainBar.sprCampaign1 = this.CMP[idx].transform.FindChild("sprCampaign1").GetComponent<UISprite>();
		mainBar.lblCampaign1 = this.CMP[idx].transform.FindChild("lblCampaign1").GetComponent<UILabel>();
		mainBar.texRibbon = new UISprite[2];
		mainBar.texRibbon[0] = this.CMP[idx].transform.FindChild("texRibbon1").GetComponent<UISprite>();
		mainBar.texRibbon[1] = this.CMP[idx].transform.FindChild("texRibbon2").GetComponent<UISprite>();
		mainBar.miniRib = new UISprite[2];
		mainBar.miniRib[0] = mainBar.texRibbon[0].transform.FindChild("sprMiniRib").GetComponent<UISprite>();
		mainBar.miniRib[1] = mainBar.texRibbon[1].transform.FindChild("sprMiniRib").GetComponent<UISprite>();
		mainBar.lblRibbon = new UILabel[2];
		mainBar.lblRibbon[0] = this.CMP[idx].transform.FindChild("lblRibbon1").GetComponent<UILabel>();
		mainBar.lblRibbon[1] = this.CMP[idx].transform.FindChild("lblRibbon2").GetComponent<UILabel>();
        
		mainBar.sprCampaign1.gameObject.SetActive(true);
		mainBar.sprCampaign1.color = GetColor(nation);
		// GetCampaignLabel returns a literal backslash-n, which is turned into a real line break
		// here. For example, "US\\nCAMPAIGN" becomes two lines.
		mainBar.lblCampaign1.text = GetCampaignLabel(nation).Replace("\\n","\n");
		mainBar.lblCampaign1.color = GetColorLabel(nation);
		mainBar.lblCampaign1.gameObject.SetActive(true);

		// Prima singola
		guiCmpInfo cmpInfo = new guiCmpInfo();
        cmpInfo.idx = 0;
        // Takes the first Campaign with this nationality and Order 0. Indexing [0] throws if the
        // repository has none.
        Campaign c = XmlGameEntity.GetAllFromRepository<Campaign>(true, false).Where(x => x.Nationality == nation && x.Order == 0).ToList()[0];
        string[] scenari = c.ScenarioSrcs;
        // Completion is judged only by the last scenario in ScenarioSrcs. Last() throws on an
        // empty array, and any value above int.MinValue counts as completed.
        int scenpoints = CampaignManager.Instance.GetScenarioPoints(scenari.Last());
        if (scenpoints > int.MinValue) {
            cmpInfo.completed = true;
        }
        else {
            cmpInfo.completed = false;
        }

        cmpInfo.secondaryCompleted = c.IsCompletedWithSideObjectives;
        cmpInfo.cmpName = c.Title;
        cmpInfo.ribbonName = c.ribbonName;
        cmpInfo.miniRibName = c.miniRibbonName;
        cmpInfo.miniRibbonEmptyName = c.miniRibbonEmptyName;
        
		// effects[0] is the sparks under the large ribbon and effects[1] those under the mini
		// ribbon. Both start off and MakeShow turns them on.
		cmpInfo.effects[0] = mainBar.texRibbon[0].gameObject.transform.FindChild(effectName).gameObject;
		cmpInfo.effects[1] = mainBar.miniRib[0].gameObject.transform.FindChild(effectName).gameObject;
		cmpInfo.effects[0].gameObject.SetActive(false);
		cmpInfo.effects[1].gameObject.SetActive(false);

		// BW Images
        mainBar.texRibbon[cmpInfo.idx].spriteName = "mil_ribbon_empty";
        mainBar.miniRib[cmpInfo.idx].spriteName = cmpInfo.miniRibbonEmptyName;
        mainBar.lblRibbon[cmpInfo.idx].text = cmpInfo.cmpName;
        if (cmpInfo.completed) {
            mainBar.lblRibbon[cmpInfo.idx].color = Color.green;
        }
        else {
            mainBar.lblRibbon[cmpInfo.idx].color = Color.red;
        }
        mainBar.cmpInfoBar[0] = cmpInfo;
        


        // Seconda singola
		cmpInfo = new guiCmpInfo();
        cmpInfo.idx = 1;
        c = XmlGameEntity.GetAllFromRepository<Campaign>(true, false).Where(x => x.Nationality == nation && x.Order == 1).ToList()[0];
        scenari = c.ScenarioSrcs;
        scenpoints = CampaignManager.Instance.GetScenarioPoints(scenari.Last());
		
        if (scenpoints > int.MinValue) {
            cmpInfo.completed = true;
        }
        else {
            cmpInfo.completed = false;
        }
        cmpInfo.secondaryCompleted = c.IsCompletedWithSideObjectives;
        cmpInfo.cmpName = c.Title;
        cmpInfo.ribbonName = c.ribbonName;
        cmpInfo.miniRibName = c.miniRibbonName;
        cmpInfo.miniRibbonEmptyName = c.miniRibbonEmptyName;
        
		cmpInfo.effects[0] = mainBar.texRibbon[1].gameObject.transform.FindChild(effectName).gameObject;
		cmpInfo.effects[1] = mainBar.miniRib[1].gameObject.transform.FindChild(effectName).gameObject;
		cmpInfo.effects[0].gameObject.SetActive(false);
		cmpInfo.effects[1].gameObject.SetActive(false);

		// BW Images
        mainBar.texRibbon[cmpInfo.idx].spriteName = "mil_ribbon_empty";
        mainBar.miniRib[cmpInfo.idx].spriteName = cmpInfo.miniRibbonEmptyName;
        mainBar.lblRibbon[cmpInfo.idx].text = cmpInfo.cmpName;
        if (cmpInfo.completed) {
            mainBar.lblRibbon[cmpInfo.idx].color = Color.green;
        }
        else {
            mainBar.lblRibbon[cmpInfo.idx].color = Color.red;
        }
        mainBar.cmpInfoBar[1] = cmpInfo;
        this.mainBars[idx] = mainBar;
    }

    /// <summary>
    /// Walks the bars in USA, GER, ENG order. Each completed campaign takes 0.5 s and each nation
    /// adds 0.5 s; incomplete campaigns add no wait. Example: with all six completed and the
    /// default call delay of 1 s, the rank list starts after 1 + 3 + 1.5 = 5.5 s.
    /// </summary>
    private IEnumerator MakeShow(float delay = 0f)
    {
        yield return new WaitForSeconds(delay);
        foreach (guiMainCmpBar campaign in mainBars)
        {
            for (int i = 0; i < 2; i++)
            {
                guiCmpInfo cmpInfo = campaign.cmpInfoBar[i];
                if (cmpInfo.completed == true)
                {
                    guiCmpInfo miniInfo = campaign.cmpInfoBar[i];
                    // Turns the sparks off first so they restart when re-enabled after the 0.25 s
                    // pause.
                    campaign.cmpInfoBar[i].effects[0].gameObject.SetActive(false);
                    campaign.cmpInfoBar[i].effects[1].gameObject.SetActive(false);
                    yield return new WaitForSeconds(0.25f);
                    campaign.cmpInfoBar[i].effects[0].gameObject.SetActive(true);
                    campaign.texRibbon[i].spriteName = miniInfo.ribbonName;
                    iTween.PunchScale(campaign.texRibbon[i].gameObject, new Vector3(1.1f, 1.1f, 1.1f), 0.75f);
                    yield return new WaitForSeconds(0.25f);
                    if (campaign.cmpInfoBar[i].secondaryCompleted == true)
                    {    
						campaign.cmpInfoBar[i].effects[1].gameObject.SetActive(true);
                        campaign.miniRib[i].spriteName = miniInfo.miniRibName;
                        iTween.PunchScale(campaign.miniRib[i].gameObject, new Vector3(1.1f, 1.1f, 1.1f), 0.75f);
                    }
                    else
                    {
                        // When side objectives are not done, the mini ribbon keeps its empty
                        // sprite but still gets the punch, without sparks.
                        campaign.miniRib[i].spriteName = miniInfo.miniRibbonEmptyName;
                        iTween.PunchScale(campaign.miniRib[i].gameObject, new Vector3(1.1f, 1.1f, 1.1f), 0.75f);
                    }
                    campaign.lblRibbon[i].color = Color.green;
                }
            }
            yield return new WaitForSeconds(0.5f);
        }

		// The rank list is only shown after every bar has been revealed.
		StartCoroutine(routine_ShowRanks());
	}
	
	IEnumerator routine_ShowRanks()
	{
		GameObject goScrollView = panelRank.transform.FindChild("Scroll View").gameObject;
		// The scroll view is placed at the left start point before the panel becomes visible.
		goScrollView.transform.localPosition = panelRankStart;
		panelRank.gameObject.SetActive(true);
		yield return new WaitForSeconds(0.2f);
		winRankScrollView win = panelRank.GetComponent<winRankScrollView>();
		iTween.Stop(goScrollView);
		float _Time = 0.75f;
		float _Delay = 0.5f;
		// The slide ends 1.25 s after this call: 0.5 s delay plus 0.75 s travel.
		iTween.MoveTo(goScrollView, iTween.Hash("position", panelRankEnd, "time", _Time, "delay",_Delay, "islocal",true, "easetype",iTween.EaseType.easeOutQuart));
		yield return new WaitForSeconds(0.15f);
		// The clip plays 0.15 s after the slide is started, while the tween is still in its delay.
		win.audioSource.PlayOneShot(win.audioSource.clip);
		// 0.15 + 1.25 s has passed since the MoveTo, so GotoCurrentRank runs about 0.15 s after
		// the slide has finished.
		yield return new WaitForSeconds(_Time + _Delay);
		if (win != null)
		{
			win.GotoCurrentRank();
		}
	}

    /// <summary>
    /// Returns a literal backslash-n that SetupCampaign turns into a line break. Any unlisted
    /// nation gets "CAMPAIGN".
    /// </summary>
    public string GetCampaignLabel(string nation)
    {
        switch (nation)
        {
            case "GER":
                return "GERMAN\\nCAMPAIGN";

            case "USA":
                return "US\\nCAMPAIGN";

            case "ENG":
                return "UK\\nCAMPAIGN";
        }
        return "CAMPAIGN";
    }

    /// <summary>
    /// Background tint from 0 to 255 channel values. For example, GER (206, 227, 255) becomes about
    /// (0.808, 0.890, 1.0). Unknown nations get white.
    /// </summary>
    public Color GetColor(string nation)
    {
        switch (nation)
        {
            case "GER":
                return new Color(206f / 255f, 227f / 255f, 255f / 255f);

            case "USA":
                return new Color(209f / 255f, 223f / 255f, 197f / 255f);

            case "ENG":
                return new Color(242f / 255f, 223f / 255f, 187f / 255f);
        }
        return Color.white;
    }
    /// <summary>
    /// Label colours are given directly as 0 to 1 floats. Unknown nations get white.
    /// </summary>
    public Color GetColorLabel(string nation)
    {
        switch (nation)
        {
            case "GER":
                return new Color(0.5294118f, 0.78431374f, 1f);

            case "USA":
                return new Color(0.5882353f, 0.77254903f, 0f);

            case "ENG":
                return new Color(0.7882353f, 0.70980394f, 0.7372549f);
        }
        return Color.white;
    }

	/// <summary>
	/// Dispatches on the name of the GameObject of the button that fired. Any other name does
	/// nothing.
	/// </summary>
	public override void Button_Click()
	{
		GameObject go = UIButton.current.gameObject;
		if (go.name == "btnBack")
		{
			SMSceneManager sm = GameEnvironment.Instance.SceneManager;
			// Leaves this screen by loading the MainMenu scene through the normal fade transition.
			sm.LoadLevel("MainMenu", "Transitions/SMFadeTransitionNormal");
		}
		else if (go.name == "btnHelp")
		{
			// The help panel is activated before Show is called on its win_HelpAwards component.
			panelHelpAwards.gameObject.SetActive(true);
			win_HelpAwards win = panelHelpAwards.GetComponent<win_HelpAwards>();
			win.Show();
		}
		else if (go.name == "btnLeaderboard")
		{
			Debug.Log("OPENING LEADERBOARD");
			ShowLeaderboard();
		}
    }

    public void Close()
    {
        // Plays the put-down sound on the base audioSource, then hides the window's widgets.
        Utilities.soundManager.PlaySound("VARIOUS", eSoundsVARIOUS.putdown_woodlarge_01.ToString(), 0f, audioSource);
        HideAllButtons();
    }

    /// <summary>
    /// Returns the same identifier as Name.
    /// </summary>
    public override string GetType()
    {
        return "vWinLeaderboard";
    }

    public void ShowLeaderboard()
    {
        // Looks the leaderboard up by object name in the scene. It throws if no active object
        // named "winLeaderboard" exists.
        WinLeaderboard winLeaderboard = GameObject.Find("winLeaderboard").GetComponent<WinLeaderboard>();
        winLeaderboard.Show();
        winLeaderboard.SelectCampaign("WorldRank", "All");
    }

}



/// <summary>
/// Status and sprite names for one campaign slot of a nation bar.
/// </summary>
public class guiCmpInfo
{
    public int idx = 0;
    public int order;
    public bool completed;
    public bool secondaryCompleted;
    public string ribbonName = string.Empty;
    public string ribbonEmptyName = string.Empty;
    public string miniRibName = string.Empty;
    public string miniRibbonEmptyName = string.Empty;
    public string cmpName = string.Empty;
	/// <summary>
	/// Allocated per instance so SetupCampaign can assign both sparks objects directly. Index 0 is
	/// for the ribbon and index 1 for the mini ribbon.
	/// </summary>
	public GameObject[] effects = new GameObject[2];
}

/// <summary>
/// Widgets of one nation bar. Index 0 and 1 of texRibbon, miniRib and lblRibbon match cmpInfoBar[0]
/// and [1].
/// </summary>
public class guiMainCmpBar
{
    public int idx;
    public UILabel lblCampaign1;
    public UISprite Star;
    public UISprite sprCampaign1;
    public UISprite[] texRibbon;
    public UISprite[] miniRib;
    public UILabel[] lblRibbon;
    public guiCmpInfo[] cmpInfoBar;
    public string NATION = string.Empty;

    public guiMainCmpBar()
    {
        // Both slots start null and are filled by SetupCampaign.
        this.cmpInfoBar = new guiCmpInfo[2];
    }
}

/// <summary>
/// Options window that maps Settings values onto sliders, toggles, a language popup and rank
/// labels, and writes them back on submit.
/// </summary>
public class vWinMainOptions : vNguiWindow
{
    private GameState gs;
    
    public static new string Name = "vWinMainOptions";
    private Camera camera3D;
    private Camera camera2D;
    private UISprite sprBack1;
    private UISprite sprBack2;
    private UIButton btnBack;
    private UIButton btnOK;
    private UISlider glSliderGraphics;
    private UISlider glSliderSounds;
    private UIToggle chkMusic;
    private UIToggle chkScroll;
    private UISprite sprLangPopup;
    private UISprite sprLangFlag;
    private UILabel[] lblDescr;

    private UILabel lblRankName;
    private UILabel lblRankPoints;
    private UILabel lblRankPointsNext;
    private UITexture texRank;
    private UIInput txtName;
    private UIButton btnChangePlayer;
    private UISprite sprBackRank;

    private string[] levelsDescr;

    /// <summary>
    /// Set to true by SaveValues when the language changes. Nothing in this class clears it.
    /// </summary>
    public static bool justChangedLanguage;

    void Start() 
    {
        this.camera2D = GameObject.FindGameObjectWithTag("CAMERA2D").GetComponent<Camera>();
        // The button table is created before SetupButtons and HideAllButtons use it.
        this.htButtons = new Hashtable();
        Panel = transform.GetComponent<UIPanel>();
        SetupButtons();
        HideAllButtons();
    }

    private void SetupButtons() 
    {
        lblDescr = getLabels(6, 1, 6, "lblDescr");
        // Indexed by GraphicsLevel, which ranges from 0 to 4.
        levelsDescr = new string[5];
        levelsDescr[0] = "Fast";
        levelsDescr[1] = "Simple";
        levelsDescr[2] = "Good";
        levelsDescr[3] = "Beautiful";
        levelsDescr[4] = "Fantastic";

        sprBack1 = getSprite("sprBack1");
        sprBack2 = getSprite("sprBack2");
        btnBack = getButton("btnBack", Panel);
        btnOK = getButton("btnOK", Panel);
        btnChangePlayer = getButton("btnChangePlayer", Panel);
        glSliderGraphics = getSlider("glSliderGraphics", Panel);
        glSliderSounds = getSlider("glSliderSounds", Panel);

        chkMusic = getToggle("chkMusic", Panel);
        chkScroll = getToggle("chkScroll", Panel);
        texRank = getTexture("texRank");
        lblRankName = getLabel("lblRankName");
        lblRankPoints = getLabel("lblRankPoints");
        lblRankPointsNext = getLabel("lblRankPointsNext");
        // The name field is found through its sprite and then its UIInput component.
        txtName = getSprite("txtName").GetComponent<UIInput>();
        sprBackRank = getSprite("sprBackRank");

        // The name field stays hidden until Show fills it with the player name.
        txtName.gameObject.SetActive(false);

        sprLangPopup = getSprite("sprLangPopup");
        sprLangFlag = getSprite("sprLangFlag");
    }
    
    public void Show() 
    {
        sprBack1.gameObject.SetActive(true);
        sprBack2.gameObject.SetActive(true);
        btnBack.gameObject.SetActive(true);
        btnOK.gameObject.SetActive(true);
        btnChangePlayer.gameObject.SetActive(true);
        glSliderGraphics.gameObject.SetActive(true);
        glSliderSounds.gameObject.SetActive(true);
        chkMusic.gameObject.SetActive(true);
        chkMusic.value = Settings.GET_MUSIC_ENABLED();
        chkScroll.gameObject.SetActive(true);
        chkScroll.value = Settings.GET_DRAGSCROLL_ENABLED();
        sprLangFlag.gameObject.SetActive(true);
        sprLangPopup.gameObject.SetActive(true);

        foreach (UILabel lbl in lblDescr)
        { 
            lbl.gameObject.SetActive(true);
        }

        // These setters convert the stored levels into slider positions; see the properties below.
        GraphicsLevel = Settings.GET_GRAPHICS_LEVEL();
        SoundsLevel = Settings.GET_SOUNDS_LEVEL();

        string nome = CampaignManager.Instance.PlayerName;
        txtName.value = nome;
        txtName.defaultText = nome;
        txtName.gameObject.SetActive(true);
        
        sprBackRank.gameObject.SetActive(true);
        texRank.gameObject.SetActive(true);
        Ranking ranking = CampaignManager.Instance.PlayerRanking;
        // Example: rank 3 shows as "3. " followed by the translated rank name.
        lblRankName.text = ranking.Rank + ". " + LabelTranslator.Translate(ranking.Name);
        // "#,##0" keeps zero visible as "0", and 12500 becomes "12,500".
        lblRankPoints.text = LabelTranslator.Translate("{0} points", CampaignManager.Instance.PlayerRankingPoints.ToString("#,##0"));
        lblRankPointsNext.text = LabelTranslator.Translate("__nextRankingAt", ranking.Points.ToString("#,##0"));
        
        lblRankName.gameObject.SetActive(true);

        lblRankPoints.gameObject.SetActive(true);
        lblRankPointsNext.gameObject.SetActive(true);

        // The flag stays ENG_0 for any stored language other than German or French.
        string bandiera = "ENG_0";
        string selectedLingua = Settings.GET_LANG();
        if (selectedLingua == "German")
        {
            bandiera = "GER_0";
        }
        else if (selectedLingua == "English")
        {
            bandiera = "ENG_0";
        }
        else if (selectedLingua == "French") 
        {
            bandiera = "FRA_0";
        }

        sprLangFlag.spriteName = bandiera;
        sprLangPopup.GetComponent<UIPopupList>().value = selectedLingua;

        texRank.mainTexture = ranking.Texture;
        TweenPosition t = Panel.GetComponent<TweenPosition>();
        // Rewinds the tween so the panel slides in every time; Submit plays it in reverse.
        t.ResetToBeginning();
        t.PlayForward();

        // Refreshes both toggle captions to match the values just loaded.
        OnMusicCheckboxClick();
        OnDragScrollCheckboxClick();
    }
    
    public void OnChangeLang()
    {
        UIPopupList pop = sprLangPopup.GetComponent<UIPopupList>();
        // The value is uppercased so the prefix checks match. For example, "Deutsch" becomes
        // "DEUTSCH" and selects GER_0. Values with no matching prefix leave the flag unchanged.
        string LINGUAGGIO = pop.value.ToString().ToUpper();
        ChangeLangFlag(LINGUAGGIO);
    }

    private void ChangeLangFlag(string lingua) { 
        if (lingua.StartsWith("ENG")) 
        {
            sprLangFlag.spriteName = "ENG_0";
        }
        else if (lingua.StartsWith("DEU"))
        {
            sprLangFlag.spriteName = "GER_0";
        }
        else if (lingua.StartsWith("FRA"))
        {
            sprLangFlag.spriteName = "FRA_0";
        }
    }


    public void OnChangeGraphicsLevel()
    {
        UILabel lblTempo = glSliderGraphics.transform.FindChild("lblHour").GetComponent<UILabel>();
        // Example: a slider value of 0.6 gives (int)2.4 = 2, so the label shows "Good".
        lblTempo.text = (levelsDescr[GraphicsLevel]);
    }

    public void OnChangeSoundsVolume()
    {
    }

    public void OnChangeMusicVolume()
    {
    }

    public void OnMusicCheckboxClick()
    {
        UILabel lblTempo = chkMusic.transform.FindChild("Label").GetComponent<UILabel>();
        if (chkMusic.value) 
        {
            lblTempo.text = "Music ON";
        }
        else
        {
            lblTempo.text = "Music OFF";
        }
    }

    public void OnDragScrollCheckboxClick()
    {
        UILabel lblTempo = chkScroll.transform.FindChild("Label").GetComponent<UILabel>();
        if (chkScroll.value)
        {
            lblTempo.text = "Drag to Scroll Map";
        }
        else
        {
            lblTempo.text = "Mouse over edges to Scroll Map";
        }
    }

    public int GraphicsLevel { 
        get {
            // The value is truncated rather than rounded, so 0.74 maps to 2 and only exactly 1.0
            // reaches 4.
            int ret = (int)(glSliderGraphics.value * 4f);
            Debug.Log("GRA LEVEL GET " + ret);
            return ret;
        }
        set {
            glSliderGraphics.value = (float)(value) / 4f;
        }
    }
    public int SoundsLevel { 
        get {
            int MAX = 19;
            // The level ranges from 0 to 19 and is truncated. A slider value of 0.5 gives 9, and
            // setting 9 puts the slider at about 0.474.
            int ret = (int)(glSliderSounds.value * MAX);
            Debug.Log("SOUNDS LEVEL GET " + ret);
            return ret;
        }
        set {
            int MAX = 19;
            glSliderSounds.value = (float)(value) / ((float)MAX);
        }
    }

    public override void Button_Click()
    {

    }

    public void Submit()
    {
        // Plays the slide-in backwards to take the panel away and persists the current control
        // values.
        TweenPosition t = Panel.GetComponent<TweenPosition>();
        t.PlayReverse();
        vWinMainOptions op = Panel.GetComponent<vWinMainOptions>();
        op.SaveValues();
        txtName.RemoveFocus();
        SaveValues();
    }

    public void Close()
    {
        HideAllButtons();
    }

    /// <summary>
    /// Writes every control to Settings, then has the volume scripts on the 2D camera re-apply
    /// volume. camera2D comes from Start.
    /// </summary>
    public void SaveValues()
    {
        Settings.SET_GRAPHICS_LEVEL(this.GraphicsLevel);
        Settings.SET_SOUNDS_LEVEL(this.SoundsLevel);
        bool mus = chkMusic.value;
        Settings.SET_MUSIC_ENABLED(mus);
        bool scroll = chkScroll.value;
        Settings.SET_DRAGSCROLL_ENABLED(scroll);

        scriptMusicVolume musicVolumeScript = this.camera2D.GetComponent<scriptMusicVolume>();
        musicVolumeScript.RegolaVolume();
        scriptSoundsVolume soundsVolumeScript = this.camera2D.GetComponent<scriptSoundsVolume>();
        soundsVolumeScript.RegolaVolume();

        string LINGUAGGIO = sprLangPopup.GetComponent<UIPopupList>().value.ToString();
        string corrente = Settings.GET_LANG();
        // Labels are only reloaded when the popup differs from the stored language. "Deutsch" is
        // mapped to "German" and any value starting with "Fra" to "French"; other values are saved
        // as they are.
        if (LINGUAGGIO != corrente)
        {
            if (LINGUAGGIO == "Deutsch")
            {
                LINGUAGGIO = "German";
            }
            //questa istruzione è perchè da localization mi ritorna 
            //non il nome della lingua che mi aspetto ma una stringa diversa
            if (LINGUAGGIO.StartsWith("Fra"))
            {
                LINGUAGGIO = "French";
            }
            LabelTranslator.LoadLabels(LINGUAGGIO);
            Settings.SET_LANG(LINGUAGGIO);
            justChangedLanguage = true;
        }
    }
    public override string GetType() { return "vWinMainOptions"; }

}

/// <summary>
/// Waiting window with a single animated child.
/// </summary>
public class vWinMessageWait : vNguiWindow
{
    public static new string Name = "vWinMessageWait";
    public GameObject Texture;

    void Start()
    {
        Panel = transform.GetComponent<UIPanel>();
        Debug.Log("PANEL WIZ " + Panel.name + " " +Panel.transform.childCount);
        
        // Only direct children are checked. A second child named "Texture" would make
        // Hashtable.Add throw for the duplicate key.
        for (int i = 0; i < Panel.transform.childCount; i++)
        {
            GameObject go = Panel.transform.GetChild(i).gameObject;
            string goName = go.name;
            if (goName == "Texture")
            {
                Debug.Log("Texture");
                Texture = go;
                // Registering the child in htButtons lets the base show and hide calls include it.
                htButtons.Add(goName, go);
            }
        }
        
        HideAllButtons();
    }

    public override void ShowAllButtons()
    {
        base.ShowAllButtons();
        // After the base shows the widgets, the Texture's tween is rewound and replayed from its
        // start.
        TweenPosition t = Texture.GetComponent<TweenPosition>();
        t.ResetToBeginning();
        t.Play();
    }

    public override void Button_Click() { }

    public override string GetType() { return "vWinMessageWait"; }
    
}
