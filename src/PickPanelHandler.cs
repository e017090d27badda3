using UnityEngine;
using System.Collections.Generic;

using JsonFx.Json;
using ObjectExtensions = JsonFx.Serialization.ObjectExtensions;

/// <summary>
/// Fills a scroll list with one checkable sprite per unit of a side. It tracks which units count,
/// and the selection in unitSelectedList survives ClearPanel between openings.
/// </summary>
public class PickPanelHandler : MonoBehaviour
{
	// Prefab for spirites field
	public GameObject selectableUnit;
	public GameObject listFather; // father of list object
	
	public float limitYSize;
	public float limitYSizeInfoSprite;
	
	public float pixelSize1; // define the min pixel size of sprite in game (12 x 14 full attention!, selected tank with outline shield fonts)
	public float pixelSize2; // define the max pixel size of sprite in game (15 x 15 full attention!, selectedtank without outline shield fonts)
	
	// index array Size
	private int indexSize1;
	private int indexSize2;
	private int indexSize3;
	
	
	public List<UISprite> spritesList = new List<UISprite>(); // load all the UISprites
	
	
	public List<SelectableUnit> unitList = new List<SelectableUnit>(); // load all the SelectableUnit
	public float scaleFactor = 0.3f; // scableFactor for buttons
	
	private PlayerSide side; // the player side of pick Panel
	
	private bool firstLoad = true;
	
	private string nationality; // the nationality of the panel
	
	
	public List<Unit> unitSelectedList = new List<Unit>(); // list of selected units
	
	
	void Start(){

	}
	
