using UnityEngine;
using System.Collections;

/// <summary>
/// The editor's idle state. A tap on a placed piece (building, unit or item) lifts it and opens
/// its tool panel; a tap on a map tile lights it and opens the tile's tool panel. A unit card of
/// an open deploy list, pulled out with a rightward swipe, is dragged over the map with a green
/// (free square) or red preview and placed where it is dropped. A building card of the building
/// list is dragged the same way and built where it is dropped; a tile card of the map list dropped
/// on a map tile puts that tile in its place.
/// </summary>
public class GameStateEditorActive : FSMStateEditor {

	[System.NonSerialized]
	public GameState_Manager Parent;

	private SelectableUnit draggedCard;
	private DraggableMapItem draggedMapCard;
	private bool overMap;
	private bool isPosRight;
	private Vector2 lastPos;

	public override void OnEnter()
	{
		Debug.Log(string.Format("{0}: Entering", this));
	}

	public override void OnExit()
	{
		Debug.Log(string.Format("{0}: Exiting for {1}", this, Parent.NextState));
		if (draggedCard != null)
		{
			Map3dManager.instance.TurnOffUnit(false, Vector2.zero);
			draggedCard = null;
		}
		if (draggedMapCard != null)
		{
			Map3dManager.instance.TurnOffBuilding(false, Vector2.zero);
			draggedMapCard = null;
		}
	}

	public override void Event_SimpleTap(Hashtable obj3D, Hashtable obj2D, Gesture g)
	{
		RaycastHit hit;
		if (!Physics.Raycast(Camera.main.ScreenPointToRay(g.position), out hit))
			return;

		PositionableItem item = hit.collider.GetComponent<PositionableItem>();
		if (item != null)
		{
			string itemName = item.itemName;
			UIAtlas atlas = MenuManager.instance.GetAtlas(AtlasEnum.Building);
			if (item is PositionableObject)
			{
				itemName = ((PositionableObject)item).itemName;
				atlas = MenuManager.instance.GetAtlas(AtlasEnum.Item);
			}
			else if (item is PositionableUnit)
			{
				itemName = ((PositionableUnit)item).itemName;
			}
			item.OnSelected();
			MenuManager.instance.TemporaryCloseCurrentPanel();
			MenuManager.instance.OnToolPanel(item, g.position, itemName, atlas, itemName, ToolEnum.Item);
			Parent.GoToState(Parent.S_GameStateSelectItem);
			return;
		}

		GridManager grid = hit.collider.GetComponent<GridManager>();
		if (grid != null && hit.collider.tag == "Map3D")
		{
			MapTile tile = grid.GetMapTile();
			string tileName = tile != null ? tile.Name : string.Empty;
			grid.HighLight(true);
			MenuManager.instance.TemporaryCloseCurrentPanel();
			MenuManager.instance.OnToolPanel(grid, hit.point, tileName, MenuManager.instance.GetAtlas(AtlasEnum.Map), tileName, ToolEnum.Map);
			Parent.GoToState(Parent.S_GameStateSelectMap);
		}
	}

	public override void Event_Drag(Hashtable obj3D, Hashtable obj2D, Gesture g)
	{
		if (g.touchCount != 1)
			return;

		// As in the item states, a card is taken only on a rightward swipe, so the list can still
		// scroll the other ways.
		if (draggedCard == null && draggedMapCard == null && g.swipe == EasyTouch.SwipeType.Right)
		{
			RaycastHit uiHit;
			if (Physics.Raycast(Camera.allCameras[0].ScreenPointToRay(g.startPosition), out uiHit))
			{
				SelectableUnit card = uiHit.collider.GetComponent<SelectableUnit>();
				if (card != null && card.unitReference != null && card.unitReference.Square == null && IsInDeployList(card))
				{
					draggedCard = card;
					overMap = false;
				}
				DraggableMapItem mapCard = uiHit.collider.GetComponent<DraggableMapItem>();
				if (mapCard != null && (IsInPanel(mapCard.transform, MenuManager.instance.mapPanel) || IsInPanel(mapCard.transform, MenuManager.instance.buildingPanel)))
				{
					draggedMapCard = mapCard;
					overMap = false;
				}
			}
		}

		Vector2 pos;
		if (draggedMapCard != null)
		{
			// A building follows the finger as a green (free squares) or red preview; a tile is
			// only dropped.
			if (IsInPanel(draggedMapCard.transform, MenuManager.instance.buildingPanel) && GameState_Manager.RaycastMap(g.position, out pos))
			{
				isPosRight = CanBuild(draggedMapCard.size, (int)pos.x, (int)pos.y);
				lastPos = pos;
				overMap = true;
				Map3dManager.instance.TurnOnBuilding(draggedMapCard.size, (int)pos.x, (int)pos.y, draggedMapCard.GetComponent<UISprite>().spriteName, isPosRight);
			}
			return;
		}

		if (draggedCard == null)
			return;

		if (GameState_Manager.RaycastMap(g.position, out pos))
		{
			Unit unit = draggedCard.unitReference;
			isPosRight = CanDeploy(unit, (int)pos.x, (int)pos.y);
			lastPos = pos;
			overMap = true;
			Map3dManager.instance.TurnOnUnit(unit, (int)pos.x, (int)pos.y, unit.Src, isPosRight);
		}
	}

