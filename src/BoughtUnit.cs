using UnityEngine;

/// <summary>
/// A unit in a side's bought-unit box. A click selects it and shows its picture and description
/// in the box (a second click unselects it); OnDelete takes it out of the scenario and the box.
/// </summary>
public class BoughtUnit : SelectableItem {

	[System.NonSerialized]
	public Unit unitReference;

	private BuyUnitBoxHandler buyFather;
	private bool isSelected;

	public void SetBuyFather(BuyUnitBoxHandler father)
	{
		buyFather = father;
	}

	void OnClick()
	{
		buyFather.SelectUnit(this);
		if (isSelected)
		{
			OnUnSelected();
		}
		else
		{
			OnSelected();
		}
	}

	public override void OnSelected()
	{
		isSelected = true;
		GetComponent<UISprite>().color = new Color(0.5f, 0.9f, 0.35f);
		buyFather.SetUnitInfo(unitReference);
	}

	public override void OnUnSelected()
	{
		isSelected = false;
		GetComponent<UISprite>().color = new Color(1f, 1f, 1f);
	}

	/// <summary>
	/// The card sits on a child "sprite" of the box's list item, so the item is what goes.
	/// </summary>
	public void OnDelete()
	{
		buyFather.OnDeleteUnit(this);
		Destroy(transform.parent.gameObject);
	}
}
