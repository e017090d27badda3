using UnityEngine;
using System.Collections.Generic; 

///Handler of the complete Select Option panel. Set the selected tile or unit in the panel and give you access to it.
/// 
public class SelectOptionPanelHandler : MonoBehaviour {
	
	public GameObject newOption_4Slots;	//Panel pref with 4 slots
	public GameObject newOption_3Slots; //Panel pref with 3 slots. Should be the same prefab but with one option less.
	public GameObject optionItem; //For unit recruit

	public GameObject listTilesFather;  //Where the panel will be added on instantiate
	public GameObject listOptionsFather;//Where the panel will be added on instantiate

	public Vector2 panelSizeLimit;  // panel limit size on pixels

	public PlayerSide currentPanelSide; //The selected player side (will clear the unselected side)

	public bool isPanelOpen;    // is panel opened. 

	public OptionSelectableArea currentAreaSelected; //Reference to the small area inside a tile panel
	public OptionSelectable currentOptionSelected;	//Reference to the option (unit) selected
	public float limitXSize;
	public RecruitmentOption currentOption;  //Table option to return on open panel
	
	private UnitRecruitArea actualArea; //From  the 3d unit world
	/// <summary>
	/// Shared by tiles and unit options and never reset, so names keep counting across both lists.
	/// </summary>
	private int actualIndex;
	private List<RecruitTileHandler> recruitTiles = new List<RecruitTileHandler>(); //Reference to the prefs loaded
	public float scaleFactor = 0.5f; // Scale factor to use with unit options (sprites too big)

	private List<GameObject> tileList = new List<GameObject>();
	private List<GameObject> optionList = new List<GameObject>();

