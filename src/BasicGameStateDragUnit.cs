using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The player drags one of his units (entered with its GameObject). The piece follows the pointer
/// over the map with its move and assault squares lit. Dropped on an assault target it starts the
/// assault; dropped on a square it can move to, the move is done and replayed by the move
/// simulators; anywhere else the piece goes back. Then play returns to the active state.
/// </summary>
[Serializable]
public class BasicGameStateDragUnit : FSMState {

	private cGameUnit unit;
	private List<MovementAction> moves;
	private List<AssaultAction> assaults;
	private Vector3 startPosition;
	private MapSquare dropSquare;
	private bool dropped;

	public override void OnEnter() {
		Parent.GoToState(Parent.S_BasicGameStateActive, eStateActive_EnterAction.RESELECT_SAMEUNIT);
	}

	public override void OnEnter(object userData) {
		Debug.Log(string.Format("{0}: Entering With data", this));
		CameraCanDrag = false;
		dropped = false;
		dropSquare = null;
		unit = ((GameObject)userData).GetComponent<cGameUnit>();
		unit.StartDrag();
		Parent.CIM.DraggingObject = unit;
		startPosition = unit.DraggableObject.transform.position;

		moves = unit.GetPossibleMoves();
		assaults = unit.GetPossibleAssaults();
		Parent.CIM.EffectsManager.HIDE_SHOOT_AREAS();
		Parent.CIM.EffectsManager.Highlight_MoveAreas(moves, unit, true);
	}

	/// <summary>The piece follows the pointer, a little above the map.</summary>
	public override void OnUpdate() {
		if (dropped || unit == null)
			return;
		Ray ray = Parent.CIM.mainCamera3D.ScreenPointToRay(Input.mousePosition);
		RaycastHit hit;
		if (Physics.Raycast(ray, out hit, 300f, Settings.lmGUI_MAP) && hit.transform != null) {
			Vector3 p = hit.point;
			p.y = startPosition.y + 2f;
			unit.DraggableObject.transform.position = p;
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
		if (dropped)
			return;
		dropped = true;
		Parent.CIM.EffectsManager.HIDE_MOVE_AREAS();
		Parent.CIM.DraggingObject = null;

		AssaultAction assault = dropSquare == null ? null : assaults.Find(x => x.defender != null && x.defender.Square == dropSquare);
		if (assault != null) {
			PutBack();
			cGameUnit defender = Parent.CIM.game_world.GAME_Scenario.GetUnitByUnitInBothArmies(assault.defender, false);
			Parent.GoToState(Parent.S_BasicGameStateAssault, new cAssaultParameter(unit, defender, assault));
			return;
		}

		MovementAction move = ChooseMove();
		if (move == null) {
			PutBack();
		} else {
			move.DoAction(true);
			if (unit.unit.Square == null) {
				// Lost on the way to opportunity fire: the piece stays where it was.
				PutBack();
			} else if (unit.unit.UnitType == UnitType.INFANTRY) {
				// The piece stands on its new square; a ghost replays the walk.
				unit.PlaceInSquare(false);
				Parent.CIM.EffectsManager.StartInfantrySimulationNew(move, unit);
			} else {
				// Vehicles drive from where they were.
				unit.EndDrag();
				unit.DraggableObject.transform.position = startPosition;
				Parent.CIM.EffectsManager.scriptTankSimulatorAI.AddUnit(unit, move);
			}
		}
		Parent.GoToState(Parent.S_BasicGameStateActive, eStateActive_EnterAction.RESELECT_SAMEUNIT);
	}

	/// <summary>
	/// Of the moves ending on the drop square, the one keeping the unit's facing, else the first.
	/// </summary>
	MovementAction ChooseMove() {
		if (dropSquare == null || dropSquare == unit.unit.Square)
			return null;
		List<MovementAction> dirs = unit.GetDestinationDirections(dropSquare);
		if (dirs.Count == 0)
			return null;
		MovementAction same = dirs.Find(x => x.DirectionAfter.DirectionValue == unit.unit.Direction.DirectionValue);
		return same ?? dirs[0];
	}

	void PutBack() {
		unit.EndDrag();
		unit.DraggableObject.transform.position = startPosition;
	}

	public override void OnExit() {
		Settings.DebugLog(string.Format("{0}: Exiting for {1}", this, Parent.NextState));
	}
}
