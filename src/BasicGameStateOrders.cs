/*
 * Runs the order phase. Entering hides the main buttons and sets up the orders window with this
 * state. Each gesture handler looks for an order token among the 2D hits or an own, living,
 * non-NPC unit among the 3D hits. A token chosen by tap or drag start waits in selectedToken until
 * a unit tap or drag end hands both to the window's assignOrderToButton; a drag starting off a
 * token scrolls the camera instead. Exit records whether the turn ends and moves to the agent
 * state, and OnExit passes that on before closing the window.
 */
using System;
using UnityEngine;
using System.Collections;

/// <summary>
/// Order phase: the orders window is set up for this state. A token is given to a unit by dragging
/// it onto the unit, or by tapping the token and then the unit (a unit tapped with no token chosen
/// takes the first free one). The window's Proceed calls Exit(true), which ends the turn through
/// the agent; leaving for the mission briefing clears doEndTurnAction first.
/// </summary>
[Serializable]
public class BasicGameStateOrders : FSMState {

	[HideInInspector] public bool doEndTurnAction;

	private vWinOrders WinOrders;
	private scriptButtonOrderType selectedToken;

	public override void OnEnter() {
		Debug.Log(string.Format("{0}: Entering", this));
		CameraCanDrag = true;
		// Defaults to true, so leaving by any path that does not clear it flags the agent's end
		// turn.
		doEndTurnAction = true;
		selectedToken = null;
		Parent.CIM.NguiWindowsManager.WinBoxRight.ShowMainButtons(false);
		Parent.CIM.NguiWindowsManager.WinBoxRight.DisplayUnitInfo(null);
		Parent.CIM.NguiWindowsManager.WinPhase.ShowTitle();
		WinOrders = (vWinOrders)Parent.CIM.NguiWindowsManager.GetWindow(vWinOrders.Name);
		WinOrders.SetupWindow(this);
		if (Parent.CIM.game_world.GAME_Model.gameState.CurrentTutorialItem != null)
			Parent.CIM.NguiWindowsManager.WinTutorialMessage.Show();
	}

	public override void OnEnter(object userData) {
		OnEnter();
	}

	public override void OnEnterFromPop(FSMState state_pushed) {
		// Coming back from a pushed state the window is only reshown, not set up again through
		// SetupWindow.
		WinOrders.ShowOrdersAgain();
	}

	public void Exit(bool endTurn) {
		doEndTurnAction = endTurn;
		Parent.GoToState(Parent.S_BasicGameStateAgent);
	}

	public override void OnExit() {
		Settings.DebugLog(string.Format("{0}: Exiting for {1}", this, Parent.NextState));
		WinOrders.Close();
		// Only ever sets the agent's flag to true; a false value leaves IsDoingEndTurn as it was.
		if (doEndTurnAction)
			Parent.S_BasicGameStateAgent.IsDoingEndTurn = true;
	}

	/// <summary>
	/// Checks each GameObject among the 2D hits, and its parent, since a hit may land on a child of
	/// the token; the first token found in the Hashtable's unordered enumeration wins.
	/// </summary>
	scriptButtonOrderType TokenIn(Hashtable obj2D) {
		if (obj2D == null)
			return null;
		foreach (object o in obj2D.Values) {
			GameObject go = o as GameObject;
			if (go == null)
				continue;
			scriptButtonOrderType token = go.GetComponent<scriptButtonOrderType>();
			if (token == null && go.transform.parent != null)
				token = go.transform.parent.GetComponent<scriptButtonOrderType>();
			if (token != null)
				return token;
		}
		return null;
	}

	/// <summary>
	/// Only the unit under Settings.TAG_UNIT that belongs to the own side and is neither destroyed
	/// nor an NPC is returned; anything else gives null.
	/// </summary>
	cGameUnit OwnUnitIn(Hashtable obj3D) {
		if (obj3D == null || !obj3D.Contains(Settings.TAG_UNIT))
			return null;
		cGameUnit unit = ((GameObject)obj3D[Settings.TAG_UNIT]).GetComponent<cGameUnit>();
		if (unit == null || unit.unit.PlayerSide != Parent.CIM.game_world.GAME_Model.gameState.OwnSide)
			return null;
		if (unit.unit.IsDestroyed || unit.unit.IsNpc)
			return null;
		return unit;
	}

	scriptButtonOrderType FirstFreeToken() {
		foreach (scriptButtonOrderType token in WinOrders.GetComponentsInChildren<scriptButtonOrderType>()) {
			// Free means active in the hierarchy, with no unit yet and a nonzero order number;
			// tokens are tried in child order.
			if (token.gameObject.activeInHierarchy && token.unit == null && token.iOrderNumber != 0)
				return token;
		}
		return null;
	}

	public override void Event_SimpleTap(Hashtable obj3D, Hashtable obj2D, Gesture g) {
		scriptButtonOrderType token = TokenIn(obj2D);
		if (token != null) {
			// A token tap only chooses; the assignment waits for the next unit tap.
			selectedToken = token;
			return;
		}
		cGameUnit unit = OwnUnitIn(obj3D);
		if (unit == null)
			return;
		if (selectedToken == null)
			selectedToken = FirstFreeToken();
		if (selectedToken != null)
			WinOrders.assignOrderToButton(selectedToken, unit);
		// Cleared after every unit tap, even when no free token existed, so each assignment needs
		// a fresh choice.
		selectedToken = null;
	}

	public override void Event_DragStart(Hashtable obj3D, Hashtable obj2D, Gesture g) {
		selectedToken = TokenIn(obj2D);
		// A drag starting on a token becomes a token drag; otherwise a one-finger drag scrolls the
		// map when drag scrolling is enabled.
		ScrollActivated = selectedToken == null && g.touchCount == 1 && Settings.GET_DRAGSCROLL_ENABLED();
	}

	public override void Event_Drag(Hashtable obj3D, Hashtable obj2D, Gesture g) {
		if (ScrollActivated && g.touchCount == 1)
			Parent.CIM.DragCamera(g);
	}

	public override void Event_DragEnd(Hashtable obj3D, Hashtable obj2D, Gesture g) {
		if (ScrollActivated)
			Parent.CIM.CheckCameraPosition();
		ScrollActivated = false;
		if (selectedToken == null)
			return;
		// A token released anywhere but on an own usable unit is simply let go.
		cGameUnit unit = OwnUnitIn(obj3D);
		if (unit != null)
			WinOrders.assignOrderToButton(selectedToken, unit);
		selectedToken = null;
	}

	public override void Event_DoubleTap(Hashtable obj3D, Hashtable obj2D, Gesture g) {
		ShowContextInfo(Parent, obj3D, obj2D, g);
	}

	public override void Event_RMB(Hashtable obj3D, Hashtable obj2D) {
		ShowContextInfo(Parent, obj3D, obj2D, null);
	}

	public override void OnUpdate() {
		// Keyboard scrolling is skipped while a drag scroll runs.
		if (!ScrollActivated)
			CheckScroll_KB();
	}
}
