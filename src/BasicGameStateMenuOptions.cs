using System;
using UnityEngine;
using System.Collections;

/// <summary>
/// Pushed over the playing state while the in-game options window is open; Exit (from the
/// window's Close) pops back.
/// </summary>
[Serializable]
public class BasicGameStateMenuOptions : FSMState {

	public override void OnEnter() {
		Debug.Log(string.Format("{0}: Entering", this));
		CameraCanDrag = false;
		Parent.CIM.NguiWindowsManager.WinBoxRight.ShowMainButtons(false);
		Parent.CIM.NguiWindowsManager.WinOptions.ShowWindow();
	}

	public override void OnEnter(object userData) {
		OnEnter();
	}

	public void Exit() {
		if (Parent.CurrentState == this)
			Parent.PopState("M");
	}

	public override void OnExit() {
		Settings.DebugLog(string.Format("{0}: Exiting for {1}", this, Parent.NextState));
		// The playing states that push this one show their buttons again on their own, except the
		// plain wait.
		if (!(Parent.NextState is BasicGameStateWait))
			Parent.CIM.NguiWindowsManager.WinBoxRight.ShowMainButtons(true);
	}
}
