/*
 * Manages the list of bought units in the editor. BuyUnit spawns an entry under listFather, gives
 * its BoughtUnit a new Unit built from the bought unit's name, and adds that Unit to its side's
 * army in the editor scenario. LoadUnit builds the same entry around an existing Unit without
 * adding it. OnDeleteUnit destroys the map pieces bound to the unit, detaches it and clears the
 * selection. SetUnitInfo fills the detail sprite and label.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

public class BuyUnitBoxHandler : MonoBehaviour {
	public GameObject unitItem;
	public GameObject listFather;
	public Vector2 panelSizeLimit;
	public PlayerSide currentPanelSide;
	/// <summary>
	/// Goes up on each add and down on each delete, and is appended to entry names. After a delete
	/// the next number can repeat one already in use.
	/// </summary>
	private int actualIndex;
	private BoughtUnit unitSelected;
	private List<BoughtUnit> unitList = new List<BoughtUnit>();
	public float scaleFactor = 0.5f;
	public float limitXSize; //If != 0 then if icon is bigger than limitXSize, then scale with this Value
	/// <summary>
	/// Holds the last "sprite" child found. An entry without such a child reuses the previous
	/// entry's sprite.
	/// </summary>
	private UISprite tempSprite;
	public UISprite unitSprite;
	public UILabel unitInfo;
	/// <summary>
	/// Maximum height of the detail sprite in SetUnitInfo; zero leaves its scale unchanged.
	/// </summary>
	public float limitInfoSize = 135;
	// Use this for initialization

	void Start () {
	}

	public void BuyUnit(Unit un){

		GameObject newUnit = (GameObject)Instantiate(unitItem, listFather.transform.position, Quaternion.identity);

		newUnit.transform.parent = listFather.transform;
		if(actualIndex < 10)
			newUnit.name = newUnit.name + actualIndex;
		else
			newUnit.name =newUnit.name +"x"+actualIndex;
		newUnit.transform.localScale = new Vector3(1,1,1);

		listFather.SendMessage("Reposition");

		//GET UNIT SPRITE
		UISprite sprite = tempSprite;

		foreach(Transform t in newUnit.transform){
			if(t.name == "sprite"){
				sprite = t.GetComponent<UISprite>();
				tempSprite = sprite;
				break;
			}
		}

		sprite.transform.localScale = new Vector3(1,1,1);

		// The atlas comes from the nationality string through GetAtlasFromNationality below.
		sprite.atlas =  GetAtlasFromNationality(un.Nationality.ToString());
		sprite.spriteName = un.FrontSide.Texture_Editor;
		sprite.MakePixelPerfect();
		if(limitXSize != 0){
			// Example: width 300 with scaleFactor 0.5 gives 150. With limitXSize 100 the size is
			// a uniform 300 * 100/300 = 100.
			if(sprite.localSize.x * scaleFactor > limitXSize){
				float tempScale = limitXSize/sprite.localSize.x;
				sprite.transform.localScale = new Vector3(sprite.localSize.x * tempScale, sprite.localSize.y * tempScale, 1);
			}else
				sprite.transform.localScale = new Vector3(sprite.localSize.x * scaleFactor , sprite.localSize.y * scaleFactor, 1);
		}
		else
			sprite.transform.localScale = new Vector3(sprite.localSize.x * scaleFactor , sprite.localSize.y * scaleFactor, 1);
		actualIndex++;
		BoughtUnit unitBought = sprite.GetComponent<BoughtUnit>();
		// A new Unit is built from the name, so the entry and the army hold an object separate
		// from un.
		unitBought.unitReference = new Unit{Src = un.Name}; //TO UPDATE VALUES
		unitBought.unitReference.Src = unitBought.unitReference.Name;
		unitList.Add(unitBought);

		unitBought.SetBuyFather(this);

		// The unit's side, cast to int, picks the army that receives the new Unit.
		ScenarioCreator.instance.editorScenario.GameState.Armies[(int)un.PlayerSide].AddChild(unitBought.unitReference, false);

	}

	/// <summary>
	/// Map pieces are matched by reference, so only pieces holding this exact Unit object are
	/// destroyed.
	/// </summary>
	public void OnDeleteUnit(BoughtUnit un){
		print("IN DELETE UNIT " + un.unitReference.Name);
		//SEARCH UNIT FROM THE MAP
		foreach (Transform u in Map3dManager.instance.unitsContainer) 
		{
			// Every child of unitsContainer needs a PositionableUnit; otherwise pu is null and the
			// next line throws.
			PositionableUnit pu = u.GetComponent<PositionableUnit>();

			if (pu.unitReference == un.unitReference)
			{
				Destroy(pu.gameObject);
			}
		}


		un.unitReference.Detach(false);
		unitList.Remove(un);

		// Clears whatever unit is selected, whether or not it is the deleted one. The
		// repositioning is deferred by 0.005 s.
		if(unitSelected != null){
			unitSelected.OnUnSelected();
			unitSelected = null;
		}else{

		}
		actualIndex--;
		Invoke("RepositionPanel", 0.005f);



	}

	/// <summary>
	/// Unlike BuyUnit, this stores the given Unit itself and adds nothing to an army.
	/// </summary>
	public void LoadUnit(Unit un){

		GameObject newUnit = (GameObject)Instantiate(unitItem, listFather.transform.position, Quaternion.identity);

		newUnit.transform.parent = listFather.transform;
		if(actualIndex < 10)
			newUnit.name = newUnit.name + actualIndex;
		else
			newUnit.name = newUnit.name +"x"+actualIndex;
		newUnit.transform.localScale = new Vector3(1,1,1);

		listFather.SendMessage("Reposition");

		//GET UNIT SPRITE
		UISprite sprite = tempSprite;
		foreach(Transform t in newUnit.transform){
			if(t.name == "sprite"){
				sprite = t.GetComponent<UISprite>();
				tempSprite = sprite;
				break;
			}
		}
		sprite.transform.localScale = new Vector3(1,1,1);
		sprite.atlas =  GetAtlasFromNationality(un.Nationality.ToString());
		sprite.spriteName = un.FrontSide.Texture_Editor;
		sprite.MakePixelPerfect();
		if(limitXSize != 0){
			if(sprite.localSize.x * scaleFactor > limitXSize){
				float tempScale = limitXSize/sprite.localSize.x;
				sprite.transform.localScale = new Vector3(sprite.localSize.x * tempScale, sprite.localSize.y * tempScale, 1);
			}else
				sprite.transform.localScale = new Vector3(sprite.localSize.x * scaleFactor , sprite.localSize.y * scaleFactor, 1);
		}
		else
			sprite.transform.localScale = new Vector3(sprite.localSize.x * scaleFactor , sprite.localSize.y * scaleFactor, 1);
		actualIndex++;
		BoughtUnit unitBought = sprite.GetComponent<BoughtUnit>();
		unitBought.unitReference = un; //TO UPDATE VALUES
		unitBought.unitReference.Src = unitBought.unitReference.Name;
		unitList.Add(unitBought);

		unitBought.SetBuyFather(this);

	}

	void RepositionPanel(){
		listFather.SendMessage("Reposition");
	}

	/// <summary>
	/// A different unit replaces the current one and the old one gets OnUnSelected. Passing the
	/// selected unit again clears the selection without that call.
	/// </summary>
	public void SelectUnit(BoughtUnit un){

		if(unitSelected == null){
			unitSelected = un;
		}else if(unitSelected != un){
			unitSelected.OnUnSelected();
			unitSelected = un;
		}else{
			unitSelected = null;
		}

	}

	/// <summary>
	/// UnSelectUnit and UnSelectOption both clear the selection without calling OnUnSelected.
	/// </summary>
	public void UnSelectUnit(){

		unitSelected = null;

	}

	public void UnSelectOption(){

		unitSelected = null;

	}

	public void SetPanelSide(PlayerSide sd){
		currentPanelSide = sd;
	}

	/// <summary>
	/// GE2, FRA and RUS map to the German unit atlas, and ENG to its own. Any other code returns
	/// the UIAtlas created on the first line.
	/// </summary>
	public UIAtlas GetAtlasFromNationality(string nat){
		UIAtlas temp = new UIAtlas();
		if(nat == "GER"){
			temp = MenuManager.instance.GetAtlas(AtlasEnum.UnitGER);
		} else if ( nat == "GE2"){
			temp = MenuManager.instance.GetAtlas(AtlasEnum.UnitGER); // PROVISIONAL
		} else if( nat  == "USA") {
			temp = MenuManager.instance.GetAtlas(AtlasEnum.UnitUSA);
		}
		if( nat  == "ENG")
			temp = MenuManager.instance.GetAtlas(AtlasEnum.UnitENG); // PROVISIONAL
		if( nat  == "FRA")
			temp = MenuManager.instance.GetAtlas(AtlasEnum.UnitGER); // PROVISIONAL
		if( nat  == "RUS")
			temp = MenuManager.instance.GetAtlas(AtlasEnum.UnitGER); // PROVISIONAL

		return temp;
	
	}

	/// <summary>
	/// Nationalities other than GER, USA, GE2 and ENG keep the previous atlas. The sprite is scaled
	/// down only when it is taller than limitInfoSize. Example: a height of 270 with the limit at
	/// 135 gives a uniform scale of 0.5.
	/// </summary>
	public void SetUnitInfo(Unit unSelected){
		print("SET INFO FOR " + unSelected.SpriteName);
		//SET SPRITE UNIT
		if(unSelected.Nationality == "GER"){
			unitSprite.atlas =  MenuManager.instance.GetAtlas(AtlasEnum.UnitGER);
		} else if (unSelected.Nationality == "USA"){
			unitSprite.atlas =  MenuManager.instance.GetAtlas(AtlasEnum.UnitUSA);

		} else if (unSelected.Nationality == "GE2"){
			unitSprite.atlas =  MenuManager.instance.GetAtlas(AtlasEnum.UnitGE2);
		} else if(unSelected.Nationality  == "ENG"){
			unitSprite.atlas = MenuManager.instance.GetAtlas(AtlasEnum.UnitENG);
		}

		if(unitSprite.gameObject.activeSelf != true){
			unitSprite.gameObject.SetActive(true);
		}

		unitSprite.spriteName = unSelected.SpriteName;
		unitSprite.MakePixelPerfect();

		if(limitInfoSize != 0){
			if(unitSprite.localSize.y > limitInfoSize){
				float tempScale = limitInfoSize/unitSprite.localSize.y;
				unitSprite.transform.localScale = new Vector3(tempScale, tempScale, 1);
				print("NEW SCALE " + tempScale);
			}
		}

		//SET DESCRIPTION
		XmlDocument xmldoc = new XmlDocument();
		// The unit XML is loaded from the Resources folder on every call.
		TextAsset xmlAsset = (TextAsset)Resources.Load("XML/MAPS/UNIT_EDITOR", typeof(TextAsset));
		xmldoc.LoadXml(xmlAsset.text);
		XmlNodeList units = xmldoc.GetElementsByTagName("UNIT");
		
		Unit tempUnit = new Unit();
		tempUnit.Src = unSelected.SpriteName;
		// The description is computed before the search. It is written to the label only when a
		// UNIT whose NAME matches the unit has an INFO child; otherwise the label keeps its text.
		string fullDescription = tempUnit.FullDescription;
		for(int i=0; i<units.Count; i++){
			for ( int j = 0; j < units.Count; j++){
				if(units.Item(j).Attributes["NAME"].Value == unSelected.Name){//SEARCH UNIT
					XmlNodeList childNodes = units.Item(j).ChildNodes;
					for(int k=0; k < childNodes.Count; k++){//INFO OF THE UNIT
						if(childNodes.Item(k).Name == "INFO"){
							unitInfo.text = fullDescription;
							break;
						}					
						
					}
					break;
				}
			}
		}
		
		
	}
}
