/*
 * Shows the scenarios of the campaign held by the parent PanelCampaignsRoot, with one cell per
 * scenario in a grid and a briefing area for the selected one. Start caches the child widgets,
 * then Init sets the bar buttons, the player side and the side colours, and rebuilds the grid
 * through UpdateScenarioList. A scenario is locked when any earlier scenario has a negative
 * objectives value, and the last unlocked scenario is selected one frame after the rebuild. Clicks
 * on cells and leaderboard buttons go through SelectScenario, which updates currentScenario and
 * the briefing labels. Button_Click then starts, resumes or resigns that scenario.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

public class PanelCampaignsDetail : UISmartPanel {
	
	private UILabel lblCampaignTitle;
	private UILabel lblScenarioDescr;
	private UILabel lblScenarioTitle;
	private UILabel lblScenarioDuration;
	private UILabel lblPrimaryObjective;
	private UILabel lblSecondaryObjective;
	private UILabel lblInitiative;
	
	/// <summary>
	/// Same order as the grid cells, so an index plus one is the scenario number shown on a cell
	/// and sent to the leaderboard.
	/// </summary>
	private List<Scenario> scenarios;	
	/// <summary>
	/// SelectScenario only ever sets this to an unlocked scenario; ResignCurrentScenario sets it to
	/// null for a moment before selecting again.
	/// </summary>
	private Scenario currentScenario;
 	
	/// <summary>
	/// Its right anchor is moved in SelectScenario so its length grows with difficulty, measured
	/// against the width of sprMaxDifficulty.
	/// </summary>
	private UISprite sprDifficulty;
	private UISprite sprMaxDifficulty;
	
	private UITexture texCampaignImage;
	
	// Windows background
	private UISprite sprScenarioDetailBackBriefing;
	private UISprite sprScenarioDetailBackMain;
	private UISprite sprCampaignTitleBack;
	
	// Frame Items
	private UISprite frameDifficulty;
	private UISprite frameDuration;
	private UISprite framePrimary;
	private UISprite frameSecondary;
	private UISprite frameInitiative;
	  	
	public GameObject winPrize;
	/// <summary>
	/// The cell template must have children named lblScenarioPoints, lblScenarioId,
	/// lblScenarioTitle, lblScenarioTut, sprStar0, sprStar1, sprLock, sprBtnLeaderboard,
	/// sprSelectedBackground and sprBackground (with sprFlag, sprHelmet, sprStripes,
	/// sprHelmetNumber). Transform.Find returns null for a missing child, so the GetComponent call
	/// that follows would fail.
	/// </summary>
	public GameObject PrefabScenarioCell;
	private UIGrid gridScrScenarios;
	
    /// <summary>
    /// Set in Init from the nationality, and read by the cell and colour code, so Init must set it
    /// before UpdateScenarioList runs.
    /// </summary>
    private PlayerSide side;
	
	public GameObject winHelp;   
	
	// Use this for initialization
	void Start () {
		// Widgets are cached once here and every later method reads these fields; an Init call
		// before this point returns early on the null lblCampaignTitle check.
		lblCampaignTitle = this.FindChild<UILabel>("lblCampaignTitle");
		lblScenarioDescr = this.FindChild<UILabel>("lblScenarioDescr");
		lblScenarioTitle = this.FindChild<UILabel>("lblScenarioTitle");
		lblScenarioDuration = this.FindChild<UILabel>("lblScenarioDuration");
		lblPrimaryObjective = this.FindChild<UILabel>("lblPrimaryObjective");
		lblSecondaryObjective = this.FindChild<UILabel>("lblSecondaryObjective");
		lblInitiative = this.FindChild<UILabel>("lblInitiative");
		
		gridScrScenarios = this.FindChild<UIGrid>("gridScrScenarios");
		
		sprDifficulty = this.FindChild<UISprite>("sprDifficulty");
		sprMaxDifficulty = this.FindChild<UISprite>("sprMaxDifficulty");
		
		texCampaignImage = this.FindChild<UITexture>("texCampaignImage");
		sprScenarioDetailBackBriefing = this.FindChild<UISprite>("sprScenarioDetailBackBriefing");
		sprScenarioDetailBackMain     = this.FindChild<UISprite>("sprScenarioDetailBackMain");
		sprCampaignTitleBack          = this.FindChild<UISprite>("sprCampaignTitleBack");
		
		frameDifficulty               = this.FindChild<UISprite>("frameDifficulty");
		frameDuration                 = this.FindChild<UISprite>("frameDuration");
		framePrimary                  = this.FindChild<UISprite>("framePrimary");
		frameSecondary                = this.FindChild<UISprite>("frameSecondary");
		frameInitiative               = this.FindChild<UISprite>("frameInitiative");
					
		// Init is skipped here when the root has no bar button list, because it loops over that
		// list.
		if(Root.barButtons != null) {
			Init();
		}
		
		OpenWinHelp();
	}
	
	void OpenWinHelp() {
		// HasKey only checks that the key is there, so the help window opens once per device; the
		// stored "OK" is just a marker.
		if(!PlayerPrefs.HasKey(Settings.GAME_SETTINGS_WINHELPPARAM_CAMP.ToString())){
			winHelp.gameObject.SetActive(true);
			PlayerPrefs.SetString(Settings.GAME_SETTINGS_WINHELPPARAM_CAMP.ToString(), "OK");
		}
	}
	
	// Update is called once per frame
	void Update () {	
	}
	
	public override void Init() {
		// Returns early when no campaign is chosen or when Start has not yet cached the widgets.
		if(Root.currentCampaign == null || lblCampaignTitle == null)
			return;
		
		Debug.Log("INITTING! currentCampaign = "+Root.currentCampaign.Title+"     ....    lblCampaign "+lblCampaignTitle);		
		
		foreach(UIButton btn in Root.barButtons) {
			// Only Play, Back, Help and Prize stay visible on the bar.
			btn.gameObject.SetActive(btn == Root.sprBtnPlayScenario || btn == Root.sprBtnBack || btn == Root.sprBtnHelp || btn == Root.sprBtnPrize); 												
		}

		// Overrides the line above, hiding the prize button when the campaign has no prize.
		if( Root.currentCampaign.Prize == null)
		    Root.sprBtnPrize.gameObject.SetActive(false);			
		else
			Root.sprBtnPrize.gameObject.SetActive(true);			
		
		lblCampaignTitle.text = Root.currentCampaign.Title;
		
		texCampaignImage.mainTexture = Resources.Load<Texture>(Root.currentCampaign.Image);
		
		// Only "GER" gives the German side; every other nationality, "ENG" included, gives ALLIES,
		// and "ENG" is checked again for the helmet sprite.
		if(CampaignManager.Instance.Nationality == "GER") {
			side = PlayerSide.GERMAN;
	    } else {
			side = PlayerSide.ALLIES;
	    }
		
		UpdateScenarioList ();
		
		sprScenarioDetailBackBriefing.color = GetColorBackBriefing(side);
		sprScenarioDetailBackMain.color = GetColorBackMain(side);
		sprCampaignTitleBack.color = GetColorBackMain(side);
		frameDifficulty.color = GetColorBackFrame(side);
		frameDuration.color = GetColorBackFrame(side);
		framePrimary.color = GetColorBackFrame(side);
		frameSecondary.color = GetColorBackFrame(side);
		frameInitiative.color = GetColorBackFrame(side);
	}
	
	/// <summary>
	/// Looked up with GetComponent on each access, so this panel must be a direct child of the
	/// object that holds PanelCampaignsRoot.
	/// </summary>
	private PanelCampaignsRoot Root {
		get { return this.transform.parent.gameObject.GetComponent<PanelCampaignsRoot>();}
	}
	
	private void UpdateScenarioList() {
		// Children are gathered first and destroyed afterwards, so the transform is not changed
		// while it is being enumerated. DestroyImmediate removes them at once, so the lookups by
		// name later in this pass only find the new cells.
		List<GameObject> destroyList = new List<GameObject> ();
		foreach(Transform child in gridScrScenarios.transform) {
			destroyList.Add (child.gameObject);
		}
		destroyList.ForEach(child => {
			GameObject.DestroyImmediate(child);
		});
		
		scenarios = Root.currentCampaign.ShallowScenarios;
		
		// locked starts false, so the first scenario is always unlocked. i counts the cells built
		// so far.
		bool locked = false;
		int i = 0;
		
		foreach(Scenario scenario in scenarios) {
			
			GameObject newButtonObject = NGUITools.AddChild(gridScrScenarios.gameObject, PrefabScenarioCell);
			UIWidget scenarioCell = newButtonObject.GetComponent<UIWidget>();
			// Each cell is named after its scenario. SelectScenario, OnShowLeaderboard and
			// GameObject.Find all look cells up by this name.
			scenarioCell.name  = scenario.Name;
			
			UILabel lblScenarioPoints = scenarioCell.transform.Find("lblScenarioPoints").GetComponent<UILabel>();
			UILabel lblScenarioIndex = scenarioCell.transform.Find("lblScenarioId").GetComponent<UILabel>();
			UILabel lblScenarioTitle = scenarioCell.transform.Find("lblScenarioTitle").GetComponent<UILabel>();
			UILabel lblScenarioTut = scenarioCell.transform.Find("lblScenarioTut").GetComponent<UILabel>();
			UISprite sprScenarioStar0 = scenarioCell.transform.Find("sprStar0").GetComponent<UISprite>();
			UISprite sprScenarioStar1 = scenarioCell.transform.Find("sprStar1").GetComponent<UISprite>();
			UISprite sprScenarioLocked = scenarioCell.transform.Find("sprLock").GetComponent<UISprite>();
			UIButton sprScenarioLeaderboard = scenarioCell.transform.Find("sprBtnLeaderboard").GetComponent<UIButton>();
			UISprite sprScenarioSelectedBack  = scenarioCell.transform.Find("sprSelectedBackground").GetComponent<UISprite>();
			
			UISprite sprBackground = scenarioCell.transform.Find("sprBackground").GetComponent<UISprite>();
			UISprite sprFlag = sprBackground.transform.FindChild("sprFlag").GetComponent<UISprite>();
			UISprite sprHelmet = sprBackground.transform.FindChild("sprHelmet").GetComponent<UISprite>();
			UISprite sprStripes = sprBackground.transform.FindChild("sprStripes").GetComponent<UISprite>();
			UISprite sprHelmetNumber = sprBackground.transform.FindChild("sprHelmetNumber").GetComponent<UISprite>();
						
			lblScenarioTut.gameObject.SetActive(scenario.IsTutorial);
						
			// A negative value hides both stars and the leaderboard button, leaves the points text
			// empty and locks every later scenario. A value of 0 shows sprStar0 and also sprStar1
			// as "star2". A positive value shows only sprStar1 as "star1".
			int points = CampaignManager.Instance.GetScenarioObjectives(scenario);
			sprScenarioStar0.gameObject.SetActive(points == 0);
			sprScenarioStar1.gameObject.SetActive(points > 0);
			UIToggle toggle = scenarioCell.GetComponent<UIToggle>();
			sprScenarioLeaderboard.gameObject.SetActive(points >= 0);
			
			if(points > 0) {
				sprScenarioStar1.spriteName = "star1";
				sprScenarioStar1.gameObject.SetActive(true);
			} else if(points == 0) {
				sprScenarioStar1.spriteName = "star2";
				sprScenarioStar1.gameObject.SetActive(true);
			}
			
			// Uses i + 1 before the pre-increment below, so the first cell gets "casco1" and index
			// text "1".
			sprHelmetNumber.spriteName = "casco"+(i+1).ToString();
			sprHelmetNumber.gameObject.SetActive(!locked);
			lblScenarioIndex.text = (++i).ToString();
			lblScenarioIndex.color = Color.white;
			
			lblScenarioPoints.text = "";
			lblScenarioIndex.gameObject.SetActive(!locked);			
			lblScenarioIndex.gameObject.SetActive(false);
			lblScenarioTitle.gameObject.SetActive(true);
			
			sprScenarioLocked.gameObject.SetActive(locked);				
			
			Debug.Log("IS LOCKED = "+locked);				
			sprScenarioSelectedBack.gameObject.SetActive(!locked);												
			if(points >= 0)
				lblScenarioPoints.text = CampaignManager.Instance.GetScenarioPoints(scenario).ToString();
								
			// A locked cell keeps its click delegate, but its toggle is disabled; SelectScenario
			// does not change the current scenario for a locked one.
			if(locked) {			
				toggle.enabled = false;
			} 
			
			// NGUI resolves these delegates by method name, so renaming OnSelectedScenario or
			// OnShowLeaderboard breaks the binding without a compile error.
			EventDelegate clicked = new EventDelegate(this, "OnSelectedScenario");
			scenarioCell.GetComponent<UIButton>().onClick.Add(clicked);
						
			EventDelegate lead = new EventDelegate(this, "OnShowLeaderboard");
			sprScenarioLeaderboard.onClick.Add(lead);
			
			lblScenarioTitle.text = scenario.Title;
			// Stored on the Scenario object itself; SelectScenario and the FindLast calls below
			// read it back.
			scenario.IsScenarioLocked = locked;
			
			// German cells use the German flag and helmet. "ENG" gets the UK helmet, and any other
			// nationality the US helmet, both with the US flag.
			if(side == PlayerSide.GERMAN) {
				sprFlag.spriteName = "difficulty_ger";
				sprHelmet.spriteName = "HELMET_GER";
				sprStripes.color = GetColor1 (side);
			} else if (CampaignManager.Instance.Nationality == "ENG") {
				sprFlag.spriteName = "difficulty_usa";
				sprHelmet.spriteName = "HELMET_UK";
				sprStripes.color = GetColor1 (side);
			} else {
				sprFlag.spriteName = "difficulty_usa";
				sprHelmet.spriteName = "HELMET_US";
                sprStripes.color = GetColor1 (side);
			}
			
			// Locked cells show the flag and grey stripes instead of the helmet.
			if(locked) {
				sprHelmet.gameObject.SetActive(false);
				sprFlag.gameObject.SetActive(true);
				sprStripes.color = GetColorWhite();
			}
			else {
				sprHelmet.gameObject.SetActive(true);
				sprFlag.gameObject.SetActive(false);
			}
			
			// "Déverouiller" scenario suivant
			locked |= CampaignManager.Instance.GetScenarioObjectives(scenario) < 0;
		}
		
		// Selects the last unlocked scenario, the furthest one reachable. Because the first
		// scenario is never locked, FindLast finds one whenever the list is not empty.
		if(scenarios.Count() > 0) {
			print("Selecting Scenario "+scenarios.FindLast(x => x.IsScenarioLocked == false).Name);
			// The selection runs at the end of the frame, after the Reposition call below.
			StartCoroutine(AutoSelectScenario(scenarios.FindLast(x => x.IsScenarioLocked == false).Name));
		}
		gridScrScenarios.GetComponent<UIGrid>().Reposition();
	}
	
	IEnumerator AutoSelectScenario(string scenarioName) {
		yield return new WaitForEndOfFrame();
		SelectScenario(scenarioName);
	}
	
	private void OnShowLeaderboard()
	{
		// The leaderboard needs a logged-in user, and a message is shown otherwise.
		if (ScoreManager.Window.ParseUserObject == null)
        {
			WinMessage.Show("You must login to access the leaderboard",true, false, null, null, null, "Heroes of Normandie",false);
            return;
        }
		
		// The leaderboard button is a direct child of its cell, so the parent's name is the
		// scenario name.
		string scenarioName = UIButton.current.transform.parent.name;				
		SelectScenario(scenarioName);
		
		WinLeaderboard winLeaderboard = GameObject.Find("winLeaderboard").GetComponent<WinLeaderboard>();
		winLeaderboard.Show();
		// Uses currentScenario, which keeps the earlier selection if the clicked scenario is
		// locked. The 1-based number is passed as a string, e.g. the third scenario gives "3".
		winLeaderboard.SelectCampaign(Root.currentCampaign.Name, ((scenarios.IndexOf(currentScenario))+1).ToString());		
	}
	
	private void OnSelectedScenario() {
		// Here UIButton.current is the cell itself, whose name is its scenario's name.
		string scenarioName = UIButton.current.name;
		SelectScenario(scenarioName);
	}
	
	private void SelectScenario(string scenarioName) {		
		// An unknown name gives null from Find, and the next line then throws. For a locked
		// scenario, currentScenario keeps its earlier value, so the briefing shows that one again
		// and the highlight loop below is skipped.
		Scenario selectedScenario = scenarios.Find(x => { return scenarioName == x.Name; });
		if(!selectedScenario.IsScenarioLocked) {
			currentScenario = selectedScenario;
		}		
		
		GameObject selectedObject = GameObject.Find(currentScenario.Name);
		if(selectedObject != null) {
			selectedObject.GetComponent<UIToggle>().value = true;
		}
		
		lblScenarioDescr.text = currentScenario.Descr;
		lblScenarioTitle.text = currentScenario.Title;
		lblScenarioDuration.text = currentScenario.GameState.LastTurn+" Turns"; 
		// The side name is lowercased and then title-cased with a fixed en-US culture, e.g.
		// "GERMAN" becomes "German".
		lblInitiative.text = new CultureInfo("en-US", false).TextInfo.ToTitleCase(currentScenario.GameState.TurnSide.ToString().ToLower());
		lblPrimaryObjective.text = currentScenario.PrimaryObjective;
		lblSecondaryObjective.text = currentScenario.SecondaryObjective;
		// Each difficulty point adds a fifth of the max sprite width, with integer division. E.g.
		// a width of 203 gives 40 per point, so difficulty 3 puts the right anchor 120 past the
		// left.
		sprDifficulty.rightAnchor.absolute = sprDifficulty.leftAnchor.absolute + (sprMaxDifficulty.width/5) * (currentScenario.Difficulty);
		
		// A saved game for the requested name switches the play button to "Continue Scenario" and
		// shows the resign button.
		bool hasSavedGame = (CampaignManager.Instance.GetSavedScenarioString (scenarioName) != null);
		Root.sprBtnPlayScenario.transform.GetChild(0).GetComponent<UILabel>().text = hasSavedGame ? "Continue Scenario" : "Play Scenario";
		Root.sprBtnResignScenario.gameObject.SetActive(hasSavedGame);
		
		// The last unlocked scenario keeps coloured stripes below, even when its own objectives
		// value is negative.
		Scenario selectedLocked = scenarios.FindLast(x => x.IsScenarioLocked == false);
		
		if(!selectedScenario.IsScenarioLocked) {
			// The chosen cell gets an amber index and tinted stripes and hides its selected
			// background. Other cells get a white index, with side-coloured stripes if reachable
			// and grey ones if not.
			foreach(Scenario scenario in scenarios) {
				if(scenario.Name == scenarioName) {
					GameObject child = gridScrScenarios.transform.FindChild(scenario.Name).gameObject;
					UIWidget cell = child.GetComponent<UIWidget>();
					
					UILabel lblScenarioPoints = cell.transform.Find("lblScenarioPoints").GetComponent<UILabel>();
					UILabel lblScenarioIndex = cell.transform.Find("lblScenarioId").GetComponent<UILabel>();
					UILabel lblScenarioTitle = cell.transform.Find("lblScenarioTitle").GetComponent<UILabel>();
					UISprite sprScenarioStar0 = cell.transform.Find("sprStar0").GetComponent<UISprite>();
					UISprite sprScenarioStar1 = cell.transform.Find("sprStar1").GetComponent<UISprite>();
					UISprite sprScenarioLocked = cell.transform.Find("sprLock").GetComponent<UISprite>();
					UIButton sprScenarioLeaderboard = cell.transform.Find("sprBtnLeaderboard").GetComponent<UIButton>();
					UISprite sprScenarioSelectedBack  = cell.transform.Find("sprSelectedBackground").GetComponent<UISprite>();
					
					UISprite sprBackground = cell.transform.Find("sprBackground").GetComponent<UISprite>();
					UISprite sprFlag = sprBackground.transform.FindChild("sprFlag").GetComponent<UISprite>();
					UISprite sprHelmet = sprBackground.transform.FindChild("sprHelmet").GetComponent<UISprite>();
					UISprite sprStripes = sprBackground.transform.FindChild("sprStripes").GetComponent<UISprite>();
										
					lblScenarioIndex.color = new Color(1, 0.73333336f, 0, 1);
					sprScenarioSelectedBack.gameObject.SetActive(false);
					sprStripes.color = new Color(1, 0.80784315f, 0, 0.69411767f);
				}
				else {
					Scenario selectedScenario2 = scenarios.Find(x => { return scenarioName == x.Name; });
					GameObject child = gridScrScenarios.transform.FindChild(scenario.Name).gameObject;
					UIWidget cell = child.GetComponent<UIWidget>();
					UISprite sprBackground = cell.transform.Find("sprBackground").GetComponent<UISprite>();
					UISprite sprFlag = sprBackground.transform.FindChild("sprFlag").GetComponent<UISprite>();
					UISprite sprHelmet = sprBackground.transform.FindChild("sprHelmet").GetComponent<UISprite>();
					UISprite sprStripes = sprBackground.transform.FindChild("sprStripes").GetComponent<UISprite>();
					UILabel lblScenarioIndex = cell.transform.Find("lblScenarioId").GetComponent<UILabel>();
					
					lblScenarioIndex.color = Color.white;
					bool locked = (CampaignManager.Instance.GetScenarioObjectives(scenario) < 0);
					if(!locked || selectedLocked.Name == scenario.Name)  {
						sprStripes.color = GetColor1(side);
					}
					else {
						sprStripes.color = GetColorWhite();
					}
				}						
			}			
		}
	}
	
	public override void Button_Click() {
		// Clicks are ignored while the panel is still opening. The checks below are separate ifs,
		// each matching one button.
		if(IsOpening) {
			return;
		}
		
		GameObject currentButton = UIButton.current.gameObject;
		if(currentButton == Root.sprBtnBack.gameObject) {
			Root.ActivatePanel("PanelCampaigns");
		}
		
		if(currentButton == Root.sprBtnPlayScenario.gameObject) {
			// Multiplayer playing state is cleared before the campaign one is set.
			MultiplayerManager.Instance.PlayingScenario = null;
			MultiplayerManager.Instance.PlayingGamesList = null;
			
			CampaignManager.Instance.PlayingCampaign = Root.currentCampaign;
			// A saved scenario is resumed when there is one. Otherwise a new Scenario whose Src is
			// the scenario name is set and StartNewScenario is called.
			CampaignManager.Instance.PlayingScenario = CampaignManager.Instance.GetSavedScenario(currentScenario.Name);
			if(CampaignManager.Instance.PlayingScenario == null) {
				CampaignManager.Instance.PlayingScenario = new Scenario() {
					Src = currentScenario.Name
				};
				CampaignManager.Instance.StartNewScenario();
			}
			// A scenario with an opening dialog goes to the dialog panel first, and any other
			// loads the field scene directly.
			if(CampaignManager.Instance.PlayingScenario.OpeningDialog != null) {
				Root.ActivatePanel("PanelCampaignsDialog");
			} else {
				GoToLevel();
			}
		}
		
		if(currentButton == Root.sprBtnResignScenario.gameObject) {
			// ResignCurrentScenario runs only from the confirmation callback.
			WinMessage.Show("Do you really want to restart this mission? You will lose game in progress!", true, false, null, null, () => ResignCurrentScenario(), "Resign", true);		
		}
		
		// The prize button is matched by name, not by reference like the others.
		if(UIButton.current.name == "sprBtnPrize") {		
				vWindow_ShowPrize window = winPrize.GetComponent<vWindow_ShowPrize>();
				window.ShowWindow(true, Root.currentCampaign, Root.currentCampaign.Prize, false);
		}
	}	
	
	public void ResignCurrentScenario() {
		// Clearing currentScenario and selecting by name again refreshes the briefing and the play
		// and resign buttons. The scenario was current, so it is unlocked and becomes current
		// again.
		CampaignManager.Instance.AbandonScenario(currentScenario);
		string scenarioName = currentScenario.Name;
		currentScenario = null;
		SelectScenario(scenarioName);
	}
	
    public void GoToLevel()
    {
		// Loads the "FieldMain" scene with a fade transition.
		SMSceneManager sceneManager = GameEnvironment.Instance.SceneManager;
		sceneManager.LoadLevel("FieldMain", "Transitions/SMFadeTransition");			
    }

	/// <summary>
	/// Stripe tint for reachable cells: blue-grey for the German side, green for any other.
	/// </summary>
	public Color GetColor1(PlayerSide side) {
		if(side == PlayerSide.GERMAN) {
			return new Color(117f/255f, 148f/255f, 178f/255f, 0.8f);
		}
		return new Color(74f/255f, 135f/255f, 39f/255f, 0.69411767f);
	}
	
	/// <summary>
	/// The panel and frame colours below follow one pattern: fully opaque blue tones for the German
	/// side, and slightly transparent green-grey for any other.
	/// </summary>
	public Color GetColorBackBriefing(PlayerSide side) {
		if(side == PlayerSide.GERMAN) {			
			return new Color(86f/255f, 120f/255f, 148f/255f, 1);
		}
		return new Color(138f/255f, 150f/255f, 138f/255f, 0.9411765f);
	}
	
	public Color GetColorBackMain(PlayerSide side) {
		if(side == PlayerSide.GERMAN) {
			return new Color(117f/255f, 148f/255f, 178f/255f, 1);
		}
		return new Color(88f/255f, 112f/255f, 88f/255f, 0.9411765f);
	}
	
	public Color GetColorBackTitle(PlayerSide side) {
		if(side == PlayerSide.GERMAN) {
			return new Color(117f/255f, 148f/255f, 178f/255f, 1);
		}
		return new Color(138f/255f, 150f/255f, 138f/255f, 0.9411765f);
	}
	
	public Color GetColorBackFrame(PlayerSide side) {
		if(side == PlayerSide.GERMAN) {
			return new Color(71f/255f, 98f/255f, 105f/255f, 1);
		}
		return new Color(130f/255f, 150f/255f, 98f/255f, 0.9411765f);
	}	
	
	/// <summary>
	/// Grey used for the stripes of locked or unreachable cells.
	/// </summary>
	public Color GetColorWhite() {
		return new Color(178f/255f, 178f/255f, 178f/255f, 0.69411767f);
	}
}
