using UnityEngine;

/// <summary>
/// A card of the editor's map tile and building lists (ItemPanelManager): its sprite names the
/// tile or building, SetSize gives its WIDTH x HEIGHT from the list's XML and SetInfo the text of
/// its INFO entry. The editor's idle state drags it onto the map.
/// </summary>
public class DraggableMapItem : SelectableItem {

	[System.NonSerialized]
	public Vector2 size;
	[System.NonSerialized]
	public string info;

	public void SetSize(Vector2 s)
	{
		size = s;
	}

	public void SetInfo(string i)
	{
		info = i;
	}
}
