using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The item panel of the editor. While it is open the editor is in its item placing state, which
/// drags items from the panel's list onto the map. itemList holds the item placed last (none or
/// one); the buttons panel is hidden while a placed item's tool panel is open.
/// </summary>
public class UseItemHandler : MonoBehaviour {

	private static UseItemHandler _instance;
	public static UseItemHandler instance
	{
		get
		{
			if (_instance == null)
			{
				Debug.LogWarning("No UseItemHandler component in scene. Creating one now.");
				GameObject go = new GameObject();
				go.name = "UseItemHandler";
				go.AddComponent<UseItemHandler>();
				_instance = go.GetComponent<UseItemHandler>();
			}
			return _instance;
		}
	}

	public GameObject buttonsPanel;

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
		GameState_Manager.instance.GoToState(GameState_Manager.instance.S_GameStatePositionItem);
	}

	void OnDisable()
	{
		if (placing && GameState_Manager.instance.CurrentState == GameState_Manager.instance.S_GameStatePositionItem)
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
	}
}
