using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// The computer's area fire, pushed by the opponent-moves state with a cFireBlastParameter. It
/// shows the same fire box as the player's blast (marked as AI); the rolls the AI already made are
/// kept, since rolling again only rolls dice that have none. When the combat animation comes back
/// with ContinueWithNextArea, the area action is applied and the state pops after a short pause.
/// </summary>
[System.Serializable]
public class BasicGameStateFireBoxBlastAI : FSMState {

	vWinFireBox WinFireBox;
	vWinDiceCamera WinDiceCamera;
	vWinFireButtons WinFireButtons;
	vWinMessages WinMessages;

	cFireBlastParameter pars;
	eFireGUIState FireGUIState;
	bool exiting;

	AreaShootingAction areaShootingAction {
		get { return pars != null ? pars.areaShootingAction : null; }
	}

	public override void OnEnter() {
	}

	public override void OnEnter(object userData) {
		Debug.Log(String.Format("{0}: Entering With data", this));
		CameraCanDrag = true;

		WinFireBox = (vWinFireBox)Parent.CIM.NguiWindowsManager.GetWindow(vWinFireBox.Name);
		WinDiceCamera = (vWinDiceCamera)Parent.CIM.NguiWindowsManager.GetWindow(vWinDiceCamera.Name);
		WinFireButtons = (vWinFireButtons)Parent.CIM.NguiWindowsManager.GetWindow(vWinFireButtons.Name);
		WinMessages = (vWinMessages)Parent.CIM.NguiWindowsManager.GetWindow(vWinMessages.Name);

		if (userData is cFireBlastParameter) {
			exiting = false;
			FireGUIState = eFireGUIState.Starting;
			pars = (cFireBlastParameter)userData;
			// The fire buttons let go of the shot they showed last (a sticky bomb the player rolled would read its defender).
			WinFireButtons.Setup_Inactive(pars.Attacker);
			WinFireButtons.SetupInactiveMsg(false);

			DrawMirinoToActualBlastArea();
			WinDiceCamera.Setup();

			bool scatter = false;
			if (areaShootingAction.DoesScatter) {
				Parent.CIM.EffectsManager.Highlight_BlastScatterAreas(areaShootingAction, pars.Attacker);
				scatter = true;
			}
			WinFireBox.SetupFireBlast(pars.Attacker, areaShootingAction, 0, scatter, true);
		} else if (userData is eFireBlast_EnterAction) {
			// Back from the combat animation: the area action is applied as the opponent's, unregistered.
			areaShootingAction.DoAction(false);
			StartCoroutine(routine_Exit());
		}
	}

	void DrawMirinoToActualBlastArea() {
		WinDiceCamera.Close();
		Parent.CIM.cameraScript.scriptCamTest.ZoomOutForFire2(pars.Attacker, areaShootingAction.ActualBlastArea.Squares);

		Vector3 v3 = Parent.CIM.game_world.GAME_Scenario.MapManager.GetWorldPosition_Units(areaShootingAction.ShooterSquare.Position.Micro_y,
		                                                                                   areaShootingAction.ShooterSquare.Position.Micro_x,
		                                                                                   pars.Attacker.unit.UnitType);
		Vector3 v3d = Parent.CIM.game_world.GAME_Scenario.MapManager.GetWorldPosition_Intersection(areaShootingAction.ActualBlastArea.LeftCorner.Micro_y,
		                                                                                            areaShootingAction.ActualBlastArea.LeftCorner.Micro_x);
		Parent.CIM.EffectsManager.DrawMirinoAnimation(v3, v3d, eFireTargetResult.VALID, false, pars.Attacker.ArmyDirection, eArrowType.Circle, true);
	}

	/// <summary>
	/// After the scatter roll the camera, highlights and arrow follow the area where the shot fell.
	/// </summary>
	public void LaunchFireBlastAfterScatter(bool isAI) {
		Parent.CIM.cameraScript.scriptCamTest.ZoomOutForFire2(pars.Attacker, areaShootingAction.ActualBlastArea.Squares);
		Parent.CIM.EffectsManager.HIDE_BlastScatterAreas();
		Parent.CIM.EffectsManager.HIDE_BlastAreas();
		Parent.CIM.EffectsManager.Highlight_BlastAreas(areaShootingAction);
		DrawMirinoToActualBlastArea();
		WinFireBox.SetupFireBlast(pars.Attacker, areaShootingAction, 0, false, isAI);
		WinFireButtons.ShowBlastInfo(areaShootingAction.ActualBlastArea, false);
	}

	public void ButtonFireActionClicked(bool fire, bool scatter) {
		if (!fire)
			return;
		Parent.CIM.EffectsManager.HideArrows();
		if (scatter)
			Proceed(eFireGUIState.FireRollForScatter);
		else
			Proceed(eFireGUIState.FireRollDice);
	}

	public void Proceed(eFireGUIState guiState) {
		FireGUIState = guiState;
		if (guiState == eFireGUIState.FireRollForScatter) {
			areaShootingAction.RollDispersalDice();
			WinDiceCamera.LaunchScatter(areaShootingAction);
		} else if (guiState == eFireGUIState.FireRollDice) {
			if (areaShootingAction.Weapon.WeaponType == eWeaponType.SmokeGrenade)
				areaShootingAction.DoAction(false);
			foreach (ShootingAction sa in areaShootingAction.ActualBlastArea.ShootingActions) {
				sa.RollDice();
				sa.DoAction(false);
			}
			WinDiceCamera.LaunchBlast(areaShootingAction);
		} else if (guiState == eFireGUIState.FireAskForReroll) {
			Proceed(eFireGUIState.FireShowAnimation);
		} else if (guiState == eFireGUIState.FireShowAnimation) {
			StartCoroutine(FireCycle());
		}
	}

	IEnumerator FireCycle() {
		cWinFireButtonsParameter p = new cWinFireButtonsParameter(pars.Attacker, null, areaShootingAction, null, true);
		p.areaShootingAction = areaShootingAction;
		Parent.GoToState(Parent.S_BasicGameStateCombatAnimation, p);

		yield return new WaitForSeconds(0.5f);

		if (Parent.CIM.EffectsManager.GetActiveEffects(eEffectTypes.GO_BLAST).Length > 0)
			Parent.CIM.EffectsManager.GetActiveEffects(eEffectTypes.GO_BLAST)[0].gameObject.SetActive(false);

		WinFireButtons.Blast_ShowDamageAllTargets(areaShootingAction);
	}

	IEnumerator routine_Exit() {
		// Keeps the damage shown for a moment on the computer's turn.
		yield return new WaitForSeconds(1f);
		Exit();
	}

	void Exit() {
		if (exiting)
			return;
		exiting = true;
		WinFireBox.Close();
		Parent.CIM.EffectsManager.HIDE_BlastScatterAreas();
		Parent.CIM.EffectsManager.HIDE_BlastAreas();
		Parent.PopState("BA");
	}

	public override void OnExit() {
		Parent.CIM.EffectsManager.HIDE_BlastAreas();
		Parent.CIM.EffectsManager.Hide_HighlightDestinationAreas();
		Parent.CIM.EffectsManager.HideArrows();
		Settings.DebugLog(String.Format("{0}: Exiting for {1}", this, Parent.NextState));
	}
}
