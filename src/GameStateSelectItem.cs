using UnityEngine;
using System.Collections;

/// <summary>
/// Editor state while the tool panel of a placed piece (building, unit or item) is open: the map
/// takes no gestures until the panel is closed (MenuManager.OnCloseTool goes back to the idle
/// state).
/// </summary>
public class GameStateSelectItem : FSMStateEditor {

	[System.NonSerialized]
	public GameState_Manager Parent;

	public override void OnEnter()
	{
		Debug.Log(string.Format("{0}: Entering", this));
	}

	public override void OnExit()
	{
		Debug.Log(string.Format("{0}: Exiting for {1}", this, Parent.NextState));
	}
}
