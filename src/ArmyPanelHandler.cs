/*
 * Shows a panel in the scenario editor that lists the current side's army units, with a detail
 * view for the selected unit. OnOpenArmyButton toggles the panel. On open it reads the army from
 * the editor scenario, LoadUnitList spawns one sprite per unit found by name in the unit XML, and
 * the first entry is selected. On close it unselects the entry and destroys every spawned sprite.
 * Selecting an entry leads to SetInfo, which keeps actualUnit as the single selected entry and
 * fills the info sprite and label.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;


public class ArmyPanelHandler : MonoBehaviour {
	public GameObject arrowButton;
	public UISprite infoSprite;
	public UILabel infoLabel;
	public GameObject selectableUnit;
	public GameObject listFather;
	public TextAsset unitXML;
	private PlayerSide side;
	private string nationality;
	public float scaleFactor = 0.3f;
	/// <summary>
	/// Multiplier for the info sprite in SetInfo; limitYSizeInfoSprite caps the resulting height,
	/// and zero turns the cap off.
	/// </summary>
	public float scaleFactorInfo = 0.1f;
	/// <summary>
	/// Compared with the scaled width of each list sprite in LoadUnitList.
	/// </summary>
	public float limitYSize;
	public float limitYSizeInfoSprite;
	/// <summary>
	/// Height thresholds that sort list sprites into three bands: below pixelSize1, from pixelSize1
	/// up to pixelSize2, and pixelSize2 or more. Each band has its own naming counter, indexSize1
	/// to indexSize3.
	/// </summary>
	public float pixelSize1;
	public float pixelSize2;
	/// <summary>
	/// These start at -1 and are reset to 0 at the start of each load.
	/// </summary>
	private int indexSize1 = -1;
	private int indexSize2 = -1;
	private int indexSize3 = -1;

	public List<UISprite> spritesList = new List<UISprite>();
	private SelectableUnit actualUnit;//Last unit selected

	private List<string> army;
	private List<Unit> armyList;//Army units reference to Unit modules
	/// <summary>
	/// Toggled by OnOpenArmyButton and decides whether the next press opens or closes the panel.
	/// </summary>
	private bool isOpen;

	private static ArmyPanelHandler _instance;

	/// <summary>
	/// Returns the component registered in Awake. If there is none, it logs a warning and builds a
	/// new GameObject carrying the component, so callers get an instance either way.
	/// </summary>
	public static ArmyPanelHandler instance
	{
		get
		{
			if (_instance == null)
			{
				Debug.LogWarning("No ArmyPanelHandler component in scene. Creating one now with default configuration. Add one manually if you wish to configure infill support. Please refer to the guide for more details.");
				GameObject obj = new GameObject();
				obj.name = "ArmyPanelHandler";
				obj.AddComponent<ArmyPanelHandler>();
				_instance = obj.GetComponent<ArmyPanelHandler>();
				
			}

			return _instance;
		}
	}
	void Awake()
	{

		// The last component to wake replaces any earlier one as the shared instance.
		_instance = this;
	}


	void UpdateSpriteList(){
		if(army.Count < spritesList.Count){
			for(int i=spritesList.Count-1; i>=army.Count; i--)
			{
				Destroy(spritesList[i].gameObject);
				spritesList.RemoveAt(i);
			}
		}

	
		int count = 0;
		indexSize1 = 0;
		indexSize2 = 0;
		indexSize3 = 0;
		XmlDocument xmldoc = new XmlDocument();
		xmldoc.LoadXml(unitXML.text);
		XmlNodeList units = xmldoc.GetElementsByTagName("UNIT");
		for(int i=0; i<army.Count; i++){
			
			
		}
		
		
	}

	/// <summary>
	/// For each unit, scans the XML UNIT elements for one whose NAME attribute equals the unit's
	/// Name. Units with no match get no list entry. On a match it spawns a copy of selectableUnit
	/// under listFather, sets the atlas by side, sizes the sprite, adds a height-band suffix to the
	/// name and sends the INFO name and English description to the new object.
	/// </summary>
	void LoadUnitList(List<Unit> unitsArmy){
		int count = 0;
		indexSize1 = 0;
		indexSize2 = 0;
		indexSize3 = 0;
		XmlDocument xmldoc = new XmlDocument();
		xmldoc.LoadXml(unitXML.text);
		XmlNodeList units = xmldoc.GetElementsByTagName("UNIT");
		for(int i=0; i<unitsArmy.Count; i++){
			
			for ( int j = 0; j < units.Count; j++){
				if(units.Item(j).Attributes["NAME"].Value == unitsArmy[i].Name){//SEARCH UNIT

					GameObject newUnit = (GameObject)Instantiate(selectableUnit, listFather.transform.position, Quaternion.identity);
					newUnit.transform.parent = listFather.transform;
					// This fixed scale is replaced below once the sprite's real size is known.
					newUnit.transform.localScale = new Vector3(128, 128, 1);
					UISprite sprite = newUnit.GetComponent<UISprite>();
					sprite.enabled = true;

					spritesList.Add(sprite);

									
					// Sides other than GERMAN and ALLIES keep the prefab's atlas.
					if(side == PlayerSide.GERMAN){
						sprite.atlas = MenuManager.instance.GetAtlas(AtlasEnum.UnitGER);
					}
					else if(side == PlayerSide.ALLIES)
					{
						sprite.atlas =MenuManager.instance.GetAtlas(AtlasEnum.UnitUSA);
					}
					
					
					
					sprite.spriteName = unitsArmy[i].FrontSide.Texture_Editor;
					// MakePixelPerfect runs first so that localSize holds the sprite's native
					// size, which the scaling below reads.
					sprite.MakePixelPerfect();
					// A limitYSize of 0 turns the cap off. Example: width 400 and scaleFactor 0.3
					// give 120. With limitYSize 100 that is over the cap, so the size is
					// 400 * 100/400 = 100.
					if(limitYSize != 0){
						if(sprite.localSize.x * scaleFactor > limitYSize){
							float tempScale = limitYSize/sprite.localSize.x;
							sprite.transform.localScale = new Vector3(sprite.localSize.x * tempScale, sprite.localSize.y * tempScale, 1);
						}
						else
						{
							sprite.transform.localScale = new Vector3(sprite.localSize.x * scaleFactor , sprite.localSize.y * scaleFactor, 1);
						}
					}else{
						sprite.transform.localScale = new Vector3(sprite.localSize.x * scaleFactor , sprite.localSize.y * scaleFactor, 1);
					}
					
					
					
					// Example: the third short sprite gets the suffix "2", and the twelfth gets
					// "x11". The middle band inserts "YY_" and the tall band "ZZ_" before the
					// number.
					if(sprite.localSize.y < pixelSize1){
						if(indexSize1 < 10)
							newUnit.name+= indexSize1;
						else
							newUnit.name =newUnit.name +"x"+indexSize1;
						indexSize1++;

					}else if(sprite.localSize.y >= pixelSize1 && sprite.localSize.y < pixelSize2){
						if(indexSize2 < 10)
							newUnit.name =newUnit.name + "YY_"+indexSize2;
						else
							newUnit.name =newUnit.name +"xYY_"+indexSize2;
						indexSize2++;
					
					}else if(sprite.localSize.y >= pixelSize2){
						if(indexSize3 < 10)
							newUnit.name =newUnit.name+"ZZ_"+indexSize3;
						else
							newUnit.name =newUnit.name +"xZZ_"+indexSize3;
						indexSize3++;
					
					}

					XmlNodeList childNodes = units.Item(j).ChildNodes;
					for(int k=0; k < childNodes.Count; k++){//INFO OF THE UNIT
						if(childNodes.Item(k).Name == "INFO"){
						
							// SendMessage reaches any component on the new object that defines
							// these methods.
							newUnit.SendMessage("SetUnitName", childNodes.Item(k).Attributes["NAME"].Value);
							newUnit.SendMessage("SetUnitInfo", childNodes.Item(k).Attributes["DESCRIPTION_ENG"].Value);
							
							break;
						}
						
					}
					// Only the first UNIT with a matching name is used for each army unit.
					break;
				}
			}
		}
		
		
	}

	/// <summary>
	/// Reads the side from MenuManager on every press. On open, the panel is tweened by (289, 88,
	/// -222) over one second. On close, it is tweened by (289, -680, -222).
	/// </summary>
	public void OnOpenArmyButton(){
		
		side = MenuManager.instance.GetCurrentSide();
		print("ARMY SIDE IS " +side +"===================================================================");
		
		if(!isOpen){
			// The side, cast to int, indexes the scenario's Armies.
			armyList = ScenarioCreator.instance.editorScenario.GameState.Armies[(int)side].FindAll<Unit>(null, null, true);
			
			if(armyList.Count != 0 && armyList[0] != null){
				LoadUnitList(armyList);
				listFather.SendMessage("Reposition");
				infoSprite.enabled = true;
				// Reading spritesList[0] needs at least one army unit to have matched an XML UNIT.
				SelectableUnit unidadTemporal = spritesList[0].gameObject.GetComponent<SelectableUnit>();
				unidadTemporal.OnSelected();
			}else{
				infoSprite.enabled = false;
			}
			
			iTween.MoveTo(gameObject, iTween.Hash("position", transform.position + new Vector3(289, 88f, -222), 
			                                      "islocal", true,
			                                      "time", 1,
			                                      "oncompletetarget", gameObject,
			                                      "onComplete", "ClosePanelBottomDone"));
			// The flag flips at once, before the tween finishes.
			isOpen = true;
			
			
		}else{
			if(actualUnit != null){
				actualUnit.OnUnSelected();
				actualUnit = null;
			}
			// Each entry gets OnUnGlow before it is destroyed. The list is then cleared so the
			// next open starts empty.
			foreach(UISprite sprite in spritesList){
				sprite.SendMessage("OnUnGlow");
				Destroy(sprite.gameObject);
			}
			spritesList.Clear();
			iTween.MoveTo(gameObject, iTween.Hash("position", transform.position + new Vector3(289, -680, -222), 
			                                      "islocal", true,
			                                      "time", 1,
			                                      "oncompletetarget", gameObject,
			                                      "onComplete", "ClosePanelBottomDone"));
			isOpen = false;
			
		}
	}


	void RepositionPanel(){
		listFather.SendMessage("Reposition");
	}

	/// <summary>
	/// Unselects the previous entry before storing the new one. If the same unit is passed again,
	/// it is unselected and then stored again.
	/// </summary>
	public void SetInfo(string spriteName, string unitName, string info, SelectableUnit unit){

		if(actualUnit == null){
			actualUnit = unit;
			
		}else
		{
			actualUnit.OnUnSelected();
			actualUnit = unit;
		}
		
		

		// Sprite names with neither "GE_" nor "US_" keep the atlas set earlier.
		if(spriteName.Contains("GE_"))
			infoSprite.atlas = MenuManager.instance.GetAtlas(AtlasEnum.UnitGER);
		else if(spriteName.Contains("US_"))
			infoSprite.atlas = MenuManager.instance.GetAtlas(AtlasEnum.UnitUSA);
		
		infoSprite.spriteName = spriteName;
		infoSprite.MakePixelPerfect();

		if(limitYSizeInfoSprite != 0){
			// Example: height 500 with scaleFactorInfo 0.1 gives 50. With a limit of 40 the height
			// becomes 500 * 40/500 = 40.
			if(infoSprite.localSize.y * scaleFactorInfo > limitYSizeInfoSprite ){
				float tempScale = (limitYSizeInfoSprite/infoSprite.localSize.y);
				float tempScaleX = tempScale;
				infoSprite.transform.localScale = new Vector3(infoSprite.localSize.x * tempScaleX, infoSprite.localSize.y * tempScale, 1);
			}else{
				infoSprite.transform.localScale = new Vector3(infoSprite.transform.localScale.x * scaleFactorInfo , infoSprite.transform.localScale.y * scaleFactorInfo, 1);
			}
		}else{
			infoSprite.transform.localScale = new Vector3(infoSprite.transform.localScale.x * scaleFactorInfo , infoSprite.transform.localScale.y * scaleFactorInfo, 1);
		}


		infoLabel.text = info;

		// The label finally shows FullDescription from a temporary Unit whose Src is the sprite
		// name, replacing the text set from info.
		Unit tempUnit = new Unit();
		tempUnit.Src = spriteName;

		infoLabel.text = tempUnit.FullDescription;


	}

	public void SetSide(PlayerSide sd){
		side = sd;
	}

	public void SetNationality(string nat){
		nationality = nat;
	}

	public bool GetIsOpen(){return isOpen;}
	
}
