using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The panel for placing one item (a box) on the editor map. While it is open the editor is in
/// its box placing state, which drags items from the item list onto the map and keeps only the
/// last one placed. itemList holds that item (none or one) and itemLabel shows its name; the
/// buttons panel is hidden while a placed item's tool panel is open.
/// </summary>
public class UseBoxItemHandler : MonoBehaviour {

	private static UseBoxItemHandler _instance;
	public static UseBoxItemHandler instance
	{
		get
		{
			if (_instance == null)
			{
				Debug.LogWarning("No UseBoxItemHandler component in scene. Creating one now.");
				GameObject go = new GameObject();
				go.name = "UseBoxItemHandler";
				go.AddComponent<UseBoxItemHandler>();
				_instance = go.GetComponent<UseBoxItemHandler>();
			}
			return _instance;
		}
	}

	public GameObject buttonsPanel;
	public UILabel itemLabel;

	[System.NonSerialized]
	public List<Item> itemList = new List<Item>();

	private bool placing;

	void Awake()
	{
		_instance = this;
	}

	void OnEnable()
	{
		placing = true;
		GameState_Manager.instance.GoToState(GameState_Manager.instance.S_GameStatePositionBox);
	}

	void OnDisable()
	{
		if (placing && GameState_Manager.instance.CurrentState == GameState_Manager.instance.S_GameStatePositionBox)
		{
			GameState_Manager.instance.GoToState(GameState_Manager.instance.S_BasicGameStateActive);
		}
		placing = false;
	}

	public Item GetCurrentItem()
	{
		return itemList.Count > 0 ? itemList[0] : null;
	}

	public void SetCurrentItem(Item item)
	{
		itemList.Clear();
		itemList.Add(item);
		itemLabel.text = item.Name;
	}

	public void ClearItemListGUI()
	{
		itemLabel.text = string.Empty;
	}
}
