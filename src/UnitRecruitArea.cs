/*
 * Manages one recruitment slot in a UI panel. SetOption spawns a draggable counter from the
 * counterItem prefab, copies the slot sprite's atlas and size onto it, links it back to this area,
 * and moves it to layer 11 after a short delay. The first overload also buys the listed units
 * through MenuManager and refunds the previous set. The second works from a RecruitmentOption and
 * sends a replaced option back to the counter panel. AddAreaType or SetArea picks the nationality
 * atlas and the owning handler, and the highlight methods add a tinted glow around the slot.
 */
using UnityEngine;
using System.Collections.Generic;
public class UnitRecruitArea : MonoBehaviour {
	
	public UISprite optionSprite;
	/// <summary>
	/// Unit types this slot accepts; OnQueryType tests dropped types against this list.
	/// </summary>
	public List<UnitEnum> unitTypes=new List<UnitEnum>();
	
	public int areaID;
	
	/// <summary>
	/// Zero until the first SetOption overload stores a cost, and a nonzero value is what triggers
	/// refunding the previous units.
	/// </summary>
	private int cost;
	
	public GameObject glowWindow;
	
	public GameObject counterItem;
	
	private RecruitTileHandler father;
	
	private GameObject tempGlow;
	
	private GameObject tempCounter;
	
	private List<string> units;
	
	private UnitEnum actualUnitType;
	
	
	private Color colorGlow;
	
	void Start()
	{
		colorGlow=glowWindow.GetComponent<UISprite>().color;
	}
	
	public void SetOption(int c, string name, UnitEnum unitType, List<string> un)
	{
		
		//les resto 
		if(cost!=0)
		{
			// The earlier purchase is undone unit by unit before the new units are bought, so
			// replacing an option does not charge twice.
			foreach(string u in units)
			{
				MenuManager.instance.DeleteUnit(u);
			}
			if(tempCounter!=null)
			{
				Destroy(tempCounter);
			}
		}
		
		cost=c;
		actualUnitType=unitType;
		print("AREA "+areaID+"COST IS "+cost+" UNIT "+name);
		//creo el sprite
		tempCounter=(GameObject)Instantiate(counterItem, optionSprite.transform.position - new Vector3(0,0,.5f), Quaternion.identity);
		// Parents the counter to the slot's parent so it sits beside the slot, then resets scale
		// to 1 after reparenting.
		tempCounter.transform.parent=(transform.parent).transform;
		tempCounter.transform.localScale=new Vector3(1,1,1);
		DraggableOption op=tempCounter.GetComponent<DraggableOption>();
		op.SetParentArea(this);
		op.SetUnitType(unitType);
		op.SetName(name);
		op.SetCost(cost);
		op.SetUnitsList(un);
		op.Invoke("TurnOffGlow", .01f);
		//asigno la sprite
		UISprite spt=tempCounter.GetComponent<UISprite>();
		spt.spriteName=name;
		spt.atlas=optionSprite.atlas;
		spt.depth=9;
		spt.SetDimensions((int)optionSprite.localSize.x, (int)optionSprite.localSize.y);
		
		// Kept so the next SetOption can refund exactly these units.
		units=un;
		foreach(string u in units)
		{
			MenuManager.instance.BuyUnit(u);
		}
		
		// Runs 0.1 s later on whatever tempCounter holds at that moment.
		Invoke("ChangeLayer", .1f);
	}
	
	public void SetOption(RecruitmentOption option)
	{	
		//eliminar la opcion previa si era distinta
		if(tempCounter!=null)
		{
			DraggableOption par=tempCounter.GetComponent<DraggableOption>();
			// A different option goes through OnClearArea, which returns it to the panel; the same
			// option only loses its old counter object.
			if(par.GetOptionReference().Name!=option.Name)
			{
				OnClearArea();
			}
			else
			{
				Destroy(tempCounter);
			}
			
		}
		
		
		//creo el sprite
		tempCounter=(GameObject)Instantiate(counterItem, optionSprite.transform.position-new Vector3(0,0,.5f), Quaternion.identity);
		tempCounter.transform.parent=(transform.parent).transform;
		tempCounter.transform.localScale=new Vector3(1,1,1);
		DraggableOption op=tempCounter.GetComponent<DraggableOption>();
		// Aligns the counter with the slot's local x and y but keeps the z that came from the 0.5
		// world-unit offset at spawn.
		tempCounter.transform.localPosition=new Vector3(transform.localPosition.x, transform.localPosition.y, tempCounter.transform.localPosition.z);
		op.SetParentArea(this);
		op.SetOptionReference(option);
		op.SetOptInTile(true);
		op.Invoke("TurnOffGlow", .01f);
		//asigno la sprite
		UISprite spt=tempCounter.GetComponent<UISprite>();
		spt.spriteName=option.Name;
		spt.atlas=optionSprite.atlas;
		spt.depth=9;
		
		spt.SetDimensions((int)optionSprite.localSize.x, (int)optionSprite.localSize.y);
		
		Invoke("ChangeLayer", .1f);
	}
	
