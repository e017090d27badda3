using System;
using UnityEngine;
using System.Collections;

/// <summary>
/// Mission briefing: shows the phase banner and the primary objective, then waits for a touch (or
/// the mission window's OK) and goes on to the state it was given, or to the agent at the start.
/// </summary>
[Serializable]
public class BasicGameStateStartMission : FSMState {

	private FSMState returnState;
	private bool waitForTouchToExit;

	public override void OnEnter() {
		returnState = null;
		Setup();
	}

	public override void OnEnter(object userData) {
		returnState = userData as FSMState;
		Setup();
	}

	void Setup() {
		Debug.Log(string.Format("{0}: Entering", this));
		CameraCanDrag = true;
		vNguiWindowsManager wm = Parent.CIM.NguiWindowsManager;
		wm.WinBoxRight.ShowMainButtons(false);
		wm.WinPhase.ShowTitle();

		cMissionInfo mi = Parent.CIM.game_world.GAME_Scenario.MissionInfoAtStart;
		if (mi != null && !string.IsNullOrEmpty(mi.TitleText[0]))
			wm.WinMessages.DisplayMessageBox(mi.SubtitleText[0] ?? string.Empty, mi.TitleText[0]);
		wm.WinMessages.DisplayClickToContinue(true, "CLICK_TO_CONTINUE");
		waitForTouchToExit = true;
		if (Parent.CIM.game_world.GAME_Model.gameState.CurrentTutorialItem != null)
			wm.WinTutorialMessage.Show();
	}

	public void EventWindow_Proceed() {
		Exit();
	}

	public void Exit() {
		if (!waitForTouchToExit)
			return;
		waitForTouchToExit = false;
		Parent.CIM.NguiWindowsManager.WinMessages.DisplayClickToContinue(false, string.Empty);
		if (returnState != null)
			Parent.GoToState(returnState);
		else
			Parent.GoToState(Parent.S_BasicGameStateAgent);
	}

	public override void OnExit() {
		Settings.DebugLog(string.Format("{0}: Exiting for {1}", this, Parent.NextState));
	}

	public override void Event_TouchDown(Hashtable obj3D, Hashtable obj2D, Gesture g) {
		Exit();
	}

	public override void Event_LMB(Hashtable obj3D, Hashtable obj2D) {
		Exit();
	}
}