	public void LoadUnitList(List<Unit> unitsArmy) //Load the unit list in to the Panel
	{
		
		// An empty selection means the side was never picked or was cleared. RemoveSelectUnit
		// never lets the list drop to zero, so emptiness cannot come from unchecking.
		if(unitSelectedList.Count == 0)
		{
			firstLoad = true;
		}else
		{
			firstLoad = false;
		}
		
		for(int i = 0; i < unitsArmy.Count; i++)
		{
			print("IN LIST " + unitsArmy[i].Src);
		
			GameObject unitS = (GameObject)Instantiate(selectableUnit,
							listFather.transform.position,
							Quaternion.identity);
			unitS.transform.parent = listFather.transform;
			unitS.transform.localScale = new Vector3(128, 128, 1);
			
			UISprite sr = unitS.GetComponent<UISprite>();
			sr.enabled = true;
			spritesList.Add(sr);
			
			if(side == PlayerSide.GERMAN)
			{
				sr.atlas = MenuManager.instance.GetAtlas(AtlasEnum.UnitGER);
			}else if(side == PlayerSide.ALLIES)
			{
				sr.atlas = MenuManager.instance.GetAtlas(AtlasEnum.UnitUSA);
			}
			
			sr.spriteName = unitsArmy[i].FrontSide.Texture_Editor;
			sr.MakePixelPerfect();
			if(limitYSize != 0)
			{
				// Rescales only when the scaled width would go past limitYSize. A limit of 0 turns
				// the cap off.
				if(sr.localSize.x * scaleFactor > limitYSize)
				{
					float newScale = limitYSize / sr.localSize.x;
					sr.transform.localScale = new Vector3(limitYSize,sr.localSize.y * newScale,1);
				}else
				{
					sr.transform.localScale = new Vector3(sr.localSize.x * scaleFactor,sr.localSize.y * scaleFactor ,1);
				}
			}else
			{
				sr.transform.localScale = new Vector3(sr.localSize.x * scaleFactor,sr.localSize.y * scaleFactor ,1);
			}
			
			
			// this code is for reordering the object list coz a bug in ngui that cannot control the reorder of list in terms of
			// different pivot position. So i make an array that control the object of this list and ordering the in terms of their sorting names xx_x
			if(sr.localSize.y < pixelSize1) // put this in first because is the most echange element
			{
				
				// Indices of 10 and up get an "x" before them, so with names sorted as text 10
				// comes after 9 and not between 1 and 2. For example, "Unit9" is followed by
				// "Unitx10".
				if(indexSize1 < 10)
				{
					unitS.name = unitS.name + indexSize1;
				}else
				{
					unitS.name = unitS.name + "x"+ indexSize1;
				}
				
				indexSize1++;
				
				
			}else if(sr.localSize.y >= pixelSize1 && sr.localSize.y < pixelSize2) // put this in second because i found tanks below in this one
			{
				
				if(indexSize2 < 10)
				{
					unitS.name = unitS.name + "YY_" + indexSize2;
				}else
				{
					unitS.name = unitS.name + "xYY_" + indexSize2;
				}
				
				indexSize2++;
				
			}else if(sr.localSize.y >= pixelSize2)
			{
				
				if(indexSize3 < 10)
				{
					unitS.name = unitS.name + "ZZ_" + indexSize3;
				}else
				{
					unitS.name = unitS.name + "xZZ_" + indexSize3;
				}
				
				indexSize3++;
				
				
				
			}
			
		
			
			SelectableUnit sectObj = unitS.GetComponent<SelectableUnit>();
			
			sectObj.SetPickFather(this);
			sectObj.unitReference = unitsArmy[i];	
			unitList.Add(sectObj);
			
			print("UNIS IS " +sectObj.unitReference.Src);
			
			
			
			// /CHECK IF THE UNITS IS IN SELECTED LIST AND MAKE CHECK IF SO
			if(firstLoad) // if first time loading, is selected all!!!!
				{
					print ("IN FRIST LOAD FOR");
					sectObj.SetIsSelected(true); // is now selected
					unitSelectedList.Add(unitsArmy[i]); // add to list of selected
				}else
				{
					
					if(unitSelectedList.Contains(unitsArmy[i]))
					{
						sectObj.SetIsSelected(true); // is now selected
					}
				}
		}
		
		
		// Cleared after the loop so that reopening the panel keeps the designer's choice.
		firstLoad = false;
		
		print("SET FIRST TO FALSE");
		listFather.SendMessage ("Reposition"); // refresh pivot container
	}

	
	public void SetSide(PlayerSide sd)
	{
		side = sd;
	}
	
	
	/// <summary>
	/// Destroy takes effect at the end of the frame. The selection list is kept so the next
	/// LoadUnitList can re-check it.
	/// </summary>
	public void ClearPanel() // clear panel for reuse it
	{
		foreach (Transform child in listFather.transform) {
				UnityEngine.Object.Destroy(child.gameObject);
			}
		
		spritesList.Clear();
		unitList.Clear();
	}
	
	
	/// <summary>
	/// Emptying the selection makes the next LoadUnitList a first load again.
	/// </summary>
	public void ClearUnitList()
	{
		print ("IN CLEAR LIST");
		unitList.Clear();
		unitSelectedList.Clear();
		
		
	}
	
	public void AddSelectUnit(Unit unToAdd)
	{
		unitSelectedList.Add(unToAdd);
	}
	
	/// <summary>
	/// Refuses to remove the last selected unit and returns false, so at least one unit always
	/// counts. It returns true even when the unit was not in the list.
	/// </summary>
	public bool RemoveSelectUnit(Unit unToRemove)
	{
		
		bool flag = true;
		if(unitSelectedList.Count >= 2)
		{
			unitSelectedList.Remove(unToRemove);
		}else
		{
			flag = false;
		}
		
		
		print("IN REMVOVE ITEM " + flag + " ^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^");
		
		return flag;
	}
	
	public void SetFirstLoad(bool b)
	{
		print ("IN SET FIRST LOAD");
		firstLoad = b;
	}
	
	public void SelectAllCheckbox()
	{
		
		foreach(SelectableUnit unit in unitList)
		{
			if(!unit.GetIsSelected())
			{
				unit.OnSelected();
			}
		}
		
	}
	
	public void SelectNoneCheckbox()
	{
		
		for(int i = unitList.Count - 1; i >=0 ; i--)
		{
			
			if(unitList[i].GetIsSelected())
			{
				unitList[i].OnUnSelected();
			}
		}
		
		
	}
	
}
