using UnityEngine;
using System.Collections;

/// <summary>
/// Editor state for painting deployment areas: a tap on a map square gives it to (or takes it
/// from) the side chosen in the area panel, and a drag paints every square it crosses. The areas
/// are shown on entering and stored in the armies on leaving.
/// </summary>
public class GameStateAreaSelection : FSMStateEditor {

	[System.NonSerialized]
	public GameState_Manager Parent;

	private MapSquare lastSquare;

	public override void OnEnter()
	{
		Debug.Log(string.Format("{0}: Entering", this));
		lastSquare = null;
		AreaSelectHandler.instance.ShowAreas();
	}

	public override void OnExit()
	{
		Debug.Log(string.Format("{0}: Exiting for {1}", this, Parent.NextState));
		AreaSelectHandler.instance.SaveAreas();
	}

	public override void Event_SimpleTap(Hashtable obj3D, Hashtable obj2D, Gesture g)
	{
		MapSquare sq = SquareAt(g.position);
		if (sq != null)
			AreaSelectHandler.instance.SelectSquare(sq, false);
	}

	public override void Event_Drag(Hashtable obj3D, Hashtable obj2D, Gesture g)
	{
		if (g.touchCount != 1)
			return;
		MapSquare sq = SquareAt(g.position);
		if (sq != null && sq != lastSquare)
		{
			lastSquare = sq;
			AreaSelectHandler.instance.SelectSquare(sq, true);
		}
	}

	public override void Event_DragEnd(Hashtable obj3D, Hashtable obj2D, Gesture g)
	{
		lastSquare = null;
	}

	private MapSquare SquareAt(Vector2 screenPos)
	{
		Vector2 pos;
		if (!GameState_Manager.RaycastMap(screenPos, out pos))
			return null;
		return ScenarioCreator.instance.editorScenario.GameState.GetMapSquareAt(MapPoint.FromMicro((int)pos.x, (int)pos.y));
	}
}
