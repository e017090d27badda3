/*
 * Moves a player's unit during deployment. Entering with a GameObject takes its cGameUnit, lights
 * its deploy destinations and records where it started. Each frame a map raycast lifts the unit
 * over the pointer and remembers the square under it. The first release drops it on a valid square
 * or puts it back, then returns to the deploy state reselecting the unit.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Deployment drag: the player's unit (entered with its GameObject) follows the pointer with the
/// free deploy squares lit. Dropped on one of them it is placed there; otherwise it goes back.
/// Then play returns to the deploy state with the unit still selected.
/// </summary>
[Serializable]
public class BasicGameStateDragUnitDeploy : FSMState {

	private cGameUnit unit;
	private List<MapSquare> squares;
	private Vector3 startPosition;
	private MapSquare dropSquare;
	private bool dropped;

	/// <summary>
	/// Entered without a GameObject there is nothing to drag, so it goes straight back to the
	/// deploy state.
	/// </summary>
	public override void OnEnter() {
		Parent.GoToState(Parent.S_BasicGameStateDeploy, eStateActive_EnterAction.RESELECT_SAMEUNIT);
	}

	public override void OnEnter(object userData) {
		Debug.Log(string.Format("{0}: Entering With data", this));
		CameraCanDrag = false;
		dropped = false;
		dropSquare = null;
		// The cast throws if userData is not a GameObject.
		unit = ((GameObject)userData).GetComponent<cGameUnit>();
		Parent.CIM.DraggingObject = unit;
		// Kept both as the place to return to on a bad drop and as the height base while dragging.
		startPosition = unit.DraggableObject.transform.position;
		squares = unit.GetPossibleDestinationsForDeploy();
		Parent.CIM.EffectsManager.Highlight_MoveAreas(squares, unit);
	}

	public override void OnUpdate() {
		if (dropped || unit == null)
			return;
		Ray ray = Parent.CIM.mainCamera3D.ScreenPointToRay(Input.mousePosition);
		RaycastHit hit;
		if (Physics.Raycast(ray, out hit, 300f, Settings.lmGUI_MAP) && hit.transform != null) {
			Vector3 p = hit.point;
			// Lifted 2 above its start height so it floats over the map; a start y of 0.5 puts it
			// at 2.5 wherever the ray hits.
			p.y = startPosition.y + 2f;
			unit.DraggableObject.transform.position = p;
			// Only updated on a hit, so if the pointer leaves the map the last square seen stays
			// the drop target.
			dropSquare = Parent.CIM.game_world.GAME_Scenario.MapManager.GetMapSquareByHitPoint(hit.point);
		}
	}

	public override void Event_TouchUp(Hashtable obj3D, Hashtable obj2D, Gesture g) {
		Drop();
	}

	public override void Event_DragEnd(Hashtable obj3D, Hashtable obj2D, Gesture g) {
		Drop();
	}

	void Drop() {
		// Touch-up and drag-end can both come for one release; the flag turns the second into a
		// no-op.
		if (dropped)
			return;
		dropped = true;
		Parent.CIM.EffectsManager.HIDE_MOVE_AREAS();
		Parent.CIM.DraggingObject = null;

		cGameUnit there = dropSquare == null ? null : Parent.CIM.game_world.GAME_Scenario.GetUnitBySquareInBothArmies(dropSquare, true);
		// Accepted only on a square from the list taken at entry and only if no unit of either
		// army stands there other than this one, so dropping back on its own square counts.
		if (dropSquare != null && squares.Contains(dropSquare) && (there == null || there == unit)) {
			unit.unit.Square = dropSquare;
			unit.PlaceInSquare(false);
			unit.gameUnitSound.PlaySound_DropOnGround();
		} else {
			unit.DraggableObject.transform.position = startPosition;
		}
		Parent.GoToState(Parent.S_BasicGameStateDeploy, eStateActive_EnterAction.RESELECT_SAMEUNIT);
	}

	public override void OnExit() {
		Settings.DebugLog(string.Format("{0}: Exiting for {1}", this, Parent.NextState));
	}
}
