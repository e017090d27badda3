/*
 * Plays a combat animation for fire, assault, destruction or blast, shows its result, then leaves
 * the state. Start caches the effects manager and windows and subscribes once to the fire
 * animation's end event. OnEnter takes a cWinFireButtonsParameter, hides the move and shoot areas
 * and starts ExecFire. When the animation ends, the handler shows the result and either waits for
 * a human tap or click, or for AI exits after one second. Exit closes the fire box and dice
 * windows and picks the next state from the combat type and isAI.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[Serializable]
public class BasicGameStateCombatAnimation : FSMState {	
	
	/* PARAMETERS*************************************/
	cGameUnit firingUnit;
	cGameUnit targetUnit;
	eCombatResult result;
	cWinFireButtonsParameter parameters;

	vEffectsManager EffectsManager;
	vWinFireButtons WinFireButtons;
	vBoxRight winBoxRight;
	
	bool waitForTouchToExit;

	/// <summary>
	/// OnEnter uses EffectsManager cached here, so it depends on Start having run first; the
	/// subscription is made once here, not on each entry.
	/// </summary>
	void Start() {
		EffectsManager = Parent.CIM.EffectsManager;
		EffectsManager.EffectsFire.Event_Anim_Fire_End += HandleEvent_Anim_Fire_End;
		WinFireButtons = Parent.CIM.NguiWindowsManager.WinFireButtons;
		winBoxRight = Parent.CIM.NguiWindowsManager.WinBoxRight;
	}
	
	#region Events
	
	void HandleEvent_Anim_Fire_End() {
		winBoxRight.ForcePoints();
		Settings.GAMEWORLD.GAME_Scenario.RepositionHiddenItems();
		// FIRE and ASSAULT share one result display that includes the damage marker.
		if (parameters.combatType == eCombatType.FIRE || parameters.combatType == eCombatType.ASSAULT) {
			WinFireButtons.CombatResult_ShowResult(parameters.Defender, parameters.result, parameters.shootingAction.Consequence_DamageMarker);
			
			if (firingUnit != null) {
				// During a tutorial, sets the message index to 1 and advances the tutorial message
				// window.
				if (firingUnit.unit.GameState.CurrentTutorialItem != null) {
					vWinTutorialMessage winTutorialMessage = (vWinTutorialMessage) Settings.GAMEWORLD.CIM.NguiWindowsManager.GetWindow(vWinTutorialMessage.Name);
					firingUnit.unit.GameState.CurrentTutorialItem.CurrentMessageIndex = 1;
					winTutorialMessage.HandleNextMessage();
				}
			}
            // A human player must tap or click to leave; AI leaves by itself.
            if (!parameters.isAI)
            {
                waitForTouchToExit = true;  
            }
			else
            {
				StartCoroutine(AI_EXIT());
            }
		} else if (parameters.combatType == eCombatType.DESTRUCTION) {
			WinFireButtons.CombatResult_ShowResult_Destruction(parameters.result, parameters.DestructionHits, parameters.Defender);
			if (!parameters.isAI)
			{
				waitForTouchToExit = true;
			}
			else
			{
				StartCoroutine(AI_EXIT());
			}
		} else {
			// Any other combat type, such as BLAST, leaves after the delay whatever isAI is.
			StartCoroutine(AI_EXIT());
		}
	}

	/// <summary>
	/// Waits one second of scaled game time before calling Exit.
	/// </summary>
	IEnumerator AI_EXIT()
	{
		yield return new WaitForSeconds(1);
		Exit();
	}
	
	
	#endregion
	
	
	#region Events of the GUI
	
	
	public void OnEnterActions() {
	}
	
	#endregion	
	
	
	#region state control stuff
	
	public override void OnEnter() {
		Debug.Log(string.Format("{0}: Entering", this));
		CameraCanDrag = true;
	}
	
	public override void OnEnter(System.Object userData) {
		// Cleared so a flag left from an earlier entry cannot let a touch exit before this
		// animation ends.
		waitForTouchToExit = false;

		Debug.Log(string.Format("{0}: Entering", this));
		
		CameraCanDrag = true;
		
		parameters = (cWinFireButtonsParameter) userData;
		firingUnit = parameters.Attacker;
		targetUnit = parameters.Defender;
		result = parameters.result;
		
		Debug.Log("DO ACTION! ");
		EffectsManager.HIDE_MOVE_AREAS();
		EffectsManager.HIDE_SHOOT_AREAS();
		
		// The result shown later comes from HandleEvent_Anim_Fire_End, which runs when the fire
		// effects raise Event_Anim_Fire_End.
		EffectsManager.EffectsFire.ExecFire(firingUnit, targetUnit, result, parameters.shootingAction, parameters.areaShootingAction, parameters);
		
	}
	
	public override void OnUpdate() {
	}

	
	public override void OnEnterFromPop(FSMState state_pushed) {
		Debug.Log(string.Format("{0}: Entering from popup", this));
	}
	
	public override void OnExit() {
		Settings.DebugLog(string.Format("{0}: Exiting for {1}" , this, Parent.NextState));
	}	

	#endregion
	
	
	#region Inputs
	
	public override void Event_SimpleTap (Hashtable obj3D, Hashtable obj2D, Gesture g) {
	}
	
	public override void Event_TouchStart (Hashtable obj3D, Hashtable obj2D, Gesture g) {
	}
	
	/// <summary>
	/// Touch-down and left mouse button both exit, but only once the result is on screen.
	/// </summary>
	public override void Event_TouchDown (Hashtable obj3D, Hashtable obj2D, Gesture g) {
		if (waitForTouchToExit){
			Exit();
		}
    }
	
	/// <summary>
	/// Non-blast combat zooms the camera in, then a human reselects the same unit in the active
	/// state while AI pops back. Blast combat skips the zoom and goes to the human or AI blast
	/// state to continue with the next area.
	/// </summary>
	void Exit() {
		
		if (parameters.combatType != eCombatType.BLAST) {
			Parent.CIM.cameraScript.scriptCamTest.ZoomInAfterFire();
			
			waitForTouchToExit = false;
			
			vWinFireBox winFireBox = (vWinFireBox) Parent.CIM.NguiWindowsManager.GetWindow(vWinFireBox.Name);
			winFireBox.Close();
			
			vWinDiceCamera WinDiceCamera = (vWinDiceCamera) Parent.CIM.NguiWindowsManager.GetWindow(vWinDiceCamera.Name);
			WinDiceCamera.Close();		
			
			if (!parameters.isAI)
				Parent.GoToState(Parent.S_BasicGameStateActive, eStateActive_EnterAction.RESELECT_SAMEUNIT);
			else
				Parent.PopState("C");
		} else {
			waitForTouchToExit = false;
			vWinFireBox winFireBoxTemp = (vWinFireBox) Parent.CIM.NguiWindowsManager.GetWindow(vWinFireBox.Name);
			winFireBoxTemp.Close();
			
			vWinDiceCamera WinDiceCameraTemp = (vWinDiceCamera) Parent.CIM.NguiWindowsManager.GetWindow(vWinDiceCamera.Name);
			WinDiceCameraTemp.Close();		
			
			
			if (!parameters.isAI)
				Parent.GoToState(Parent.S_BasicGameStateFireBoxBlast, eFireBlast_EnterAction.ContinueWithNextArea);
			else
				Parent.GoToState(Parent.S_BasicGameStateFireBoxBlastAI, eFireBlast_EnterAction.ContinueWithNextArea);
			
		}

	}
	
	public override void Event_LMB (Hashtable obj3D, Hashtable obj2D) {
		if (waitForTouchToExit){
			Exit();
		}
	}
	
	public override void Event_TouchUp (Hashtable obj3D, Hashtable obj2D, Gesture g) {
	}
	
	public override void Event_DragStart (Hashtable obj3D, Hashtable obj2D, Gesture g) {
		
	}
	
	public override void Event_Drag (Hashtable obj3D, Hashtable obj2D, Gesture g) {
		
	}
	
	public override void Event_DragEnd (Hashtable obj3D, Hashtable obj2D, Gesture g) {
		
	}
	
	/// <summary>
	/// While Y is held, casts a ray through the dice camera from the screen position of sprArrow_CR
	/// and moves Dice1 to the hit point on the dice layer within 300 units; a missing object from
	/// GameObject.Find throws here.
	/// </summary>
	void OnGUI2() {
		if (Input.GetKey (KeyCode.Y) ) {
			GameObject Dice1 = GameObject.Find ("Dice1");
			GameObject sprArrow_CR = GameObject.Find ("sprArrow_CR");


			Vector3 screenPoint = Parent.CIM.nguiCamera2D.WorldToScreenPoint(sprArrow_CR.transform.position);
			Ray ray = Parent.CIM.diceCamera3D.ScreenPointToRay(screenPoint);
			
			Vector3 pointHit = Vector3.zero;
			RaycastHit hitInfo;
			if (Physics.Raycast(ray, out hitInfo, 300, (int) Settings.lmGUI_DICE)) {
				if (hitInfo.transform != null) {
					pointHit = hitInfo.point;
					Dice1.transform.position = pointHit;
				}
			}
			// Resets the input axes so the held key does not carry into other input handling this
			// frame.
			Input.ResetInputAxes ();
		}		
	}
	
	#endregion
}