	public override void Event_DragEnd(Hashtable obj3D, Hashtable obj2D, Gesture g)
	{
		if (draggedMapCard != null)
		{
			DropMapCard(g);
			draggedMapCard = null;
			overMap = false;
			return;
		}
		if (draggedCard == null)
			return;

		Unit unit = draggedCard.unitReference;
		if (overMap && isPosRight)
		{
			Map3dManager.instance.TurnOffUnit(true, lastPos);
			unit.Square = ScenarioCreator.instance.editorScenario.GameState.GetMapSquareAt(MapPoint.FromMicro((int)lastPos.x, (int)lastPos.y));
			draggedCard.OnMap(true);
			MenuManager.instance.UpdateDeployUnitCounter();
		}
		else
		{
			Map3dManager.instance.TurnOffUnit(false, lastPos);
		}
		draggedCard = null;
		overMap = false;
	}

	private void DropMapCard(Gesture g)
	{
		string src = draggedMapCard.GetComponent<UISprite>().spriteName;
		if (IsInPanel(draggedMapCard.transform, MenuManager.instance.buildingPanel))
		{
			MapBuilding build = Map3dManager.instance.TurnOffBuilding(overMap && isPosRight, lastPos);
			if (build != null)
				ScenarioCreator.instance.CreateBuilding(build, lastPos);
			return;
		}
		RaycastHit hit;
		if (Physics.Raycast(Camera.main.ScreenPointToRay(g.position), out hit, 100f, 1 << 14) && hit.collider.tag == "Map3D")
		{
			GridManager grid = hit.collider.GetComponent<GridManager>();
			if (grid != null)
				grid.ChangeTile(src);
		}
	}

	private static bool IsInPanel(Transform card, GameObject panel)
	{
		for (Transform t = card; t != null; t = t.parent)
		{
			if (t == panel.transform)
				return panel.activeSelf;
		}
		return false;
	}

	/// <summary>
	/// A building may stand where each square of its footprint is a map square that holds no
	/// other building and no unit.
	/// </summary>
	private bool CanBuild(Vector2 size, int microX, int microY)
	{
		GameState gs = ScenarioCreator.instance.editorScenario.GameState;
		for (int dx = 0; dx < size.x; dx++)
		{
			for (int dy = 0; dy < size.y; dy++)
			{
				MapSquare sq = gs.GetMapSquareAt(MapPoint.FromMicro(microX + 2 * dx, microY + 2 * dy));
				if (sq == null || sq.Building != null || gs.Units.Exists(u => u.Square == sq))
					return false;
			}
		}
		return true;
	}

	private bool IsInDeployList(SelectableUnit card)
	{
		for (Transform t = card.transform; t != null; t = t.parent)
		{
			if ((t == MenuManager.instance.unitListSide1Panel.transform || t == MenuManager.instance.unitListSide2Panel.transform) && t.gameObject.activeSelf)
				return true;
		}
		return false;
	}

	/// <summary>
	/// A unit may stand on a square of the map that is not river and holds no other unit.
	/// </summary>
	private bool CanDeploy(Unit unit, int microX, int microY)
	{
		MapSquare sq = ScenarioCreator.instance.editorScenario.GameState.GetMapSquareAt(MapPoint.FromMicro(microX, microY));
		if (sq == null || ScenarioCreator.instance.QueryOnPosition(microX, microY) == MapTerrainType.RIVER)
			return false;
		foreach (Unit other in ScenarioCreator.instance.editorScenario.GameState.Units)
		{
			if (other != unit && other.Square == sq)
				return false;
		}
		return true;
	}
}
