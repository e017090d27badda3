/*
 * Fills a scrollable NGUI list with recruitment tile items and tracks tile names in use so that
 * those tiles are skipped. LoadItems picks an atlas from the first tile's nationality, builds one
 * scaled item per tile that is visible and not in use, and binds each item's DraggableRecruit to
 * its tile. DeleteItemFromList marks names as used; RestoreItem unmarks them, and
 * RestoreItemRefresh also rebuilds the list from the repository for currentSide after a short
 * delay. Reposition calls are deferred with Invoke.
 */
using UnityEngine;
using System.Collections.Generic;

using JsonFx.Json;

using ObjectExtensions = JsonFx.Serialization.ObjectExtensions;

public class RecruitListPanelHandler : MonoBehaviour
{
	public TextAsset GameAsset;
	
	public bool loadItemOnStart = true; // says if item should be load on start()
	public PlayerSide panelSide; // existing ine editor panel
	public NationalityEnum panelNation; // existing ine editor panel
	
	public float scaleFactor = 0.5f; // scableFactor for buttons
	
	// load the items
	public string fileName;
	public string itemName;
	public string attributeName; // name of the cv attribute in xml file
	public string attributeName2;
	public string currentSide;
	
	public GameObject itemList; // father of list object
	public GameObject item;
	public GameObject itemLabel; // label of items
	public GameObject itemInfoButton; // label of items
	
	
	public Vector2 labelOffset;
	public float labelSize;
	
	public Vector2 infoButtonOffset;
	public float infoButtonSize;
	
	public float limitXSize;
	
	
	private UISprite[] sortedItems;
	private Transform[] tempArray;
	private GameObject[] testSort;
	private GameObject tempItem;
	private UISprite tempSprite;
	private UILabel tempLabel;
	private GameObject tempButton;
	
	private List<GameObject> items = new List<GameObject>(); // load all the items
	/// <summary>
	/// Survives ClearItems and reloads, so a name stays hidden until restored. Add does not check
	/// for duplicates, and Remove drops only one copy.
	/// </summary>
	private List<string> usedItems = new List<string>();
	private List<Dictionary<string,string>> levels = new List<Dictionary<string,string>>(); // load items from manager
	
	private UIAtlas atlas;
	
	private Dictionary<string, string> obj;
	
	
	void Start(){
		
	}
	
	
	
	public void LoadItems(List<RecruitmentTile> tiles)
	{
		
		
		print ("IN LOAD TILES " + tiles.Count);
		
		// An empty list does nothing and leaves atlas and currentSide as they were.
		if(tiles.Count > 0)
		{
			// Only the first tile chooses the atlas. An unmatched nationality keeps the atlas set
			// earlier by SetAtlas or a previous load.
			if(tiles[0].Nationality == "GER")
				{
					atlas = MenuManager.instance.GetAtlas(AtlasEnum.RecruitTileGER);
				}else if(tiles[0].Nationality == "USA")
				{
					atlas = MenuManager.instance.GetAtlas(AtlasEnum.RecruitTileUSA);
				}else if(tiles[0].Nationality == "ENG")
				{
					atlas = MenuManager.instance.GetAtlas(AtlasEnum.RecruitTileENG);
				}
				
				// Kept so that LoadItemsDelay can filter the repository by this nationality.
				currentSide = tiles[0].Nationality;
				
			for(int i = 0 ; i < tiles.Count; i++)
			{
				print("LOAD TILE " + tiles[i].Name);
				// This is an exact name test. Only a used name equal to this tile's name hides the
				// tile.
				if(tiles[i].VisibleInEditor && !usedItems.Contains(tiles[i].Name)) // load only item visible in editor
				{
						tempItem = (GameObject)Instantiate(item,
								itemList.transform.position,
								Quaternion.identity);
						tempItem.transform.parent = itemList.transform;
						tempItem.transform.localScale = new Vector3(1,1,1);
						
						// The suffix uses the tile's index in the input list, not its position
						// among shown items: index 3 ends in "3", index 12 ends in "x12".
						if(i < 10)
						{
							tempItem.name = tempItem.name + i;
						}else
						{
							tempItem.name = tempItem.name + "x"+ i;
						}
						
						// tempSprite is a field, so if no child is named "sprite" it still points
						// at the previous item's sprite.
						foreach(Transform child in tempItem.transform)
						{
							if(child.name == "sprite")
							{
								tempSprite = child.GetComponentInChildren<UISprite>();
							}
						}
						if(atlas != null)
						{
							tempSprite.atlas = atlas;
						}
						tempSprite.spriteName = tiles[i].Name;
						tempSprite.MakePixelPerfect();
						
						// Example with width 200, scaleFactor 0.5 and limit 80: 200 × 0.5 = 100
						// exceeds 80, so both axes get scale 80/200 = 0.4. Within the limit, or
						// with a limit of 0, the scale is size × scaleFactor.
						if(limitXSize != 0)
						{
							if(tempSprite.localSize.x * scaleFactor > limitXSize)
							{
								float newScale = limitXSize / tempSprite.localSize.x;
								float newScale2 = newScale;
								tempSprite.transform.localScale = new Vector3(newScale,newScale2,1);
							}else
							{
								tempSprite.transform.localScale = new Vector3(tempSprite.localSize.x * scaleFactor,tempSprite.localSize.y * scaleFactor ,1);
							}
						}else
						{
							tempSprite.transform.localScale = new Vector3(tempSprite.localSize.x * scaleFactor,tempSprite.localSize.y * scaleFactor ,1);
						}
						
						print("ADD ITEM TO LIST");
						items.Add(tempItem);
						
						foreach(GameObject item in items)
						{
							print(gameObject.name + " OBJ IS " + item.name);
						}
						
						// The label holds the sprite name but is kept hidden.
						UILabel tempLabel = tempItem.GetComponentInChildren<UILabel>();
						tempLabel.text =tempSprite.spriteName;
						tempLabel.enabled = false;
						
						
						DraggableRecruit drecruit = tempItem.GetComponentInChildren<DraggableRecruit>();
						
						drecruit.SetRecruitReference(tiles[i]);
				}
			}
			itemList.SendMessage ("Reposition"); // refresh pivot container coz of bug ngui
		}

	}
	
