/*
 * Manages the list of bought recruitment options in the editor. BuyOption and LoadOption each
 * spawn an optionItem under listFather, size its "sprite" child, and link that child's
 * BoughtOption to the option and back to this handler. BuyOption also adds a matching
 * RecruitmentSlot to the side's fake tile in ScenarioCreator. OnDeleteOption detaches the option,
 * removes it from the list and clears the selection.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuyOptionBoxHandler : MonoBehaviour {
	public GameObject optionItem;
	public GameObject listFather;
	public Vector2 panelSizeLimit;
	public PlayerSide currentPanelSide;
	/// <summary>
	/// Goes up on each add and down on each delete, so after a delete the next entry can reuse a
	/// number already in use. Example: after adding entries 0, 1 and 2 and deleting one, the next
	/// entry is named with 2 again.
	/// </summary>
	private int actualIndex;
	private BoughtOption optionSelected;
	private List<BoughtOption> optionList = new List<BoughtOption>();
	public float scaleFactor = 0.5f;
	public float limitXSize; //If != 0 then if icon is bigger than limitXSize, then scale with this Value
	/// <summary>
	/// Holds the last "sprite" child found. If a new entry has no such child, the previous entry's
	/// sprite is reused.
	/// </summary>
	private UISprite tempSprite;
	// Use this for initialization

	void Start () {
	}
	
	/// <summary>
	/// Adds a list entry for a newly bought option and registers a slot for it on the side's fake
	/// tile.
	/// </summary>
	public void BuyOption(RecruitmentOption opt){
		print("ADD OPTION");
		
		GameObject newUnit = (GameObject)Instantiate(optionItem, listFather.transform.position, Quaternion.identity);
		
		newUnit.transform.parent = listFather.transform;
		// Numbers below 10 are appended directly; from 10 on, an "x" goes before them. Example: 3
		// gives "...3" and 12 gives "...x12".
		if(actualIndex < 10)
			newUnit.name = newUnit.name + actualIndex;
		else
			newUnit.name =newUnit.name +"x"+actualIndex;
		newUnit.transform.localScale = new Vector3(1,1,1);
		
		listFather.SendMessage("Reposition");
		
		//GET OPTION SPRITE
		UISprite sprite = tempSprite;
		
		foreach(Transform t in newUnit.transform){
			if(t.name == "sprite"){
				sprite = t.GetComponent<UISprite>();
				tempSprite = sprite;
				break;
			}
		}
		
		sprite.transform.localScale = new Vector3(1,1,1);


		// Any side other than GERMAN uses the US counter atlas.
		if(opt.PlayerSide == PlayerSide.GERMAN)
			sprite.atlas = MenuManager.instance.GetAtlas(AtlasEnum.CounterGER);
		else
			sprite.atlas =  MenuManager.instance.GetAtlas(AtlasEnum.CounterUSA);
			
		sprite.spriteName = opt.Name;
		sprite.MakePixelPerfect();
		// Example: width 300 with scaleFactor 0.5 gives 150. With limitXSize 100 that is over the
		// cap, so the size is 300 * 100/300 = 100.
		if(limitXSize != 0){
			if(sprite.localSize.x * scaleFactor > limitXSize){
				float tempScale = limitXSize/sprite.localSize.x;
				sprite.transform.localScale = new Vector3(sprite.localSize.x * tempScale, sprite.localSize.y * tempScale, 1);
			}else
				sprite.transform.localScale = new Vector3(sprite.localSize.x * scaleFactor , sprite.localSize.y * scaleFactor, 1);
		}
		else
			sprite.transform.localScale = new Vector3(sprite.localSize.x * scaleFactor , sprite.localSize.y * scaleFactor, 1);
		// The counter is raised only after sizing, so the name above used the value from before
		// this add.
		actualIndex++;
		BoughtOption unitBought = sprite.GetComponent<BoughtOption>();
		unitBought.optionReference = opt;
		unitBought.optionReference.Src = unitBought.optionReference.Name; //TO UPDATE VALUES
		optionList.Add(unitBought);

		unitBought.SetBuyFather(this);
		
		
		
		//ADDED FAKE UNIT TO CHECK IF WE CAN BUY UNITS
		if(opt.PlayerSide == PlayerSide.GERMAN){
			print("ADD FAKE TILE AND OPT TO It");
			// The slot copies Bands and Size from the option and refers to a new RecruitmentOption
			// by the option's name.
			RecruitmentSlot genericSlot = new RecruitmentSlot();
			ScenarioCreator.instance.fakeGermanTile.AddChild(genericSlot, false);
			genericSlot.Bands = opt.Bands;
			genericSlot.Size = opt.Size;
			genericSlot.RecruitmentOption = new RecruitmentOption{Src = opt.Name };
		}
		else
		{
			RecruitmentSlot genericSlot = new RecruitmentSlot();
			ScenarioCreator.instance.fakeAlliesTile.AddChild(genericSlot, false);
			genericSlot.Bands = opt.Bands;
			genericSlot.Size = opt.Size;
			genericSlot.RecruitmentOption = new RecruitmentOption{Src = opt.Name };
		}
		
	}

	/// <summary>
	/// Clears whatever option is selected, whether or not it is the deleted one. The repositioning
	/// is deferred by 0.005 s through Invoke rather than run at once.
	/// </summary>
	public void OnDeleteOption(BoughtOption opt){
		print("IN DELETE UNIT " + opt.optionReference.Name);


		
		opt.optionReference.Detach(false);
		optionList.Remove(opt);
		
		if(optionSelected != null){
			optionSelected.OnUnSelected();
			optionSelected = null;
		}else{
			
		}
		actualIndex--;
		Invoke("RepositionPanel", 0.005f);
		
		
		
	}
	
	/// <summary>
	/// Follows the same steps as BuyOption but adds no slot to a fake tile.
	/// </summary>
	public void LoadOption(RecruitmentOption opt){
		print("ADD OPTION");
		GameObject newUnit = (GameObject)Instantiate(optionItem, listFather.transform.position, Quaternion.identity);
		
		newUnit.transform.parent = listFather.transform;
		if(actualIndex < 10)
			newUnit.name = newUnit.name + actualIndex;
		else
			newUnit.name = newUnit.name +"x"+actualIndex;
		newUnit.transform.localScale = new Vector3(1,1,1);
		
		listFather.SendMessage("Reposition");
		
		//GET OPTION SPRITE
		UISprite sprite = tempSprite;
		foreach(Transform t in newUnit.transform){
			if(t.name == "sprite"){
				sprite = t.GetComponent<UISprite>();
				tempSprite = sprite;
				break;
			}
		}
		sprite.transform.localScale = new Vector3(1,1,1);
		if(opt.PlayerSide == PlayerSide.GERMAN)
			sprite.atlas = MenuManager.instance.GetAtlas(AtlasEnum.CounterGER);
		else
			sprite.atlas =  MenuManager.instance.GetAtlas(AtlasEnum.CounterUSA);
		
		sprite.spriteName = opt.Name;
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
		BoughtOption unitBought = sprite.GetComponent<BoughtOption>();
		unitBought.optionReference = opt;
		unitBought.optionReference.Src = unitBought.optionReference.Name; //TO UPDATE VALUES
		optionList.Add(unitBought);
		
		unitBought.SetBuyFather(this);
		
	}
	
	void RepositionPanel(){
		listFather.SendMessage("Reposition");
	}
	
	/// <summary>
	/// Works as a toggle: a new or different option becomes selected, and passing the selected one
	/// again clears the selection. The previous option is not sent OnUnSelected here.
	/// </summary>
	public void SelectUnit(BoughtOption opt){
		
		if(optionSelected == null){
			optionSelected = opt;
		}else if(optionSelected != opt){
			optionSelected = opt;
		}else{
			optionSelected = null;
		}
		
	}
	
	public void UnSelectOption(){
		
		optionSelected = null;
		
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
}
