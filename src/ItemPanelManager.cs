/*
 * Builds a list of map items from an XML resource and keeps it in step as items are used and
 * restored. LoadItems clones the item prefab under itemList for each element tagged itemName whose
 * attributeName value is not in usedItems. It sets each clone's sprite and label, then asks the
 * list to reposition. DeleteItem marks a name used and removes its entry; RestoreItem and
 * RestoreItemRefresh unmark it, the latter also rebuilding the list.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

public class ItemPanelManager : MonoBehaviour {
	
	public TextAsset GameAsset;
	
	public string itemName;
	public string attributeName;
	public string attributeName2;
	public float scaleFactor = 0.5f;
	public string side;
	public GameObject itemList;
	public GameObject item;
	public GameObject itemLabel;
	public GameObject itemInfoButton;
	public bool loadItemOnStart = true;
	public Vector2 labelOffset;
	public float labelSize;
	public Vector2 infoButtonOffset;
	public float infoButtonSize;
	public float limitXSize;
	
	private List<GameObject> items = new List<GameObject>();
	private List<string> usedItems = new List<string>();
	private List<Dictionary<string,string>> levels = new List<Dictionary<string, string>>();
	private Dictionary<string,string> obj;
	
	private UISprite[] sortedItems;
	private Transform[] tempArray;
	private GameObject[] testSort;
	private GameObject tempItem;
	private UISprite tempSprite;
	private UILabel tempLabel;
	private GameObject tempButton;
	private UIAtlas atlas;

	// Use this for initialization
	void Awake () {
	}
	
	// Use this for initialization
	void Start () {
		if(loadItemOnStart){
			LoadItems ();
		}
	}
	
	/// <summary>
	/// Only MAPTILE and MAPBUILDING select a resource and create entries. Entries are appended to
	/// items, so rebuilding the list needs ClearItems first, as RestoreItemRefresh does.
	/// </summary>
	public void LoadItems(){
		TextAsset tempAsset = new TextAsset();
		
		if(itemName == "MAPTILE"){
			tempAsset = (TextAsset)Resources.Load("XML/MAPS/MAPTILE", typeof(TextAsset));
		}
		else if(itemName == "MAPBUILDING"){
			tempAsset = (TextAsset)Resources.Load("XML/MAPS/MAPBUILDING", typeof(TextAsset));
		}
		
		XmlDocument gameData = new XmlDocument();
		gameData.LoadXml(tempAsset.text);
		
		XmlNodeList tagArray = gameData.GetElementsByTagName(itemName);
		int count = 0;
		
		for(int i=0; i<tagArray.Count; i++){
			// Every element must carry attributeName, whose Value is read with no null check;
			// names already in usedItems are skipped.
			if(usedItems.Contains(tagArray.Item(i).Attributes[attributeName].Value)){
				continue;
			}
			if(itemName=="MAPTILE" || itemName=="MAPBUILDING"){
				tempItem = (GameObject) Instantiate(item, new Vector3(itemList.transform.position.x, itemList.transform.position.y, itemList.transform.position.z), Quaternion.identity);
				tempItem.transform.parent = itemList.transform;
				tempItem.transform.localScale = new Vector3(1,1,1);
				// The suffix comes from the element index: index 3 appends 3, index 12 appends
				// x12.
				if(i<10){
					tempItem.name += i.ToString();
				}
				else{
					tempItem.name += "x"+i.ToString();
				}
				
				Transform t = tempItem.transform;
				
				// Only direct children are searched for one named sprite, and the UISprite is
				// taken from inside it, so the prefab must contain such a child.
				foreach(Transform gt in t){
					if(gt.name=="sprite"){
						tempSprite = gt.GetComponentInChildren<UISprite>();
					}
				}
				
				tempSprite.spriteName = tagArray.Item(i).Attributes[attributeName].Value;
				tempSprite.MakePixelPerfect();
				// MakePixelPerfect sets the native size first, then x and y are multiplied by
				// scaleFactor, so 0.5 halves each axis while z is set to 1.
				tempSprite.transform.localScale = new Vector3(tempSprite.transform.localScale.x * scaleFactor, tempSprite.transform.localScale.y * scaleFactor, 1);
				
				items.Add(tempItem);
				
				//set the item label location
				tempLabel = tempItem.GetComponentInChildren<UILabel>();
				tempLabel.text = tempSprite.spriteName;
				// The label goes to labelOffset, then moves down by half the sprite's local
				// height: a sprite 40 units tall lowers it by 20.
				tempLabel.transform.localPosition = new Vector3(tempItem.transform.position.x + labelOffset.x, (items[count].transform.position.y + labelOffset.y) - (tempSprite.localSize.y/2), tempItem.transform.position.z);
				
				//ADD INFO ATTRIBUTE TO THE INFOPANEL
				if(attributeName2=="WIDTH"){
					// This needs integer WIDTH and HEIGHT attributes. With 2 and 3, the label
					// gains a second line ending 2x3, and SetSize, broadcast to the clone and all
					// its children, receives (2,3).
					Vector2 tempVec = new Vector2(int.Parse(tagArray.Item(i).Attributes[attributeName2].Value), int.Parse(tagArray.Item(i).Attributes["HEIGHT"].Value));
					
					//change text label
					tempLabel.text += "\n   "+tagArray.Item(i).Attributes[attributeName2].Value + 
						"x"+int.Parse(tagArray.Item(i).Attributes["HEIGHT"].Value);
					
					tempItem.gameObject.BroadcastMessage("SetSize",tempVec);
				}
				else if(attributeName2=="COST"){
					// COST mode parses an integer cost and sends it, with the sprite name, to
					// components on the clone itself.
					int tempCost = int.Parse(tagArray.Item(i).Attributes[attributeName2].Value);
					
					tempItem.SendMessage("SetCost",tempCost);	
					tempItem.SendMessage("SetName",tempSprite.spriteName);					
				}

				XmlNodeList nodeArray = tagArray.Item(i).ChildNodes;
				
				// Each child element named INFO sends its INFO attribute to the sprite's SetInfo,
				// so several INFO children mean several calls.
				for(int j=0; j<nodeArray.Count; j++){
					if(nodeArray.Item(j).Name=="INFO"){
						tempSprite.SendMessage("SetInfo", nodeArray.Item(j).Attributes["INFO"].Value);
					}
				}
			}
		}
		
		itemList.SendMessage("Reposition");
	}
	
	public void SetAtlas(UIAtlas at){
		atlas = at;
	}
	
	public void SetSide(string sd){
		side = sd;
	}
	
	public void ClearItems(){
		print("IN CLEAR ITEMS");
		foreach(GameObject temp in items){
			Destroy(temp);
		}
		
		items.Clear();
	}
	
	/// <summary>
	/// go must be in items, or FindIndex returns -1 and the indexing throws. The name is recorded
	/// before removal so later loads skip it.
	/// </summary>
	public void DeleteItem(string itemName, GameObject go){
		usedItems.Add(itemName);
		
		int index;
		
		index = items.FindIndex(x => x == go);
		
		Destroy(items[index].gameObject);
		
		items.RemoveAt(index);
		
		// Destroy completes at the end of the frame, so repositioning waits until the entry is
		// gone. RepositionPanel then waits 0.1 seconds more before calling RepositionDragPanel.
		Invoke("RepositionPanel", 0.01f);
	}
	
	private void RepositionPanel(){
		
		itemList.SendMessage ("Reposition");
		
		Invoke("RepositionDragPanel", 0.1f);
	}
	
	private void RepositionDragPanel(){
		print("IN REPOS DRAG PAEN");
		
		UIDragScrollView tempScroll = GetComponentInChildren<UIDragScrollView>();
		// Sends OnPress(false) to the first UIDragScrollView beneath this object, which must exist
		// for the call to succeed.
		tempScroll.SendMessage("OnPress", false);		
	}
	
	/// <summary>
	/// Reloading is delayed for the same reason, so the clones destroyed by ClearItems are gone
	/// when LoadItems rebuilds the list.
	/// </summary>
	public void RestoreItemRefresh(string itemName){
		print("IN RESTORE ITEM "+itemName);
		usedItems.Remove(itemName);
		ClearItems();
		
		Invoke("LoadItems", 0.01f);
	}
	
	public void RestoreItem(string itemName){
		print("IN RESTORE ITEM "+itemName);
		usedItems.Remove(itemName);
	}
}