	public void SetAtlas(UIAtlas at)
	{
		atlas = at;
	}
	
	public void SetSide(string sd)
	{
		print ("IN SET SIDE XXXXXXXX" + sd);
		currentSide = sd;
	}
	
	
	public void ClearItems() // CLEAN CONTENT WITH OUT DELETE THE CONTAINER
	{
		print("IN CLEAR ITEMS");
		foreach (GameObject child in items) {
				UnityEngine.Object.Destroy(child);
			}
		items.Clear();
	}
	
	public void DeleteItemFromList(string itemName, GameObject go) // for force drag
	{
		print("DELETE ITEM " + itemName + "  " + gameObject.name);
		foreach(GameObject item in items)
		{
			print("OBJ IS " + item.name);
		}
		
		
		// The name is marked used before the item is destroyed, so later reloads skip that tile.
		usedItems.Add(itemName);
		
		
		// The item is found by reference, not by name.
		int index = items.FindIndex(x => x == go);
		Destroy(items[index].gameObject);
		
		items.RemoveAt(index);
		
		
		// Repositioning waits 0.01 s so that the destroyed object is gone. RepositionPanel then
		// sends OnPress(false) to the drag scroll view 0.1 s later.
		Invoke("RepositionPanel", 0.01f);
		
	}
	
	/// <summary>
	/// The click path only marks the name; the item stays in the list until a reload.
	/// </summary>
	public void DeleteItemFromList(string itemName) // overloaded, for click
	{
		
		usedItems.Add(itemName);
		
	}
	
	void RepositionPanel()
	{
		
		itemList.SendMessage ("Reposition"); // refresh pivot container
		
		Invoke("RepositionDragPanel", 0.1f);
	}
	
	void RepositionDragPanel()
	{
		print("IN REPOS DRAG PAEN");
		UIDragScrollView scroll = GetComponentInChildren<UIDragScrollView>();
		scroll.SendMessage("OnPress", false);
	}
	
	public void RestoreItemRefresh(string itemName)
	{
		print("IN RESTORE ITEM " + itemName);
		usedItems.Remove(itemName);
		
		// Items are destroyed now and rebuilt 0.01 s later, after Unity has removed the destroyed
		// objects.
		ClearItems();
		Invoke("LoadItemsDelay", 0.01f);
	}
	
	public void LoadItemsDelay()
	{
		print("LOAD ITEMS DEALY");
		List<RecruitmentTile> tempRecruitList = XmlGameEntity.GetAllFromRepository<RecruitmentTile> (true, false);
		// Matches tiles whose Nationality equals the stored side string exactly, such as "GER".
		List<RecruitmentTile> tempRecruitList2 = tempRecruitList.FindAll(x => x.Nationality == currentSide);
		tempRecruitList2 = tempRecruitList2.FindAll(x => x.VisibleInEditor);
		
		LoadItems(tempRecruitList2);
	}
	
	public void RestoreItem(string itemName)
	{
		print("IN RESTORE ITEM " + itemName);
		usedItems.Remove(itemName);
	}
	
}
