using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A unit card in the editor's lists (deploy lists, army panel, the pick panels of the victory
/// conditions, the unit encyclopedia). It carries the card's texts from the unit XML and the Unit
/// it stands for. In a pick panel (SetPickFather) selecting toggles the unit in the panel's
/// selection; elsewhere it shows the unit in the army info panel.
/// </summary>
public class SelectableUnit : SelectableItem {

	[System.NonSerialized]
	public Unit unitReference;
	[System.NonSerialized]
	public string spriteName;

	private string unitName;
	private string unitInfo;
	private string spriteBack;
	private Vector2 size;
	private List<string> skillNames = new List<string>();
	private List<string> skillSprites = new List<string>();

	private PickPanelHandler pickFather;
	private bool isSelected;
	private bool isOnMap;

	void OnClick()
	{
		if (pickFather != null && isSelected)
			OnUnSelected();
		else
			OnSelected();
	}

	public override void OnSelected()
	{
		if (pickFather != null)
		{
			SetIsSelected(true);
			pickFather.AddSelectUnit(unitReference);
		}
		else
		{
			MenuManager.instance.SetArmyInfoPanel(GetComponent<UISprite>().spriteName, unitName, unitInfo, this);
			OnGlow();
		}
	}

	/// <summary>
	/// A pick panel keeps at least one unit: when it refuses the removal the card stays ticked.
	/// </summary>
	public override void OnUnSelected()
	{
		if (pickFather != null)
		{
			if (pickFather.RemoveSelectUnit(unitReference))
				SetIsSelected(false);
		}
		else
		{
			OnUnGlow();
		}
	}

	public void SetPickFather(PickPanelHandler father)
	{
		pickFather = father;
	}

	public void SetIsSelected(bool b)
	{
		isSelected = b;
		ShowState();
	}

	public bool GetIsSelected()
	{
		return isSelected;
	}

	public void OnGlow()
	{
		GetComponent<UISprite>().color = new Color(0.5f, 0.9f, 0.35f);
	}

	public void OnUnGlow()
	{
		ShowState();
	}

	/// <summary>
	/// A card whose unit stands on the map is shown dimmed.
	/// </summary>
	public void OnMap(bool b)
	{
		isOnMap = b;
		ShowState();
	}

	private void ShowState()
	{
		UISprite sprite = GetComponent<UISprite>();
		if (isSelected)
			sprite.color = new Color(0.5f, 0.9f, 0.35f);
		else if (isOnMap)
			sprite.color = new Color(0.5f, 0.5f, 0.5f);
		else
			sprite.color = new Color(1f, 1f, 1f);
	}

	/// <summary>
	/// The unit's footprint in micro squares (WIDTH x HEIGHT of the unit XML).
	/// </summary>
	public void SetSize(Vector2 s)
	{
		size = s;
	}

	public void SetSpriteName(string n)
	{
		spriteName = n;
	}

	public void SetUnitName(string n)
	{
		unitName = n;
	}

	public void SetUnitInfo(string info)
	{
		unitInfo = info;
	}

	public void SetSpriteBack(string back)
	{
		spriteBack = back;
	}

	public void SetSkill(string skillName, string skillSprite)
	{
		skillNames.Add(skillName);
		skillSprites.Add(skillSprite);
	}
}
