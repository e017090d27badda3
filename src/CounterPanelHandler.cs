/*
 * Holds a singleton panel that fills the grid itemList with clones of the item prefab, one for
 * each recruitment option not already in usedItems, showing its counter sprite from the atlas for
 * its side. LoadUnits builds draggable counters and remembers its input so RefreshPanel can
 * rebuild them. LoadOptionToBuy builds buyable counters after clearing the grid. Delete and
 * restore calls add options to usedItems or remove them. The layout is fixed later through Invoke:
 * the grid's Reposition runs after 0.01 s, then the drag panel is nudged after 0.1 s.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class CounterPanelHandler : MonoBehaviour 
{
	#region  SINGLETON
	static CounterPanelHandler _instance;	
	/// <summary>
	/// Creates a holder object when no instance exists. Awake assigns _instance, so a component
	/// already in the scene takes precedence.
	/// </summary>
	public static CounterPanelHandler instance
	{
    	get {
	        if(_instance==null)
			{
		        Debug.LogWarning("No CounterPanelHandler component in scene. Creating one now with default configuration. Add one manually if you wish to configure infill support. Please refer to the guide for more details.");
		        GameObject go = new GameObject();
		        go.name="CounterPanelHandler";
		        go.AddComponent<CounterPanelHandler>();
		        _instance = go.GetComponent<CounterPanelHandler>();
			}
	        return _instance;
		}
	} 
	#endregion
	
	public TextAsset GameAsset;
	public string fileName; //Default file to load
	public string itemName;
	public GameObject itemList;
	public GameObject item;
	public GameObject itemLabel;
	public GameObject itemInfoButton;
	public Vector2 labelOffset;
	public float labelSize;
	public Vector2 infoButtonOffset;
	public float infoButtonSize;
	public float scaleFactor;
	
	List<GameObject> items = new List<GameObject>();
	/// <summary>
	/// Options already placed; both load methods skip them.
	/// </summary>
	List<RecruitmentOption> usedItems = new List<RecruitmentOption>();
	private UISprite[] sortedItems;
	private Transform[] tempArray;
	private GameObject[] testSort; //Debug
	private GameObject tempLabel;
	private GameObject tempButton;
	private GameObject tempItem;
	private UISprite tempSprite;
		
	private bool typeChecked = false;
	
	/// <summary>
	/// Kept by LoadUnits so RefreshPanel can rebuild the same grid after a restore.
	/// </summary>
	private List<RecruitmentOption> currentOpts;
	private NationalityEnum actualSide;
	
	private Dictionary<string, string> obj; 
	
	#region base functions
	void Awake()
	{
		_instance = this;
	}
	void Start () 
	{
		
	}
	#endregion
	
	#region getterSetter
	public void LoadUnits(List<RecruitmentOption> opts,string side)
	{
        print("IN LOAD COUNTERS " + side);
		// side must be a NationalityEnum member name, or Enum.Parse throws.
		actualSide = (NationalityEnum)(Enum.Parse(typeof(NationalityEnum), side));
		currentOpts = opts;		
		
		
		int num = 0;
		for(int i=0;i<opts.Count;i++)
		{
			print("option "+i+" is "+opts[i].Name);
			if(!usedItems.Exists(n=>n==opts[i]))
			{
				tempItem = Instantiate(item, new Vector3(itemList.transform.position.x,itemList.transform.position.y,itemList.transform.position.z), Quaternion.identity) as GameObject;			
				tempItem.transform.parent = itemList.transform;
				tempItem.transform.localScale = new Vector3(1,1,1);
				// Appends num directly below 10 and "x"+num from 10 up. For example, 3 gives "…3"
				// and 12 gives "…x12", so two-digit names sort after one-digit ones in ordinal
				// order.
				if(num<10)
				{
					tempItem.name += num;						
				}
				else
				{
					tempItem.name += "x"+num;					
				}
				
				// The sprite is found through the child named "sprite".
				foreach(Transform trs in tempItem.transform)
				{
					if(trs.name=="sprite")
					{
						tempSprite = trs.GetComponentInChildren<UISprite>();
					}					
				}
				
				tempSprite.spriteName = opts[i].Name;
				
				// Only GER and USA set an atlas, and any other nationality keeps the prefab's
				// atlas.
				if((NationalityEnum)Enum.Parse(typeof(NationalityEnum), side)==NationalityEnum.GER)
				{
					tempSprite.atlas = MenuManager.instance.GetAtlas(AtlasEnum.CounterGER);
				}
				else if((NationalityEnum)Enum.Parse(typeof(NationalityEnum), side)==NationalityEnum.USA)
				{
					tempSprite.atlas = MenuManager.instance.GetAtlas(AtlasEnum.CounterUSA);
				}
				
                // Get countre label name
                UILabel label = tempItem.GetComponentInChildren<UILabel>();
                // The label holds the sprite name but stays hidden.
                label.text = tempSprite.spriteName;
                label.enabled = false;
                
				tempSprite.MakePixelPerfect();	
				
				// Scaling comes after MakePixelPerfect, so scaleFactor multiplies the sprite's
				// native size.
				tempSprite.transform.localScale = new Vector3(tempSprite.transform.localScale.x*scaleFactor,tempSprite.transform.localScale.y*scaleFactor,1);
				
				items.Add(tempItem);
				
				DraggableOption drag = tempItem.GetComponentInChildren<DraggableOption>();
				drag.SetOptionReference(opts[i]);
				
				num++;
			}			
			
		}
		// The reposition is delayed so that it runs after this frame's new clones, and any Destroy
		// calls, which Unity carries out at the end of the frame.
		Invoke("OnRepositionGrid",0.01f);
	}
	
	public void LoadOptionToBuy(List<RecruitmentOption> opts)
	{        			
		ClearItems();
        
		int num = 0;
		for(int i=0;i<opts.Count;i++)
		{
			print("option "+i+" is "+opts[i].Name);
			if(!usedItems.Exists(n=>n==opts[i]))
			{
				tempItem = Instantiate(item, new Vector3(itemList.transform.position.x,itemList.transform.position.y,itemList.transform.position.z), Quaternion.identity) as GameObject;			
				tempItem.transform.parent = itemList.transform;
				tempItem.transform.localScale = new Vector3(1,1,1);
				if(num<10)
				{
					tempItem.name += num;						
				}
				else
				{
					tempItem.name += "x"+num;					
				}
				
				foreach(Transform trs in tempItem.transform)
				{
					if(trs.name=="sprite")
					{
						tempSprite = trs.GetComponentInChildren<UISprite>();
					}					
				}
				
				tempSprite.spriteName = opts[i].Name;
				
				// The side comes from the option itself, and anything not GERMAN uses the USA
				// atlas.
				if(opts[i].PlayerSide==PlayerSide.GERMAN)
				{
					tempSprite.atlas = MenuManager.instance.GetAtlas(AtlasEnum.CounterGER);
				}
				else
				{
					tempSprite.atlas = MenuManager.instance.GetAtlas(AtlasEnum.CounterUSA);
				}
				
				tempSprite.MakePixelPerfect();	
				
				tempSprite.transform.localScale = new Vector3(tempSprite.transform.localScale.x*scaleFactor,tempSprite.transform.localScale.y*scaleFactor,1);
				
				items.Add(tempItem);				
				BuyableOption drag = tempItem.GetComponentInChildren<BuyableOption>();
				drag.optionReference = opts[i];			
				num++;
			}			
			
		}
		Invoke("OnRepositionGrid",0.01f);
	}
	
	private void OnRepositionGrid()
	{
		itemList.SendMessage("Reposition");
		Invoke("RepositionDragPanel",0.1f);
	}
	/// <summary>
	/// Marks the option used and destroys its clone. If go is not tracked, the index is −1 and the
	/// option is only marked.
	/// </summary>
	public void DeleteItemFromUsedList(RecruitmentOption opt, GameObject go)
	{
		print("DELETE ITEM "+opt.Name);
		usedItems.Add(opt);
		int index = items.FindIndex(x=>x==go);
		print("DELETE ITEM AT "+index);
		if(index>=0)
		{
			Destroy(items[index].gameObject);
			items.RemoveAt(index);
		}
		
		Invoke("RepositionPanel",0.01f);
	}
	
	/// <summary>
	/// Marks the option without touching the grid; it is left out on the next load.
	/// </summary>
	public void DeleteItemFromUsedList(RecruitmentOption opt)
	{				
		usedItems.Add(opt);
	}
	
	void RepositionPanel()
	{
		itemList.SendMessage("Reposition");
		Invoke("RepositionDragPanel",0.1f);
	}
	
	
	public void RestoreItem(RecruitmentOption opt)
	{
		print("IN RESTORE ITEM "+opt);		
		usedItems.Remove(opt);
	}
	
	/// <summary>
	/// Unmarks the option, clears the grid and rebuilds it through LoadUnits, so LoadUnits must
	/// have run before to set currentOpts and actualSide.
	/// </summary>
	public void RestoreItemRefresh(RecruitmentOption opt)
	{
		print("IN RESTORE ITEM "+opt.Name);		
		usedItems.Remove(opt);
		ClearItems();
		Invoke("RefreshPanel",0.01f);		
	}
	
	void RefreshPanel()
	{
		LoadUnits(currentOpts,actualSide.ToString());
	}
	
	/// <summary>
	/// usedItems is left unchanged, so used options stay hidden on reload.
	/// </summary>
	public void ClearItems()
	{
		foreach(GameObject go in items)
		{
			Destroy(go);
		}
		items.Clear();
	
		RepositionDragPanel();
	}
	void RepositionDragPanel()
	{
		print("IN REPOS DRAG PAEN");
		UIDragScrollView svin = GetComponentInChildren<UIDragScrollView>();
		// Sends a released press to the scroll view so it updates after the grid content changes.
		svin.SendMessage("OnPress",false);
	}
	#endregion
}