	//Load a tile in the panel table
	public void LoadRecruitTile(RecruitmentTile recTile)	//Tile table from modocreator manager
	{
		print ("LOAD TILE "+recTile.Src);
		GameObject go;

		// Only 3- and 4-slot tiles get a panel. Any other count adds nothing and does not advance
		// actualIndex.
		if(recTile.RecruitmentSlots.Count == 4)
		{
			go = (GameObject)Instantiate(newOption_4Slots, listTilesFather.transform.position, Quaternion.identity);
		}
		else if(recTile.RecruitmentSlots.Count == 3)
		{
			go = (GameObject)Instantiate(newOption_3Slots, listTilesFather.transform.position, Quaternion.identity);
		}
		else
		{
			go = null;
		}

		if(go!=null)
		{
			go.transform.parent = listTilesFather.transform;
			// Indexes from 10 up get an "x" before the number. Under name ordering "x" sorts after
			// digits, so "(Clone)x10" comes after "(Clone)9" and not between 1 and 2.
			if(actualIndex<10)
			{
				go.name += actualIndex;
			}
			else
			{
				go.name = go.name+"x"+actualIndex;
			}

			go.transform.localScale = new Vector3(1.0f,1.0f,1.0f);
			// DontRequireReceiver avoids an error when the parent has no Reposition method.
			// RepositionPanel sends without it.
			listTilesFather.SendMessage("Reposition",SendMessageOptions.DontRequireReceiver);
			recruitTiles.Add (go.GetComponent<RecruitTileHandler>());
			actualIndex ++;
			tileList.Add(go);
			

			SelectOptionInTileHandler slOp = go.GetComponent<SelectOptionInTileHandler>();
			slOp.tileSpriteName.spriteName = recTile.Src;
			if(recTile.PlayerSide == PlayerSide.GERMAN)
			{
				slOp.tileSpriteName.atlas = MenuManager.instance.GetAtlas(AtlasEnum.RecruitTileGER);
			}
			else
			{
				slOp.tileSpriteName.atlas = MenuManager.instance.GetAtlas(AtlasEnum.RecruitTileUSA);
			}
			
			//Load options.
			slOp.father = this;
			
			
			for(int i = 0; i<recTile.RecruitmentSlots.Count; i++)
			{
				if(recTile.RecruitmentSlots[i].RecruitmentOption!=null)
				{
					// Tile options are matched to the current option by reference. Unit options
					// below are matched by Src.
					if(recTile.RecruitmentSlots[i].RecruitmentOption==currentOption)
					{
						slOp.SetOption(i,recTile.RecruitmentSlots[i].RecruitmentOption,true);
					}
					else
					{
						slOp.SetOption(i,recTile.RecruitmentSlots[i].RecruitmentOption,false);
					}
				}
			}
		}
	}
	//Load options from unit world.
	public void LoadOption(RecruitmentOption recOption)
	{
		print ("LOAD TILE "+recOption.Src);
		GameObject go;
		go = (GameObject)Instantiate(optionItem, listOptionsFather.transform.position, Quaternion.identity);

		if(go!=null)
		{
			go.transform.parent = listOptionsFather.transform;
			if(actualIndex<10)
			{
				go.name += actualIndex;
			}
			else
			{
				go.name = go.name+"x"+actualIndex;
			}

			listOptionsFather.SendMessage("Reposition",SendMessageOptions.DontRequireReceiver);
			recruitTiles.Add (go.GetComponent<RecruitTileHandler>());
			actualIndex ++;
			optionList.Add(go);

			OptionSelectable op = go.GetComponentInChildren<OptionSelectable>();
			op.optionSprite.spriteName = recOption.Src;
			if(recOption.PlayerSide == PlayerSide.GERMAN)
			{
				op.optionSprite.atlas = MenuManager.instance.GetAtlas(AtlasEnum.CounterGER);
				
			}
			else
			{
				op.optionSprite.atlas = MenuManager.instance.GetAtlas(AtlasEnum.CounterUSA);
			}
			op.optionSprite.MakePixelPerfect();
			// The scale is reset before sizing, after MakePixelPerfect has set the sprite's native
			// size.
			go.transform.localScale = new Vector3(1.0f,1.0f,1.0f);
			if(limitXSize!=0)
			{
				// Wide sprites are shrunk uniformly to fit the limit. For example, width 200 with
				// factor 0.5 gives 100, and against a limit of 80 the scale becomes 80/200 = 0.4.
				if((op.optionSprite.localSize.x*scaleFactor)> limitXSize)
				{
					float f = limitXSize / op.optionSprite.localSize.x;
					float other = f;
					op.optionSprite.transform.localScale = new Vector3(f,other,1.0f);
				}
				else
				{

					op.optionSprite.transform.localScale = new Vector3(op.optionSprite.localSize.x*scaleFactor,op.optionSprite.localSize.y*scaleFactor,1.0f);
				}
			}
			else
			{
				op.optionSprite.transform.localScale = new Vector3(op.optionSprite.localSize.x*scaleFactor,op.optionSprite.localSize.y*scaleFactor,1.0f);
			}
			//Load options.
			op.optionReference = recOption;
			op.father = this;
			
			if(currentOption!=null)
			{
				print ("CURREN IS "+currentOption.Src+" TO CHECK IS "+recOption.Src);
				if(recOption.Src == currentOption.Src)
				{
					print ("SELECEY CURRENT");
					op.HighlightOption();
				}
			}
		}
	}
	private void RepositionPanel()
	{
		listTilesFather.SendMessage("Reposition");
	}

	#region EVENTS
	public void OnOptionSelected(OptionSelectableArea opt)
	{
		if(currentAreaSelected == null)
		{
			currentAreaSelected = opt;
		}
		else
		{
			currentAreaSelected.HighlightOff();
			currentAreaSelected = opt;
		}
	}
	public void OnOptionSelected(OptionSelectable opt)
	{
		if(currentOptionSelected == null)
		{
			currentOptionSelected = opt;
		}
		else
		{
			currentOptionSelected.HighlightOff();
			currentOptionSelected = opt;
		}
	}
	/// <summary>
	/// Only destroys the spawned items. The selection references, recruitTiles and actualIndex are
	/// kept.
	/// </summary>
	public void ResetPanel()
	{
		isPanelOpen = false;
		foreach(GameObject go in tileList)
		{
			Destroy(go);
		}
		foreach(GameObject go in optionList)
		{
			Destroy(go);
		}
		tileList.Clear();
		optionList.Clear();
	}
	#endregion
}
