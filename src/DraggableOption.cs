using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A recruitment option counter. In the counter panel a click picks it up in the
/// ControllerManager, which puts it into the area of the selected recruit tile tapped next. Placed
/// in a tile's area (SetOptInTile), a click takes it out of the area again.
/// </summary>
public class DraggableOption : MonoBehaviour {

	private RecruitmentOption optionReference;
	private UnitRecruitArea parentArea;
	private UnitEnum unitType;
	private string optionName;
	private int cost;
	private List<string> units;
	private bool optInTile;

	public void SetOptionReference(RecruitmentOption opt)
	{
		optionReference = opt;
	}

	public RecruitmentOption GetOptionReference()
	{
		return optionReference;
	}

	public void SetParentArea(UnitRecruitArea area)
	{
		parentArea = area;
	}

	public void SetUnitType(UnitEnum type)
	{
		unitType = type;
	}

	public void SetName(string n)
	{
		optionName = n;
	}

	public void SetCost(int c)
	{
		cost = c;
	}

	public void SetUnitsList(List<string> un)
	{
		units = un;
	}

	public void SetOptInTile(bool b)
	{
		optInTile = b;
	}

	public void OnGlow()
	{
		GetComponent<UISprite>().color = new Color(0.85f, 0.85f, 0.01f);
	}

	/// <summary>
	/// Called by name a moment after a counter is made.
	/// </summary>
	public void TurnOffGlow()
	{
		GetComponent<UISprite>().color = new Color(1f, 1f, 1f);
	}

	void OnClick()
	{
		if (optInTile)
		{
			parentArea.OnClearArea();
			MenuManager.instance.UpdateRecruitPoints();
		}
		else
		{
			ControllerManager.instance.SelectRecruitOption(this);
		}
	}
}
