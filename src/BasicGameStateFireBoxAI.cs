/*
 * A state machine step runs a single-target fire or destruction attack, from framing the camera to
 * handing the result to the combat animation state. OnEnter stores the cWinFireButtonsParameter
 * and looks up the dice, message, reroll and fire-button windows. It then starts a coroutine that
 * moves the camera, draws the target highlight and aiming line, and only at its end opens the fire
 * box. Button and reroll events then drive Proceed through a chain of steps: roll to hit, roll
 * damage markers for each entry in the action's damage roll list, apply the action, and evaluate
 * the outcome. FireRollDiceStatus is the shared flag that tells those events which roll is in
 * progress. Placing a sticky bomb takes a separate path through StickyBombPlaced, which applies
 * the bomb and pops back to the previous state.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using System;


using TdsCommons;

[System.Serializable]
public class BasicGameStateFireBoxAI : FSMState {

   bool DragIsMap = false;

   GameObject selected = null;

   vWinFireBox WinFireBox;

   cWinFireButtonsParameter parameters;

   vWinDiceCamera WinDiceCamera;

   vWinFireButtons WinFireButtons;

   vWinMessages winMessages;

   vWinReroll WinReroll;

   ShootingAction shootingAction;


   /// <summary>
   /// False from entry until the setup coroutine has opened the fire box and reset the roll
   /// counters.
   /// </summary>
   bool bSetupCompleted;

   eFireGUIState FireGUIState;

   /// <summary>
   /// Tells fire clicks and rerolls which roll to repeat. Proceed sets RollingForFire on a hit roll
   /// and RollingForDamageMarkers on a damage roll, and resets it to RollingForFire once the result
   /// is applied.
   /// </summary>
   public eFireRollDiceStatus FireRollDiceStatus;

   /// <summary>
   /// Counts hit rolls launched since the last setup.
   /// </summary>
   int NormalFireRollsProcessed;

   /// <summary>
   /// Counts damage-marker rolls started so far. It is compared with the number of damage dice
   /// rolls held by the shooting action.
   /// </summary>
   int DamageFireRollsProcessed;




   //

   public BasicGameStateFireBoxAI()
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

      bSetupCompleted = false;

      // The direct cast throws InvalidCastException if userData is any other type, so this state
      // must be entered with a cWinFireButtonsParameter.
      parameters = (cWinFireButtonsParameter)userData;
      UnityEngine.Debug.Log(String.Format("{0}: Entering With data", this));

      selected = null;


      WinFireButtons = Parent.CIM.NguiWindowsManager.WinFireButtons;


      winMessages = (vWinMessages)Parent.CIM.NguiWindowsManager.GetWindow(vWinMessages.Name);


      WinDiceCamera = (vWinDiceCamera)Parent.CIM.NguiWindowsManager.GetWindow(vWinDiceCamera.Name);
      WinDiceCamera.Setup();
      WinReroll = (vWinReroll)Parent.CIM.NguiWindowsManager.GetWindow(vWinReroll.Name);


      // Clears the movement destination highlights so they don't stay visible behind the fire
      // effects.
      Parent.CIM.EffectsManager.Hide_HighlightDestinationAreas();
      // The rest of the setup runs asynchronously, so the fire box is not ready when OnEnter
      // returns.
      StartCoroutine(setupCamPositionForFire());

   }


   //

   IEnumerator setupCamPositionForFire() {

      MapSquare shooterSquare = null;
      MapSquare targetSquare = null;
      UnitType shooterUnitType;
      UnitType targetUnitType;

      cGameUnit defender = null;

      // Three cases choose the squares and unit types used to place the aiming line. In a
      // destruction attack there is no defender unit, and the target square is placed as if
      // infantry stood there. For a sticky bomb there is no shooter square, and the shooter is
      // placed as infantry.
      if (parameters.combatType == eCombatType.DESTRUCTION) {

         shooterSquare = parameters.DestructionShooterSquare;
         targetSquare = parameters.DestructionTargetSquare;

         shooterUnitType = parameters.Attacker.unit.UnitType;
         targetUnitType = UnitType.INFANTRY;

         defender = null;

      } else if (parameters.Weapon.IsStickyBomb) {

         // Attaching ?
         shooterSquare = null;
         targetSquare = parameters.Defender.unit.Square;

         shooterUnitType = UnitType.INFANTRY;
         targetUnitType = parameters.Defender.unit.UnitType;

         defender = parameters.Defender;

         // Sticky bombs wait an extra 1.75 s before the camera sequence starts.
         yield return new WaitForSeconds(1.75f);
      } else {
         shooterSquare = parameters.shootingAction.ShooterSquare;
         targetSquare = parameters.shootingAction.TargetSquare;
         
         shooterUnitType = parameters.Attacker.unit.UnitType;
         targetUnitType = parameters.Defender.unit.UnitType;

         defender = parameters.Defender;
      }




      // ANIMATION RED MAP_SQUARE
      GameObject goDestination = Parent.CIM.EffectsManager.GetEffects(1, eEffectTypes.MAP_AREAOUTSIDE_RED)[0];
      // The red area effect is set to rotate on the target square, then punch-scaled to draw
      // attention to it.
      AnimateRotateObject script3 = goDestination.GetComponent<AnimateRotateObject>();
      script3.Setup(targetSquare, Parent.CIM.game_world, 0.15f);
      iTween.PunchScale(goDestination, new Vector3(3f, 3f, 3f), 2);


      // The first short camera move goes to the attacker, or to the defender when the weapon is a
      // sticky bomb.
      if (!parameters.Weapon.IsStickyBomb) {

         parameters.Attacker.MoveCameraHere(0.5f);

      } else {

         parameters.Defender.MoveCameraHere(0.5f);

      }

      yield return new WaitForSeconds(0.55f);



      // Sticky-bomb weapons center on the defender and save that camera position. Other fire zooms
      // out to frame both units. Destruction frames the attacker together with a one-item list
      // holding the target square.
      if (parameters.Weapon.WeaponType == eWeaponType.StickyBomb) {

         parameters.Defender.MoveCameraHere();
         Parent.CIM.cameraScript.scriptCamTest.SaveCameraPositionForFire();

      } else if (parameters.combatType != eCombatType.DESTRUCTION) {

         Parent.CIM.cameraScript.scriptCamTest.ZoomOutForFire2(parameters.Attacker, parameters.Defender);
      } else {
         List<MapSquare> lst = new List<MapSquare>();
         lst.Add(targetSquare);
         Parent.CIM.cameraScript.scriptCamTest.ZoomOutForFire2(parameters.Attacker, lst);
      }

      yield return new WaitForSeconds(0.25f);



      if (parameters.Weapon.WeaponType != eWeaponType.StickyBomb) {

         // Both ends of the arrow use the unit types chosen above, so each end sits where that
         // unit type stands on its square.
         Vector3 v3 = Parent.CIM.game_world.GAME_Scenario.MapManager.GetWorldPosition_Units(shooterSquare.Position.Micro_y, shooterSquare.Position.Micro_x, shooterUnitType);
         Vector3 v3d = Parent.CIM.game_world.GAME_Scenario.MapManager.GetWorldPosition_Units(targetSquare.Position.Micro_y, targetSquare.Position.Micro_x, targetUnitType);
         Parent.CIM.EffectsManager.DrawMirinoAnimation(v3, v3d, eFireTargetResult.VALID, false, parameters.Attacker.ArmyDirection, eArrowType.Arrow, true);
      }



      // Line-of-sight penalties are drawn only for ordinary fire, and not for destruction or
      // sticky bombs.
      if (parameters.combatType != eCombatType.DESTRUCTION && parameters.Weapon.WeaponType != eWeaponType.StickyBomb) {


         Parent.CIM.EffectsManager.DrawLOSPenalties(parameters.combatType, shooterSquare, targetSquare, parameters.Attacker, defender, parameters.Weapon);
      }

      yield return new WaitForSeconds(0.25f);


      // The fire box window is looked up only here, after the camera sequence.
      WinFireBox = (vWinFireBox)Parent.CIM.NguiWindowsManager.GetWindow(vWinFireBox.Name);

      // Four cases configure the fire box: destruction, placing a sticky bomb (a stickyBombAction
      // is present), resolving a sticky bomb through the shooting action, and normal fire. The
      // last argument to SetupFireSticky is false when placing and true when resolving.
      if (parameters.combatType == eCombatType.DESTRUCTION) {
         WinFireBox.SetupFireDestruction(parameters.Attacker, parameters.bda, parameters.wda, true);
      } else if (parameters.Weapon.IsStickyBomb && parameters.stickyBombAction != null) {

         bool aiForsticky = false;
         // The flag is true when the bomb's target belongs to the local game state's own side.
         if (parameters.stickyBombAction.Target.PlayerSide == Settings.GAMEWORLD.GAME_Model.gameState.OwnSide) aiForsticky = true;
         else aiForsticky = false;

         WinFireBox.SetupFireSticky(
            parameters.Attacker,
            parameters.Defender,
            parameters.stickyBombAction,
            null,
            aiForsticky,
            false);

      } else if (parameters.Weapon.IsStickyBomb && parameters.stickyBombAction == null) {


         bool aiForstickyResolveFire = false;
         if (parameters.shootingAction.Target.PlayerSide == Settings.GAMEWORLD.GAME_Model.gameState.OwnSide) aiForstickyResolveFire = true;
         else aiForstickyResolveFire = false;

         WinFireBox.SetupFireSticky(
            parameters.Attacker,
            parameters.Defender,
            null,
            parameters.shootingAction,
            aiForstickyResolveFire,
            true);
      }


      else {
         WinFireBox.SetupFire(parameters.Attacker, parameters.Defender, parameters.shootingAction, true);
      }

      // The counters are reset here, after the box is set up, so that the damage-marker loop in
      // Proceed starts from zero.
      NormalFireRollsProcessed = 0;
      DamageFireRollsProcessed = 0;

      bSetupCompleted = true;

   }

   //

   public override void OnUpdate() {



   }

   //

   public override void OnEnterFromPop(FSMState state_pushed) {

      UnityEngine.Debug.Log(String.Format("{0}: Entering", this));

   }

   //

   public override void OnExit() {


      // Removes the aiming arrow and line-of-sight penalty effects that the setup coroutine drew.
      Parent.CIM.EffectsManager.HideArrows();
      Parent.CIM.EffectsManager.HideLosPenalties();

      Settings.DebugLog(String.Format("{0}: Exiting for {1}", this, Parent.NextState));



   }

   #endregion




   #region Events

   public override void Event_SimpleTap(Hashtable obj3D, Hashtable obj2D, Gesture g) {


   }

   public override void Event_TouchStart(Hashtable obj3D, Hashtable obj2D, Gesture g) {


   }

   public override void Event_TouchDown(Hashtable obj3D, Hashtable obj2D, Gesture g) {

      if (FireGUIState == eFireGUIState.FireShowAnimation) {

         Proceed(eFireGUIState.FireEndPhase);

      }

   }

   public override void ButtonClicked(GameObject button) {

   }

   //
   public void ButtonFireActionClicked(ShootingAction sa, bool fire) {

      // Records the clicked action. Proceed itself reads parameters.shootingAction.
      shootingAction = sa;

      // A fire click rolls to hit while FireRollDiceStatus is RollingForFire; otherwise it
      // rolls damage markers instead. Cancelling closes the box and returns to the active state
      // with the same unit selected.
      if (fire) {

         if (FireRollDiceStatus == eFireRollDiceStatus.RollingForFire) {

            Proceed(eFireGUIState.FireRollDice);

         } else {

            Proceed(eFireGUIState.FireRollDamageMarkers);

         }

      } else {

         // Closes the box and goes back to the active state with the same unit selected.
         WinFireBox.Close();
         Parent.GoToState(Parent.S_BasicGameStateActive, eStateActive_EnterAction.RESELECT_SAMEUNIT);
      }
   }


   //

   public override void Event_Reroll(RecruitmentOption ro) {

      // A null option means no reroll was taken, so the flow advances to damage-marker setup. That
      // step either rolls the next damage marker or moves on to the result. Otherwise the roll in
      // progress is repeated, with the option passed as the reason.
      if (ro == null) {
         Proceed(eFireGUIState.FireRollDamageMarkersSetup);
      } else if (FireRollDiceStatus == eFireRollDiceStatus.RollingForFire) {

         Proceed(eFireGUIState.FireRollDice, ro);

      } else if (FireRollDiceStatus == eFireRollDiceStatus.RollingForDamageMarkers) {

         Proceed(eFireGUIState.FireRollDamageMarkers, ro);

      }
   }


   #endregion

   //

   public void Proceed(eFireGUIState guiState, RecruitmentOption reasonForReroll = null) {

      // Hit roll for FIRE: show the defender as the damage target, then launch the sniper dice or
      // the normal fire dice. For DESTRUCTION, show the wreck or building target and launch the
      // destruction dice.
      if (guiState == eFireGUIState.FireRollDice) {


         NormalFireRollsProcessed++;
         String desctoShow = string.Empty;

         FireRollDiceStatus = eFireRollDiceStatus.RollingForFire;

         if (parameters.combatType == eCombatType.FIRE) {

            WinFireButtons.CombatResult_ShowDamageTarget(parameters.Defender);

            if (parameters.Weapon.WeaponType == eWeaponType.SniperRifle) {

               WinDiceCamera.LaunchSniper(parameters.shootingAction.Shooter, parameters.shootingAction.target, parameters.shootingAction);
               WinFireButtons.CombatResult_ShowSniperResult(true);

            } else {

               WinDiceCamera.LaunchFire(parameters.shootingAction.Shooter, parameters.shootingAction.target, eAbilities.normalfire, parameters.shootingAction);
            }


         } else if (parameters.combatType == eCombatType.DESTRUCTION) {

            WinFireButtons.DestructionResult_ShowDamageTarget(parameters.TargetWreckUnit, parameters.TargetBuilding);

            WinDiceCamera.LaunchDestruction(parameters.Attacker.unit, parameters.bda, parameters.wda);

         }

      } else if (guiState == eFireGUIState.FireAskForReroll) {

         // Both roll statuses lead to the same next step, damage-marker setup.
         if (FireRollDiceStatus == eFireRollDiceStatus.RollingForFire) {

            Proceed(eFireGUIState.FireRollDamageMarkersSetup);

         } else if (FireRollDiceStatus == eFireRollDiceStatus.RollingForDamageMarkers) {

            Proceed(eFireGUIState.FireRollDamageMarkersSetup);

         }

      } else if (guiState == eFireGUIState.FireRollDamageMarkersSetup) {

         // Each pass through this step starts one damage-marker roll until the counter reaches the
         // number of damage dice rolls. Example with 2 rolls: the first call raises the counter to
         // 1 and rolls, the next call raises it to 2 and rolls, and the third call finds 2 < 2
         // false and goes to FireShowAnimation. Non-FIRE combat goes straight to
         // FireShowAnimation.
         if (parameters.combatType == eCombatType.FIRE && 
             DamageFireRollsProcessed < parameters.shootingAction.DamageMarkerDiceRolls.DiceRolls.Count) {

            DamageFireRollsProcessed++;

            FireRollDiceStatus = eFireRollDiceStatus.RollingForDamageMarkers;
            WinFireButtons.CombatResult_ShowDamageMarkers(true, parameters.Defender);

            Proceed(eFireGUIState.FireRollDamageMarkers);


         } else {

            Proceed(eFireGUIState.FireShowAnimation);

         }

      }


      // This is a separate if chain evaluated after the one above. Because each branch checks a
      // different guiState, only one branch in either chain runs per call.
      if (guiState == eFireGUIState.FireRollDamageMarkers) {

         if (parameters.combatType == eCombatType.FIRE) {

            // Shows ability badges for a perforating weapon and for positive waves on the
            // defender's current side. It then refreshes the tank shapes and launches the
            // damage-marker dice.
            if (parameters.Weapon.Perforating) {
               WinFireButtons.TankDamageAbilityShow(eAbilities.perforante);

            }

            if (parameters.Defender.unit.CurrentSide.PositiveWaves) {
               WinFireButtons.TankDamageAbilityShow(eAbilities.positivewaves);
            }


            WinFireButtons.CombatResult_UpdateTankShapes(parameters.Defender);   // show the new marker that have been taken (ex: if there is miss, take a gray cube)

            WinFireButtons.CombatResult_ShowDamageMarkers_PartII();

            WinDiceCamera.LaunchDamageMarkers(parameters.shootingAction.Shooter,
                                              parameters.shootingAction.target,
                                              eAbilities.normalfire,
                                              parameters.shootingAction);


         } else {

            Proceed(eFireGUIState.FireShowAnimation);

         }


      } else if (guiState == eFireGUIState.FireShowAnimation) {

         // The result is computed before the action is applied, and computed again afterwards from
         // the applied consequences.
         parameters.result = CheckCombatResult();





         if (parameters.combatType == eCombatType.FIRE) {


            // A partial action is applied with true when the attacking unit is not on its game
            // state's own side, and with false otherwise. Non-partial actions always pass false.
            if (parameters.shootingAction.IsPartial) {
               if (parameters.Attacker.unit.PlayerSide != parameters.Attacker.unit.GameState.OwnSide)
                  parameters.shootingAction.DoAction(true);
               else
                  parameters.shootingAction.DoAction(false);
            } else parameters.shootingAction.DoAction(false);



            parameters.result = CheckCombatResult();

            // Result messages are shown before switching to the combat animation state, which
            // receives the same parameters.
            winMessages.DisplayResultMessages_FIRE(parameters.result,
                                                   parameters.shootingAction,
                                                   parameters.Defender,
                                                   1);

            Parent.GoToState(Parent.S_BasicGameStateCombatAnimation, parameters);


         } else if (parameters.combatType == eCombatType.DESTRUCTION) {

            // Applies parameters.bda when it is set and parameters.wda otherwise.
            // CheckCombatResult uses the same order.
            if (parameters.bda != null) {
               parameters.bda.DoAction(false);
            } else {
               parameters.wda.DoAction(false);
            }

            parameters.result = CheckCombatResult();

            Parent.GoToState(Parent.S_BasicGameStateCombatAnimation, parameters);

         }

         // Resets the status so the next fire click starts with a hit roll.
         FireRollDiceStatus = eFireRollDiceStatus.RollingForFire;

      } else if (guiState == eFireGUIState.FireEndPhase && parameters.shootingAction != null) {

      }

   }



   /// <summary>
   /// A shorter flow than Proceed. It rolls to hit with normal fire only, and the reroll step jumps
   /// straight to the result. The action is always applied with false before messages are shown and
   /// the animation state takes over.
   /// </summary>
   public void Proceed_OLD(eFireGUIState guiState) {

      if (guiState == eFireGUIState.FireRollDice) {

         WinFireButtons.CombatResult_ShowDamageTarget(parameters.Defender);

         WinDiceCamera.LaunchFire(parameters.shootingAction.Shooter,
                                  parameters.shootingAction.target,
                                  eAbilities.normalfire,
                                  parameters.shootingAction);

      } else if (guiState == eFireGUIState.FireAskForReroll) {

         Proceed(eFireGUIState.FireShowAnimation);

      } else if (guiState == eFireGUIState.FireShowAnimation) {

         parameters.shootingAction.DoAction(false);

         parameters.result = CheckCombatResult();

         winMessages.DisplayResultMessages_FIRE(parameters.result,
                                                parameters.shootingAction,
                                                parameters.Defender,
                                                1);

         Parent.GoToState(Parent.S_BasicGameStateCombatAnimation, parameters);

      } else if (guiState == eFireGUIState.FireEndPhase) {





      }

   }





   /// <summary>
   /// Maps the applied action's consequences to an eCombatResult. For destruction it also writes
   /// DestructionHits and DestructionKill back into the parameters. Any combat type not handled
   /// here returns FAIL.
   /// </summary>
   private eCombatResult CheckCombatResult() {

      eCombatResult result = eCombatResult.FAIL;

      if (parameters.combatType == eCombatType.FIRE) {

         ShootingAction sa = parameters.shootingAction;
         result = eCombatResult.FAIL;

         // Only a hit reaches the unit-type checks below. A shot that misses, and is not
         // suppressive, stays FAIL.
         if (sa.IsSuppressiveFire) {
            // Suppressive fire does not hit, so it only checks the outcome
            if (sa.Consequence_Outcome > 0)
               result = eCombatResult.SUPPRESSIONMARKERS;
         } else if (sa.Consequence_Hit) {
            if (parameters.Defender.unit.UnitType == UnitType.INFANTRY) {
               // A hit infantry unit with no consequence target square counts as killed. With a
               // target square it counts as damaged.
               if (sa.Consequence_TargetSquare == null)
                  result = eCombatResult.KILL;

               else
                  result = eCombatResult.DAMAGE;
            } else if (parameters.Defender.unit.UnitType == UnitType.VEHICLE) {

               // Any hit on a vehicle is a kill.
               result = eCombatResult.KILL;
            } else {
               

               // For other unit types, the result is a kill when the target side is a wreck, and
               // damage markers otherwise.
               if(sa.Consequence_TargetSide.IsWreck) result = eCombatResult.KILL;
               else result = eCombatResult.DAMAGEMARKERS;

            }
         } else
            result = eCombatResult.FAIL;

      } else if (parameters.combatType == eCombatType.DESTRUCTION) {

         // Destroyed gives DESTRUCTION_KILL, more than zero hits gives DESTRUCTION_DAMAGE, and
         // otherwise the result stays FAIL with 0 hits. Example: 2 hits without destruction gives
         // DESTRUCTION_DAMAGE, DestructionHits 2, and DestructionKill false.
         if (parameters.bda != null) {
            if (parameters.bda.Consequence_Destroyed) {
               result = eCombatResult.DESTRUCTION_KILL;
               parameters.DestructionHits = parameters.bda.Consequence_Hits;
               parameters.DestructionKill = true;
            } else if (parameters.bda.Consequence_Hits > 0) {
               result = eCombatResult.DESTRUCTION_DAMAGE;
               parameters.DestructionHits = parameters.bda.Consequence_Hits;
               parameters.DestructionKill = false;
            } else {
               parameters.DestructionHits = 0;
               parameters.DestructionKill = false;
            }
         } else {
            if (parameters.wda.Consequence_Destroyed) {
               result = eCombatResult.DESTRUCTION_KILL;
               parameters.DestructionHits = parameters.wda.Consequence_Hits;
               parameters.DestructionKill = true;
            } else if (parameters.wda.Consequence_Hits > 0) {
               result = eCombatResult.DESTRUCTION_DAMAGE;
               parameters.DestructionHits = parameters.wda.Consequence_Hits;
               parameters.DestructionKill = false;
            } else {
               parameters.DestructionHits = 0;
               parameters.DestructionKill = false;
            }
         }

      }
      Debug.Log("***********************************");
      Debug.Log(result.ToString());
      Debug.Log("***********************************");
      return result;

   }


   public void StickyBombPlaced() {

      // Acts only when there is a bomb to place. When resolving a bomb, the call is ignored.
      if (parameters.stickyBombAction != null) {

         StartCoroutine(routine_PlaceStickyBomb());

      }
   }

   IEnumerator routine_PlaceStickyBomb() {

      yield return new WaitForSeconds(0.25f);

      // Applies the bomb, refreshes the defender's attached bombs for this attacker, closes the
      // box, and pops back to the previous state.
      parameters.stickyBombAction.DoAction(false);
      parameters.Defender.UpdateStickyBombs(parameters.Attacker);
      WinFireBox.Close();   // send back to normal Fire box gui


      Parent.PopState("0");

   }



   public void ButtonClicked() {


   }
}
