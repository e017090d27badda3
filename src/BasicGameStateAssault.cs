/*
 * Runs one assault by the player through its GUI phases, driven by the assault effects'
 * animation-end event and by the fire box buttons. The flow is: entry starts the intro animation,
 * its end opens the fire box, the roll button rolls the dice, and the result is settled. Then the
 * fight animation plays, the action is applied and the result animation plays, and a touch or
 * click closes. The parameter object pars carries the units and the result to each animation, and
 * the closing coroutine undoes the entry's camera and window changes.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The player's assault, entered with a cAssaultParameter. It runs the same animations as the
/// computer's assault, but after the intro the fire box waits for the player: the dice button
/// rolls (ButtonFireActionClicked(true)), cancel sends the units back. The action is applied and
/// registered as the player's; a touch at the end returns to the active state.
/// </summary>
[Serializable]
public class BasicGameStateAssault : FSMState {

	/// <summary>
	/// Shared with the animations: the result step writes Result and combatResult into it before
	/// FightAnimation and ApplyResults receive it.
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

	/// <summary>
	/// Set only at AssaultEndPhase, so touches before the last animation ends are ignored; closing
	/// lets the close coroutine start just once even if a touch and a click both arrive.
	/// </summary>
	bool waitForTouchToExit;
	bool closing;

	/// <summary>
	/// Chains the animations: the intro's end opens the window, the fight's end applies results,
	/// and the apply animation's end awaits the exit touch; other phases are ignored.
	/// </summary>
	void Handle_Event_ASSAULT_ANIM_END(eAssaultGUIState phase) {
		if (phase == eAssaultGUIState.AssaultShowInitAnimation) {
			Proceed(eAssaultGUIState.ShowWindow);
		} else if (phase == eAssaultGUIState.AssaultShowFightAnimation) {
			Proceed(eAssaultGUIState.AssaultApplyResults);
		} else if (phase == eAssaultGUIState.AssaultApplyResults) {
			Proceed(eAssaultGUIState.AssaultEndPhase);
		}
	}

	/// <summary>
	/// Without a cAssaultParameter there is nothing to fight, so plain entry does nothing.
	/// </summary>
	public override void OnEnter() {
	}

	public override void OnEnter(object userData) {
		Debug.Log(string.Format("{0}: Entering With data", this));
		CameraCanDrag = false;
		waitForTouchToExit = false;
		closing = false;
		// Removed again in OnExit; without that, each later assault would add one more handler and
		// advance phases several times.
		Parent.CIM.EffectsManager.EffectsAssault.Event_Assault_AI_Anim_End += Handle_Event_ASSAULT_ANIM_END;
		// Restored by routine_CloseAction.
		Parent.CIM.cameraScript.scriptCamTest.SaveCameraZoom();

		pars = (cAssaultParameter)userData;
		Attacker = pars.Attacker;
		Defender = pars.Defender;
		assaultAction = pars.assaultAction;

		WinDiceCamera = (vWinDiceCamera)Parent.CIM.NguiWindowsManager.GetWindow(vWinDiceCamera.Name);
		WinFireButtons = (vWinFireButtons)Parent.CIM.NguiWindowsManager.GetWindow(vWinFireButtons.Name);
		WinFireButtons.Close();
		Parent.CIM.NguiWindowsManager.WinBoxRight.ShowMainButtons(false);
		Parent.CIM.EffectsManager.HIDE_MOVE_AREAS();
		Parent.CIM.EffectsManager.HIDE_SHOOT_AREAS();

		Attacker.ShowOrderTexture(false);
		Defender.ShowOrderTexture(false);

		Parent.CIM.EffectsManager.EffectsAssault.FirstAnimation(pars);
	}

	void Setup() {
		WinFireBox = (vWinFireBox)Parent.CIM.NguiWindowsManager.GetWindow(vWinFireBox.Name);
		WinFireBox.SetupAssault(Attacker, Defender, assaultAction, false);
		WinDiceCamera.Setup();
		Parent.CIM.EffectsManager.Hide_HighlightDestinationAreas();
	}

	public void ButtonFireActionClicked(bool assault) {
		if (assault)
			Proceed(eAssaultGUIState.AssaultRollDice);
		else
			CloseAction(false);
	}

	/// <summary>
	/// Example: outcome 2 means the attacker wins, and a missing defender square or a wreck side
	/// gives KILL. A back side gives DAMAGE, a damage marker gives DAMAGEMARKERS, and anything else
	/// stays FAIL. A tie always stays FAIL.
	/// </summary>
	void CheckCombatResults() {
		if (assaultAction.Consequence_Outcome > 0)
			Result = eAssaultResult.AttackerWins;
		else if (assaultAction.Consequence_Outcome < 0)
			Result = eAssaultResult.DefenderWins;
		else
			Result = eAssaultResult.Tie;

		combatResult = eCombatResult.FAIL;
		if (Result == eAssaultResult.AttackerWins) {
			if (assaultAction.Consequence_DefenderSquare == null || assaultAction.Consequence_DefenderSide.IsWreck)
				combatResult = eCombatResult.KILL;
			else if (assaultAction.Consequence_DefenderSide.IsBack)
				combatResult = eCombatResult.DAMAGE;
			else if (assaultAction.Consequence_DamageMarker.HasValue)
				combatResult = eCombatResult.DAMAGEMARKERS;
		} else if (Result == eAssaultResult.DefenderWins) {
			if (assaultAction.Consequence_AttackerSquare == null)
				combatResult = eCombatResult.KILL;
			else if (assaultAction.Consequence_AttackerSide.IsBack)
				combatResult = eCombatResult.DAMAGE;
		}
	}

	public void Proceed(eAssaultGUIState guiState) {
		if (guiState == eAssaultGUIState.ShowWindow) {
			// The player rolls from the fire box.
			Setup();
		} else if (guiState == eAssaultGUIState.AssaultRollDice) {
			// The roll the dice show is the one the action applies.
			assaultAction.RollDice();
			WinDiceCamera.LaunchAssault(assaultAction);
		} else if (guiState == eAssaultGUIState.AssaultAskForReroll) {
			CheckCombatResults();
			pars.Result = Result;
			pars.combatResult = combatResult;
			vWinMessages winMessages = (vWinMessages)Parent.CIM.NguiWindowsManager.GetWindow(vWinMessages.Name);
			winMessages.DisplayResultMessages_ASSAULT(combatResult, 1f, assaultAction);
			Proceed(eAssaultGUIState.AssaultShowFightAnimation);
		} else if (guiState == eAssaultGUIState.AssaultShowFightAnimation) {
			Parent.CIM.EffectsManager.EffectsAssault.FightAnimation(pars);
		} else if (guiState == eAssaultGUIState.AssaultApplyResults) {
			// The game state changes only here, after the dice and fight have been shown.
			assaultAction.DoAction(true);
			Parent.CIM.EffectsManager.EffectsAssault.ApplyResults(pars);
		} else if (guiState == eAssaultGUIState.AssaultEndPhase) {
			waitForTouchToExit = true;
		}
	}

	void CloseAction(bool completedAssault) {
		if (closing)
			return;
		closing = true;
		StartCoroutine(routine_CloseAction(completedAssault));
	}

	IEnumerator routine_CloseAction(bool completedAssault) {
		// A cancelled assault animates both pieces back; a completed one skips this.
		if (!completedAssault) {
			Parent.CIM.EffectsManager.AnimateUnitReturn(Attacker, false, false);
			Parent.CIM.EffectsManager.AnimateUnitReturn(Defender, false, false);
		}
		Attacker.Float(false);
		Defender.Float(false);

		// The wait matches the zoom restore, so order textures come back and windows close only
		// once the camera has settled.
		float time = 0.4f;
		Parent.CIM.cameraScript.scriptCamTest.RestoreZoom(time);
		yield return new WaitForSeconds(time);

		Attacker.ShowOrderTexture(true);
		Defender.ShowOrderTexture(true);
		waitForTouchToExit = false;

		((vWinFireBox)Parent.CIM.NguiWindowsManager.GetWindow(vWinFireBox.Name)).Close();
		WinDiceCamera.Close();

		Parent.GoToState(Parent.S_BasicGameStateActive, eStateActive_EnterAction.RESELECT_SAMEUNIT);
	}

	public override void OnExit() {
		Settings.DebugLog(string.Format("{0}: Exiting for {1}", this, Parent.NextState));
		Parent.CIM.EffectsManager.EffectsAssault.Event_Assault_AI_Anim_End -= Handle_Event_ASSAULT_ANIM_END;
	}

	public override void Event_TouchStart(Hashtable obj3D, Hashtable obj2D, Gesture g) {
		if (waitForTouchToExit)
			CloseAction(true);
	}

	public override void Event_LMB(Hashtable obj3D, Hashtable obj2D) {
		if (waitForTouchToExit)
			CloseAction(true);
	}
}
