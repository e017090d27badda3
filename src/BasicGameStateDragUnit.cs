using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The player drags one of his units (entered with its GameObject). The piece follows the pointer
/// over the map with its move and assault squares lit. Dropped on an assault target it starts the
/// assault; dropped on a square it can move to, the move is done and replayed by the move
/// simulators; anywhere else the piece goes back. A move or assault that draws opportunity fire is
/// played in its parts, the shot in the computer's fire box, the assault in its own state. Then
/// play returns to the active state.
/// </summary>
[Serializable]
public class BasicGameStateDragUnit : FSMState {

	private cGameUnit unit;
	private List<MovementAction> moves;
	private List<AssaultAction> assaults;
	private Vector3 startPosition;
	private MapSquare dropSquare;
	private bool dropped;
	private MovementAction opportunityMove;

	public override void OnEnter() {
		Parent.GoToState(Parent.S_BasicGameStateActive, eStateActive_EnterAction.RESELECT_SAMEUNIT);
	}

	public override void OnEnter(object userData) {
		Debug.Log(string.Format("{0}: Entering With data", this));
		CameraCanDrag = false;
		dropped = false;
		dropSquare = null;
		opportunityMove = null;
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
		if (assault != null && assault.GetNextOpportunityAction() == null) {
			PutBack();
			cGameUnit defender = Parent.CIM.game_world.GAME_Scenario.GetUnitByUnitInBothArmies(assault.defender, false);
			Parent.GoToState(Parent.S_BasicGameStateAssault, new cAssaultParameter(unit, defender, assault));
			return;
		}

		// An assault that draws opportunity fire is played in parts as a move is, the assault last.
		MovementAction move = assault ?? ChooseMove();
		if (move == null) {
			PutBack();
		} else if (move.GetNextOpportunityAction() != null) {
			// The move is played in its parts: the enemy's shot in the computer's fire box, the rest
			// once it pops back here (OnEnterFromPop).
			opportunityMove = move;
			PutBack();
			StartCoroutine(PlayOpportunityActions());
			return;
		} else {
			move.DoAction(true);
			if (unit.unit.Square == null) {
				// Lost on the way: the piece stays where it was.
				PutBack();
			} else {
				ShowMove(move);
			}
		}
		Parent.GoToState(Parent.S_BasicGameStateActive, eStateActive_EnterAction.RESELECT_SAMEUNIT);
	}

	/// <summary>
	/// Infantry stands on its new square while a ghost replays the walk; vehicles drive from where
	/// they were. Returns how long the vehicle's drive takes.
	/// </summary>
	float ShowMove(MovementAction move) {
		if (unit.unit.UnitType == UnitType.INFANTRY) {
			unit.PlaceInSquare(false);
			Parent.CIM.EffectsManager.StartInfantrySimulationNew(move, unit);
			return 0f;
		}
		unit.EndDrag();
		unit.DraggableObject.transform.position = startPosition;
		return Parent.CIM.EffectsManager.scriptTankSimulatorAI.AddUnit(unit, move);
	}

	/// <summary>
	/// The parts of a move that drew opportunity fire, as MovementAction.DoAction plays them, each
	/// registered: the moves are shown, the shot goes to the computer's fire box with its dice.
	/// </summary>
	IEnumerator PlayOpportunityActions() {
		for (PlayerAction next = opportunityMove.GetNextOpportunityAction(); next != null && !unit.unit.IsDestroyed; next = opportunityMove.GetNextOpportunityAction()) {
			ShootingAction shot = next as ShootingAction;
			if (shot != null) {
				cGameUnit shooter = Parent.CIM.game_world.GAME_Scenario.GetUnitByUnitInBothArmies(shot.Shooter, false);
				// Rolled before the box shows the dice, as the computer's own shots come rolled.
				shot.RollDice();
				if (shot.MustRollDamageMarkerDice)
					shot.RollDamageMarkerDice();
				Parent.CIM.NguiWindowsManager.WinMessages.DisplayOppFire(true);
				Parent.PushState(Parent.S_BasicGameStateFireBoxAI, new cWinFireButtonsParameter(shooter, unit, shot, true));
				yield break;
			}
			AssaultAction assault = next as AssaultAction;
			if (assault != null) {
				// The unit lived through the fire: the assault is fought in its own window, with its dice.
				opportunityMove = null;
				cGameUnit defender = Parent.CIM.game_world.GAME_Scenario.GetUnitByUnitInBothArmies(assault.Defender, false);
				Parent.GoToState(Parent.S_BasicGameStateAssault, new cAssaultParameter(unit, defender, assault));
				yield break;
			}
			next.DoAction(true);
			if (next is MovementAction) {
				float time = ShowMove((MovementAction)next);
				yield return new WaitForSeconds(time + 0.3f);
				unit.PlaceInSquare(false);
				startPosition = unit.DraggableObject.transform.position;
			}
		}
		// A piece shot down was taken off (or left as a wreck) by the fire animation.
		opportunityMove = null;
		Parent.GoToState(Parent.S_BasicGameStateActive, eStateActive_EnterAction.RESELECT_SAMEUNIT);
	}

	/// <summary>Back from the opportunity fire: the rest of the move.</summary>
	public override void OnEnterFromPop(FSMState state_pushed) {
		Debug.Log(string.Format("{0}: Entering From Pop", this));
		if (opportunityMove != null)
			StartCoroutine(PlayOpportunityActions());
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
