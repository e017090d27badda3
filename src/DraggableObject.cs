using UnityEngine;

/// <summary>
/// An item sprite in the editor's item list, dragged onto the map by the item placing states
/// (they find it by the "ObjectItem" tag). It is tinted while picked up and hidden while its 3D
/// preview stands over the map.
/// </summary>
public class DraggableObject : SelectableItem {

	[System.NonSerialized]
	public Item itemReference;

	public override void OnSelected()
	{
		GetComponent<UISprite>().color = new Color(0.5f, 0.9f, 0.35f);
	}

	public override void OnTurn(bool b)
	{
		GetComponent<UISprite>().enabled = b;
	}

	public void OnDrop()
	{
		GetComponent<UISprite>().color = new Color(1f, 1f, 1f);
	}
}
