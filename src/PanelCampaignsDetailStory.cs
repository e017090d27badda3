/*
 * Fills the story-mode campaign detail panel. It picks the story campaign, shows the current
 * scenario's briefing, score and gold, tints the panel for the German or Allied side, and animates
 * a progress map with iTween. Start caches the child widgets and calls Init. Init and
 * UpdateScenarioList read shared state from the parent root panel (currentCampaign, bar buttons)
 * and from CampaignManager. Button_Click sends the bar buttons to the main menu, the opening
 * dialog panel, the level scene, a resign confirmation or the prize window.
 */
using UnityEngine;
using System.Globalization;
using System.Linq;
using System;
using JsonFx.Json;

public class PanelCampaignsDetailStory : UISmartPanel{
	
	private UILabel lblCampaignTitle;
	private UILabel lblScenarioDescr;
	private UILabel lblScenarioTitle;
	private UILabel lblScenarioDuration;
	private UILabel lblPrimaryObjective;
	private UILabel lblSecondaryObjective;	
	private UILabel lblInitiative;	
	private UILabel lblBestScore;	
	
	private UITexture texCampaignImage;
	
	private UISprite sprScenarioDetailBackBriefing;
	private UISprite sprScenarioDetailBackMain;
	private UISprite sprCampaignTitleBack;	
	private UISprite frameBestScore;	
	private UISprite frameDuration;	
	private UISprite framePrimary;	
	private UISprite frameSecondary;	
	private UISprite frameInitiative;	
	
	private UITexture texTodoMap;
	private UITexture texDoneMap;
	private UITexture texCurrentMap;	
	private UITexture texHelmet;	
	private UITexture sprBar;	
	
	private UISprite sprHelmetNumber;
	
	/// <summary>
	/// Indexed by the integer value of PlayerSide in Init, so each array needs an entry at every
	/// side's index.
	/// </summary>
	public Texture[] helmetTextures;
	public Texture[] barTextures;
	
	/// <summary>
	/// Set by UpdateScenarioList and handed to CampaignManager when Play is clicked.
	/// </summary>
	private Scenario scenario;
	public GameObject PrefabScenarioCell;
	private UIGrid gridScrScenarios;
	private PlayerSide side;
	public GameObject winHelp;
	public GameObject winPrize;
	public GameObject winHelpCampaignOver;
	
	#region Init Methods
	
	private void Start (){
		
		lblCampaignTitle = FindChild<UILabel>("lblCampaignTitle");
		lblScenarioDescr = FindChild<UILabel>("lblScenarioDescr");
		lblScenarioTitle = FindChild<UILabel>("lblScenarioTitle");
		lblScenarioDuration = FindChild<UILabel>("lblScenarioDuration");
		lblPrimaryObjective = FindChild<UILabel>("lblPrimaryObjective");
		lblSecondaryObjective = FindChild<UILabel>("lblSecondaryObjective");
		lblInitiative = FindChild<UILabel>("lblInitiative");	
		lblBestScore = FindChild<UILabel>("lblBestScore");	
		
		texCampaignImage = FindChild<UITexture>("texCampaignImage");
		
		sprScenarioDetailBackBriefing = FindChild<UISprite>("sprScenarioDetailBackBriefing");
		sprScenarioDetailBackMain = FindChild<UISprite>("sprScenarioDetailBackMain");
		sprCampaignTitleBack = FindChild<UISprite>("sprCampaignTitleBack");	
			
		frameBestScore = FindChild<UISprite>("frameBestScore");	
		frameDuration = FindChild<UISprite>("frameDuration");	
		framePrimary = FindChild<UISprite>("framePrimary");	
		frameSecondary = FindChild<UISprite>("frameSecondary");	
		frameInitiative = FindChild<UISprite>("frameInitiative");		
		
		texTodoMap = FindChild<UITexture>("texTodoMap");
		texDoneMap = FindChild<UITexture>("texDoneMap");
		texCurrentMap =	FindChild<UITexture>("texCurrentMap");	
		
		texHelmet = FindChild<UITexture>("texHelmet");
		// Found by name in the whole scene rather than under this panel.
		sprBar = GameObject.Find("sprBar").GetComponent<UITexture>();
			
		// Init loops over Root.barButtons, so it only runs here once the root panel has them.
		if( Root.barButtons != null )
			Init();
		
		OpenWinHelp();
	}
	
	/// <summary>
	/// Shows the help window only on the first visit, because the PlayerPrefs key is written right
	/// after it opens.
	/// </summary>
	private void OpenWinHelp(){
		if (!PlayerPrefs.HasKey(Settings.GAME_SETTINGS_WINHELPPARAM.ToString())){
			winHelp.gameObject.SetActive(true);
			PlayerPrefs.SetString(Settings.GAME_SETTINGS_WINHELPPARAM.ToString(), "OK");				
		}
	}
	
