/*
 * A state machine step runs an area (blast) attack. On entry with a cFireBlastParameter, it frames
 * the blast area, draws a circle arrow to it, highlights scatter areas when the attack scatters,
 * and opens the fire box. On entry with an eFireBlast_EnterAction, it applies the stored area
 * action at once with true and then waits for a touch to exit. A fire click either rolls scatter
 * or goes straight to rolling, where every shooting action in the blast area is rolled and applied
 * before the blast dice are shown. Showing the result hands a new cWinFireButtonsParameter to the
 * combat animation state. cFireBlastParameter carries the attacker and the area action into this
 * state.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using System;


[System.Serializable]
public class BasicGameStateFireBoxBlast : FSMState {

   bool DragIsMap = false;

   GameObject selected = null;

   vWinFireBox WinFireBox;

   cFireBlastParameter pars;

   /// <summary>
   /// Returns null until an entry has stored pars.
   /// </summary>
   AreaShootingAction areaShootingAction {
      get {
         if (pars != null) {
            return pars.areaShootingAction;
         }
         return null;
      }
   }


   /// <summary>
   /// Indexing [0] throws if the actual blast area holds no shooting actions.
   /// </summary>
   ShootingAction firstShoot {
      get {
         if (pars != null) {
            return pars.areaShootingAction.ActualBlastArea.ShootingActions[0];
         }
         return null;
      }
   }

   vWinDiceCamera WinDiceCamera;

   vWinFireButtons WinFireButtons;

   vWinMessages WinMessages;



   bool bSetupCompleted;

   eFireGUIState FireGUIState;

   /// <summary>
   /// Passed into the parameter built for the combat animation.
   /// </summary>
   bool isAI;

   eCombatResult result;

   /// <summary>
   /// Set by the enter-action entry. While it is true, any touch exits, and tutorial games show
   /// click-to-continue.
   /// </summary>
   bool waitForExit;


   //

   public BasicGameStateFireBoxBlast()
      : base() {

   }


   //

   #region State Methods

   public void OnEnterActions() {

   }

   //

   public override void OnEnter() {

   }

   //

   public override void OnEnter(object userData) {

      UnityEngine.Debug.Log(String.Format("{0}: Entering With data", this));

      WinFireBox = (vWinFireBox)Parent.CIM.NguiWindowsManager.GetWindow(vWinFireBox.Name);
      WinDiceCamera = (vWinDiceCamera)Parent.CIM.NguiWindowsManager.GetWindow(vWinDiceCamera.Name);
      WinFireButtons = (vWinFireButtons)Parent.CIM.NguiWindowsManager.GetWindow(vWinFireButtons.Name);

      WinMessages = (vWinMessages)Parent.CIM.NguiWindowsManager.GetWindow(vWinMessages.Name);

      bSetupCompleted = false;

      // If userData matches neither type, nothing is set up.
      bool x = userData is cFireBlastParameter;
      bool y = userData is eFireBlast_EnterAction;

      if (x) {

         waitForExit = false;

         pars = (cFireBlastParameter)userData;

         selected = null;

         DrawMirinoToActualBlastArea();

         WinDiceCamera.Setup();


         bool w = false;
         // When the attack scatters, scatter areas are highlighted and the box is told a scatter
         // roll is pending.
         if (pars.areaShootingAction.DoesScatter) {

            // SCATTER FOR ALL: Instantiate SCATTER HIGHLIGHT FOR PLAYER
            Parent.CIM.EffectsManager.Highlight_BlastScatterAreas(pars.areaShootingAction, pars.Attacker);
            w = true;
         }

         WinFireBox.SetupFireBlast(pars.Attacker, pars.areaShootingAction, 0, w);

         bSetupCompleted = true;

      }


      // This entry does not replace pars, so the area action applied is the one stored by the last
      // entry that carried a cFireBlastParameter.
      if (y) {

         waitForExit = true;

         // Is AI Fire Without animation

         areaShootingAction.DoAction(true);

      }

   }


   //

   void DrawMirinoToActualBlastArea() {

      // The dice camera is closed first so the map view is visible while the camera reframes.
      WinDiceCamera.Close();


      Parent.CIM.cameraScript.scriptCamTest.ZoomOutForFire2(pars.Attacker, pars.areaShootingAction.ActualBlastArea.Squares);


      Vector3 v3 = Parent.CIM.game_world.GAME_Scenario.MapManager.GetWorldPosition_Units(areaShootingAction.ShooterSquare.Position.Micro_y,
                                                                                         areaShootingAction.ShooterSquare.Position.Micro_x,
                                                                                         pars.Attacker.unit.UnitType);


      // The arrow ends at the map intersection at the blast area's left corner, not at a unit
      // position.
      Vector3 v3d = Parent.CIM.game_world.GAME_Scenario.MapManager.GetWorldPosition_Intersection(pars.areaShootingAction.ActualBlastArea.LeftCorner.Micro_y,
                                                                                                  pars.areaShootingAction.ActualBlastArea.LeftCorner.Micro_x);

      Parent.CIM.EffectsManager.DrawMirinoAnimation(v3, v3d, eFireTargetResult.VALID, false, pars.Attacker.ArmyDirection, eArrowType.Circle, true);



   }


   //

   public void LaunchFireBlastAfterScatter() {

      // After the scatter roll, the camera is reframed on the actual blast area and scatter
      // highlights are swapped for blast highlights. The box is then reopened with the scatter
      // flag false, so the next fire click rolls directly.
      Parent.CIM.cameraScript.scriptCamTest.ZoomOutForFire2(pars.Attacker, pars.areaShootingAction.ActualBlastArea.Squares);


      Parent.CIM.EffectsManager.HIDE_BlastScatterAreas();

      Parent.CIM.EffectsManager.HIDE_BlastAreas();
      Parent.CIM.EffectsManager.Highlight_BlastAreas(pars.areaShootingAction);

      DrawMirinoToActualBlastArea();

      WinFireBox.SetupFireBlast(pars.Attacker, pars.areaShootingAction, 0, false);

      WinFireButtons.ShowBlastInfo(pars.areaShootingAction.ActualBlastArea, false);

   }


   //

   public override void OnUpdate() {


      // Tutorial Management
      if (waitForExit && Settings.GAMEWORLD.GAME_Model.gameState.IsTutorial) {
         // Runs every frame while waiting in a tutorial.
         WinMessages.DisplayClickToContinue(true, "CLICK_TO_CONTINUE");
      }
   }

   //

   public override void OnEnterFromPop(FSMState state_pushed) {

      UnityEngine.Debug.Log(String.Format("{0}: Entering", this));

      // The comparison is by the pushed state's string form. Only a return from
      // BasicGameStateTackle skips OnEnterActions.
      if (state_pushed.ToString() == "BasicGameStateTackle") {

      } else {
         OnEnterActions();
      }

   }

   //

   public override void OnExit() {




      // Clears blast, destination and arrow effects, plus the tutorial prompt.
      Parent.CIM.EffectsManager.HIDE_BlastAreas();
      Parent.CIM.EffectsManager.Hide_HighlightDestinationAreas();

      Parent.CIM.EffectsManager.HideArrows();


      // Tutorial Management
      WinMessages.DisplayClickToContinue(false, string.Empty);


      Settings.DebugLog(String.Format("{0}: Exiting for {1}", this, Parent.NextState));



   }

   #endregion




   #region Events

   public override void Event_SimpleTap(Hashtable obj3D, Hashtable obj2D, Gesture g) {


   }

   public override void Event_TouchStart(Hashtable obj3D, Hashtable obj2D, Gesture g) {


   }

   public override void Event_TouchDown(Hashtable obj3D, Hashtable obj2D, Gesture g) {
      // Exit switches to the active state. The check below still runs after it.
      if (waitForExit) {
         Exit();
      }
      if (FireGUIState == eFireGUIState.FireShowAnimation) {

         Proceed(eFireGUIState.FireEndPhase);

      }

   }

   public override void Event_TouchUp(Hashtable obj3D, Hashtable obj2D, Gesture g) {

   }

   //

   public override void Event_DragStart(Hashtable obj3D, Hashtable obj2D, Gesture g) {


   }

   //

   public override void Event_Drag(Hashtable obj3D, Hashtable obj2D, Gesture g) {


      if (g.touchCount == 1) {

      } else if (g.touchCount == 2) {

      }

   }

   public override void Event_DragEnd(Hashtable obj3D, Hashtable obj2D, Gesture g) {

   }

   public override void Event_SwipeStart2Fingers(Hashtable obj3D, Hashtable obj2D, Gesture g) {

   }

   public override void Event_Swipe2Fingers(Hashtable obj3D, Hashtable obj2D, Gesture g) {



   }

   public override void Event_SwipeEnd2Fingers(Hashtable obj3D, Hashtable obj2D, Gesture g) {



   }

   public override void Event_Cancel2Fingers(Hashtable obj3D, Hashtable obj2D, Gesture g) {



   }

   public override void ButtonClicked(GameObject button) {

   }

   //
   public void ButtonFireActionClicked(bool fire, bool scatter) {

      // Fire hides the aiming arrow and then rolls either scatter or the blast. Any other choice
      // exits.
      if (fire) {

         Parent.CIM.EffectsManager.HideArrows();

         if (scatter) {

            Proceed(eFireGUIState.FireRollForScatter);

         } else {

            Proceed(eFireGUIState.FireRollDice);

         }

      } else {

         Exit();

      }
   }


   /// <summary>
   /// Closes the box, removes scatter and blast highlights, and returns to the active state with
   /// the same unit selected.
   /// </summary>
   void Exit() {
      WinFireBox.Close();
      Parent.CIM.EffectsManager.HIDE_BlastScatterAreas();
      Parent.CIM.EffectsManager.HIDE_BlastAreas();
      Parent.GoToState(Parent.S_BasicGameStateActive, eStateActive_EnterAction.RESELECT_SAMEUNIT);
   }

   #endregion







   //

   public void Proceed(eFireGUIState guiState) {

      if (guiState == eFireGUIState.FireRollForScatter) {

         // Scatter dice are rolled on the action before the scatter animation is launched.
         areaShootingAction.RollDispersalDice();
         int best = areaShootingAction.DispersalDiceRolls.LastDiceRoll.Best;
         WinDiceCamera.LaunchScatter(areaShootingAction);

      } else if (guiState == eFireGUIState.FireRollDice) {

         if(areaShootingAction.Weapon.WeaponType == eWeaponType.SmokeGrenade) {

            // A smoke grenade is applied to the area first, before the individual shots.
            areaShootingAction.DoAction(true);  // now I put the target
         }



         // I need this to show the target shape damage tiles/cubes at the end of the combat
         foreach (ShootingAction sa in areaShootingAction.ActualBlastArea.ShootingActions) {

            sa.RollDice();
            sa.DoAction(false);
         }


		   // Blast dice are shown only after every shooting action has been rolled and applied.
		   WinDiceCamera.LaunchBlast(areaShootingAction);


      } else if (guiState == eFireGUIState.FireAskForReroll) {

         Proceed(eFireGUIState.FireShowAnimation);

      } else if (guiState == eFireGUIState.FireShowAnimation) {


         StartCoroutine(FireCycle());


      } else if (guiState == eFireGUIState.FireEndPhase) {

        
         // In a tutorial, the end phase moves the tutorial on to its next message.
         if( Parent.CIM.game_world.GAME_Model.gameState.CurrentTutorialItem != null ) {
            vWinTutorialMessage WinTutorialMessage = (vWinTutorialMessage)Settings.GAMEWORLD.CIM.NguiWindowsManager.GetWindow(vWinTutorialMessage.Name);
            WinTutorialMessage.HandleNextMessage();
         }
      }

   }




   IEnumerator FireCycle() {


     // The state switch happens first. The remaining steps run 0.5 s later: the first active blast
     // effect is hidden, and damage is shown on all targets.
     cWinFireButtonsParameter p = new cWinFireButtonsParameter(pars.Attacker, null, areaShootingAction, null, isAI);
     p.areaShootingAction = areaShootingAction;
     Parent.GoToState(Parent.S_BasicGameStateCombatAnimation, p);


      yield return new WaitForSeconds(0.5f);

      GameObject goBlast = null;

      if ( Parent.CIM.EffectsManager.GetActiveEffects(eEffectTypes.GO_BLAST).Length > 0 ) {
         
         goBlast = Parent.CIM.EffectsManager.GetActiveEffects(eEffectTypes.GO_BLAST)[0];

         goBlast.gameObject.SetActive(false);
      }
		

      WinFireButtons.Blast_ShowDamageAllTargets(areaShootingAction);

   }




   public void ButtonClicked() {


   }
}



/// <summary>
/// Data passed into OnEnter. The constructor fills only the attacker and the area action, so the
/// result fields keep their default values.
/// </summary>
public class cFireBlastParameter {

   public cGameUnit Attacker;


   public AreaShootingAction areaShootingAction;


   public eAssaultResult assaultResult;


   public eCombatResult combatResult;





   public cFireBlastParameter(cGameUnit att, AreaShootingAction asa) {

      Attacker = att;

      areaShootingAction = asa;

   }

}
