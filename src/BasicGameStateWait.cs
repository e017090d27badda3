/*
 * Holds an online game while the opponent plays. Entering hides the main buttons and unit info,
 * builds edge-scroll strips from the screen size and, with a multiplayer scenario running, uploads
 * the instance. Meanwhile the map scrolls by one-finger drag, keyboard or, with drag scrolling
 * off, by resting the pointer on a screen edge; double-tap or right click show context info.
 */
using System;
using UnityEngine;
using System.Collections;

/// <summary>
/// Online game: the turn has passed to the opponent. The map can still be looked at; the game
/// switcher offers the other games meanwhile.
/// </summary>
[Serializable]
public class BasicGameStateWait : FSMState {

	public override void OnEnter() {
		Debug.Log(string.Format("{0}: Entering", this));
		CameraCanDrag = true;
		Parent.CIM.NguiWindowsManager.WinBoxRight.ShowMainButtons(false);
		Parent.CIM.NguiWindowsManager.WinBoxRight.DisplayUnitInfo(null);
		MAP_SCROLL_SETUP();
		// The finished turn goes to the server so the opponent can download it.
		GameState gs = Parent.CIM.game_world.GAME_Model.gameState;
		if (gs.IsMultiplayer && MultiplayerManager.Instance.PlayingScenario != null)
			GameSwitcherManager.Manager.SwitcherWindow.UploadInstance(() => { });
	}

	public override void OnEnter(object userData) {
		OnEnter();
	}

	public override void OnEnterFromPop(FSMState state_pushed) {
		// Returning from a pushed state only restores camera dragging; the upload is not repeated.
		CameraCanDrag = true;
	}

	public override void OnExit() {
		Settings.DebugLog(string.Format("{0}: Exiting for {1}", this, Parent.NextState));
	}

	void MAP_SCROLL_SETUP() {
		// Strips are a 60th of the width and a 50th of the height in integer division: on
		// 1920x1080 the side strips are 32 pixels wide and the top and bottom ones 21 high.
		rLeft = new Rect(0, 0, Screen.width / 60, Screen.height);
		rTop = new Rect(0, 0, Screen.width, Screen.height / 50);
		rRight = new Rect(Screen.width - Screen.width / 60, 0, Screen.width, Screen.height);
		rBottom = new Rect(0, Screen.height - Screen.height / 50, Screen.width, Screen.height);
	}

	public override void Event_DoubleTap(Hashtable obj3D, Hashtable obj2D, Gesture g) {
		ShowContextInfo(Parent, obj3D, obj2D, g);
	}

	public override void Event_RMB(Hashtable obj3D, Hashtable obj2D) {
		ShowContextInfo(Parent, obj3D, obj2D, null);
	}

	public override void Event_DragStart(Hashtable obj3D, Hashtable obj2D, Gesture g) {
		// Drag scrolling needs one finger, the setting on and CameraCanDrag set.
		if (g.touchCount == 1 && Settings.GET_DRAGSCROLL_ENABLED() && CameraCanDrag)
			ScrollActivated = true;
	}

	public override void Event_Drag(Hashtable obj3D, Hashtable obj2D, Gesture g) {
		if (g.touchCount == 1 && ScrollActivated)
			Parent.CIM.DragCamera(g);
		else
			ScrollActivated = false;
	}

	public override void Event_DragEnd(Hashtable obj3D, Hashtable obj2D, Gesture g) {
		Parent.CIM.CheckCameraPosition();
		ScrollActivated = false;
	}

	public override void OnUpdate() {
		// Edge and keyboard scrolling pause while a drag scroll runs.
		if (ScrollActivated)
			return;
		CheckScroll_KB();
		if (!Settings.GET_DRAGSCROLL_ENABLED()) {
			if (rLeft.Contains(Input.mousePosition)) Parent.CIM.DragCamera(eCameraDragDirections.Left);
			// Input.mousePosition counts y from the bottom of the screen, so rTop, starting at y
			// 0, is the bottom edge and scrolls toward Bottom, while rBottom is the top edge and
			// scrolls toward Top.
			if (rTop.Contains(Input.mousePosition)) Parent.CIM.DragCamera(eCameraDragDirections.Bottom);
			if (rRight.Contains(Input.mousePosition)) Parent.CIM.DragCamera(eCameraDragDirections.Right);
			if (rBottom.Contains(Input.mousePosition)) Parent.CIM.DragCamera(eCameraDragDirections.Top);
			// Once edge scrolling has both started and ended, the camera position is checked once
			// and both flags reset.
			if (bMapJustEndedScrolling && bMapStartedScrolling) {
				Parent.CIM.CheckCameraPosition();
				bMapJustEndedScrolling = false;
				bMapStartedScrolling = false;
			}
		}
	}
}