	private void ChangeLayer()
	{
		tempCounter.layer=11;
	}
	
	public void OnTurn(bool b)
	{	
		UISprite spt=GetComponent<UISprite>();
		if(b)
		{
			spt.color=new Color(.5f, .8f, 0);
		}
		else
		{
			spt.color=new Color(1,1,1);
		}	
	}
	
	public void OnQueryCost(bool b)
	{	
		// Needs tempGlow from HighlightArea; true tints it green and false tints it reddish.
		UISprite spt=tempGlow.GetComponent<UISprite>();
		if(b)
		{
			spt.color=new Color(.5f, .8f, 0);
		}
		else
		{
			spt.color=new Color(.8f, 0.2f, 0);
		}
	}
	
	public void OnQueryOFF()
	{
	}
	
	public bool OnQueryType(UnitEnum type)
	{
		print("DROP ON AREA "+unitTypes.ToString());
		// Membership only, so duplicates added by AddAreaType change nothing.
		return unitTypes.Contains(type);
	}
	
	public List<UnitEnum> GetAreaTypes()
	{
		return unitTypes;
	}
	
	public void AddAreaType(UnitEnum type, NationalityEnum sd, RecruitTileHandler f)
	{
		// No duplicate check; each call appends.
		unitTypes.Add(type);
		if(sd==NationalityEnum.GER)
		{
			optionSprite.atlas=MenuManager.instance.GetAtlas(AtlasEnum.CounterGER);
		}
		else if(sd==NationalityEnum.USA)
		{
			optionSprite.atlas=MenuManager.instance.GetAtlas(AtlasEnum.CounterUSA);
		}
		father=f;
	}
	
	public void SetArea(NationalityEnum sd, RecruitTileHandler f)
	{
		print("IN SET AREAAAAAAAAAAAAAAAAAAAAA "+sd);
		if(sd==NationalityEnum.GER)
		{
			optionSprite.atlas=MenuManager.instance.GetAtlas(AtlasEnum.CounterGER);
		}
		else if(sd==NationalityEnum.USA)
		{
			optionSprite.atlas=MenuManager.instance.GetAtlas(AtlasEnum.CounterUSA);
		}
		father=f;
	}
	
	public int GetAreaCost()
	{
		return cost;
	}
	
	public List<string> GetUnits()
	{
		return units;
	}
	
	public UnitEnum GetUnitType()
	{
		return actualUnitType;
	}
	
	public RecruitTileHandler GetRecruitOption()
	{
		return father;
	}
	
	public void HighlightArea()
	{
		if(tempGlow==null)
		{
			print("IN HIGHLIGHT AREA");
			// Guarded by the null check, so repeated calls keep a single glow, anchored with 22
			// units of margin on every side of the slot sprite.
			tempGlow=(GameObject)Instantiate(glowWindow, transform.position, Quaternion.identity);
			tempGlow.transform.parent=transform.parent;
			UISprite spt=tempGlow.GetComponent<UISprite>();
			spt.SetAnchor(optionSprite.transform);
			spt.transform.localScale=new Vector3(1,1,1);
			spt.color=new Color(.85f, .85f, .01f);
			spt.leftAnchor.absolute=-22;
			spt.rightAnchor.absolute=22;
			spt.topAnchor.absolute=22;
			spt.bottomAnchor.absolute=-22;
		}
	}
	
	public void HighlightAreaOFF()
	{
		if(tempGlow!=null)
		{
			Destroy(tempGlow);
		}
	}
	

	public void RestoreItem()
	{

	}
	
	public void OnDeleteOption()
	{
		if(tempCounter!=null)
		{
			print("IN DELETE UNIT");
			Destroy(tempCounter);
		}
	}
	
		
	public void OnClearArea()
	{
		// Assumes a counter exists: it restores its option to the panel, detaches it, then
		// destroys the counter.
		DraggableOption par= tempCounter.GetComponent<DraggableOption>();
		RecruitmentOption r=par.GetOptionReference();
		CounterPanelHandler.instance.RestoreItemRefresh(r);
		r.Detach(false);
		Destroy(tempCounter);
	}
}
