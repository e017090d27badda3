using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Shows, one at a time, the events raised by the actions done since the last visit (reached
/// conditions that unlock options, award options or unfreeze units). The events window's OK goes
/// to the next one. At the end it goes to the state it was given, or pops when it was pushed.
/// </summary>
[Serializable]
public class BasicGameStateSpottedEvent : FSMState {

	private FSMState nextState;
	private List<PlayerAction> pending = new List<PlayerAction>();
	private int lastCheckedAction;
	private PlayerAction showing;

	public override void OnEnter() {
		nextState = null;
		Setup();
	}

	public override void OnEnter(object userData) {
		nextState = userData as FSMState;
		Setup();
	}

	void Setup() {
		Debug.Log(string.Format("{0}: Entering", this));
		CameraCanDrag = true;
		showing = null;
		pending.Clear();

		List<PlayerAction> done = Parent.CIM.game_world.GAME_Model.arrExecutedActions;
		if (lastCheckedAction > done.Count)
			lastCheckedAction = 0;
		for (int i = lastCheckedAction; i < done.Count; i++) {
			PlaceItems(done[i]);
			if (HasEvents(done[i]))
				pending.Add(done[i]);
		}
		lastCheckedAction = done.Count;

		ShowNext();
	}

	// The board catches up with the items the action moved: a picked-up item goes with its unit, and a used one (its
	// condition took it off the map) leaves the board.
	void PlaceItems(PlayerAction pa) {
		if (pa == null || pa.Consequence_PickedItemEvents == null)
			return;
		foreach (PickedItemEvent ipe in pa.Consequence_PickedItemEvents) {
			cGameItem gi = Parent.CIM.game_world.GAME_Scenario.GetItem(ipe.Item);
			gi.AssignUnit(gi.owner);
		}
	}

	bool HasEvents(PlayerAction pa) {
		if (pa == null || pa.Consequence_ReachedConditions == null)
			return false;
		foreach (Condition c in pa.Consequence_ReachedConditions) {
			if (!c.IsReached)
				continue;
			foreach (Consequence co in c.Consequences) {
				if (co.Action == ConsequenceAction.OPTIONS_UNLOCK || co.Action == ConsequenceAction.AWARD_OPTIONS || co.Action == ConsequenceAction.UNITS_UNFREEZE)
					return true;
			}
		}
		return false;
	}

	void ShowNext() {
		if (pending.Count == 0) {
			Exit();
			return;
		}
		showing = pending[0];
		pending.RemoveAt(0);
		// With nothing to show the window calls Continue, which comes back to EventWindow_Proceed.
		Parent.CIM.NguiWindowsManager.WinMessages.DisplayEventMessage(true, showing);
	}

	public void EventWindow_Proceed() {
		if (showing != null) {
			showing = null;
			Parent.CIM.NguiWindowsManager.WinMessages.DisplayEventMessage(false, null);
		}
		ShowNext();
	}

	void Exit() {
		if (Parent.CurrentState != this)
			return;
		if (nextState != null)
			Parent.GoToState(nextState);
		else
			Parent.PopState("S");
	}

	public override void OnExit() {
		Settings.DebugLog(string.Format("{0}: Exiting for {1}", this, Parent.NextState));
	}
}