	private void OpenWinEndCampaign(){
		if(CampaignManager.Instance.HasCampaignLastPoints(Root.currentCampaign.Name)){
			winHelpCampaignOver.gameObject.SetActive(true);
		}
	}
	
	private void Update(){
		
	}
	
	public override void Init() {
		
		// The widgets are found in Start, so a call that comes before Start returns without doing
		// anything.
		if (lblCampaignTitle == null)
			return;
		
		// por si se entra al panel directamente
		if(Root.currentCampaign == null){
			// obtengo la target campaign
				Root.currentCampaign = XmlGameEntity.GetAllFromRepository<Campaign>().Find(x => x.Mode == Campaign.CampaignMode.STORY);
		}
		
		if(Root.currentCampaign == null) {
			Debug.Log("No campaign was Found! There's not a story-mode campaign in the whole CAMPAIGN repository!");
			return;
		}
		
		// Comprobamos si la campaña en cuestión ya está empezada y si tiene algo empezado
		Root.currentCampaign = CampaignManager.Instance.
										GetStoryModeCampaign(Root.currentCampaign.Name);
		
		CampaignManager.Instance.PlayingCampaign = Root.currentCampaign;
		
		// Activo los botones de play y back
		foreach (UIButton button in Root.barButtons) {
			button.gameObject.SetActive(button == Root.sprBtnPlay || button == Root.sprBtnBack);
		}
		
		// Si la campaña tiene premio, muestro su botón
		if(Root.currentCampaign.Prize == null){
			// Set after the loop above, so the prize button's visibility depends only on whether
			// the campaign has a prize.
			Root.sprBtnPrize.gameObject.SetActive(false);
		} else {
			Root.sprBtnPrize.gameObject.SetActive(true);			
		}
		
		Debug.Log(Root.currentCampaign.Title);
		
		lblCampaignTitle.text = Root.currentCampaign.Title;
		
		// Any nationality other than exactly "GER" counts as the Allied side.
		if(Root.currentCampaign.Nationality == "GER"){
			side = PlayerSide.GERMAN;
			texCampaignImage.mainTexture = Resources.Load<Texture>("PinUp_GER"); 
		} else {
			side = PlayerSide.ALLIES;
			texCampaignImage.mainTexture = Resources.Load<Texture>("PinUp_US");
			
		}
		
		UpdateScenarioList();
		

		sprScenarioDetailBackBriefing.color = GetColorBackBriefing(side);
		sprScenarioDetailBackMain.color = GetColorBackMain(side);
		sprCampaignTitleBack.color = GetColorBackMain(side);	
		
		frameBestScore.color = GetColorBackFrame(side);	
		frameDuration.color = GetColorBackFrame(side);
		framePrimary.color = GetColorBackFrame(side);	
		frameSecondary.color = GetColorBackFrame(side);	
		frameInitiative.color = GetColorBackFrame(side);	

		texHelmet.mainTexture = helmetTextures[(int)side];
		sprBar.mainTexture = barTextures[(int)side];
		
		OpenWinEndCampaign();
	}
	
	/// <summary>
	/// Looked up on the parent at every access and never cached, so this panel must be a direct
	/// child of a PanelCampaignsRootStory.
	/// </summary>
	private PanelCampaignsRootStory Root { get { return transform.parent.gameObject.GetComponent<PanelCampaignsRootStory>(); } }
			

