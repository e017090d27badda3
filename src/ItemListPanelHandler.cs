/*
 * Builds a scrollable grid of item icons from the XML item repository, one prefab copy per item.
 * Start loads every repository item, while UpdateItems loads only items not already placed in the
 * editor scenario's game state. LoadItems first destroys the previous copies. It then sets each
 * copy's sprite and drag reference and scales the sprite. Finally it asks the grid to reposition,
 * and after short delays repositions again and resets the drag panel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ItemListPanelHandler : MonoBehaviour
{
	public TextAsset GameAsset;

	public string fileName;

	public string itemName;

	public string attributeName;

	public string attributeName2;

	public string side;

	public GameObject itemList;

	public GameObject item;

	public GameObject itemLabel;

	public GameObject itemInfoButton;

	public float scaleFactor = 0.5f;

	public UIDragScrollView draggablePanel;

	public float limitXSize;

	public bool listInEditor;

	/// <summary>
	/// Copies created by LoadItems; ClearItems destroys them and empties the list.
	/// </summary>
	private List<GameObject> items = new List<GameObject>();

	private UISprite[] sortedItems;

	private Transform[] tempArray;

	private GameObject[] testSort;

	private GameObject tempItem;

	private UISprite tempSprite;

	private DraggableObject objectTemp;

	private UILabel tempLabel;

	private GameObject tempButton;

	private UIAtlas atlas;

	private List<Dictionary<string, string>> levels = new List<Dictionary<string, string>>();

	private Dictionary<string, string> obj;

	/// <summary>
	/// When false, Start still builds the list but shows nothing until LoadItems or UpdateItems is
	/// called.
	/// </summary>
	public bool loadItemOnStart = true;

	private void Awake()
	{
	}

	private void Start()
	{
		List<Item> allFromRepository = XmlGameEntity.GetAllFromRepository<Item>(true, false);
		print("ALL ITEMS " + allFromRepository.Count);
		List<Item> list = new List<Item>();
		foreach (Item repositoryItem in allFromRepository)
		{
			Item newItem = new Item();
			newItem.Src = repositoryItem.Name;
			list.Add(newItem);
		}
		if (loadItemOnStart)
		{
			LoadItems(list);
		}
	}

	/// <summary>
	/// For each item in use, it first removes an equal entry with List.Remove and then the first
	/// repository entry with the same Name. That second step excludes in-use items even when the
	/// repository holds a separate object with the same name.
	/// </summary>
	public void UpdateItems()
	{
		print("IN UPDATE ITEMS");
		List<Item> allFromRepository = XmlGameEntity.GetAllFromRepository<Item>(true, false);
		List<Item> itemsInUse = ScenarioCreator.instance.editorScenario.GameState.FindAll<Item>(null, null, true);
		print("IN USE NUM " + itemsInUse.Count);
		foreach (Item usedItem in itemsInUse)
		{
			Item itemToRemove = usedItem;
			print("ITEM TO REM " + itemToRemove.Name);
			print("ITEM REMOVED " + allFromRepository.Remove(itemToRemove));
			Item found = allFromRepository.Find((Item x) => x.Name == itemToRemove.Name);
			if (found != null)
			{
				print("IT FOUND " + allFromRepository.Remove(found));
			}
		}
		List<Item> itemsToShow = new List<Item>();
		foreach (Item remaining in allFromRepository)
		{
			Item newItem = new Item();
			newItem.Src = remaining.Name;
			itemsToShow.Add(newItem);
		}
		LoadItems(itemsToShow);
	}

	public void LoadItems(List<Item> itemsToLoad)
	{
		ClearItems();
		print("IN GET MAPS");
		int count = 0;
		for (int i = 0; i < itemsToLoad.Count; i++)
		{
			tempItem = UnityEngine.Object.Instantiate(item, itemList.transform.position, Quaternion.identity) as GameObject;
			tempItem.transform.parent = itemList.transform;
			tempItem.transform.localScale = new Vector3(1f, 1f, 1f);
			// Copies 0 to 9 get the bare index appended to their name, for example "…3". Later
			// copies get "x" plus the index, for example "…x12".
			if (i < 10)
			{
				tempItem.name += i;
			}
			else
			{
				tempItem.name = tempItem.name + "x" + i;
			}
			// Only a child named "sprite" supplies the UISprite and DraggableObject used below.
			foreach (Transform child in tempItem.transform)
			{
				if (child.name == "sprite")
				{
					tempSprite = child.GetComponent<UISprite>();
					objectTemp = child.GetComponent<DraggableObject>();
				}
			}
			tempSprite.spriteName = itemsToLoad[i].Name;
			tempSprite.MakePixelPerfect();
			if (objectTemp != null)
			{
				print("OBJ NOT NULL");
			}
			else
			{
				print("TEMP IS NULL ERROR");
			}
			print(itemsToLoad[i].Name + ": NAME ");
			objectTemp.itemReference = itemsToLoad[i];
			// A limit of 0 disables clamping. Example: width 400, factor 0.5 gives 200; with a
			// limit of 150 the size becomes 400 * 150 / 400 = 150.
			if (limitXSize != 0f && tempSprite.localSize.x * scaleFactor > limitXSize)
			{
				float scaleX = limitXSize / tempSprite.localSize.x;
				float scaleY = scaleX;
				tempSprite.transform.localScale = new Vector3(tempSprite.localSize.x * scaleX, tempSprite.localSize.y * scaleY, 1f);
			}
			else
			{
				tempSprite.transform.localScale = new Vector3(tempSprite.localSize.x * scaleFactor, tempSprite.localSize.y * scaleFactor, 1f);
			}
			items.Add(tempItem);
			count++;
		}
		print("END OF LOAD");
		itemList.SendMessage("Reposition", SendMessageOptions.DontRequireReceiver);
		// The shorter delay runs RepositionPanel at 0.01 s, before ResetPanelPosition at 0.02 s.
		Invoke("ResetPanelPosition", 0.02f);
		Invoke("RepositionPanel", 0.01f);
	}

	private void ResetPanelPosition()
	{
		// Sends OnPress(false) to the drag panel after the rebuild.
		draggablePanel.SendMessage("OnPress", false);
	}

	public void SetAtlas(UIAtlas at)
	{
		atlas = at;
	}

	public void SetSide(string sd)
	{
		print("SET SIDE " + sd);
		side = sd;
	}

	/// <summary>
	/// Destroys every copy from the last load, so repeated loads don't stack duplicates.
	/// </summary>
	public void ClearItems()
	{
		print("IN CLEAR ITEMS");
		foreach (GameObject listedItem in items)
		{
			UnityEngine.Object.Destroy(listedItem);
		}
		items.Clear();
	}

	private void RepositionPanel()
	{
		print("IN REPOS ((((((((((((((((((((((((((((((((((((((((((((((((((((((((((((((((((((");
		itemList.SendMessage("Reposition");
	}
}
