/*
 * Drives the scenario editor's NGUI menus. Each button handler highlights its button, fills a
 * side, bottom or top panel from the XML repository or the editor scenario's armies, and slides
 * panels in and out with iTween. Most panel swaps run in two phases: a handler records the panels
 * in fields such as panelSideToOpen, panelSideToTurnOff, boxToOpen and boxToClose, starts a tween,
 * and an oncomplete callback on this object reads those fields to hide the old panel and bring in
 * the new one. actualPanelSide, currentBox and actualButton record what is showing, and each click
 * compares against them so the panel already shown is not reopened. A wizard over buttonSets,
 * indexed by currentButtonSet from 0 to 6, moves through OnForwardButton and OnBackButton, with
 * CheckStepCondition gating each forward step on the scenario's armies and conditions.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;


public class MenuManager : MonoBehaviour {
    public bool isFinalUser = true;
    /// <summary>
    /// Selected map layout, from 1 to 6. The On...Size handlers set it and use mapSize - 1 as the
    /// index into mapSprites, and OnNewScenarioButton passes it to the Create3DMap coroutine. Any
    /// value outside 1..6 would index past mapSprites.
    /// </summary>
    private int mapSize = 1;
    public GameObject mainPanel;
    public GameObject mapPanel;
    public GameObject mapSizePanel;
    public GameObject buildingPanel;
    public GameObject recruitList1_1Panel;
    public GameObject recruitList1_2Panel;
    public GameObject recruitList2_1Panel;
    public GameObject recruitList2_2Panel;
    public GameObject recruitBoxPanelSide1;
    public GameObject recruitBoxPanelSide2;

    public GameObject buyUnitList1_1Panel;
    public GameObject buyUnitList1_2Panel;
    public GameObject buyUnitList2_1Panel;
    public GameObject buyUnitList2_2Panel;
    public GameObject buyOptionPanelSide1;
    public GameObject buyOptionPanelSide2;
    public GameObject unitBoxPanelSide1;
    public GameObject unitBoxPanelSide2;
    public GameObject optionBoxPanelSide1;
    public GameObject optionBoxPanelSide2;


    public GameObject counterPanel;
    public GameObject rotationPanel;
    public GameObject infoPanel;
    public GameObject toolPanel;
    public GameObject areaSelectPanel;
    public GameObject armyPanel;
    public GameObject unitListSide1Panel;
    public GameObject unitListSide2Panel;
    public GameObject itemListPanel;
	public GameObject saveLoadPanel;
    
    public GameObject victoryConditionPanel;
    public GameObject extraFreezeButton;
    public GameObject missionInfoPanel;
    public GameObject infoLog;
    public GameObject eventDeletePanel;

    public UISprite[] buttons;
    public UISprite[] side1Flag;
    public UISprite[] side2Flag;
    public UISlider recruitSlider;
    public UISlider roundSlider;

    public UILabel recruitPointLabel;
    public UILabel roundLabel;
  
    public UISprite[] mapSprites;

    public UIAtlas[] atlases;

    public GameObject[] buttonSets;

    /// <summary>
    /// Side panel that is shown now, or one already chosen to replace it. Click handlers compare
    /// against it so a click on the shown panel does nothing, and ClosePanelSideDone sets it back
    /// to null once a close tween ends.
    /// </summary>
    private GameObject actualPanelSide;
    /// <summary>
    /// Set by TemporaryCloseCurrentPanel and consumed by OpenBackPreviousPanel, so the tool panel
    /// can hide the side panel and bring the same one back afterwards.
    /// </summary>
    private GameObject previousPanelSide;
    /// <summary>
    /// Panel that OpenNewPanelSide activates and slides in once the outgoing panel's tween
    /// completes. It is read in the callback, so it must still hold the incoming panel when that
    /// tween ends.
    /// </summary>
    private GameObject panelSideToOpen;
    /// <summary>
    /// Outgoing panel that the close callbacks deactivate. Each callback sets it back to null after
    /// use, so a later callback does not hide the same panel again.
    /// </summary>
    private GameObject panelSideToTurnOff;
    private GameObject actualPanelBottom;
    /// <summary>
    /// Bottom panel that ClosePanelBottomDone deactivates after its slide-out. Callers set it
    /// before starting the tween that fires that callback.
    /// </summary>
    public GameObject oldPanelBottom;
    /// <summary>
    /// Top panel that TopPanelClose deactivates. There is only one slot, so CloseTopPanel refuses a
    /// second close while panelBusy is set.
    /// </summary>
    public GameObject panelTopToClose;
    /// <summary>
    /// Button sprite that is highlighted now. Its parent UIButton's normalSprite, or in some places
    /// the sprite's own spriteName, gets its "on"/"off" text swapped when another button takes
    /// over.
    /// </summary>
    private UISprite actualButton;
    private UISprite previousButton;
    private InfoPanelHandler infoP;
    private ToolPanelHandler toolP;
    private RecruitPanelHandler recruitP_GER;
    private RecruitPanelHandler recruitP_USA;
    private ArmyPanelHandler armyP;
    private CounterPanelHandler counterP;
    /// <summary>
    /// True while a recruit box is shown for a recruit list. ClosePanel uses it to decide whether
    /// switching to a map, building, unit or item panel must also raise the recruit box.
    /// </summary>
    private bool recruitPanelOpen = false;
    private PositionableItem actualItem;
    private int actualTeamColor = 0;
    private PlayerSide actualSide;
    public int scenarioRounds;

    /// <summary>
    /// Object whose info is shown in the info panel. OnCloseInfo sends it "OnDrop" and then forgets
    /// it.
    /// </summary>
    private GameObject actualItemSelected;
    private NationalityEnum side1;
    private NationalityEnum side2;
	
    /// <summary>
    /// Index of the wizard's active set in buttonSets. The forward and back handlers move it
    /// between 0 and 6, and several values skip steps depending on multiplayer and point mode.
    /// </summary>
    private int currentButtonSet = 0;
    /// <summary>
    /// Recruit list that ClosePanel last closed. CloseOptionPanel reopens and reloads it when the
    /// counter panel closes, then clears it.
    /// </summary>
    private GameObject lastRecListPanel;
    public bool isMultiplayer;
    public bool isMultyPoints;
    /// <summary>
    /// Lower box that is shown (unit, option or recruit box). The box handlers swap or close it,
    /// and CloseCurrentBoxDone resets it to null.
    /// </summary>
    private GameObject currentBox;
    /// <summary>
    /// Incoming and outgoing boxes of a SwapBoxes call, read later by CloseBoxDone. A second swap
    /// started before that callback replaces both fields, so the callback then acts on the newer
    /// pair.
    /// </summary>
    private GameObject boxToOpen;
    private GameObject boxToClose;
    public UISprite preLoadSprite;
    public ConsequencesPanelHandler currentConsequencePanel;
    /// <summary>
    /// Set while a top-panel or victory-panel tween is running. The close methods refuse to start
    /// another tween until the completion callback clears it.
    /// </summary>
    private bool panelBusy = false;
    public UILabel deployGerCounter;
    public UILabel deployUsaCounter;

    /// <summary>
    /// Options built in Awake, one per repository option, each carrying only Src set from the
    /// repository entry's Name. OnRecruitTile filters these by tile compatibility instead of
    /// reading the repository again.
    /// </summary>
    private List<RecruitmentOption> optionsList = new List<RecruitmentOption>();

    /// <summary>
    /// Set by Awake, so the last MenuManager to wake becomes the one returned by instance.
    /// </summary>
    private static MenuManager _instance = null;

    /// <summary>
    /// Accessor that other components use to reach the menu. When no instance has registered, it
    /// logs a warning, creates a GameObject named "MenuManager", adds this component and returns
    /// it.
    /// </summary>
    public static MenuManager instance
    {
        get
        {
            if (_instance == null) {
                Debug.LogWarning("No MenuManager component in scene. Creating one now " +
                    "with default configuration. Add one manually if you wish to " +
                    "configure infill support. Please refer to the guide for more details.");

                var go = new GameObject();
                go.name = "MenuManager";
                go.AddComponent<MenuManager>();
                _instance = go.GetComponent<MenuManager>();
               
            }

            return _instance;
        }
    }

    /// <summary>
    /// Awake registers the singleton and caches the handler components. infoPanel, the two recruit
    /// boxes, armyPanel and counterPanel must be assigned, because GetComponent is called on them
    /// directly; toolPanel alone is optional.
    /// </summary>
    void Awake() {
        _instance = this;
        infoP = infoPanel.GetComponent<InfoPanelHandler>();
 
        if(toolPanel != null)
            toolP = toolPanel.GetComponent<ToolPanelHandler>();
        recruitP_GER = recruitBoxPanelSide1.GetComponent<RecruitPanelHandler>();
        recruitP_USA = recruitBoxPanelSide2.GetComponent<RecruitPanelHandler>();
        armyP = armyPanel.GetComponent<ArmyPanelHandler>();
        counterP = counterPanel.GetComponent<CounterPanelHandler>();

        // Copies every repository recruitment option into optionsList as a new object whose Src is
        // the option's Name, so the list holds one entry per repository option.
        List<RecruitmentOption> optionFromRepo = XmlGameEntity.GetAllFromRepository<RecruitmentOption>(true, false);
        foreach (RecruitmentOption opt in optionFromRepo)
        {
            optionsList.Add(new RecruitmentOption() { Src = opt.Name });
        }
        // Pre_LoadGUI runs after the handlers are cached, and it expects preLoadSprite and both
        // recruit tile atlases to be assigned.
        Pre_LoadGUI();
    }

    /// <summary>
    /// Points preLoadSprite at the first sprite of the GER recruit tile atlas and then of the USA
    /// atlas. The second assignment overwrites the first, so the sprite ends on the USA atlas. Each
    /// atlas needs at least one sprite, or spriteList[0] throws.
    /// </summary>
    void Pre_LoadGUI() {
        print("in pre-load");
        UIAtlas atlas = GetAtlas(AtlasEnum.RecruitTileGER);
        preLoadSprite.atlas = atlas;
        preLoadSprite.spriteName = atlas.spriteList[0].name;

        atlas = GetAtlas(AtlasEnum.RecruitTileUSA);
        preLoadSprite.atlas = atlas;
        preLoadSprite.spriteName = atlas.spriteList[0].name;
    }

    /// <summary>
    /// Shows the map panel. It marks the GUI as in use, leaves area selection if it is active, and
    /// moves the highlight to buttons[0]. If another side panel is shown, ClosePanel slides it out
    /// and OpenNewPanelSide brings the map panel in; with nothing shown, the map panel slides
    /// straight to (-289, 83.5).
    /// </summary>
    private void OnMapButton() {
        OnNGUI();
        if (GameState_Manager.instance.CurrentState == GameState_Manager.instance.S_GameStateAreaSelection) {
            AreaSelectHandler.instance.OnCloseAreaButton();
        }
        if (actualButton != null) {
            // The highlight is carried by the parent UIButton's normalSprite. String.Replace
            // changes every match, so the scheme relies on "on" or "off" appearing in the sprite
            // name only as the state marker.
            actualButton.transform.parent.GetComponent<UIButton>().normalSprite = actualButton.transform.parent.GetComponent<UIButton>().normalSprite.Replace("on", "off");
        }
        actualButton = buttons[0];
        
        actualButton.transform.parent.GetComponent<UIButton>().normalSprite = actualButton.transform.parent.GetComponent<UIButton>().normalSprite.Replace("off", "on");

        if (actualPanelSide == null || actualPanelSide != mapPanel) {
            if (actualPanelSide != null) {
                panelSideToOpen = mapPanel;
                ClosePanel(actualPanelSide, mapPanel);
            } else {
                actualPanelSide = mapPanel;
                mapPanel.SetActive(true);
                iTween.MoveTo(mapPanel, iTween.Hash("position", new Vector3(-289f, 83.5f, 0), "islocal", true, "time", 1));
            }
        }
    }

    /// <summary>
    /// Same flow as OnMapButton for the building panel, using buttons[1]. When no side panel is
    /// shown, the slide-in names ClosePanelBuilding as its callback without an oncompletetarget, so
    /// iTween sends that message to buildingPanel itself rather than to this object.
    /// </summary>
    private void OnBuildButton() {
        OnNGUI();
        if (GameState_Manager.instance.CurrentState == GameState_Manager.instance.S_GameStateAreaSelection) {
            AreaSelectHandler.instance.OnCloseAreaButton();
        }
        if (actualButton != null) {
            actualButton.transform.parent.GetComponent<UIButton>().normalSprite = actualButton.transform.parent.GetComponent<UIButton>().normalSprite.Replace("on", "off");            
        }
        actualButton = buttons[1];
        actualButton.transform.parent.GetComponent<UIButton>().normalSprite = actualButton.transform.parent.GetComponent<UIButton>().normalSprite.Replace("off", "on");

        if (actualPanelSide == null || actualPanelSide != buildingPanel) {
            if (actualPanelSide != null) {
                panelSideToOpen = buildingPanel;
                ClosePanel(actualPanelSide, buildingPanel);
            } else {
                actualPanelSide = buildingPanel;
                buildingPanel.SetActive(true);
                iTween.MoveTo(buildingPanel, iTween.Hash("position", new Vector3(-289f, 83.5f, 0), "islocal", true, "time", 1, "onComplete", "ClosePanelBuilding"));
            }
        }
    }

    /// <summary>
    /// Opens the buy list for side-1 units whose repository entry has side GERMAN and nationality
    /// "GER", highlights buttons[6], and makes sure the side-1 unit box is showing. A click while
    /// this list is already shown only re-highlights the button and checks the box.
    /// </summary>
    public void OnGermanUnitButton1()
    {
        UnitListPanelManager p1 = buyUnitList1_1Panel.GetComponent<UnitListPanelManager>();
        List<Unit> unitFromRepo = XmlGameEntity.GetAllFromRepository<Unit>(true, false);
        List<Unit> temp1 = unitFromRepo.FindAll(x => x.PlayerSide == PlayerSide.GERMAN);
        temp1 = temp1.FindAll(x => x.Nationality == "GER");

        if (actualButton != null)
        {
            actualButton.transform.parent.GetComponent<UIButton>().normalSprite = actualButton.transform.parent.GetComponent<UIButton>().normalSprite.Replace("on", "off");
        }
        actualButton = buttons[6];
        actualButton.transform.parent.GetComponent<UIButton>().normalSprite = actualButton.transform.parent.GetComponent<UIButton>().normalSprite.Replace("off", "on");
        // With another side panel shown, the list is filled right after ClosePanel starts the
        // swap, so it already holds its items when OpenNewPanelSide slides it in at x = -290.
        if (actualPanelSide != null)
        {
            if (actualPanelSide != buyUnitList1_1Panel)
            {
              
                ClosePanel(actualPanelSide, buyUnitList1_1Panel);
                print("SET SIDE 1 " + side1.ToString());
                p1.LoadItemsToBuy(temp1);
                panelSideToOpen = buyUnitList1_1Panel;
            }
        }
        else
        {
            buyUnitList1_1Panel.SetActive(true);
           
            p1.LoadItemsToBuy(temp1);
            // The target is 517 to the right of unitListSide1Panel's local position, not this
            // panel's own, so the two lists need matching layouts.
            iTween.MoveTo(buyUnitList1_1Panel, iTween.Hash("position", unitListSide1Panel.transform.localPosition + new Vector3(517f, 0f, 0), "islocal", true, "time", 0.5f, "easetype", "EaseOutQuad"));
            actualPanelSide = buyUnitList1_1Panel;
        }

        // With no box shown, the unit box is activated and dropped 800 units over one second. If
        // another box is shown, SwapBoxes raises that one and CloseBoxDone drops this one in.
        // Nothing happens when this box is already current.
        if (currentBox == null)
        {
            if (unitBoxPanelSide1.activeSelf == false)
            {
                unitBoxPanelSide1.SetActive(true);
                currentBox = unitBoxPanelSide1;
             
                iTween.MoveTo(unitBoxPanelSide1, iTween.Hash("position", unitBoxPanelSide1.transform.localPosition + new Vector3(0f, -800f, 0), "easetype", "EaseOutQuint", "islocal", true, "time", 1));
            }
        }
        else
        {
            if (currentBox != unitBoxPanelSide1)
            {
                boxToClose = currentBox;
                boxToOpen = unitBoxPanelSide1;
                SwapBoxes();
            }
        }
    }

    /// <summary>
    /// Same flow as OnGermanUnitButton1 for units with side GERMAN and nationality "GE2", using
    /// buttons[7] and buyUnitList1_2Panel. It shares the side-1 unit box, so switching between the
    /// two German lists leaves the box in place.
    /// </summary>
    public void OnGermanUnitButton2(){
		UnitListPanelManager p1 = buyUnitList1_2Panel.GetComponent<UnitListPanelManager>();
		List<Unit> unitFromRepo = XmlGameEntity.GetAllFromRepository<Unit>(true,false);
		List<Unit> temp1 = unitFromRepo.FindAll(x=>x.PlayerSide == PlayerSide.GERMAN);
		temp1 = temp1.FindAll(x=> x.Nationality == "GE2");

        if (actualButton != null){
            actualButton.transform.parent.GetComponent<UIButton>().normalSprite = actualButton.transform.parent.GetComponent<UIButton>().normalSprite.Replace("on", "off");            
        }
        actualButton = buttons[7];
        actualButton.transform.parent.GetComponent<UIButton>().normalSprite = actualButton.transform.parent.GetComponent<UIButton>().normalSprite.Replace("off", "on");
        if (actualPanelSide != null){
			if(actualPanelSide != buyUnitList1_2Panel){
                
	            ClosePanel(actualPanelSide, buyUnitList1_2Panel);
				p1.LoadItemsToBuy(temp1);
	            panelSideToOpen = buyUnitList1_2Panel;
			}
        }else{
			buyUnitList1_2Panel.SetActive(true);
			
			p1.LoadItemsToBuy(temp1);
			// Unlike the first German list, the slide-in target is computed from this panel's own
			// local position plus 517.
			iTween.MoveTo(buyUnitList1_2Panel, iTween.Hash("position", buyUnitList1_2Panel.transform.localPosition+ new Vector3(517f, 0f, 0),"islocal",true,"time",0.5f, "easetype", "EaseOutQuad"));
	        actualPanelSide = buyUnitList1_2Panel;
			}
        
        if (currentBox == null)
        {
            if (unitBoxPanelSide1.activeSelf == false)
            {
                unitBoxPanelSide1.SetActive(true);
                currentBox = unitBoxPanelSide1;
                iTween.MoveTo(unitBoxPanelSide1, iTween.Hash("position", unitBoxPanelSide1.transform.localPosition + new Vector3(0f, -800f, 0), "easetype", "EaseOutQuint",  "islocal", true, "time", 1));
            }
        }
        else
        {
            if (currentBox != unitBoxPanelSide1)
            {
                boxToClose = currentBox;
                boxToOpen = unitBoxPanelSide1;
                SwapBoxes();
            }
        }
	}

	/// <summary>
	/// Opens the buy list for side-2 units with side ALLIES and nationality "USA", highlights
	/// buttons[8], and brings in the side-2 unit box. If a side-1 box is shown, that box is swapped
	/// out.
	/// </summary>
	public void OnAlliesUnitButton1(){
		UnitListPanelManager p1 = buyUnitList2_1Panel.GetComponent<UnitListPanelManager>();
		List<Unit> unitFromRepo = XmlGameEntity.GetAllFromRepository<Unit>(true,false);
		List<Unit> temp1 = unitFromRepo.FindAll(x=>x.PlayerSide == PlayerSide.ALLIES);
		temp1 = temp1.FindAll(x=> x.Nationality == "USA");

        if (actualButton != null){
            actualButton.transform.parent.GetComponent<UIButton>().normalSprite = actualButton.transform.parent.GetComponent<UIButton>().normalSprite.Replace("on", "off");            
        }
        actualButton = buttons[8];
        actualButton.transform.parent.GetComponent<UIButton>().normalSprite = actualButton.transform.parent.GetComponent<UIButton>().normalSprite.Replace("off", "on");
        if (actualPanelSide != null){
			if(actualPanelSide != buyUnitList2_1Panel){
	            ClosePanel(actualPanelSide, buyUnitList2_1Panel);
				p1.LoadItemsToBuy(temp1);
	            panelSideToOpen = buyUnitList2_1Panel;
			}
        }else{
			buyUnitList2_1Panel.SetActive(true);
			
			p1.LoadItemsToBuy(temp1);
			iTween.MoveTo(buyUnitList2_1Panel, iTween.Hash("position", buyUnitList2_1Panel.transform.localPosition+ new Vector3(517f, 0f, 0),"islocal",true,"time",0.5f, "easetype", "EaseOutQuad"));
	        actualPanelSide = buyUnitList2_1Panel;
			}

        if (currentBox == null)
        {
            if (unitBoxPanelSide2.activeSelf == false)
            {
                unitBoxPanelSide2.SetActive(true);
                currentBox = unitBoxPanelSide2;
                iTween.MoveTo(unitBoxPanelSide2, iTween.Hash("position", unitBoxPanelSide2.transform.localPosition + new Vector3(0, -800f, 0), "easetype", "EaseOutQuint", "islocal", true, "time", 1));
            }
        }
        else
        {
            if (currentBox != unitBoxPanelSide2)
            {
                boxToClose = currentBox;
                boxToOpen = unitBoxPanelSide2;
                SwapBoxes();
            }
        }
	}
    
	/// <summary>
	/// Same flow as OnAlliesUnitButton1 for units with side ALLIES and nationality "ENG", using
	/// buttons[9]. Both Allied lists share unitBoxPanelSide2.
	/// </summary>
	public void OnAlliesUnitButton2(){
		UnitListPanelManager p1 = buyUnitList2_2Panel.GetComponent<UnitListPanelManager>();
		List<Unit> unitFromRepo = XmlGameEntity.GetAllFromRepository<Unit>(true,false);
		List<Unit> temp1 = unitFromRepo.FindAll(x=>x.PlayerSide == PlayerSide.ALLIES);
		temp1 = temp1.FindAll(x=> x.Nationality == "ENG");

        if (actualButton != null){
            actualButton.transform.parent.GetComponent<UIButton>().normalSprite = actualButton.transform.parent.GetComponent<UIButton>().normalSprite.Replace("on", "off");            
        }
        actualButton = buttons[9];
        actualButton.transform.parent.GetComponent<UIButton>().normalSprite = actualButton.transform.parent.GetComponent<UIButton>().normalSprite.Replace("off", "on");
        if (actualPanelSide != null){
		 if(actualPanelSide != buyUnitList2_2Panel){
	            ClosePanel(actualPanelSide, buyUnitList2_2Panel);			
				p1.LoadItemsToBuy(temp1);
	            panelSideToOpen = buyUnitList2_2Panel;
			}
        }else{
			buyUnitList2_2Panel.SetActive(true);

	       p1.LoadItemsToBuy(temp1);
			iTween.MoveTo(buyUnitList2_2Panel, iTween.Hash("position", buyUnitList2_2Panel.transform.localPosition +new Vector3(517f, 0f, 0),"islocal",true,"time",0.5f, "easetype", "EaseOutQuad"));
	        actualPanelSide = buyUnitList2_2Panel;
			}

        if (currentBox == null)
        {
            if (unitBoxPanelSide2.activeSelf == false)
            {
                unitBoxPanelSide2.SetActive(true);
                currentBox = unitBoxPanelSide2;
                iTween.MoveTo(unitBoxPanelSide2, iTween.Hash("position", unitBoxPanelSide2.transform.localPosition + new Vector3(0, -800f, 0), "easetype", "EaseOutQuint", "islocal", true, "time", 1));
            }
        }
        else
        {
            if (currentBox != unitBoxPanelSide2)
            {
                boxToClose = currentBox;
                boxToOpen = unitBoxPanelSide2;
                SwapBoxes();
            }
        }
	}

    
	/// <summary>
	/// Opens the side-1 option shop. It keeps GERMAN options that contain no Unit, highlights
	/// buttons[10], and brings in the side-1 option box.
	/// </summary>
	public void OnGermanOptionButton(){
		CounterPanelHandler p1 = buyOptionPanelSide1.GetComponent<CounterPanelHandler>();
		
		print("LOAD OP FROM REPO");
		List<RecruitmentOption> optionFromRepo = XmlGameEntity.GetAllFromRepository<RecruitmentOption>(true,false);
		
		List<RecruitmentOption> temp1 = optionFromRepo.FindAll(x=> x.PlayerSide == PlayerSide.GERMAN);
		// Drops any option that holds units, so only options with an empty Unit search reach the
		// shop. For example, an option listing two units is excluded even when its side matches.
		temp1 = temp1.FindAll(x=> x.FindAll<Unit>(null,null,true).Count == 0);
		
        if (actualButton != null){
            actualButton.transform.parent.GetComponent<UIButton>().normalSprite = actualButton.transform.parent.GetComponent<UIButton>().normalSprite.Replace("on", "off");            
        }
        actualButton = buttons[10];
        actualButton.transform.parent.GetComponent<UIButton>().normalSprite = actualButton.transform.parent.GetComponent<UIButton>().normalSprite.Replace("off", "on");
		// The shop receives fresh RecruitmentOption objects that carry only Src copied from the
		// repository Name, not the repository entries themselves.
		List<RecruitmentOption> finalList = new List<RecruitmentOption>();
		foreach (RecruitmentOption opt in temp1) {
			finalList.Add(new RecruitmentOption(){
				Src = opt.Name
			});
		}
        if (actualPanelSide != null){
			if(actualPanelSide != buyOptionPanelSide1){
	            ClosePanel(actualPanelSide, buyOptionPanelSide1);
				print("SET SIDE 1 " + side1.ToString());
				p1.LoadOptionToBuy(finalList);
	            panelSideToOpen = buyOptionPanelSide1;
				}
        }else{
			buyOptionPanelSide1.SetActive(true);
		
			p1.LoadOptionToBuy(finalList);
			iTween.MoveTo(buyOptionPanelSide1, iTween.Hash("position", buyOptionPanelSide1.transform.localPosition+ new Vector3(517f, 0f, 0),"islocal",true,"time",0.5f, "easetype", "EaseOutQuad"));
	        actualPanelSide = buyOptionPanelSide1;
			}

        // Box handling matches the unit buttons, but targets optionBoxPanelSide1, so moving from a
        // unit list to the option list swaps the unit box out for the option box.
        if (currentBox == null)
        {
            if (optionBoxPanelSide1.activeSelf == false)
            {
                optionBoxPanelSide1.SetActive(true);
                currentBox = optionBoxPanelSide1;
                iTween.MoveTo(optionBoxPanelSide1, iTween.Hash("position", optionBoxPanelSide1.transform.localPosition + new Vector3(0, -800f, 0), "easetype", "EaseOutQuint", "islocal", true, "time", 1));
            }
        }
        else
        {
            if (currentBox != optionBoxPanelSide1)
            {
                boxToClose = currentBox;
                boxToOpen = optionBoxPanelSide1;
                SwapBoxes();
            }
        }
	}
	
	/// <summary>
	/// Allied counterpart of OnGermanOptionButton. It keeps ALLIES options without units, uses
	/// buttons[11], and brings in optionBoxPanelSide2.
	/// </summary>
	public void OnAlliesOptionButton(){
		CounterPanelHandler p1 = buyOptionPanelSide2.GetComponent<CounterPanelHandler>();
		
		List<RecruitmentOption> optionFromRepo = XmlGameEntity.GetAllFromRepository<RecruitmentOption>(true, false);
		
		List<RecruitmentOption> temp1 = optionFromRepo.FindAll(x=> x.PlayerSide == PlayerSide.ALLIES);
		temp1 = temp1.FindAll(x=> x.FindAll<Unit>(null,null,true).Count == 0);

        if (actualButton != null){
            actualButton.transform.parent.GetComponent<UIButton>().normalSprite = actualButton.transform.parent.GetComponent<UIButton>().normalSprite.Replace("on", "off");            
        }
        actualButton = buttons[11];
        actualButton.transform.parent.GetComponent<UIButton>().normalSprite = actualButton.transform.parent.GetComponent<UIButton>().normalSprite.Replace("off", "on");
		List<RecruitmentOption> finalList = new List<RecruitmentOption>();
		foreach (RecruitmentOption opt in temp1) {
			finalList.Add(new RecruitmentOption(){
				Src = opt.Name
			});
		}
        if (actualPanelSide != null){
			if(actualPanelSide != buyOptionPanelSide2){
	            ClosePanel(actualPanelSide, buyOptionPanelSide2);
				p1.LoadOptionToBuy(finalList);
	            panelSideToOpen = buyOptionPanelSide2;
			}
        }else{
			buyOptionPanelSide2.SetActive(true);
			
			p1.LoadOptionToBuy(finalList);
			iTween.MoveTo(buyOptionPanelSide2, iTween.Hash("position", buyOptionPanelSide2.transform.localPosition+ new Vector3(517f, 0f, 0),"islocal",true,"time",0.5f, "easetype", "EaseOutQuad"));
	        actualPanelSide = buyOptionPanelSide2;
			}

        if (currentBox == null)
        {
            if (optionBoxPanelSide2.activeSelf == false)
            {
                optionBoxPanelSide2.SetActive(true);
                currentBox = optionBoxPanelSide2;
                iTween.MoveTo(optionBoxPanelSide2, iTween.Hash("position", optionBoxPanelSide2.transform.localPosition + new Vector3(0, -800f, 0), "easetype", "EaseOutQuint", "islocal", true, "time", 1));
            }
        }
        else
        {
            if (currentBox != optionBoxPanelSide2)
            {
                boxToClose = currentBox;
                boxToOpen = optionBoxPanelSide2;
                SwapBoxes();
            }
        }
	}

    /// <summary>
    /// Opens the side-1 "GER" recruit tile list and its recruit box. It marks the GUI as in use,
    /// leaves area selection, highlights buttons[2] when the buttons array is not empty, and sets
    /// actualSide to GERMAN. Clicking again while this list is shown does nothing beyond the
    /// highlight.
    /// </summary>
    public void OnRecTileSide1_1Button()
    {
        OnNGUI();
        if (GameState_Manager.instance.CurrentState == GameState_Manager.instance.S_GameStateAreaSelection)
        {
            AreaSelectHandler.instance.OnCloseAreaButton();
        }
        
        if (actualButton != null)
        {
            actualButton.transform.parent.GetComponent<UIButton>().normalSprite = actualButton.transform.parent.GetComponent<UIButton>().normalSprite.Replace("on", "off");
        }
        if (buttons.Length > 0)
        {
            actualButton = buttons[2];
            actualButton.transform.parent.GetComponent<UIButton>().normalSprite = actualButton.transform.parent.GetComponent<UIButton>().normalSprite.Replace("off", "on");
        }
    
      RecruitListPanelHandler recgerHandler = recruitList1_1Panel.GetComponent<RecruitListPanelHandler>();
  
       if (actualPanelSide == null || actualPanelSide != recruitList1_1Panel)
       {
            print("HERE 1");
            if (actualPanelSide != null)
            {
                // Leaving the counter panel also clears the recruit option selected in the
                // controller, so no option stays armed once its panel is gone.
                if (actualPanelSide == counterPanel)
                {
                    ControllerManager.instance.UnSelectRecruitOption();
                }
                print("HERE NULL");
                panelSideToOpen = recruitList1_1Panel;
                ClosePanel(actualPanelSide, recruitList1_1Panel);

            }
            else
            {
                iTween.MoveTo(recruitList1_1Panel, iTween.Hash("position", recruitList1_1Panel.transform.localPosition + new Vector3(517f, 0f, 0), "islocal", true, "time", 0.5f, "easetype", "EaseOutQuad"));
                actualPanelSide = recruitList1_1Panel;

            }

            actualSide = PlayerSide.GERMAN;
            print("BEFORE REPOSITORY");
            List<RecruitmentTile> recruitTilesFromRepo = XmlGameEntity.GetAllFromRepository<RecruitmentTile>(true, false);
            print("AFETER REPOSITORY");
            // Keeps only GERMAN tiles with nationality "GER" that are flagged VisibleInEditor. The
            // loop below prints every repository tile, not just the filtered ones.
            List<RecruitmentTile> temp1 = recruitTilesFromRepo.FindAll(x => x.PlayerSide == PlayerSide.GERMAN);
            temp1 = temp1.FindAll(x => x.Nationality == "GER");
            temp1 = temp1.FindAll(x => x.VisibleInEditor == true);
            foreach (RecruitmentTile r in recruitTilesFromRepo)
            {
                print("TILE LIST IS " + r.Name);
            }
            recruitList1_1Panel.SetActive(true);
            recgerHandler.LoadItems(temp1);

            // If neither recruit box is shown, the side-1 box and the army panel open, and the box
            // slides to (290, 84). If the side-2 box is shown, SwapBoxes replaces it. If the
            // side-1 box is already shown, it stays and the army panel keeps its current
            // nationality.
            if (recruitBoxPanelSide2.activeSelf == false)
            {
                if (recruitBoxPanelSide1.activeSelf == false)
                {
                    recruitBoxPanelSide1.SetActive(true);
                    armyPanel.SetActive(true);
                    armyP.SetNationality("GER");
                    currentBox = recruitBoxPanelSide1;
                    recruitPanelOpen = true;
                    iTween.MoveTo(recruitBoxPanelSide1, iTween.Hash("position", new Vector3(290f, 84f, recruitBoxPanelSide1.transform.localPosition.z), "easetype", "EaseOutQuint", "islocal", true, "time", 1, "onComplete", "ClosePanelBuilding"));
                }
            }
            else
            {
                // The nationality is set before the swap, so the army panel already matches when
                // the side-1 box arrives.
                armyP.SetNationality("GER");
                boxToOpen = recruitBoxPanelSide1;
                boxToClose = recruitBoxPanelSide2;
                SwapBoxes();
            }
        }
    }

    /// <summary>
    /// Same flow as OnRecTileSide1_1Button for GERMAN tiles with nationality "GE2", using
    /// buttons[3] and recruitList1_2Panel. It shares recruitBoxPanelSide1 and sets the army panel
    /// to "GE2" when that box opens or is swapped in.
    /// </summary>
    public void OnRecTileSide1_2Button()
    {
        OnNGUI();
        if (GameState_Manager.instance.CurrentState == GameState_Manager.instance.S_GameStateAreaSelection)
        {
            AreaSelectHandler.instance.OnCloseAreaButton();
        }

        if (actualButton != null)
        {
            actualButton.transform.parent.GetComponent<UIButton>().normalSprite = actualButton.transform.parent.GetComponent<UIButton>().normalSprite.Replace("on", "off");
        }
        if (buttons.Length > 0)
        {
            actualButton = buttons[3];
            actualButton.transform.parent.GetComponent<UIButton>().normalSprite = actualButton.transform.parent.GetComponent<UIButton>().normalSprite.Replace("off", "on");
        }

        RecruitListPanelHandler recgerHandler = recruitList1_2Panel.GetComponent<RecruitListPanelHandler>();

        if (actualPanelSide == null || actualPanelSide != recruitList1_2Panel)
        {
            print("HERE 1");
            if (actualPanelSide != null)
            {
                if (actualPanelSide == counterPanel)
                {
                    ControllerManager.instance.UnSelectRecruitOption();
                }
                print("HERE NULL");
                panelSideToOpen = recruitList1_2Panel;
                ClosePanel(actualPanelSide, recruitList1_2Panel);

            }
            else
            {
                iTween.MoveTo(recruitList1_2Panel, iTween.Hash("position", recruitList1_2Panel.transform.localPosition + new Vector3(517f, 0f, 0), "islocal", true, "time", 0.5f, "easetype", "EaseOutQuad"));
                actualPanelSide = recruitList1_2Panel;

            }

            actualSide = PlayerSide.GERMAN;

            print("BEFORE REPOSITORY");
            List<RecruitmentTile> RecruitTilesFromRepo = XmlGameEntity.GetAllFromRepository<RecruitmentTile>(true, false);
            print("AFETER REPOSITORY");
            List<RecruitmentTile> temp1 = RecruitTilesFromRepo.FindAll(x => x.PlayerSide == PlayerSide.GERMAN);
            temp1 = temp1.FindAll(x => x.Nationality == "GE2");
            temp1 = temp1.FindAll(x => x.VisibleInEditor == true);
            foreach (RecruitmentTile r in RecruitTilesFromRepo)
            {
                print("TILE LIST IS " + r.Src);
            }

            recruitList1_2Panel.SetActive(true);
            recgerHandler.LoadItems(temp1);
			
			
            if (recruitBoxPanelSide2.activeSelf == false)
            {
                if (recruitBoxPanelSide1.activeSelf == false)
                {
                    recruitBoxPanelSide1.SetActive(true);
                    armyPanel.SetActive(true);
                    armyP.SetNationality("GE2");
                    currentBox = recruitBoxPanelSide1;
                    recruitPanelOpen = true;
                    iTween.MoveTo(recruitBoxPanelSide1, iTween.Hash("position", new Vector3(290f, 84f, recruitBoxPanelSide1.transform.localPosition.z), "easetype", "EaseOutQuint", "islocal", true, "time", 1, "onComplete", "ClosePanelBuilding"));
                }
            }
            else
            {
                armyP.SetNationality("GE2");
                boxToOpen = recruitBoxPanelSide1;
                boxToClose = recruitBoxPanelSide2;
                SwapBoxes();
            }
        }
    }
    
    /// <summary>
    /// Opens the side-2 "USA" recruit tile list, using buttons[4], and sets actualSide to ALLIES.
    /// The side-2 recruit box opens when neither box is shown, or replaces the side-1 box through
    /// SwapBoxes.
    /// </summary>
    public void OnRecTileSide2_1Button()
    {
        OnNGUI();
        if (GameState_Manager.instance.CurrentState == GameState_Manager.instance.S_GameStateAreaSelection)
        {
            AreaSelectHandler.instance.OnCloseAreaButton();
        }

        if (actualButton != null)
        {
            actualButton.transform.parent.GetComponent<UIButton>().normalSprite = actualButton.transform.parent.GetComponent<UIButton>().normalSprite.Replace("on", "off");
        }
        if (buttons.Length > 0)
        {
            actualButton = buttons[4];
            actualButton.transform.parent.GetComponent<UIButton>().normalSprite = actualButton.transform.parent.GetComponent<UIButton>().normalSprite.Replace("off", "on");
        }

        RecruitListPanelHandler recusaHandler = recruitList2_1Panel.GetComponent<RecruitListPanelHandler>();
        if (actualPanelSide == null || actualPanelSide != recruitList2_1Panel)
        {
            print("HERE 1");
            if (actualPanelSide != null)
            {
                if (actualPanelSide == counterPanel)
                {
                    ControllerManager.instance.UnSelectRecruitOption();
                }
                print("HERE NULL");
                panelSideToOpen = recruitList2_1Panel;
                ClosePanel(actualPanelSide, recruitList2_1Panel);

            }
            else
            {
                iTween.MoveTo(recruitList2_1Panel, iTween.Hash("position", recruitList2_1Panel.transform.localPosition + new Vector3(517f, 0f, 0), "islocal", true, "time", 0.5f, "easetype", "EaseOutQuad"));
                actualPanelSide = recruitList2_1Panel;

            }

            actualSide = PlayerSide.ALLIES;
            print("BEFORE REPOSITORY");
            List<RecruitmentTile> RecruitTilesFromRepo = XmlGameEntity.GetAllFromRepository<RecruitmentTile>(true, false);
            print("AFETER REPOSITORY");
            List<RecruitmentTile> temp1 = RecruitTilesFromRepo.FindAll(x => x.PlayerSide == PlayerSide.ALLIES);
            temp1 = temp1.FindAll(x => x.Nationality == "USA");
            temp1 = temp1.FindAll(x => x.VisibleInEditor == true);
            foreach (RecruitmentTile r in RecruitTilesFromRepo)
            {
                print("TILE LIST IS " + r.Src);
            }

            recruitList2_1Panel.SetActive(true);
            recusaHandler.LoadItems(temp1);

            // The checks mirror the side-1 handler: the outer test looks at the other side's box,
            // and the inner test avoids reopening a box that is already shown.
            if (recruitBoxPanelSide1.activeSelf == false)
            {
                if (recruitBoxPanelSide2.activeSelf == false)
                {
                    recruitBoxPanelSide2.SetActive(true);
                    armyPanel.SetActive(true);
                    armyP.SetNationality("USA");
                    currentBox = recruitBoxPanelSide2;
                    recruitPanelOpen = true;
                    iTween.MoveTo(recruitBoxPanelSide2, iTween.Hash("position", new Vector3(290f, 84f, recruitBoxPanelSide1.transform.localPosition.z), "easetype", "EaseOutQuint", "islocal", true, "time", 1, "onComplete", "ClosePanelBuilding"));
                }
            }
            else
            {
                print("SWAP BOXXES");
                boxToOpen = recruitBoxPanelSide2;
                boxToClose = recruitBoxPanelSide1;
                SwapBoxes();
            }
        }
    }

    /// <summary>
    /// Same flow as OnRecTileSide2_1Button for ALLIES tiles with nationality "ENG", using
    /// buttons[5] and recruitList2_2Panel. It shares recruitBoxPanelSide2 and sets the army panel
    /// to "ENG" when that box opens from hidden.
    /// </summary>
    public void OnRecTileSide2_2Button()
    {
        OnNGUI();
        if (GameState_Manager.instance.CurrentState == GameState_Manager.instance.S_GameStateAreaSelection)
        {
            AreaSelectHandler.instance.OnCloseAreaButton();
        }

        if (actualButton != null)
        {
            actualButton.transform.parent.GetComponent<UIButton>().normalSprite = actualButton.transform.parent.GetComponent<UIButton>().normalSprite.Replace("on", "off");
        }
        if (buttons.Length > 0)
        {
            actualButton = buttons[5];
            actualButton.transform.parent.GetComponent<UIButton>().normalSprite = actualButton.transform.parent.GetComponent<UIButton>().normalSprite.Replace("off", "on");
        }

        RecruitListPanelHandler recenHandler = recruitList2_2Panel.GetComponent<RecruitListPanelHandler>();

        if (actualPanelSide == null || actualPanelSide != recruitList2_2Panel)
        {
            print("HERE 1");
            if (actualPanelSide != null)
            {
                if (actualPanelSide == counterPanel)
                {
                    ControllerManager.instance.UnSelectRecruitOption();
                }
                print("HERE NULL");
                panelSideToOpen = recruitList2_2Panel;
                ClosePanel(actualPanelSide, recruitList2_2Panel);

            }
            else
            {
                iTween.MoveTo(recruitList2_2Panel, iTween.Hash("position", recruitList2_2Panel.transform.localPosition + new Vector3(517f, 0f, 0), "islocal", true, "time", 0.5f, "easetype", "EaseOutQuad"));
                actualPanelSide = recruitList2_2Panel;

            }

            actualSide = PlayerSide.GERMAN;

            print("BEFORE REPOSITORY");
            List<RecruitmentTile> RecruitTilesFromRepo = XmlGameEntity.GetAllFromRepository<RecruitmentTile>(true, false);
            print("AFETER REPOSITORY");
            List<RecruitmentTile> temp1 = RecruitTilesFromRepo.FindAll(x => x.PlayerSide == PlayerSide.ALLIES);
            temp1 = temp1.FindAll(x => x.Nationality == "ENG");
            temp1 = temp1.FindAll(x => x.VisibleInEditor == true);
            foreach (RecruitmentTile r in RecruitTilesFromRepo)
            {
                print("TILE LIST IS " + r.Src);
            }
            recruitList2_2Panel.SetActive(true);
            recenHandler.LoadItems(temp1);
			
			
            if (recruitBoxPanelSide1.activeSelf == false)
            {
                if (recruitBoxPanelSide2.activeSelf == false)
                {
                    recruitBoxPanelSide2.SetActive(true);
                    armyPanel.SetActive(true);
                    armyP.SetNationality("ENG");
                    currentBox = recruitBoxPanelSide2;
                    recruitPanelOpen = true;
                    iTween.MoveTo(recruitBoxPanelSide2, iTween.Hash("position", new Vector3(290f, 84f, recruitBoxPanelSide1.transform.localPosition.z), "easetype", "EaseOutQuint", "islocal", true, "time", 1, "onComplete", "ClosePanelBuilding"));
                }
            }
            else
            {
                boxToOpen = recruitBoxPanelSide2;
                boxToClose = recruitBoxPanelSide1;
                SwapBoxes();
            }
        }
    }

    /// <summary>
    /// Starts deployment area selection. It highlights buttons[12], switches the controller to area
    /// selection, slides any side panel out, and brings in areaSelectPanel as the bottom panel.
    /// </summary>
    public void OnAreaButton(){
        
        if (actualButton != null){
            actualButton.transform.parent.GetComponent<UIButton>().normalSprite = actualButton.transform.parent.GetComponent<UIButton>().normalSprite.Replace("on", "off");
        }
        actualButton = buttons[12];
        actualButton.transform.parent.GetComponent<UIButton>().normalSprite = actualButton.transform.parent.GetComponent<UIButton>().normalSprite.Replace("off", "on");
        ControllerManager.instance.TurnSelectionArea();
       
        if(actualPanelSide != null){
            ClosePanel(actualPanelSide);
        }

        // The old bottom panel is stored in oldPanelBottom before the swap, because
        // ClosePanelBottomDone deactivates whatever that field holds when the slide-down ends.
        if(actualPanelBottom == null || actualPanelBottom != areaSelectPanel){
            if(actualPanelBottom != null){
                oldPanelBottom = actualPanelBottom;
            }
            ClosePanelBottom(actualPanelBottom, areaSelectPanel);
            actualPanelBottom = areaSelectPanel;
        }else{
            print("NOT IN IFFFFFFF");
        }
    }
    
    /// <summary>
    /// Opens the deploy list for side 1 from the units of Armies[0] in the editor scenario, not
    /// from the repository, and highlights buttons[15]. The list is labelled with side1's
    /// nationality.
    /// </summary>
    public void OnDeploySide1Button(){
        if (actualButton != null)
        {
            actualButton.transform.parent.GetComponent<UIButton>().normalSprite = actualButton.transform.parent.GetComponent<UIButton>().normalSprite.Replace("on", "off");
        }
        actualButton = buttons[15];
        actualButton.transform.parent.GetComponent<UIButton>().normalSprite = actualButton.transform.parent.GetComponent<UIButton>().normalSprite.Replace("off", "on");
        if (GameState_Manager.instance.CurrentState == GameState_Manager.instance.S_GameStateAreaSelection)
        {
            AreaSelectHandler.instance.OnCloseAreaButton();
        }
        UnitListPanelManager handler = unitListSide1Panel.GetComponent<UnitListPanelManager>();
        // FindAll<Unit>(null, null, true) collects the army's units, and these same calls feed
        // UpdateDeployUnitCounter and OnUpdateDeploySide.
        List<Unit> listFromRepo = ScenarioCreator.instance.editorScenario.GameState.Armies[0].FindAll<Unit>(null, null, true);

        if (actualPanelSide != null){
			if(actualPanelSide != unitListSide1Panel){
	            ClosePanel(actualPanelSide, unitListSide1Panel);
				print("SET SIDE 1 " + side1.ToString());
				handler.SetSide(side1.ToString());
				handler.LoadItems(listFromRepo);
	            panelSideToOpen = unitListSide1Panel;
			}
        }else{
			unitListSide1Panel.SetActive(true);
			handler.SetSide(side1.ToString());
			handler.LoadItems(listFromRepo);
			
			iTween.MoveTo(unitListSide1Panel, iTween.Hash("position", unitListSide1Panel.transform.localPosition+ new Vector3(517f, 0f, 0),"islocal",true,"time",0.5f, "easetype", "EaseOutQuad"));
	        actualPanelSide = unitListSide1Panel;
			}
    }
    /// <summary>
    /// Fills the side-1 deploy list with a caller-given unit list through LoadItemsAndMap, without
    /// opening or moving any panel.
    /// </summary>
    public void OnLoadDeploySide1(List<Unit> unList){
        UnitListPanelManager handler = unitListSide1Panel.GetComponent<UnitListPanelManager>();
        handler.SetSide(side1.ToString());
        handler.LoadItemsAndMap(unList);
    }
    public void OnLoadDeploySide2(List<Unit> unList){
        UnitListPanelManager handler = unitListSide2Panel.GetComponent<UnitListPanelManager>();
        handler.SetSide(side2.ToString());
        handler.LoadItemsAndMap(unList);
    }

    /// <summary>
    /// Refreshes one deploy list in place. GERMAN selects the side-1 list with Armies[0], and any
    /// other side selects the side-2 list with Armies[1].
    /// </summary>
    public void OnUpdateDeploySide(PlayerSide plSide){
        print("IN UPDATE "+ plSide + " SIDEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEE");
        if (plSide == PlayerSide.GERMAN){
            UnitListPanelManager handler = unitListSide1Panel.GetComponent<UnitListPanelManager>();
            handler.SetSide(side1.ToString());
            List<Unit> listFromRepo = ScenarioCreator.instance.editorScenario.GameState.Armies[0].FindAll<Unit>(null, null, true);
            handler.UpdateItems(listFromRepo);
        }else{
            UnitListPanelManager handler = unitListSide2Panel.GetComponent<UnitListPanelManager>();
            handler.SetSide(side2.ToString());
            List<Unit> listFromRepo = ScenarioCreator.instance.editorScenario.GameState.Armies[1].FindAll<Unit>(null, null, true);
            handler.UpdateItems(listFromRepo);
        }
    }

    /// <summary>
    /// Side-2 counterpart of OnDeploySide1Button. It uses buttons[16], Armies[1] and side2's
    /// nationality label.
    /// </summary>
    public void OnDeploySide2Button(){
        if (actualButton != null)
        {
            actualButton.transform.parent.GetComponent<UIButton>().normalSprite = actualButton.transform.parent.GetComponent<UIButton>().normalSprite.Replace("on", "off");
        }
        actualButton = buttons[16];
        actualButton.transform.parent.GetComponent<UIButton>().normalSprite = actualButton.transform.parent.GetComponent<UIButton>().normalSprite.Replace("off", "on");
        if (GameState_Manager.instance.CurrentState == GameState_Manager.instance.S_GameStateAreaSelection)
        {
            AreaSelectHandler.instance.OnCloseAreaButton();
        }
        UnitListPanelManager handler = unitListSide2Panel.GetComponent<UnitListPanelManager>();
        
        List<Unit> listFromRepo = ScenarioCreator.instance.editorScenario.GameState.Armies[1].FindAll<Unit>(null,null,true);


        if (actualPanelSide != null){
			if(actualPanelSide != unitListSide2Panel){
	            ClosePanel(actualPanelSide, unitListSide2Panel);
				handler.SetSide(side2.ToString());
				handler.LoadItems(listFromRepo);
	            panelSideToOpen = unitListSide2Panel;
			}
        }else{
			unitListSide2Panel.SetActive(true);
			
			handler.SetSide(side2.ToString());
			handler.LoadItems(listFromRepo);
			
			iTween.MoveTo(unitListSide2Panel, iTween.Hash("position", unitListSide2Panel.transform.localPosition+ new Vector3(517f, 0f, 0),"islocal",true,"time",0.5f, "easetype", "EaseOutQuad"));
	        actualPanelSide = unitListSide2Panel;
			}
    }


    /// <summary>
    /// Opens the item list and refreshes its contents before it moves. It highlights buttons[8],
    /// the same entry as OnAlliesUnitButton1. With no side panel shown, the list slides straight to
    /// (-289.5, 83.5) without being activated here.
    /// </summary>
    public void OnItemButton(){
        if (actualButton != null){
            actualButton.transform.parent.GetComponent<UIButton>().normalSprite = actualButton.transform.parent.GetComponent<UIButton>().normalSprite.Replace("on", "off");
        }
        actualButton = buttons[8];
        actualButton.transform.parent.GetComponent<UIButton>().normalSprite = actualButton.transform.parent.GetComponent<UIButton>().normalSprite.Replace("off", "on");
        if (GameState_Manager.instance.CurrentState == GameState_Manager.instance.S_GameStateAreaSelection)
        {
            AreaSelectHandler.instance.OnCloseAreaButton();
        }
        
        if (actualPanelSide != null){
			if(actualPanelSide != itemListPanel) {
                itemListPanel.GetComponent<ItemListPanelHandler>().UpdateItems();
                panelSideToOpen = itemListPanel;
	            ClosePanel(actualPanelSide, itemListPanel);
			}
        }else{
            itemListPanel.GetComponent<ItemListPanelHandler>().UpdateItems();
			iTween.MoveTo(itemListPanel, iTween.Hash("position", new Vector3(-289.5f, 83.5f, 0), "islocal", true,"time",0.5f, "easetype", "EaseOutQuad"));
	        actualPanelSide = itemListPanel;

		
			}
    }
    
    /// <summary>
    /// Slides a top panel down by 798 when it is inactive. For the victory panel it also highlights
    /// buttons[9]. This method does not set panelBusy, but its TopPanelOpen callback clears it.
    /// </summary>
    public void OpenTopPanel(GameObject panelToOpen)
    {
        if (panelToOpen == victoryConditionPanel)
        {
            if (actualButton != null)
            {
                actualButton.transform.parent.GetComponent<UIButton>().normalSprite = actualButton.transform.parent.GetComponent<UIButton>().normalSprite.Replace("on", "off");
            }
            actualButton = buttons[9];
            actualButton.transform.parent.GetComponent<UIButton>().normalSprite = actualButton.transform.parent.GetComponent<UIButton>().normalSprite.Replace("off", "on");
        }
        print("IN OPEN TOP PANEL");
        print("WAS IT BUSY");
       
        if(!panelToOpen.activeSelf){
            panelToOpen.SetActive(true);
            Vector3 actualPos = panelToOpen.transform.localPosition;
            iTween.MoveTo(panelToOpen, iTween.Hash("position", actualPos + new Vector3(0,-798f,0),"islocal",true,"time",0.5f, "easetype", "EaseOutQuad",
                       "oncompletetarget", this.gameObject, "oncomplete", "TopPanelOpen"));
        }
    }

    /// <summary>
    /// Completion callback of OpenTopPanel.
    /// </summary>
    public void TopPanelOpen()
    {
        panelBusy = false;
    }

    /// <summary>
    /// Slides a top panel up by 798 and hides it in TopPanelClose. The call is ignored while
    /// panelBusy is set, so a close requested during another top tween is dropped rather than
    /// queued.
    /// </summary>
    public void CloseTopPanel(GameObject panelToClose)
    {
        if (!panelBusy)
        {
            panelTopToClose = panelToClose;
            panelBusy = true;
            Vector3 actualPos = panelToClose.transform.localPosition;
            iTween.MoveTo(panelToClose, iTween.Hash("position", actualPos + new Vector3(0, 798f, 0), "islocal", true, "time", 0.5f, "easetype", "EaseOutQuad",
                "oncompletetarget", this.gameObject, "oncomplete", "TopPanelClose"));
        }
    }

    /// <summary>
    /// Completion callback of CloseTopPanel. panelTopToClose must still hold the panel, which holds
    /// because CloseTopPanel sets panelBusy and refuses another close until this runs.
    /// </summary>
    public void TopPanelClose()
    {
        
        panelTopToClose.SetActive(false);
        panelTopToClose = null;
        panelBusy = false;
    }

    /// <summary>
    /// Toggles the victory condition panel and highlights buttons[9]. Opening first runs
    /// ConvalidateConditions, sets panelBusy and slides the panel down by 798; a click while it is
    /// open goes through OnCloseVictoryPanel.
    /// </summary>
    public void OnVictoryPanelButton()
    {
        print("IN VIC BUTTON");
        print("IN OPEN PANEL");

   
        if (actualButton != null)
        {
            actualButton.transform.parent.GetComponent<UIButton>().normalSprite = actualButton.transform.parent.GetComponent<UIButton>().normalSprite.Replace("on", "off");
        }
        actualButton = buttons[9];
        actualButton.transform.parent.GetComponent<UIButton>().normalSprite = actualButton.transform.parent.GetComponent<UIButton>().normalSprite.Replace("off", "on");

        if (!victoryConditionPanel.activeSelf)
        {
            victoryConditionPanel.GetComponent<ConditionPanelManager>().ConvalidateConditions();
            panelBusy = true;
            victoryConditionPanel.SetActive(true);
            Vector3 actualPos = victoryConditionPanel.transform.localPosition;
            iTween.MoveTo(victoryConditionPanel, iTween.Hash("position", actualPos + new Vector3(0, -798f, 0), "islocal", true, "time", 0.5f, "easetype", "EaseOutQuad",
                       "oncompletetarget", this.gameObject, "oncomplete", "VictoryPanelOpen"));
        }
        else
        {
            OnCloseVictoryPanel();
        }
    }

    /// <summary>
    /// Completion callback of the victory panel's slide-in; it clears panelBusy so the panel can be
    /// closed.
    /// </summary>
    private void VictoryPanelOpen()
    {
        panelBusy = false;
    }
    
    /// <summary>
    /// Slides the victory panel up by 798 if it is open and no tween is running, then unhighlights
    /// and forgets actualButton. actualButton must be non-null here, because it is dereferenced
    /// without a check.
    /// </summary>
    public void OnCloseVictoryPanel() {
        print("IN CLOSE PANEL ");
        if (!panelBusy) {
            print("IN PANEL NOT BUSY");
            if (victoryConditionPanel.activeSelf) {
                print("IN PANEL WAS OPEN");
                panelBusy = true;
                Vector3 actualPos = victoryConditionPanel.transform.localPosition;
                iTween.MoveTo(victoryConditionPanel, iTween.Hash("position", actualPos + new Vector3(0, 798f, 0), "islocal", true, "time", 0.5f, "easetype", "EaseOutQuad",
                   "oncompletetarget", this.gameObject, "oncomplete", "VictoryPanelClose"));
                actualButton.spriteName = actualButton.spriteName.Replace("on", "off");
                actualButton = null;
            }
        }


    }

    /// <summary>
    /// Completion callback of the victory panel close. It hides the panel and, when the wizard is
    /// still on set 5, opens the mission info panel.
    /// </summary>
    private void VictoryPanelClose()
    {
        panelBusy = false;
        victoryConditionPanel.SetActive(false);


        // OnForwardButton raises currentButtonSet to 6 before closing the victory panel, so that
        // path does not reach this branch and opens mission info itself.
        if (currentButtonSet == 5)
        {
            OpenTopPanel(missionInfoPanel);
        }
    }

    /// <summary>
    /// Hides the victory panel and shows the extra freeze button for the freeze selection state.
    /// OutSelectFreezeState undoes both and returns the game state to basic active.
    /// </summary>
    public void InSelectFreezeState() {
        victoryConditionPanel.SetActive(false);
        extraFreezeButton.SetActive(true);    
    }

    public void OutSelectFreezeState() {
        print("OUT OF SELECT FREEZE");
        victoryConditionPanel.SetActive(true);
        extraFreezeButton.SetActive(false);    
        GameState_Manager.instance.GoToState(GameState_Manager.instance.S_BasicGameStateActive);
    }

	/// <summary>
	/// Opens the save/load panel in load mode titled "LOAD SCENARIO". The file listing runs in
	/// OnLoadDelayed about 0.01 s later rather than in this call.
	/// </summary>
	public void OnLoadButton(){
		saveLoadPanel.SetActive(true);
		SaveLoadHandler handle = saveLoadPanel.GetComponent<SaveLoadHandler>();
		handle.OpenLoadPanel();
        handle.playSaved = false;
        handle.loadTitle.text = "LOAD SCENARIO";
        
        Invoke("OnLoadDelayed", 0.01f);
	}
    /// <summary>
    /// Same as OnLoadButton, but it sets playSaved and the "PLAY SCENARIO" title.
    /// </summary>
    public void OnPlaySavedButton()
    {
        saveLoadPanel.SetActive(true);
        SaveLoadHandler handle = saveLoadPanel.GetComponent<SaveLoadHandler>();
        handle.OpenLoadPanel();
        handle.playSaved = true;
        handle.loadTitle.text = "PLAY SCENARIO";
        Invoke("OnLoadDelayed", 0.01f);
    }

    /// <summary>
    /// Deferred part of both load buttons. It passes the multiplayer flag to the handler before it
    /// lists the files.
    /// </summary>
    private void OnLoadDelayed() {
        SaveLoadHandler handle = saveLoadPanel.GetComponent<SaveLoadHandler>();
        handle.isMultiGame = isMultiplayer;
        handle.LoadFilesForLoad();
    }   
    
    /// <summary>
    /// Opens the save/load panel in save mode and defers the file listing to OnSaveDelayed, which
    /// also passes the multiplayer flag first.
    /// </summary>
    public void OnSaveButton(){
		saveLoadPanel.SetActive(true);
		SaveLoadHandler handle = saveLoadPanel.GetComponent<SaveLoadHandler>();
		handle.OpenSavePanel();
        Invoke("OnSaveDelayed", 0.01f);
    }

    private void OnSaveDelayed() {
        SaveLoadHandler handle = saveLoadPanel.GetComponent<SaveLoadHandler>();
        handle.isMultiGame = isMultiplayer;
        handle.LoadFilesForSave();
    }
    
    /// <summary>
    /// Creates a new scenario from the start-panel settings. It fixes recruit points, rounds and
    /// the multiplayer flag in ScenarioCreator, starts building the 3D map for mapSize, enables the
    /// controller, and swaps the map-size panel for the main panel.
    /// </summary>
    void OnNewScenarioButton() {
        isMultyPoints = StartPanelHandler.instance.isMultiPoints.value;
        // Multiplayer takes the recruit points from the label set by OnSliderRecruitChange, for
        // example 300 when the slider is at 0.5. Single player gets 1000000. int.Parse throws if
        // the label does not hold a number.
        if (isMultiplayer) {
            ScenarioCreator.instance.SetRecruitPoints(int.Parse(recruitPointLabel.text));
        }else{
            ScenarioCreator.instance.SetRecruitPoints(1000000);
        }
        ScenarioCreator.instance.SetRounds(scenarioRounds);
        ScenarioCreator.instance.SetIsMultiplayer(isMultiplayer);
        Map3dManager.instance.StartCoroutine("Create3DMap", mapSize);
        ControllerManager.instance.SetActiveController(true);

        mapSizePanel.SetActive(false);
        mainPanel.SetActive(true);
        
        // onRecruitPoints starts true, so the deploy lists are loaded here only after
        // SetOnRecruitPoints(false).
        if (!onRecruitPoints) {
            unitListSide1Panel.SendMessage("SetSide", side1.ToString());
            unitListSide1Panel.SendMessage("LoadItems");
            
            unitListSide2Panel.SendMessage("SetSide", side2.ToString());
            unitListSide2Panel.SendMessage("LoadItems");
        }
    }

    private void OnQuitButton() {
        Application.Quit();
    }

    /// <summary>
    /// Advances the wizard one step when CheckStepCondition allows it; otherwise it shows the info
    /// log message for the current set. Any open lower box is closed at the end either way.
    /// </summary>
    private void OnForwardButton() {
        print("CURRENT BUTTON SET IS " + currentButtonSet);
        if (infoLog.activeSelf) {
            infoLog.SetActive(false);
        }

        // From set 0, multiplayer without points goes to 1, multiplayer with points jumps to 3
        // without any check, and single player goes to 2.
        if (currentButtonSet == 0) {
            CloseCurrentPanel();
            buttonSets[currentButtonSet].SetActive(false);
            // buttonSets[0] is deactivated before this check, so a failed check leaves only the
            // info log showing.
            if (ScenarioCreator.instance.editorScenario.GameState.IsMultiplayer) {
                if (!isMultyPoints) {
                    if (CheckStepCondition(currentButtonSet + 1)) {
                        currentButtonSet = currentButtonSet + 1;
                        buttonSets[currentButtonSet].SetActive(true);
                    } else {
                        print("IN CONDITION ELSE");
                        infoLog.SetActive(true);
                        InfoLogHandler.instance.PrintMessageLog(currentButtonSet);
                    }
                } else {
                    currentButtonSet = 3;
                    buttonSets[currentButtonSet].SetActive(true);
                }
            } else {
                if (CheckStepCondition(currentButtonSet + 2)) {
                    currentButtonSet = currentButtonSet + 2;
                    buttonSets[currentButtonSet].SetActive(true);
                } else {
                    print("IN CONDITION ELSE");
                    infoLog.SetActive(true);
                    InfoLogHandler.instance.PrintMessageLog(currentButtonSet);
                }
            }
        }else if(currentButtonSet == 5){
            // Set 5 is the victory step. Moving to 6 needs a condition with a VICTORY consequence
            // and the victory panel open; it then closes that panel and opens mission info in its
            // place.
            print("LAST SET DONE");
            if (CheckStepCondition(currentButtonSet + 1)) {
                if (victoryConditionPanel.activeSelf)
                {
                    buttonSets[currentButtonSet].SetActive(false);
                    
                    currentButtonSet++;
                    
                    OnCloseVictoryPanel();
                    OpenTopPanel(missionInfoPanel);

                }
                
            } else {
                print("IN CONDITION ELSE");
                infoLog.SetActive(true);
                InfoLogHandler.instance.PrintMessageLog(currentButtonSet);
            }
        }else if (currentButtonSet < 6) {
            // Sets 1 to 4 compute the next step: 1 goes to 3 with points or 4 without, 2 goes to
            // 4, and 3 and 4 go to 5. For example, single player from set 2 checks step 4, which
            // needs units in both armies.
            CloseCurrentPanel();
            
            int nextStep = currentButtonSet;
            if (currentButtonSet == 1) {
                if (isMultyPoints) {
                    nextStep = currentButtonSet + 2;
                } else {
                    nextStep = currentButtonSet + 3;
                }
            } else if (currentButtonSet == 2) {
                nextStep = currentButtonSet + 2;
            } else if (currentButtonSet == 3) {
                

                    nextStep = currentButtonSet + 2;
                
            } else {
                nextStep = currentButtonSet + 1;
            }
            if (CheckStepCondition(nextStep)) {
                buttonSets[currentButtonSet].SetActive(false);
                currentButtonSet = nextStep;
                buttonSets[currentButtonSet].SetActive(true);

                // Reaching set 5 opens the victory panel straight away, so the conditions are on
                // screen at that step.
                if (currentButtonSet == 5)
                {
                    print("ON SET 2 = OPEN VICTORY ");
                    OnVictoryPanelButton();
                }

                if (GameState_Manager.instance.CurrentState == GameState_Manager.instance.S_GameStateAreaSelection)
                {
                    AreaSelectHandler.instance.OnCloseAreaButton();
                }
            } else {
                print("IN CONDITION ELSE");
                infoLog.SetActive(true);
                InfoLogHandler.instance.PrintMessageLog(currentButtonSet);
            }

            // Set 4 is the deployment step, so its placed/total counters are refreshed whether the
            // step was just entered or the check failed there.
            if (currentButtonSet == 4) {
                UpdateDeployUnitCounter();
            }
        }

        if (currentBox != null){
            CloseCurrentBox();
        }

    }

    /// <summary>
    /// Reloads the "ScenarioEditorFinalUser" scene through the scene manager with a fade
    /// transition.
    /// </summary>
    public void Back()
    {
        SMSceneManager levelLoader = GameEnvironment.Instance.SceneManager;
        levelLoader.LoadLevel("ScenarioEditorFinalUser", "Transitions/SMFadeTransitionNormal");
    }

    /// <summary>
    /// Steps the wizard back, or leaves the editor. While the start panel's first panel is visible
    /// it loads "MainMenu"; on set 0 it reloads the editor scene; on set 6 it closes mission info
    /// and reopens the victory panel on set 5.
    /// </summary>
    private void OnBackButton() {
        if (infoLog.activeSelf) {
            infoLog.SetActive(false);
        }

        if (StartPanelHandler.instance.firstPanel.gameObject.activeSelf)
        {
            SMSceneManager levelLoader = GameEnvironment.Instance.SceneManager;
            levelLoader.LoadLevel("MainMenu", "Transitions/SMFadeTransitionNormal");
        }
        else if (currentButtonSet == 0){
            SMSceneManager levelLoader = GameEnvironment.Instance.SceneManager;
            levelLoader.LoadLevel("ScenarioEditorFinalUser", "Transitions/SMFadeTransitionNormal");           
        }
        else if (currentButtonSet == 6){
            // The decrement runs right after CloseTopPanel starts, so set 5's buttons show while
            // mission info is still sliding up.
            CloseTopPanel(missionInfoPanel);
                      
            currentButtonSet--;
            buttonSets[currentButtonSet].SetActive(true);
            OpenTopPanel(victoryConditionPanel);


        }else{
            // Other sets close the side panel, area selection and the victory panel, then hide the
            // current set before stepping back.
            CloseCurrentPanel();

            if (GameState_Manager.instance.CurrentState == GameState_Manager.instance.S_GameStateAreaSelection)
            {
                AreaSelectHandler.instance.OnCloseAreaButton();
            }

            if (victoryConditionPanel.activeSelf)
            {
                OnCloseVictoryPanel();
            }
            
            if (currentButtonSet < 6) {
                buttonSets[currentButtonSet].SetActive(false);
            }
            // The back steps mirror the forward ones: 1, 2 and 3 return to 0; 4 returns to 1 in
            // multiplayer or 2 otherwise; 5 returns to 4 without points or 3 with points. For
            // example, multiplayer with points goes 0 → 3 → 5 forward and 5 → 3 → 0 back.
            if (currentButtonSet == 1) {
                currentButtonSet--;
            } else if (currentButtonSet == 2) {
                currentButtonSet =currentButtonSet - 2;
            }else if (currentButtonSet == 3) {
                currentButtonSet = currentButtonSet - 3;
            } else if (currentButtonSet == 4) {
                if (ScenarioCreator.instance.editorScenario.GameState.IsMultiplayer) {
                    currentButtonSet = currentButtonSet - 3;
                } else {
                    currentButtonSet =currentButtonSet - 2;
                }
            } else if(currentButtonSet == 5){
                if (!isMultyPoints) {
                    currentButtonSet--;
                } else {
                    currentButtonSet = currentButtonSet - 2;
                }
            }

            buttonSets[currentButtonSet].SetActive(true);
        }

        if (currentBox != null) {
            CloseCurrentBox();
        }
    }

    /// <summary>
    /// Deletes every condition in the condition panel, detaches the scenario's condition set, hides
    /// the confirmation panel, and then steps the wizard back as the back button does.
    /// </summary>
    public void OnDeleteAllConditionButton() {
        ConditionPanelManager.instance.DeleteAllCondition();

        ScenarioCreator.instance.editorScenario.GameState.ConditionSet.Detach(false);
        eventDeletePanel.SetActive(false);
        OnBackButton();
    }

    /// <summary>
    /// Hides the delete confirmation without deleting anything.
    /// </summary>
    public void OnCloseEventDeletePanel() {
        eventDeletePanel.SetActive(false);
    }

    /// <summary>
    /// Decides whether the wizard may enter nextStep. Only steps 4, 5 and 6 are checked; every
    /// other step returns true.
    /// </summary>
    private bool CheckStepCondition(int nextStep) {
        print("CHECK COND STEP "+nextStep);
        bool check = true;
        // Step 4 without points needs at least one unit in each army. With points the step always
        // passes.
        if (nextStep == 4) {
            if (!isMultyPoints) {
                if (ScenarioCreator.instance.editorScenario.GameState.Armies[0].Units.Count == 0) {
                    check = false;
                }

                if (check) {
                    if (ScenarioCreator.instance.editorScenario.GameState.Armies[1].Units.Count == 0) {
                        check = false;
                    }
                }
            }
        } else if(nextStep == 5){
            // With points, both armies need DeploymentAreas that is not null and has at least 20
            // entries. For example, 19 areas in Armies[1] fails even when Armies[0] has 20.
            if (isMultyPoints) {
                if (ScenarioCreator.instance.editorScenario.GameState.Armies[0].DeploymentAreas != null) {
                    if (ScenarioCreator.instance.editorScenario.GameState.Armies[0].DeploymentAreas.Length < 20) {
                        check = false;
                    }
                } else {
                    check = false;
                }

                if (check) {
                    if (ScenarioCreator.instance.editorScenario.GameState.Armies[1].DeploymentAreas != null) {
                        if (ScenarioCreator.instance.editorScenario.GameState.Armies[1].DeploymentAreas.Length < 20) {
                            check = false;
                        }
                    } else {
                        check = false;
                    }
                }

            } else {
                // Without points, every unit of both armies must sit on a Square. An army with no
                // units passes, because its loop never runs.
                check = true;
                foreach (Unit un in ScenarioCreator.instance.editorScenario.GameState.Armies[0].Units) {
                    if (un.Square == null) {
                        check = false;
                        break;
                    }
                }

                if (check) {
                    foreach (Unit un2 in ScenarioCreator.instance.editorScenario.GameState.Armies[1].Units) {
                        if (un2.Square == null) {
                            check = false;
                            break;
                        }
                    }
                }
            }
        }
        else if (nextStep == 6) {
            // Entering step 6 first backs up the game state, then requires at least one condition
            // with a VICTORY consequence. The loop that follows only prints the conditions.
            ScenarioCreator.instance.editorScenario.GameState.DoBackup();
            check = ScenarioCreator.instance.editorScenario.GameState.ConditionSet.Conditions.Any(x => x.Consequences.Any(y => y.Action == ConsequenceAction.VICTORY));
            foreach (Condition con in ScenarioCreator.instance.editorScenario.GameState.ConditionSet.Conditions) {
                print("COND IS " + con.Action.ToString() + "  " + con.Consequences.Count);
                foreach (Consequence cosn in con.Consequences) {
                    print("CONS IS " + cosn.Action.ToString());
                }
            }
        }

        print("CHECK IS "+check);
        return check;
    }

    void ReloadRecruitList() {
        List<RecruitmentTile> recruitTilesFromRepo = XmlGameEntity.GetAllFromRepository<RecruitmentTile>(true, false);
        List<RecruitmentTile> temp1 = recruitTilesFromRepo.FindAll(x => x.PlayerSide == actualSide);
    }

    void SwapRecruitPanels(int toOpen) {
        if (toOpen == 1) {
            iTween.MoveTo(recruitBoxPanelSide2, iTween.Hash("position", (recruitBoxPanelSide2.transform.position) + new Vector3(289f, 1454f, 100f), "islocal", true, "time", 0.5f, "easetype", "easeOutQuad", "oncompletetarget", this.gameObject, "oncomplete", "OpenGERPanel"));
            recruitBoxPanelSide1.SetActive(true);
        } else if (toOpen == 2) {
            recruitBoxPanelSide2.SetActive(true);
            iTween.MoveTo(recruitBoxPanelSide1, iTween.Hash("position", (recruitBoxPanelSide1.transform.position) + new Vector3(289f, 1454f, 100f), "islocal", true, "time", 0.5f, "easetype", "easeOutQuad", "oncompletetarget", this.gameObject, "oncomplete", "OpenUSAPanel"));
        }
    }

    /// <summary>
    /// Raises whichever recruit box is shown to 1454 above recruitBoxPanelSide2's local position
    /// and activates the other one. The completion callback then hides the first box and slides the
    /// second to (290, 84).
    /// </summary>
    void SwapRecruitBoxes() {
        if (recruitBoxPanelSide1.activeSelf) {
            iTween.MoveTo(recruitBoxPanelSide1, iTween.Hash("position", recruitBoxPanelSide2.transform.localPosition + new Vector3(0, 1454, 0), "islocal", true, "time", 0.5f, "easetype", "easeOutQuad", "oncompletetarget", this.gameObject, "oncomplete", "OpenUSABoxPanel"));
            recruitBoxPanelSide2.SetActive(true);
        } else {
            iTween.MoveTo(recruitBoxPanelSide2, iTween.Hash("position", recruitBoxPanelSide2.transform.localPosition + new Vector3(0, 1454, 0), "islocal", true, "time", 0.5f, "easetype", "easeOutQuad", "oncompletetarget", this.gameObject, "oncomplete", "OpenGERBoxPanel"));
            recruitBoxPanelSide1.SetActive(true);
        }
    }

    /// <summary>
    /// Starts a box swap. The incoming box is activated, and the outgoing box rises to y = 875;
    /// CloseBoxDone hides the outgoing box and drops the incoming one. currentBox is updated at
    /// once, so clicks made during the tween compare against the new box.
    /// </summary>
    void SwapBoxes() {
        boxToOpen.SetActive(true);
        print("IN SWAP BOX "+boxToOpen.activeSelf);
        iTween.MoveTo(boxToClose, iTween.Hash("position", new Vector3(boxToClose.transform.localPosition.x, 875, boxToClose.transform.localPosition.z), "islocal", true, "time", 0.5f, "easetype", "easeOutQuad", "oncompletetarget", this.gameObject, "oncomplete", "CloseBoxDone"));
        currentBox = boxToOpen;
    }

    /// <summary>
    /// Raises currentBox to y = 875; CloseCurrentBoxDone then hides it and clears currentBox.
    /// currentBox must be non-null, as at both call sites.
    /// </summary>
    void CloseCurrentBox() {
        iTween.MoveTo(currentBox, iTween.Hash("position", new Vector3(currentBox.transform.localPosition.x, 875, currentBox.transform.localPosition.z), "islocal", true, "time", 0.5f, "easetype", "easeOutQuad", "oncompletetarget", this.gameObject, "oncomplete", "CloseCurrentBoxDone"));
    }

    /// <summary>
    /// Completion callback of SwapBoxes. It hides the outgoing box and slides boxToOpen down to y =
    /// 85. boxToOpen is read without a null check, so it must still be set when the tween ends.
    /// </summary>
    void CloseBoxDone() {
        if (boxToClose != null) {
            boxToClose.SetActive(false);
        }
        boxToClose = null;
        currentBox = boxToOpen;
        print("OPEN NEW BOX " + boxToOpen.activeSelf);
        iTween.MoveTo(boxToOpen, iTween.Hash("position", new Vector3(boxToOpen.transform.localPosition.x, 85, boxToOpen.transform.localPosition.z), "easetype", "EaseOutQuint", "islocal", true, "time", 0.5f));
    }

    /// <summary>
    /// Completion callback of CloseCurrentBox. Clearing currentBox lets the next unit, option or
    /// recruit button open its box from hidden.
    /// </summary>
    void CloseCurrentBoxDone() {
        currentBox.SetActive(false);
        currentBox = null;
    }

    /// <summary>
    /// Completion callback of SwapRecruitBoxes. It shows only the side-1 recruit box and slides it
    /// to (290, 84). OpenUSABoxPanel does the same for side 2.
    /// </summary>
    void OpenGERBoxPanel() {
        print("INSDE OPEN GER");
        recruitBoxPanelSide2.SetActive(false);
        recruitBoxPanelSide1.SetActive(true);
        iTween.MoveTo(recruitBoxPanelSide1, iTween.Hash("position", new Vector3(290, 84, recruitBoxPanelSide1.transform.localPosition.z), "easetype", "EaseOutQuint", "islocal", true, "time", 0.5f));
    }

    void OpenUSABoxPanel() {
        print("INSDE OPEN USA");
        recruitBoxPanelSide1.SetActive(false);
        recruitBoxPanelSide2.SetActive(true);
        iTween.MoveTo(recruitBoxPanelSide2, iTween.Hash("position", new Vector3(290, 84, recruitBoxPanelSide2.transform.localPosition.z), "easetype", "EaseOutQuint", "islocal", true, "time", 0.5f));
    }

    /// <summary>
    /// Hides the counter panel and makes the side-1 "GER" recruit list the shown side panel,
    /// sliding it to (-289.5, 83.5).
    /// </summary>
    void OpenPanelRecruit(){
        print("IN SWAAAAAAAAAAAAAAAA33333333");
        print("IN OPEN");
        counterPanel.SetActive(false);
        actualPanelSide = recruitList1_1Panel;
        iTween.MoveTo(recruitList1_1Panel, iTween.Hash("position", new Vector3(-289.5f, 83.5f, 0), "islocal", true, "time", 0.5f));
    }
    
    /// <summary>
    /// Shows the info panel for a named item, picking its sprite atlas by enum. Map and building
    /// atlases use sprite mode 1 and the others mode 2. The atlas indices match GetAtlas, but
    /// UnitENG has no case here, so that atlas shows the text without setting a sprite.
    /// </summary>
    public void OnInfoPanel(string name, string info, AtlasEnum atlasName){
        infoPanel.SetActive(true);
        infoP.SetInfos(name, info);
        switch (atlasName){
            case AtlasEnum.Map :
                infoP.SetItemSprite(name, atlases[0],1);
                break;
            case AtlasEnum.Building :
                infoP.SetItemSprite(name, atlases[1],1);
                break;
			case AtlasEnum.UnitGER : 
				infoP.SetItemSprite(name, atlases[2],2);
				break;
			case AtlasEnum.UnitUSA:
				infoP.SetItemSprite(name, atlases[3],2);
			break;
			case AtlasEnum.RecruitTileGER : 
				infoP.SetItemSprite(name, atlases[4],2);
			break;
			case AtlasEnum.RecruitTileUSA : 
				infoP.SetItemSprite(name, atlases[5],2);
			break;
			case AtlasEnum.CounterGER : 
				infoP.SetItemSprite(name, atlases[6],2);
			break;
			case AtlasEnum.CounterUSA : 
				infoP.SetItemSprite(name, atlases[7],2);
			break;
            case AtlasEnum.Item :
                infoP.SetItemSprite(name, atlases[8],2);
            break;
        }
    }

    /// <summary>
    /// Info panel variant that takes the atlas directly. Mode 1 is chosen when the atlas's ToString
    /// contains "Map" or "Building". The object is remembered so closing the panel can send it
    /// "OnDrop".
    /// </summary>
    public void OnInfoPanel(GameObject obj, string name, string info, UIAtlas atlas){
        infoPanel.SetActive(true);
        infoP.SetInfos(name, info);
        if (atlas.ToString().Contains("Map") || atlas.ToString().Contains("Building")){
            infoP.SetItemSprite(name, atlas, 1);
        }else{
            infoP.SetItemSprite(name, atlas, 2);
        }

        actualItemSelected = obj;
    }

    /// <summary>
    /// Closes the info panel. The selected object gets "OnDrop" through SendMessage without
    /// DontRequireReceiver, so Unity logs an error if nothing on it handles that message.
    /// </summary>
    void OnCloseInfo() {
        if (actualItemSelected != null) {
            actualItemSelected.SendMessage("OnDrop");
            actualItemSelected = null;
        }

        infoPanel.SetActive(false);
    }
	public void OnCloseSaveLoad(){
		saveLoadPanel.SetActive(false);
	}
	
	/// <summary>
	/// Saving only closes the panel here; the scenario string is not used in this method.
	/// </summary>
	public void OnSaveScenario(string scenario){
		OnCloseSaveLoad();
	}
	
	/// <summary>
	/// Runs after a scenario is loaded. It copies each army's AvailablePoints into its recruit
	/// panel (Armies[0] to the GER panel, Armies[1] to the USA panel), enables the controller and
	/// shows the main panel, as OnNewScenarioButton does.
	/// </summary>
	public void OnLoadScenario(){
		OnCloseSaveLoad();
        recruitP_GER.SetRecruitPoints(ScenarioCreator.instance.editorScenario.GameState.Armies[0].AvailablePoints);
        recruitP_USA.SetRecruitPoints(ScenarioCreator.instance.editorScenario.GameState.Armies[1].AvailablePoints);
        ControllerManager.instance.SetActiveController(true);        
        mapSizePanel.SetActive(false);
        mainPanel.SetActive(true);
        
        if (!onRecruitPoints) {
            unitListSide1Panel.SendMessage("SetSide", side1.ToString());
            unitListSide1Panel.SendMessage("LoadItems");
            
            unitListSide2Panel.SendMessage("SetSide", side2.ToString());
            unitListSide2Panel.SendMessage("LoadItems");
        }
    }

    /// <summary>
    /// Maps an atlas enum to its slot in atlases, from 0 to 9 with UnitENG at 9, so the inspector
    /// array must keep that order. Unlisted values return null.
    /// </summary>
    public UIAtlas GetAtlas(AtlasEnum atlasName){
        switch(atlasName){
            case AtlasEnum.Map :
                return atlases[0];
                
            case AtlasEnum.Building : 
                return atlases[1];
                
			case AtlasEnum.UnitGER :
				return atlases[2];
				
			case AtlasEnum.UnitUSA :
				return atlases[3];
				
			case AtlasEnum.RecruitTileGER :
				return atlases[4];
				
			case AtlasEnum.RecruitTileUSA :
				return atlases[5];
				
			case AtlasEnum.CounterGER :
				return atlases[6];
				
			case AtlasEnum.CounterUSA :
				return atlases[7];
            case AtlasEnum.Item:
                return atlases[8];
            case AtlasEnum.UnitENG:
                return atlases[9];
            default: return null;
        }
    }

    /// <summary>
    /// Opens the tool panel for a map tile. It slides to (330, 100) over 0.6 s and hands the
    /// options to the tool handler, which must exist because toolP is used without a null check.
    /// </summary>
    public void OnToolPanel(GridManager map, Vector3 hitPos, string itemName, UIAtlas atlasName, string spriteName, ToolEnum en){
        toolPanel.SetActive(true);
		iTween.MoveTo(toolPanel, iTween.Hash("position", new Vector3(330f, 100f,toolPanel.transform.localPosition.z),"islocal",true,"time",0.6f));
		toolP.SetOptions(map, hitPos, itemName, atlasName, spriteName, en);
	}
        
    /// <summary>
    /// Tool panel variant for a positioned item. The item is kept so OnCloseTool can tell it to
    /// finish any rotation.
    /// </summary>
    public void OnToolPanel(PositionableItem item, Vector3 hitPos, string itemName, UIAtlas atlasName, string spriteName, ToolEnum en){
        toolPanel.SetActive(true);
        actualItem = item;
		iTween.MoveTo(toolPanel, iTween.Hash("position", new Vector3(330f,100f,toolPanel.transform.localPosition.z),"islocal",true,"time",0.6f));
        toolP.SetOptions(item, hitPos, itemName, atlasName, spriteName, en);
    }
    
    /// <summary>
    /// Closes the tool panel. It resets the tool handler, re-shows the buttons of the use-item or
    /// use-box handler for the matching state, slides the panel down to y = -100 and hides it in
    /// TurnOffToolPanel.
    /// </summary>
    public void OnCloseTool(){
        print("ON CLOSE");
        toolP.ResetValues();
        if(GameState_Manager.instance.CurrentState == GameState_Manager.instance.S_GameStatePositionItem){
            UseItemHandler.instance.buttonsPanel.SetActive(true);
        }else if(GameState_Manager.instance.CurrentState == GameState_Manager.instance.S_GameStatePositionBox){
            UseBoxItemHandler.instance.buttonsPanel.SetActive(true);
        }
        // The item may have no CheckEndRotation receiver, which is why DontRequireReceiver is
        // passed.
        if (actualItem != null) {
            actualItem.SendMessage("CheckEndRotation", SendMessageOptions.DontRequireReceiver);
            actualItem = null;
        }
        toolPanel.GetComponent<ToolPanelHandler>().ResetItem();
        iTween.MoveTo(toolPanel, iTween.Hash("position", new Vector3(330f, -100f,toolPanel.transform.localPosition.z),"islocal",true,"time",0.6f, "oncompletetarget", this.gameObject, "easetype","easeInBack","oncomplete","TurnOffToolPanel"));
        
        // Item and map selection states return to the basic active state. Last, the side panel
        // that TemporaryCloseCurrentPanel put aside slides back.
        if (GameState_Manager.instance.CurrentState == GameState_Manager.instance.S_GameStateSelectItem || GameState_Manager.instance.CurrentState == GameState_Manager.instance.S_GameStateSelectMap){
            GameState_Manager.instance.GoToState(GameState_Manager.instance.S_BasicGameStateActive);
		}
		
		OpenBackPreviousPanel();
    }

    void TurnOffToolPanel(){
        print("IN OFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFF");
        toolPanel.SetActive(false);
    }
	
    /// <summary>
    /// Puts the tile into a new slot of the recruit panel for whichever box is shown (side 1 if its
    /// box is active, otherwise side 2), then removes the tile from the recruit list that is shown.
    /// </summary>
    public void SetUpRecruitOption(int index, string tileName, GameObject itemToDelete){
    	if (recruitBoxPanelSide1.activeSelf) {
            recruitP_GER.TurnOnOptionNewSlot(tileName);
		} else {
            recruitP_USA.TurnOnOptionNewSlot(tileName);
        }
	DeleteRecruitTileFromList(tileName, itemToDelete);
        
    }
    /// <summary>
    /// During loading the tile's own PlayerSide picks the panel, since no box needs to be open.
    /// GERMAN goes to the GER panel and anything else to the USA panel.
    /// </summary>
    public void SetUpRecruitTileFromLoad(RecruitmentTile recTile){
        print("LOAD NEW TILE "+recTile.Src);
        if(recTile.PlayerSide == PlayerSide.GERMAN){
            recruitP_GER.TurnOnOptionNewSlot(recTile);
        }else{
            recruitP_USA.TurnOnOptionNewSlot(recTile);
        }
    }

    /// <summary>
    /// Loads a saved option into the option box of its side; GERMAN uses side 1 and anything else
    /// side 2.
    /// </summary>
    public void SetUpRecruitOptionFromLoad(RecruitmentOption recOpt){
        print("LOAD NEW TILE "+recOpt.Src);
        if (recOpt.PlayerSide == PlayerSide.GERMAN) {
           
            BuyOptionBoxHandler bop1 = optionBoxPanelSide1.GetComponent<BuyOptionBoxHandler>();
            bop1.LoadOption(recOpt);
        } else {
            BuyOptionBoxHandler bop2 = optionBoxPanelSide2.GetComponent<BuyOptionBoxHandler>();
            bop2.LoadOption(recOpt);
        }
    }
    /// <summary>
    /// Loads a saved unit into the unit box of its side; GERMAN uses side 1 and anything else side
    /// 2.
    /// </summary>
    public void SetUpUnitFromLoad(Unit un){
        print("LOAD NEW TILE "+un.Src);
        if (un.PlayerSide == PlayerSide.GERMAN) {

            BuyUnitBoxHandler bop1 = unitBoxPanelSide1.GetComponent<BuyUnitBoxHandler>();
            bop1.LoadUnit(un);
        } else {
            BuyUnitBoxHandler bop2 = unitBoxPanelSide2.GetComponent<BuyUnitBoxHandler>();
            bop2.LoadUnit(un);
        }
    }
    
    /// <summary>
    /// Removes a tile object from the recruit list that is active. The lists are checked in the
    /// order 1_1, 1_2, 2_1, 2_2, and the first active one is used.
    /// </summary>
    public void DeleteRecruitTileFromList(string tileName, GameObject tileToDelete){
        RecruitListPanelHandler newListP = new RecruitListPanelHandler();
        
        if (recruitList1_1Panel.activeSelf) {
            newListP = recruitList1_1Panel.GetComponent<RecruitListPanelHandler>();
        } else if (recruitList1_2Panel.activeSelf) {
            newListP = recruitList1_2Panel.GetComponent<RecruitListPanelHandler>();
        } else if (recruitList2_1Panel.activeSelf) {
            newListP = recruitList2_1Panel.GetComponent<RecruitListPanelHandler>();
        } else if (recruitList2_2Panel.activeSelf) {
            newListP = recruitList2_2Panel.GetComponent<RecruitListPanelHandler>();
        }
        newListP.DeleteItemFromList(tileName, tileToDelete);
    }

    /// <summary>
    /// Removes a tile by name from the list chosen by nationality: "GER" 1_1, "GE2" 1_2, "USA" 2_1,
    /// "ENG" 2_2.
    /// </summary>
    public void DeleteRecruitTileFromList(string nationality,string tileName) {
        RecruitListPanelHandler newListP = new RecruitListPanelHandler();

        if (nationality == "GER") {
            newListP = recruitList1_1Panel.GetComponent<RecruitListPanelHandler>();
        } else if (nationality == "GE2") {
            newListP = recruitList1_2Panel.GetComponent<RecruitListPanelHandler>();
        } else if (nationality == "USA") {
            newListP = recruitList2_1Panel.GetComponent<RecruitListPanelHandler>();
        } else if (nationality == "ENG") {
            newListP = recruitList2_2Panel.GetComponent<RecruitListPanelHandler>();
        }
        newListP.DeleteItemFromList(tileName);
    }
    /// <summary>
    /// Puts a tile back into the list chosen by nationality with the same mapping as the delete.
    /// When refresh is true, RestoreItemRefresh is used instead of RestoreItem.
    /// </summary>
    public void RestoreRecruitTileInList(string nationality, string tileName,bool refresh) {
        RecruitListPanelHandler newListP = new RecruitListPanelHandler();

        if (nationality == "GER") {
            newListP = recruitList1_1Panel.GetComponent<RecruitListPanelHandler>();
        } else if (nationality == "GE2") {
            newListP = recruitList1_2Panel.GetComponent<RecruitListPanelHandler>();
        } else if (nationality == "USA") {
            newListP = recruitList2_1Panel.GetComponent<RecruitListPanelHandler>();
        } else if (nationality == "ENG") {
            newListP = recruitList2_2Panel.GetComponent<RecruitListPanelHandler>();
        }
        if (!refresh) {
            newListP.RestoreItem(tileName);
        } else {
            newListP.RestoreItemRefresh(tileName);
        }
    }
    /// <summary>
    /// Answers whether a cost fits, for the side whose recruit box is shown. A non-negative index
    /// asks that panel's container slot. A negative index compares against the army's
    /// AvailablePoints; for example, 300 points allow a cost of 300 but not 301.
    /// </summary>
    public bool QueryOnRecruitContainer(int index, int cost){
        if (index >= 0) {
            if (recruitBoxPanelSide1.activeSelf)
            {
                return recruitP_GER.QueryOnContainer(index, cost);
            }
            else
            {
                return recruitP_USA.QueryOnContainer(index, cost);
            }
        } else {
            if (recruitBoxPanelSide1.activeSelf) {
                return ScenarioCreator.instance.editorScenario.GameState.Armies[0].AvailablePoints >= cost;
            } else {
                return ScenarioCreator.instance.editorScenario.GameState.Armies[1].AvailablePoints >= cost;
            }
        }
        
	}

    /// <summary>
    /// Clears the query shown by QueryOnRecruitContainer on the same side. A negative index clears
    /// it without a slot.
    /// </summary>
    public void QueryOnRecruitContainerOFF(int index){
        if (index >= 0) {
            if (recruitBoxPanelSide1.activeSelf) {
                recruitP_GER.QueryOFF(index);
            } else {
                recruitP_USA.QueryOFF(index);
            }
        } else {
            if (recruitBoxPanelSide1.activeSelf) {
                recruitP_GER.QueryOFF();
            } else {
                recruitP_USA.QueryOFF();
            }
        }
    }

    /// <summary>
    /// Shows the counter panel, empty and scrolled to the top, when it is not already shown. Unlike
    /// the tile overload, it does not slide the panel when nothing else was shown, and it does not
    /// use its arguments.
    /// </summary>
    public void OnRecruitTile(List<UnitEnum> types, int index, PlayerSide sd) {
        if (actualPanelSide == null || actualPanelSide != counterPanel) {
            if (actualPanelSide != null) {
                ClosePanel(actualPanelSide, counterPanel);
            }
            actualPanelSide = counterPanel;
            counterPanel.SetActive(true);
            counterP.ClearItems();

            UIScrollBar counterScrollBar = counterPanel.GetComponentInChildren<UIScrollBar>();
            counterScrollBar.value = 0;
        }
    }
    
    /// <summary>
    /// Opens the counter panel with the options that fit a recruit tile. If a side panel is shown,
    /// ClosePanel swaps it out; otherwise the counter slides in by 517. The options come from
    /// optionsList, built in Awake, filtered by IsCompatibleWith.
    /// </summary>
    public void OnRecruitTile(RecruitmentTile recTile, int index){
        if (actualPanelSide != null){
            print("PANEL SIDE NOT NULL");
            ClosePanel(actualPanelSide, counterPanel);

        }else{
            print("PANEL SI NULL OPEN NEW ONE");
            actualPanelSide = counterPanel;
            counterPanel.SetActive(true);
            iTween.MoveTo(counterPanel, iTween.Hash("position", counterPanel.transform.localPosition + new Vector3(517f, 0, 0), "islocal", true, "time", 0.5f, "easetype", "easeOutQuad"));
        }

        print("LOAD OPT FROM REPO");
        List<RecruitmentOption> optionsToLoad = optionsList.FindAll(x => x.IsCompatibleWith(recTile));
               
        counterP.ClearItems();
        print("LOAD2 OPT FROM REPO");
        counterP.LoadUnits(optionsToLoad, recTile.Nationality);
        UIScrollBar counterScrollBar = counterPanel.GetComponentInChildren<UIScrollBar>();
        counterScrollBar.value = 0;
  }
    
    /// <summary>
    /// Slides the counter panel out and clears it. If a recruit list was closed to make room for
    /// it, that list slides back in by 517 and reloads tiles that match its panelSide and
    /// panelNation and are VisibleInEditor. The counter panel stays active after sliding out.
    /// </summary>
    public void CloseOptionPanel(){
        if(actualPanelSide == counterPanel){
            print("IN CLOSE UNIT PANEL");
            iTween.MoveTo(counterPanel, iTween.Hash("position", counterPanel.transform.localPosition + new Vector3(-517f, 0, 0),"islocal",true, "time", 0.5f, "easetype", "easeOutQuad"));
            counterP.ClearItems();
            actualPanelSide = null;
            if(lastRecListPanel != null){
                lastRecListPanel.SetActive(true);
                iTween.MoveTo(lastRecListPanel, iTween.Hash("position", lastRecListPanel.transform.localPosition + new Vector3(517f, 0, 0), "islocal", true, "time", 0.5f, "easetype", "easeOutQuad"));
                actualPanelSide = lastRecListPanel;
                RecruitListPanelHandler recHandler = lastRecListPanel.GetComponent<RecruitListPanelHandler>();
                List<RecruitmentTile> recruitTilesFromRepo = XmlGameEntity.GetAllFromRepository<RecruitmentTile>(true, false);
                List<RecruitmentTile> temp1 = recruitTilesFromRepo.FindAll(x=>x.PlayerSide == recHandler.panelSide);
                temp1 = temp1.FindAll(x=> x.Nationality == recHandler.panelNation.ToString());
                temp1 = temp1.FindAll(x => x.VisibleInEditor == true);
                recHandler.LoadItems(temp1);
                lastRecListPanel = null;
            }
        }
    }

    /// <summary>
    /// Adds an option to a tile slot on the recruit panel of the side whose box is shown.
    /// </summary>
    public void OnAddOption(int index, RecruitmentOption recOpt) {
        if(recruitBoxPanelSide1.activeSelf){
            recruitP_GER.OnAddOptionToTile(index, recOpt);
        }else{
            recruitP_USA.OnAddOptionToTile(index, recOpt);
        }
    }
    /// <summary>
    /// Refreshes the point display of the shown side from its army's AvailablePoints: Armies[0] for
    /// the side-1 box, Armies[1] otherwise.
    /// </summary>
    public void UpdateRecruitPoints(){
        if(recruitBoxPanelSide1.activeSelf){
            recruitP_GER.UpdateRecruitPoint(ScenarioCreator.instance.editorScenario.GameState.Armies[0].AvailablePoints);
        }else{
            recruitP_USA.UpdateRecruitPoint(ScenarioCreator.instance.editorScenario.GameState.Armies[1].AvailablePoints);
        }
    }

    /// <summary>
    /// Checks whether an area cost fits the shown side's points and reports the result to that
    /// panel. For example, a cost of 150 with 100 points gives false.
    /// </summary>
    public bool QueryOnArea(int index, int cost){
        bool test;
        if (recruitBoxPanelSide1.activeSelf){
            test = cost <= ScenarioCreator.instance.editorScenario.GameState.Armies[0].AvailablePoints;
            recruitP_GER.QueryOnArea(index,test);
            return test;
        }else{
            test = cost <= ScenarioCreator.instance.editorScenario.GameState.Armies[1].AvailablePoints;
            recruitP_USA.QueryOnArea(index,test);
            return test;
        }

    }
    public void QueryOnAreaOFF(int index){
        if (recruitBoxPanelSide1.activeSelf){
            recruitP_GER.QueryAreaOff(index);
        }else{
            recruitP_USA.QueryAreaOff(index);
        }   
    }

    /// <summary>
    /// Swaps the shown side panel for newPanel. The old panel slides to x = -800; OpenNewPanelSide
    /// then hides it and slides newPanel to x = -290. newPanel is activated at once and becomes
    /// actualPanelSide before the tween ends, so a repeated click on its button is ignored
    /// meanwhile.
    /// </summary>
    void ClosePanel(GameObject actualP, GameObject newPanel){
        print("IN CLOSE");
        // A recruit list being closed is cleared and remembered in lastRecListPanel, so
        // CloseOptionPanel can bring it back.
        if (actualP == recruitList1_1Panel || actualP == recruitList1_2Panel || actualP == recruitList2_1Panel ||
            actualP == recruitList2_2Panel) {
            actualP.SendMessage("ClearItems");
            lastRecListPanel = actualP;
        }
       print("CLOSE "+actualP.name+" OPEN "+ newPanel.name);
            // Switching to the map, building, deploy or item panel also raises an open recruit box
            // by 854, hides the army panel and clears the selected recruit option. Switches
            // between recruit, buy and counter panels keep the box.
            if (newPanel == mapPanel || newPanel == buildingPanel || newPanel == unitListSide1Panel ||
                newPanel == unitListSide2Panel || newPanel == itemListPanel) {
                if (recruitPanelOpen) {
                    if (recruitBoxPanelSide1.activeSelf) {
                        iTween.MoveTo(recruitBoxPanelSide1, iTween.Hash("position", (recruitBoxPanelSide1.transform.localPosition) + new Vector3(0, 854, 0), "islocal", true, "time", 1, "easetype", "easeOutQuad", "oncompletetarget", this.gameObject, "onComplete", "ClosePanelRecruit"));
                    } else if (recruitBoxPanelSide2.activeSelf) {
                        iTween.MoveTo(recruitBoxPanelSide2, iTween.Hash("position", (recruitBoxPanelSide2.transform.localPosition) + new Vector3(0, 854, 0), "islocal", true, "time", 1, "easetype", "easeOutQuad", "oncompletetarget", this.gameObject, "onComplete", "ClosePanelRecruit"));
                    }
                    recruitPanelOpen = false;
                    armyPanel.SetActive(false);
                    ControllerManager.instance.UnSelectRecruitOption();
                }
            }


            // Both fields are read by OpenNewPanelSide when the slide-out completes.
            panelSideToTurnOff = actualP;
            panelSideToOpen = newPanel;
            panelSideToOpen.SetActive(true);
            iTween.MoveTo(actualP, iTween.Hash("position", new Vector3(-800,actualP.transform.localPosition.y,0),"islocal",true, "time", 0.5f, "easetype", "easeOutQuad", "oncompletetarget", this.gameObject, "onComplete", "OpenNewPanelSide"));
        
        actualPanelSide = newPanel;
        }

    /// <summary>
    /// Second phase of ClosePanel. It hides the outgoing panel, then activates and slides in the
    /// incoming one. panelSideToOpen must still hold it here.
    /// </summary>
    void OpenNewPanelSide(){
        if (panelSideToTurnOff != null) {
            panelSideToTurnOff.SetActive(false);
        }
        panelSideToTurnOff = null;
        print("OPEN NEW PANEL SIDE");
        panelSideToOpen.SetActive(true);
        actualPanelSide = panelSideToOpen;
        print("PANEL SIDE ACTUAL " + actualPanelSide.name+"*************************************************************");
        iTween.MoveTo(panelSideToOpen, iTween.Hash("position", new Vector3(-290, panelSideToOpen.transform.localPosition.y,0), "islocal", true, "time", 0.5f, "easetype", "easeOutQuad"));
    }
  
    
    /// <summary>
    /// Slides the shown side panel out by 517, and ClosePanelSideDone then hides it and clears
    /// actualPanelSide. A recruit list or the counter panel also takes its recruit box, the army
    /// panel and the selected recruit option with it, and currentBox is cleared.
    /// </summary>
    public void CloseCurrentPanel(){
        if (actualButton != null) {
            actualButton.spriteName = actualButton.spriteName.Replace("on", "off");
        }

        if(actualPanelSide == recruitList1_1Panel || actualPanelSide == recruitList1_2Panel || actualPanelSide == recruitList2_1Panel ||
           actualPanelSide == recruitList2_2Panel || actualPanelSide == counterPanel){
            actualPanelSide.SendMessage("ClearItems", SendMessageOptions.DontRequireReceiver);
           
            if (recruitBoxPanelSide1.activeSelf) {
                iTween.MoveTo(recruitBoxPanelSide1, iTween.Hash("position", (recruitBoxPanelSide1.transform.position) + new Vector3(289f, 854f, 100f), "islocal", true, "time", 1, "easetype", "easeOutQuad", "oncompletetarget", this.gameObject, "onComplete", "ClosePanelRecruit"));
            } else if (recruitBoxPanelSide2.activeSelf) {
                iTween.MoveTo(recruitBoxPanelSide2, iTween.Hash("position", (recruitBoxPanelSide2.transform.position) + new Vector3(289f, 854f, 100f), "islocal", true, "time", 1, "easetype", "easeOutQuad", "oncompletetarget", this.gameObject, "onComplete", "ClosePanelRecruit"));
            }
            currentBox = null;
            recruitPanelOpen = false;
            armyPanel.SetActive(false);
            ControllerManager.instance.UnSelectRecruitOption();
        }
       
       
        // The panel is stored before the tween so the callback knows which panel to deactivate.
        panelSideToTurnOff = actualPanelSide;
        if (actualPanelSide != null) {
            iTween.MoveTo(actualPanelSide, iTween.Hash("position", actualPanelSide.transform.localPosition + new Vector3(-517f, 0, 0), "islocal", true, "time", 0.5f, "easetype", "easeOutQuad","oncompletetarget", this.gameObject, "onComplete", "ClosePanelSideDone"));
        }
    }

    /// <summary>
    /// Puts the side panel aside for the tool panel. It remembers the button and panel so
    /// OpenBackPreviousPanel can restore them. Only the 1_1 recruit list and the counter panel also
    /// close the recruit box.
    /// </summary>
    public void TemporaryCloseCurrentPanel(){
        if (actualButton != null){
            actualButton.spriteName = actualButton.spriteName.Replace("on", "off");
            previousButton = actualButton;
        }
        previousPanelSide = actualPanelSide;
       
        if (actualPanelSide == recruitList1_1Panel || actualPanelSide == counterPanel){
            actualPanelSide.SendMessage("ClearItems", SendMessageOptions.DontRequireReceiver);
            
            if (recruitBoxPanelSide1.activeSelf){
                iTween.MoveTo(recruitBoxPanelSide1, iTween.Hash("position", (recruitBoxPanelSide1.transform.position) + new Vector3(289f, 854f, 100f), "islocal", true, "time", 1, "easetype", "easeOutQuad", "oncompletetarget", this.gameObject, "onComplete", "ClosePanelRecruit"));
            }else if (recruitBoxPanelSide2.activeSelf){
                iTween.MoveTo(recruitBoxPanelSide2, iTween.Hash("position", (recruitBoxPanelSide2.transform.position) + new Vector3(289f, 854f, 100f), "islocal", true, "time", 1, "easetype", "easeOutQuad", "oncompletetarget", this.gameObject, "onComplete", "ClosePanelRecruit"));
            }
            recruitPanelOpen = false;
            armyPanel.SetActive(false);
            ControllerManager.instance.UnSelectRecruitOption();
        }
     
        // panelSideToTurnOff is not set here, so unless an earlier close is still pending,
        // ClosePanelSideDone only clears actualPanelSide and the panel stays active off-screen,
        // ready to slide back.
        if (actualPanelSide != null){
            iTween.MoveTo(actualPanelSide, iTween.Hash("position", actualPanelSide.transform.localPosition + new Vector3(-517f, 0, 0), "islocal", true, "time", 0.5f, "easetype", "easeOutQuad","oncompletetarget", this.gameObject, "onComplete", "ClosePanelSideDone"));
        }
    }

    /// <summary>
    /// Restores what TemporaryCloseCurrentPanel put aside. It re-highlights the previous button and
    /// slides the previous panel back by 510, making it the shown panel again. Both remembered
    /// fields are cleared, so a second call does nothing.
    /// </summary>
    public void OpenBackPreviousPanel() {
        if (previousButton != null) {
            previousButton.spriteName = previousButton.spriteName.Replace("off", "on");
            actualButton = previousButton;
            previousButton = null;
        }
        if(previousPanelSide != null){
            iTween.MoveTo(previousPanelSide, iTween.Hash("position", previousPanelSide.transform.localPosition + new Vector3(510f, 0, 0), "islocal", true, "time", 1, "easetype", "easeOutQuad","oncompletetarget", this.gameObject, "onComplete", "C"));
            actualPanelSide = previousPanelSide;
            previousPanelSide = null;
        }
    }

    /// <summary>
    /// Slides a single panel out by 517 with no replacement. Any recruit list also closes the
    /// recruit box.
    /// </summary>
    void ClosePanel(GameObject actualP){
		// panelSideToTurnOff is not set here and lastRecListPanel is not updated, so after the
		// slide the panel stays active off-screen and CloseOptionPanel will not bring it back.
		print ("IN CLOSE");
       
		if(actualP == recruitList1_1Panel || actualP == recruitList1_2Panel || actualP == recruitList2_1Panel ||
            actualP == recruitList2_2Panel){
            actualP.SendMessage("ClearItems");
			if (recruitBoxPanelSide1.activeSelf) {
                iTween.MoveTo(recruitBoxPanelSide1, iTween.Hash("position", (recruitBoxPanelSide1.transform.position) + new Vector3(289f, 854f, 100f), "islocal", true, "time", 1, "easetype", "easeOutQuad", "oncompletetarget", this.gameObject, "onComplete", "ClosePanelRecruit"));
            } else if (recruitBoxPanelSide2.activeSelf) {
                iTween.MoveTo(recruitBoxPanelSide2, iTween.Hash("position", (recruitBoxPanelSide2.transform.position) + new Vector3(289f, 854f, 100f), "islocal", true, "time", 1, "easetype", "easeOutQuad", "oncompletetarget", this.gameObject, "onComplete", "ClosePanelRecruit"));
            }
			recruitPanelOpen = false;
			armyPanel.SetActive(false);
            ControllerManager.instance.UnSelectRecruitOption();
		}
        iTween.MoveTo(actualP, iTween.Hash("position", actualP.transform.localPosition + new Vector3(-517f, 0, 0), "islocal", true, "time", 0.5f, "easetype", "easeOutQuad", "oncompletetarget", this.gameObject, "onComplete", "ClosePanelSideDone"));
	}

    /// <summary>
    /// Completion callback for side panel closes. It hides the stored panel if there is one, and it
    /// always clears actualPanelSide, so the next button opens its panel from scratch.
    /// </summary>
    void ClosePanelSideDone() {
        print("IN CLOSE SIDE ???????????????????????????????????????????????????");
        if (panelSideToTurnOff != null) {
            panelSideToTurnOff.SetActive(false);
            panelSideToTurnOff = null;
        }
        actualPanelSide = null;
    }
    
	/// <summary>
	/// Activates newPanel and moves it, and moves the old bottom panel down by 300. The caller must
	/// set oldPanelBottom first, because ClosePanelBottomDone hides that field's panel.
	/// </summary>
	void ClosePanelBottom(GameObject actualP, GameObject newPanel){
		print("IN CLOSE BOTTOM");
		
		newPanel.SetActive(true);
        iTween.MoveTo(newPanel, iTween.Hash("position", (newPanel.transform.position) + new Vector3(330f, 100f, newPanel.transform.localPosition.z),"islocal",true,"time",1,"oncompletetarget",this.gameObject));
		if(actualP != null){
			
			iTween.MoveTo(actualP, iTween.Hash("position", (actualP.transform.position) + new Vector3(330f, -300f, actualP.transform.localPosition.z),"islocal",true, "time", 1, "oncompletetarget", this.gameObject, "onComplete", "ClosePanelBottomDone"));
		}
    }

	/// <summary>
	/// Moves the shown bottom panel down by 300 and hides it in ClosePanelBottomDone.
	/// actualPanelBottom itself is left set.
	/// </summary>
	public void CloseCurrentBottomPanel(){
        if (actualButton != null){
            actualButton.spriteName = actualButton.spriteName.Replace("on", "off");
        }
        if(actualPanelBottom != null){
            oldPanelBottom = actualPanelBottom;
            iTween.MoveTo(actualPanelBottom, iTween.Hash("position", (actualPanelBottom.transform.position)+ new Vector3(330f, -300f, actualPanelBottom.transform.localPosition.z),"islocal",true, "time", 1,"oncompletetarget",this.gameObject, "onComplete", "ClosePanelBottomDone"));
		}
	}
	
	/// <summary>
	/// Completion callback for bottom panel closes; it hides the stored panel and clears the field.
	/// </summary>
	void ClosePanelBottomDone(){
		if(oldPanelBottom != null){
			oldPanelBottom.SetActive(false);
			oldPanelBottom = null;
		}
	}
	
    /// <summary>
    /// Completion callback of recruit box closes. It hides the side-1 box if it is active, and
    /// otherwise the side-2 box.
    /// </summary>
    void ClosePanelRecruit(){
        if(recruitBoxPanelSide1.activeSelf){
            recruitBoxPanelSide1.SetActive(false);
        }else{
            recruitBoxPanelSide2.SetActive(false);
        }
    }
	
	/// <summary>
	/// Closes the area selection panel and clears actualPanelBottom, so the next OnAreaButton click
	/// slides it in again instead of treating it as already shown.
	/// </summary>
	public void CloseAreaSelectPanel(){
        if (actualButton != null) {
            actualButton.spriteName = actualButton.spriteName.Replace("on", "off");
        }
        oldPanelBottom = areaSelectPanel;
        actualPanelBottom = null;
        iTween.MoveTo(areaSelectPanel, iTween.Hash("position", (areaSelectPanel.transform.position) + new Vector3(330f, -300f, areaSelectPanel.transform.localPosition.z), "islocal", true, "time", 1, "oncompletetarget", this.gameObject, "onComplete", "ClosePanelBottomDone"));
	}
	
	/// <summary>
	/// Forwards a selected unit's sprite, name and info to the army panel.
	/// </summary>
	public void SetArmyInfoPanel(string spriteName, string unitName, string info, SelectableUnit unit) {
        armyP.SetInfo(spriteName, unitName, info, unit);
    }
	
    /// <summary>
    /// The six map-size handlers each unhighlight the sprite of the old size, store their size from
    /// 1 to 6 and highlight the new one. For example, On2x2Size with mapSize 1 turns mapSprites[0]
    /// off, sets 4 and turns mapSprites[3] on.
    /// </summary>
    void On2x1Size(){
        print("IN ACTIVE1");
        mapSprites[mapSize - 1].spriteName = mapSprites[mapSize - 1].spriteName.Replace("on", "off");
        mapSize = 1;
        mapSprites[mapSize - 1].spriteName = mapSprites[mapSize - 1].spriteName.Replace("off", "on");
    }

    void On1x2Size(){
        print("IN ACTIVE1");
        mapSprites[mapSize - 1].spriteName = mapSprites[mapSize - 1].spriteName.Replace("on", "off");
        mapSize = 2;
        mapSprites[mapSize - 1].spriteName = mapSprites[mapSize - 1].spriteName.Replace("off", "on");
    }

    void On1x3Size(){
        print("IN ACTIVE1x3");
        mapSprites[mapSize - 1].spriteName = mapSprites[mapSize - 1].spriteName.Replace("on", "off");
        mapSize = 3;
        mapSprites[mapSize - 1].spriteName = mapSprites[mapSize - 1].spriteName.Replace("off", "on");
    }

    void On2x2Size(){
        print("IN ACTIVE2");
        mapSprites[mapSize - 1].spriteName = mapSprites[mapSize - 1].spriteName.Replace("on", "off");
        mapSize = 4;
        mapSprites[mapSize - 1].spriteName = mapSprites[mapSize - 1].spriteName.Replace("off", "on");
    }

    void On3x2Size(){
        print("IN ACTIVE3");
        mapSprites[mapSize - 1].spriteName = mapSprites[mapSize - 1].spriteName.Replace("on", "off");
        mapSize = 5;
        mapSprites[mapSize - 1].spriteName = mapSprites[mapSize - 1].spriteName.Replace("off", "on");
    }
    
    void On2x3Size()
    {
        print("IN ACTIVE3");
        mapSprites[mapSize - 1].spriteName = mapSprites[mapSize - 1].spriteName.Replace("on", "off");
        mapSize = 6;
        mapSprites[mapSize - 1].spriteName = mapSprites[mapSize - 1].spriteName.Replace("off", "on");
    }
    
    /// <summary>
    /// Side whose recruit box is shown. When neither box is shown it falls back to GERMAN.
    /// </summary>
    public PlayerSide GetCurrentSide() {
        if (recruitBoxPanelSide1.activeSelf) {
            return PlayerSide.GERMAN;
        } else if (recruitBoxPanelSide2.activeSelf) {
            return PlayerSide.ALLIES;
        }

        return PlayerSide.GERMAN;
    }

    /// <summary>
    /// Maps the recruit slider from 0..1 to 100..500 points. For example, 0.5 gives 100 + 200 =
    /// 300.
    /// </summary>
    public void OnSliderRecruitChange() {
        recruitPointLabel.text = (100 + Mathf.RoundToInt(recruitSlider.sliderValue * 400)).ToString();
    }

    /// <summary>
    /// Maps the round slider to 4..8 rounds, and scenarioRounds is read back from the label.
    /// Mathf.RoundToInt rounds halves to even, so 0.625 gives 2.5, which becomes 2, for 6 rounds.
    /// </summary>
    public void OnSliderRoundChange() {
        roundLabel.text = (4 + Mathf.RoundToInt(roundSlider.sliderValue * 4)).ToString();
        scenarioRounds = int.Parse(roundLabel.text);
    }

    public void OnSetIsMultiplayer(bool b) {
        this.isMultiplayer = b;
    }
    
    /// <summary>
    /// Shows the rotation panel 0.3 world units up and right of the given position. OnItemRotation
    /// uses the same offset.
    /// </summary>
    public void OnMapRotation(Vector3 pos){
        float tempX = .3f;
        float tempY = .3f;
        rotationPanel.SetActive(true);
        rotationPanel.transform.position = pos + new Vector3(tempX, tempY, 0f);
    }
    public void OnItemRotation(Vector3 pos){
        rotationPanel.SetActive(true);
        rotationPanel.transform.position = pos + new Vector3(.3f, .3f, 0f);
    }
    
    public void OffMapRotation(){
        rotationPanel.SetActive(false);
    }
    
    /// <summary>
    /// Sets ControllerManager's NGUI flag to true; the map, building and recruit tile buttons call
    /// this first.
    /// </summary>
    public void OnNGUI(){
        ControllerManager.instance.SetOnNGUI(true);
    }


    /// <summary>
    /// Sets side 1's nationality and its flag sprites from "GERMANY", "USA" or "ENGLAND". Any other
    /// string leaves both unchanged.
    /// </summary>
    public void SetSide1(string sd) {
        if (sd == "GERMANY") {
            side1 = NationalityEnum.GER;
            foreach (UISprite sp in side1Flag) {
                sp.spriteName = "ico_ge";
            }
            print("SIDE 1 IS " + side1.ToString());
        } else if (sd == "USA") {
            side1 = NationalityEnum.USA;
            foreach (UISprite sp in side1Flag) {
                sp.spriteName = "ico_us";
            }
            print("SIDE 1 IS " + side1.ToString());
        } else if (sd == "ENGLAND") {
            side1 = NationalityEnum.ENG;
            foreach (UISprite sp in side1Flag) {
                sp.spriteName = "ico_uk";
            }
            print("SIDE 1 IS " + side1.ToString());
        }
    }

    /// <summary>
    /// Side-2 counterpart of SetSide1, with the same three accepted strings.
    /// </summary>
    public void SetSide2(string sd) {
        if (sd == "GERMANY") {
            side2 = NationalityEnum.GER;
            foreach (UISprite sp in side2Flag) {
                sp.spriteName = "ico_ge";
            }
            print("SIDE 2 IS " + side2.ToString());
        } else if (sd == "USA") {
            side2 = NationalityEnum.USA;
            foreach (UISprite sp in side2Flag) {
                sp.spriteName = "ico_us";
            }
            print("SIDE 2 IS " + side2.ToString());
        } else if (sd == "ENGLAND") {
            side2 = NationalityEnum.ENG;
            foreach (UISprite sp in side2Flag) {
                sp.spriteName = "ico_uk";
            }
            print("SIDE 2 IS " + side2.ToString());
        }
    }

    /// <summary>
    /// Sets the flag that stops OnNewScenarioButton and OnLoadScenario from loading the deploy
    /// lists while it is true.
    /// </summary>
    public void SetOnRecruitPoints(bool b) {
        onRecruitPoints = b;
    }

    public void SetTeamColor(int i) {
        actualTeamColor = i;
    }

    public int GetTeamColor() {
        return actualTeamColor;
    }
    /// <summary>
    /// Starts true, so the deploy lists are not loaded at scenario start until
    /// SetOnRecruitPoints(false) is called.
    /// </summary>
    bool onRecruitPoints = true;
    /// <summary>
    /// Names of bought units, in purchase order. The same name can appear more than once.
    /// </summary>
    List<string> unitsBought = new List<string>();

    /// <summary>
    /// Records a purchase by name and returns true; nothing is validated, so duplicates are added.
    /// </summary>
    public bool BuyUnit(string unitName) {
        bool test = true;
        print("BUY UNIT "+unitName);
        unitsBought.Add(unitName);
        return test;
    }

    /// <summary>
    /// Removes one recorded purchase of the name and returns true, or returns false when none is
    /// recorded. With ["A", "A"], one call leaves ["A"].
    /// </summary>
    public bool DeleteUnit(string unitName) {
        bool test = false;
        print("IN DELETE UNIT " + unitName);
        if (unitsBought.Contains(unitName)) {
            print("DELETE " + unitName + " ////////////////////////////////////////////////");
            unitsBought.Remove(unitName);
            test = true;
        } else {
            print("DELETE NOT FOUND " + unitName + "////////////////////////////////////////////////");
        }
        return test;
    }

    /// <summary>
    /// Returns the list itself, not a copy, so changes made by the caller change the recorded
    /// purchases.
    /// </summary>
    public List<string> GetUnitsBought() {
        return unitsBought;
    }

    /// <summary>
    /// Writes "placed / total" for each army, counting units that have a Square. For example, 3 of
    /// 5 German units placed shows "3 / 5".
    /// </summary>
    public void UpdateDeployUnitCounter() {
        List<Unit> unGer = ScenarioCreator.instance.editorScenario.GameState.Armies[0].FindAll<Unit>(null, null, true);
        List<Unit> unUsa = ScenarioCreator.instance.editorScenario.GameState.Armies[1].FindAll<Unit>(null, null, true);

        int posGer = unGer.FindAll(x => x.Square != null).Count;
        int posUsa = unUsa.FindAll(x => x.Square != null).Count;

        deployGerCounter.text = posGer + " / " + unGer.Count;
        deployUsaCounter.text = posUsa + " / " + unUsa.Count;
    }
}