	/// <summary>
	/// Fills the briefing and starts the progress animations. With no story scenario it returns
	/// after updating only the Resign button, and the previous labels and maps stay in place.
	/// </summary>
	private void UpdateScenarioList() {
		
		Root.sprBtnResign.gameObject.SetActive(Root.currentCampaign.HasBegun);
		
		scenario = CampaignManager.Instance.
										GetStoryModeScenario(Root.currentCampaign.Name);
		
		if (scenario == null)
			return;

		// Any phase other than PURCHASE relabels Play as Continue, the same split GoToLevel uses
		// to choose between the recruitment scene and the field scene.
		bool check = (scenario.GameState.Phase != Phase.PURCHASE);
		
		((UILabel)Root.sprBtnPlay.transform.GetChild(0).GetComponent<UILabel>()).text = check == true ? "Continue" : "Play";
		
		lblScenarioDescr.text = scenario.Descr;
		lblScenarioTitle.text = scenario.Title;
		lblScenarioDuration.text = scenario.GameState.LastTurn + " Turns";
		// The enum name is lowercased and then title-cased, so ALLIES shows as Allies.
		lblInitiative.text = new CultureInfo("en-US", false).TextInfo.ToTitleCase(scenario.GameState.TurnSide.ToString().ToLower());
		lblPrimaryObjective.text = scenario.PrimaryObjective;
		lblSecondaryObjective.text = scenario.SecondaryObjective;
		
		// TOTAL SCORE
		int totalPoints = CampaignManager.Instance.GetScenarioPoints(Root.currentCampaign.Name);
		// int.MinValue from GetScenarioPoints is shown as 0.
		totalPoints = (totalPoints == int.MinValue) ? 0 : totalPoints;
		lblBestScore.text = totalPoints.ToString();
		
		// Three map layers per campaign are loaded by name. The base layer stays full, and the
		// other two are filled by the tweens below.
		texTodoMap.mainTexture = Resources.Load<Texture>("STORY_MAPS/" + Root.currentCampaign.Name + "_BnMap");
		texDoneMap.mainTexture = Resources.Load<Texture>("STORY_MAPS/" + Root.currentCampaign.Name + "_ColorMap");
		texCurrentMap.mainTexture = Resources.Load<Texture>("STORY_MAPS/" + Root.currentCampaign.Name + "_ActiveMap");		
		
		float totalScenarios = Root.currentCampaign.ScenarioSrcs.Length;
		float actualScenario = Array.IndexOf(Root.currentCampaign.ScenarioSrcs, scenario.Name);
		Root.currentCampaign.CurrentScenarioIndex = System.Convert.ToInt32(actualScenario);
		
		// The fills are reset before tweening, so a repeated call, such as after Resign, replays
		// the animation from empty.
		texTodoMap.fillAmount = 1;
		texDoneMap.fillAmount = 0;
		texCurrentMap.fillAmount = 0;
		
		float unitPerScenario = 1 / totalScenarios;
		float todoValue = actualScenario * unitPerScenario;
		float doneValue = (actualScenario + 1) * unitPerScenario;
		
		// Seconds per scenario. At index 1 the done layer fills in 0.5 s. The current layer then
		// goes from 0.25 to 0.5 over 1 s after a 0.5 s delay. The marker moves after 1 s, and the
		// helmet number fades in after 1.2 s.
		float timeUnitMove = 0.5f;
		
		int int1 = Root.currentCampaign.TotalGoldEarned;
		GameObject.Find("lblGoldAmount").GetComponent<UILabel>().text = int1.ToString();
		
		GameObject goContinue = GameObject.Find("DynamicScore");
		goContinue.transform.localPosition = 
			new Vector3(-goContinue.GetComponent<UIWidget>().width, goContinue.transform.localPosition.y);
		
		sprHelmetNumber = GameObject.Find("sprHelmetNumber").GetComponent<UISprite>();
		// Uses the 1-based scenario number, e.g. casco2 for index 1, and starts transparent.
		sprHelmetNumber.spriteName = "casco" + (actualScenario + 1).ToString();
		sprHelmetNumber.color = new Color(1,1,1,0);
		
		// iTween calls the onupdate methods by name on this object, so renaming the callbacks
		// below stops the map and the helmet from updating.
		iTween.ValueTo(base.gameObject, iTween.Hash(
			"from"			, 0,
			"to"			, todoValue,
			"time"			, timeUnitMove * actualScenario,
			"onupdatetarget", base.gameObject,
			"onupdate"		, "tweenTexDoneMapCallback",
			"easetype"		, iTween.EaseType.linear));
		
		iTween.ValueTo(base.gameObject, iTween.Hash(
			"from"			, todoValue,
			"to"			, doneValue,
			"time"			, timeUnitMove * (actualScenario+1),
			"onupdatetarget", base.gameObject,
			"onupdate"		, "tweenTexCurrentMapCallback",
			"easetype"		, iTween.EaseType.easeOutQuart,
			"delay"			, timeUnitMove * actualScenario,
			"islocal"		, true));
		
		// The marker is centred on the end of the current segment. A 400-wide map, doneValue 0.5
		// and an 80-wide marker give x = 160.
		iTween.MoveTo(goContinue, iTween.Hash(
			"position"		, new Vector3((texTodoMap.width * doneValue) - (goContinue.GetComponent<UIWidget>().width / 2),0,0),
			"time"			, timeUnitMove * (actualScenario+1),
			"easetype"		, iTween.EaseType.easeOutQuart,
			"delay"			, 1f * 2 *(timeUnitMove * actualScenario),
			"islocal"		, true));
		
		iTween.ValueTo(sprHelmetNumber.gameObject, iTween.Hash(
			"from"			, new Color(1,1,1,0),
			"to"			, new Color(1,1,1,1),
			"time"			, 2,
			"easetype"		, iTween.EaseType.easeOutQuart,
			"delay"			, 0.7f + (timeUnitMove * actualScenario),
			"onupdatetarget", base.gameObject,
			"onupdate"		, "tweenColorHelmetNumber"));
	}
	
	
	private void tweenTexDoneMapCallback(float newValue){
		texDoneMap.fillAmount = newValue;
	}

