using UnityEngine;

/// <summary>
/// A recruitment option in a side's bought-option box. A click selects it (a second click
/// unselects it); OnDelete takes it out of the scenario and the box.
/// </summary>
public class BoughtOption : SelectableItem {

	[System.NonSerialized]
	public RecruitmentOption optionReference;

	private BuyOptionBoxHandler buyFather;
	private bool isSelected;

	public void SetBuyFather(BuyOptionBoxHandler father)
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
		buyFather.OnDeleteOption(this);
		Destroy(transform.parent.gameObject);
	}
}
