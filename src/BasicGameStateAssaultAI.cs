/*
 * Runs one assault between an attacker and a defender unit as a chain of phases driven by
 * animation-end events. OnEnter reads the cAssaultParameter, subscribes to the assault effects'
 * end event, saves the camera zoom and starts the first animation. Each end event moves to the
 * next phase: the init animation leads to Setup and the dice roll, the fight animation leads to
 * applying results, and applying results leads to the end phase. Nothing in this class moves from
 * AssaultRollDice to AssaultAskForReroll; that step can only come through a call to the public
 * Proceed. A touch in the end phase, or a declined fire button, closes the assault and pops the
 * state.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[Serializable]
public class BasicGameStateAssaultAI : FSMState {
	
	/* PARAMETERS*************************************/
	bool DragIsMap;
	/// <summary>
	/// Set from userData in OnEnter; Proceed writes Result and combatResult back into it, so the
	/// fight and apply-results effects that receive pars see the outcome.
	/// </summary>
	cAssaultParameter pars;
	AssaultAction assaultAction;
	cGameUnit Attacker;
	cGameUnit Defender;
	eAssaultResult Result;
	eCombatResult combatResult;
	
	vWinFireBox WinFireBox;
	vWinDiceCamera WinDiceCamera;
	vWinFireButtons WinFireButtons;
	
	bool bSetupCompleted;
	Light SpotLight;
	GameObject cube;
	
	/// <summary>
	/// Becomes true only in AssaultEndPhase; Event_TouchStart clears it before closing, so a second
	/// touch cannot start a second close coroutine.
	/// </summary>
	bool waitForTouchToExit;

	void Start() {
	}
	
	#region Events
	
	/// <summary>
	/// Maps the phase whose animation just finished to the next phase; any other phase is ignored.
	/// </summary>
	void Handle_Event_ASSAULT_AI_ANIM_END(eAssaultGUIState phase) {
		if (phase == eAssaultGUIState.AssaultShowInitAnimation) {
			Proceed(eAssaultGUIState.ShowWindow);
		} else if (phase == eAssaultGUIState.AssaultShowFightAnimation) {
			Proceed(eAssaultGUIState.AssaultApplyResults);
		} else if (phase == eAssaultGUIState.AssaultApplyResults) {
			Proceed(eAssaultGUIState.AssaultEndPhase);
		}
	}
	
	#endregion
	
	
	#region Events of the GUI
	
	public void OnEnterActions() {
	}
	
	#endregion
	
	
	#region state control stuff
	
	public override void OnEnter() {
	}
	
	public override void OnEnter(System.Object userData) {
		Debug.Log(string.Format("{0}: Entering With data", this));
		// Must be paired with the removal in OnExit, or the handler would still fire during later
		// assaults.
		Parent.CIM.EffectsManager.EffectsAssault.Event_Assault_AI_Anim_End += Handle_Event_ASSAULT_AI_ANIM_END;
		// The saved zoom is restored in routine_CloseAction.
		Parent.CIM.game_world.CIM.cameraScript.scriptCamTest.SaveCameraZoom();
		
		cube = GameObject.Find("CUBE_ONLY_FOR_ASSAULT");
		bSetupCompleted = false;
		
		// A userData that is not a cAssaultParameter throws InvalidCastException; null passes the
		// cast and fails on the next line.
		pars = (cAssaultParameter) userData;
		Attacker = pars.Attacker;
		Defender = pars.Defender;
		assaultAction = pars.assaultAction;
		
		WinDiceCamera = (vWinDiceCamera) Parent.CIM.NguiWindowsManager.GetWindow(vWinDiceCamera.Name);
		WinFireButtons = (vWinFireButtons) Parent.CIM.NguiWindowsManager.GetWindow(vWinFireButtons.Name);
		WinFireButtons.Close();
		
		// Order textures stay hidden for the whole assault and are shown again in
		// routine_CloseAction.
		Attacker.ShowOrderTexture(false);
		Defender.ShowOrderTexture(false);
		
		bSetupCompleted = true;
		// Runs last because its end event calls Proceed, which reads the fields filled above.
		FirstAnimation();
	}
	
	/// <summary>
	/// Called from the ShowWindow phase; prepares the fire box and dice windows, replaces the
	/// destination highlights with one rotating, punch-scaled red area on the defender's former
	/// square, and moves the camera to the defender.
	/// </summary>
	void Setup() {
		waitForTouchToExit = false;
		
		WinFireBox = (vWinFireBox) Parent.CIM.NguiWindowsManager.GetWindow(vWinFireBox.Name);
		WinFireBox.SetupAssault(pars.Attacker, pars.Defender, pars.assaultAction, true);
		bSetupCompleted = true;
		
		WinDiceCamera = (vWinDiceCamera) Parent.CIM.NguiWindowsManager.GetWindow(vWinDiceCamera.Name);
		WinDiceCamera.Setup();
		
		Parent.CIM.EffectsManager.Hide_HighlightDestinationAreas();
		GameObject areaOutside = Parent.CIM.EffectsManager.GetEffects(1, eEffectTypes.MAP_AREAOUTSIDE_RED)[0];
		AnimateRotateObject rotateObject = areaOutside.GetComponent<AnimateRotateObject>();
		rotateObject.Setup(pars.assaultAction.DefenderSquareBefore, Parent.CIM.game_world, 0.15f);
		// Punches the area's scale by 3 on each axis over 2 seconds.
		iTween.PunchScale(areaOutside, new Vector3(3f, 3f, 3f), 2f);
		
		Attacker.MoveCameraThere(assaultAction.defender.Square, 94f);
	}
	
	void FirstAnimation() {
		Parent.CIM.EffectsManager.EffectsAssault.FirstAnimation(pars);
	}
	
	/// <summary>
	/// True starts the dice roll; false cancels, and CloseAction(false) animates both units back
	/// before closing.
	/// </summary>
	public void ButtonFireActionClicked(bool assault) {
		if (assault) {
			Proceed(eAssaultGUIState.AssaultRollDice);
		} else {
			CloseAction(false);
		}
	}
	
	/// <summary>
	/// The sign of Consequence_Outcome picks the winner, e.g. 2 gives AttackerWins, -1
	/// DefenderWins, 0 Tie with FAIL. For a winner, the loser's consequences choose the kind: a
	/// null square or a wreck side gives KILL, a back side DAMAGE, a damage marker DAMAGEMARKERS.
	/// If none match, combatResult keeps the value it held before.
	/// </summary>
	void CheckCombatResults() {
		if (assaultAction.Consequence_Outcome > 0) {
			Result = eAssaultResult.AttackerWins;
		} else if (assaultAction.Consequence_Outcome < 0) {
			Result = eAssaultResult.DefenderWins;
		} else {
			Result = eAssaultResult.Tie;
		}
		
		if (Result == eAssaultResult.AttackerWins) {
			if (assaultAction.Consequence_DefenderSquare == null) {
				combatResult = eCombatResult.KILL;
			} else if (assaultAction.Consequence_DefenderSide.IsWreck) {
				combatResult = eCombatResult.KILL;
			} else if (assaultAction.Consequence_DefenderSide.IsBack) {
				combatResult = eCombatResult.DAMAGE;
			} else if (assaultAction.Consequence_DamageMarker.HasValue) {
				combatResult = eCombatResult.DAMAGEMARKERS;
			}
		} else if (Result == eAssaultResult.DefenderWins) {
			if (assaultAction.Consequence_AttackerSquare == null) {
				combatResult = eCombatResult.KILL;
			} else if (assaultAction.Consequence_AttackerSide.IsBack) {
				combatResult = eCombatResult.DAMAGE;
			}
		} else {
			combatResult = eCombatResult.FAIL;
		}
		
		Debug.Log(Result + " " + combatResult);
	}
	
	/// <summary>
	/// ShowWindow runs Setup and then rolls at once; AssaultAskForReroll stores the results in pars
	/// before starting the fight animation, which receives pars.
	/// </summary>
	public void Proceed(eAssaultGUIState guiState) {
		if (guiState == eAssaultGUIState.ShowWindow) {
			Setup();
			Proceed(eAssaultGUIState.AssaultRollDice);
		} else if (guiState == eAssaultGUIState.AssaultRollDice) {
			WinDiceCamera.LaunchAssault(assaultAction);
		} else if (guiState == eAssaultGUIState.AssaultAskForReroll) {
			Debug.Log("PROCEED 1");
			CheckCombatResults();
			pars.Result = Result;
			pars.combatResult = combatResult;
			
			vWinMessages winMessages = (vWinMessages) Parent.CIM.NguiWindowsManager.GetWindow(vWinMessages.Name);
			winMessages.DisplayResultMessages_ASSAULT(combatResult, 1f, assaultAction);
			
			vWinFireBoxBarra winFireBoxBarra = (vWinFireBoxBarra) Parent.CIM.NguiWindowsManager.GetWindow(vWinFireBoxBarra.Name);
			
			Proceed(eAssaultGUIState.AssaultShowFightAnimation);
		} else if (guiState == eAssaultGUIState.AssaultShowFightAnimation) {
			Parent.CIM.EffectsManager.EffectsAssault.FightAnimation(pars);
		} else if (guiState == eAssaultGUIState.AssaultApplyResults) {
			// The action is applied to the game state before the apply-results effect, whose end
			// event leads to AssaultEndPhase.
			pars.assaultAction.DoAction(false);
			Parent.CIM.EffectsManager.EffectsAssault.ApplyResults(pars);
		} else if (guiState == eAssaultGUIState.AssaultEndPhase) {
			waitForTouchToExit = true;
		}
	}
	
	public override void OnUpdate() {
	}
	
	public override void OnEnterFromPop(FSMState state_pushed) {
		Debug.Log(string.Format("{0}: Entering", this));
		// Compares the pushed state's type name as a string; returning from BasicGameStateTackle
		// skips OnEnterActions.
		if (state_pushed.ToString() != "BasicGameStateTackle") {
			OnEnterActions();
		}
	}
	
	public override void OnExit() {
		Debug.Log(string.Format("{0}: Exiting for {1}", this, Parent.NextState));
		Parent.CIM.EffectsManager.EffectsAssault.Event_Assault_AI_Anim_End -= Handle_Event_ASSAULT_AI_ANIM_END;
	}
	
	#endregion
	
	
	#region Inputs
	
	public override void Event_SimpleTap (Hashtable obj3D, Hashtable obj2D, Gesture g) {
	}
	
	public override void Event_TouchStart (Hashtable obj3D, Hashtable obj2D, Gesture g) {
		if (waitForTouchToExit) {
			waitForTouchToExit = false;
			CloseAction(true);
		}
	}
	
	void CloseAction(bool completedAssault) {
		StartCoroutine(routine_CloseAction(completedAssault));
	}
	
	/// <summary>
	/// Both paths stop floating the units, restore the zoom over 0.4 seconds and wait that same
	/// time, so the windows close and the state pops only after the camera settles.
	/// </summary>
	IEnumerator routine_CloseAction(bool completedAssault) {
		if (!completedAssault) {
			Parent.CIM.EffectsManager.AnimateUnitReturn(Attacker, false, false);
			Parent.CIM.EffectsManager.AnimateUnitReturn(Defender, false, false);
		}
		
		Attacker.Float(false);
		Defender.Float(false);
		
		float time = 0.4f;
		Parent.CIM.game_world.CIM.cameraScript.scriptCamTest.RestoreZoom(time);
		yield return new WaitForSeconds(time);
		
		if (SpotLight != null) {
			SpotLight.gameObject.SetActive(false);
		}
		
		Attacker.ShowOrderTexture(true);
		Defender.ShowOrderTexture(true);
		
		waitForTouchToExit = false;
		
		vWinFireBox winFireBox = (vWinFireBox) Parent.CIM.NguiWindowsManager.GetWindow(vWinFireBox.Name);
		winFireBox.Close();
		
		vWinDiceCamera winDiceCamera = (vWinDiceCamera) Parent.CIM.NguiWindowsManager.GetWindow(vWinDiceCamera.Name);
		winDiceCamera.Close();
		
		Parent.PopState("B");
	}
	
	public override void Event_TouchDown (Hashtable obj3D, Hashtable obj2D, Gesture g) {
	}
	
	public override void Event_TouchUp (Hashtable obj3D, Hashtable obj2D, Gesture g) {
	}
	
	public override void Event_DragStart (Hashtable obj3D, Hashtable obj2D, Gesture g) {
	}
	
	public override void Event_Drag (Hashtable obj3D, Hashtable obj2D, Gesture g) {
	}
	
	public override void Event_DragEnd (Hashtable obj3D, Hashtable obj2D, Gesture g) {
	}
	
	public override void Event_SwipeStart2Fingers (Hashtable obj3D, Hashtable obj2D, Gesture g) {
	}
	
	public override void Event_Swipe2Fingers (Hashtable obj3D, Hashtable obj2D, Gesture g) {
	}
	
	public override void Event_SwipeEnd2Fingers (Hashtable obj3D, Hashtable obj2D, Gesture g) {
	}
	
	public override void Event_Cancel2Fingers (Hashtable obj3D, Hashtable obj2D, Gesture g) {
	}
	
	public override void ButtonClicked (GameObject button) {
	}
	
	#endregion
}