	private void tweenTexCurrentMapCallback(float newValue){
		texCurrentMap.fillAmount = newValue;
	}	

	private void tweenColorHelmetNumber(Color newValue){
		sprHelmetNumber.color = newValue;
	}	
	
	#endregion
	
	#region Methods
	
	/// <summary>
	/// Each check is a separate if rather than an else chain, and clicks are ignored while the
	/// panel is still opening.
	/// </summary>
	public override void Button_Click() {
		
		if (IsOpening)	return;
		
		GameObject go = UIButton.current.gameObject;
		
		// BACK
			if (go == Root.sprBtnBack.gameObject) {
				GameEnvironment.Instance.SceneManager.LoadLevel("MainMenu", "Transitions/SMFadeTransition");
			}
		
			// The scenario is stored in CampaignManager before leaving, where the dialog panel
			// reads it. A scenario with an opening dialog goes through PanelCampaignsDialog first.
			if (go == Root.sprBtnPlay.gameObject) {
				
				CampaignManager.Instance.PlayingCampaign = Root.currentCampaign;
				CampaignManager.Instance.PlayingScenario = scenario;
				if (CampaignManager.Instance.PlayingScenario.OpeningDialog != null)
					Root.ActivatePanel("PanelCampaignsDialog");
				else
					GoToLevel();
				
			}
			
			if(go == Root.sprBtnResign.gameObject) {
				WinMessage.Show("Do you really want to resign? You will have to start over the whole campaign!", true, false, null, null, () => { Resign(); }, "Resign", true);
			}
			
			// Matched by name, unlike the other buttons, which are compared with the root's
			// references.
			if(go.name == "sprBtnPrize"){
				vWindow_ShowPrize winPrizeScript = winPrize.GetComponent<vWindow_ShowPrize>();
				winPrizeScript.ShowWindow(true, Root.currentCampaign, Root.currentCampaign.Prize, false);
			}
	}
	
	/// <summary>
	/// Abandons the story and then rebuilds the whole panel through Init.
	/// </summary>
	public void Resign() {
		CampaignManager.Instance.AbandonStory(Root.currentCampaign);
		Init();
	}
	
	public void GoToLevel() {
		
		SMSceneManager SceneManager = GameEnvironment.Instance.SceneManager;
		if (CampaignManager.Instance.PlayingScenario.GameState.Phase == Phase.PURCHASE)
			SceneManager.LoadLevel("RecruitmentTileStory", "Transitions/SMFadeTransition");
		else
			SceneManager.LoadLevel("FieldMain", "Transitions/SMFadeTransition");
	}
	
	#endregion
		
    #region UI Updates
	
	/// <summary>
	/// Each color helper returns one color for ALLIES and another for every other side, with 0–255
	/// channels divided by 255.
	/// </summary>
	public Color GetColor1(PlayerSide side){
		switch(side){
		case PlayerSide.ALLIES:
			return new Color((111/255.0f), (148/255.0f), (178/255.0f), 0.8f);
		default:
			return new Color((74/255.0f), (135/255.0f), (39/255.0f), 0.69411767f);
			
		}	
	}
	
	public Color GetColorBackBriefing(PlayerSide side){
		switch(side){
		case PlayerSide.ALLIES:
			return new Color((86/255.0f), (120/255.0f), (148/255.0f), 1.0f);
		default:
			return new Color((138/255.0f), (150/255.0f), (138/255.0f), 0.9411765f);
			
		}	
	}

	public Color GetColorBackMain(PlayerSide side){
		switch(side){
		case PlayerSide.ALLIES:
			return new Color((111/255.0f), (148/255.0f), (178/255.0f), 1.0f);
		default:
			return new Color((88/255.0f), (112/255.0f), (88/255.0f), 0.9411765f);
		} 	
	}

	public Color GetColorBackTitle(PlayerSide side){
		switch(side){
		case PlayerSide.ALLIES:
			return new Color((111/255.0f), (148/255.0f), (178/255.0f), 1.0f);
		default:
			return new Color((138/255.0f), (150/255.0f), (138/255.0f), 0.9411765f);
		}	
	}
	
	public Color GetColorBackFrame(PlayerSide side){
		switch(side){
		case PlayerSide.ALLIES:
			return new Color((71/255.0f), (98/255.0f), (105/255.0f), 1.0f);
		default:
			return new Color((130/255.0f), (150/255.0f), (98/255.0f), 0.9411765f);
		}	
	}
	
		public Color GetColorWhite(){
			return new Color((178/255.0f), (178/255.0f), (178/255.0f), 0.69411767f);
		}	

    #endregion
}
