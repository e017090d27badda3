/*
 * Lets the editor select and move a placed item. On entry, buildings, units and objects are made
 * see-through. The object standing for UseItemHandler's current item is then made opaque and gets
 * its collider back, so taps can reach it. A tap on a placed object selects it, hides the item
 * buttons and opens its tool panel. Leaving drops that object, brings the buttons back, ends the
 * see-through look and hands the kept object's item back to UseItemHandler.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Editor state for placing items from the item panel (UseItemHandler). Dragging works as in the
/// box state it extends; entering, leaving and tapping a placed item go through UseItemHandler
/// instead of UseBoxItemHandler.
/// </summary>
public class GameStatePositionItem : GameStatePositionBox {

	private PositionableObject tappedItem;

	public override void OnEnter()
	{
		Debug.Log(string.Format("{0}: Entering", this));

		Map3dManager.instance.MakeAllBuildingsTrasparent(true);
		Map3dManager.instance.MakeAllUnitsTrasparent(true);
		Map3dManager.instance.MakeAllObjectsTrasparent(true);

		Item item = UseItemHandler.instance.GetCurrentItem();
		// Without a Square the search is skipped, so no object is made opaque.
		if (item != null && item.Square != null)
		{
			foreach (Transform cur in Map3dManager.instance.objectsContainer)
			{
				PositionableObject aux = cur.GetComponent<PositionableObject>();
				if (aux != null && aux.itemReference == item)
				{
					currentItem = aux;
					aux.renderer.material.shader = Shader.Find("Diffuse");
					// Alpha 1 undoes the see-through look just applied, keeping the material's own
					// colour.
					aux.renderer.material.color = new Color(aux.renderer.material.color.r, aux.renderer.material.color.g, aux.renderer.material.color.b, 1.0f);
					currentItem.GetComponent<BoxCollider>().enabled = true;
				}
			}
		}
	}

	public override void OnExit()
	{
		Debug.Log(string.Format("{0}: Exiting for {1}", this, Parent.NextState));

		if (tappedItem != null)
		{
			// A selection still open when the state changes is dropped here, and the buttons panel
			// hidden by the tap comes back.
			tappedItem.OnDrop();
			UseItemHandler.instance.buttonsPanel.SetActive(true);
			tappedItem = null;
		}

		Map3dManager.instance.MakeAllBuildingsTrasparent(false);
		Map3dManager.instance.MakeAllUnitsTrasparent(false);
		Map3dManager.instance.MakeAllObjectsTrasparent(false);

		if (currentItem != null)
		{
			UseItemHandler.instance.SetCurrentItem(currentItem.itemReference);
		}
		currentItem = null;
	}

	public override void Event_SimpleTap(Hashtable obj3D, Hashtable obj2D, Gesture g)
	{
		RaycastHit hit;
		if (!Physics.Raycast(Camera.main.ScreenPointToRay(g.position), out hit))
			return;
		PositionableObject item = hit.collider.GetComponent<PositionableObject>();
		if (item != null)
		{
			item.OnSelected();
			tappedItem = item;
			UseItemHandler.instance.buttonsPanel.SetActive(false);
			// atlasTexture is the item atlas given by GameState_Manager.Start.
			MenuManager.instance.OnToolPanel(item, g.position, item.itemName, atlasTexture, item.itemName, ToolEnum.Item);
		}
	}
}
