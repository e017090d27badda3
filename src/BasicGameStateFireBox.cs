/*
 * Runs one fire or destruction combat as a state of the game's state machine. OnEnter takes a
 * cWinFireButtonsParameter as user data, sets up the fire window for a destruction, sticky-bomb or
 * plain shot, and records how many veteran rerolls exist. It also draws the aiming arrow and LOS
 * penalties and highlights the target square. Proceed then moves the combat through its phases:
 * roll dice, offer a reroll, roll damage markers, then apply the action and pass the parameters to
 * the combat-animation state. Button, touch and reroll events choose the next phase, and
 * FireRollDiceStatus records whether the roll in progress is the hit roll or the damage-marker
 * roll.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

[Serializable]
public class BasicGameStateFireBox : FSMState
{
    private bool DragIsMap = false;
    private GameObject selected = null;
    private ShootingAction shootingAction;
    private vWinFireBox WinFireBox;
    private cWinFireButtonsParameter parameters;
    private vWinDiceCamera WinDiceCamera;
    private vWinFireButtons WinFireButtons;
    private vWinMessages winMessages;
    private vWinReroll WinReroll;
    /// <summary>
    /// Cleared at the start of OnEnter and set only after the aiming arrow and LOS penalties are
    /// drawn, so it is true only once OnEnter has reached that point.
    /// </summary>
    bool bSetupCompleted = false;
    /// <summary>
    /// Event_TouchDown compares this with FireShowAnimation to decide whether a touch advances to
    /// FireEndPhase.
    /// </summary>
    eFireGUIState FireGUIState;
    private bool isAI;

    /// <summary>
    /// Selects which roll a fire click or a reroll repeats. FireRollDice sets RollingForFire,
    /// FireRollDamageMarkersSetup switches it to RollingForDamageMarkers, and FireShowAnimation
    /// resets it to RollingForFire so the next combat starts at the hit roll.
    /// </summary>
    public eFireRollDiceStatus FireRollDiceStatus;

    /// <summary>
    /// Taken once in OnEnter from the attacker's veteran option. numOfVeteranUsedNow goes up by one
    /// for each roll made with a non-null reroll reason. For example, with 2 available and 1 used,
    /// canUseReroll is true and WinReroll is shown with 1 remaining.
    /// </summary>
    private int numOfVeteranAvailableAtStart;
    private int numOfVeteranUsedNow;

    public BasicGameStateFireBox()
        : base() {

    }

    public void OnEnterActions()
    {
        // nothing to do ...
    }

    public override void OnEnter()
    {
    }

    /// <summary>
    /// userData must be a cWinFireButtonsParameter, or the cast throws. A null userData casts to
    /// null, and reading isAI then throws a NullReferenceException.
    /// </summary>
    public override void OnEnter(object userData)
    {
        bSetupCompleted = false;
        parameters = (cWinFireButtonsParameter)userData;
        isAI = parameters.isAI;
        // The combat animation's exit returns the camera here (ZoomInAfterFire).
        Parent.CIM.cameraScript.scriptCamTest.SaveCameraPositionForFire();

        Debug.Log(string.Format("{0}: Entering With data", this));

        selected = null;

        Vector3 shooterPos = Vector3.zero, targetPos = Vector3.zero;

        MapSquare shooterSquare = null ;
        MapSquare targetSquare = null ;
        UnitType shooterType;
        UnitType targetType;
        cGameUnit targetUnit = null;

        WinReroll = (vWinReroll)Parent.CIM.NguiWindowsManager.GetWindow(vWinReroll.Name);
        WinFireBox = (vWinFireBox)Parent.CIM.NguiWindowsManager.GetWindow(vWinFireBox.Name);

        // Picks the window setup and the squares for the aiming arrow. Destruction takes both
        // squares from the destruction action and has no target unit. A sticky bomb uses the
        // units' own squares. Any other shot uses the shooting action's squares.
        if (parameters.combatType == eCombatType.DESTRUCTION)
        {
            WinFireBox.SetupFireDestruction(parameters.Attacker, parameters.bda, parameters.wda, false);
            shooterSquare = parameters.DestructionShooterSquare;
            targetSquare = parameters.DestructionTargetSquare;

            shooterType = parameters.Attacker.unit.UnitType;
            // A destruction target is a building or a wreck, not a cGameUnit. INFANTRY is only the
            // unit type passed when looking up the target square's world position.
            targetType = UnitType.INFANTRY;
            targetUnit = null;
        }
        else if (parameters.Weapon.IsStickyBomb == true)
        {
            WinFireBox.SetupFireSticky(parameters.Attacker, parameters.Defender, parameters.stickyBombAction, null, false, false);
            shooterSquare = parameters.Attacker.unit.Square;
            targetSquare = parameters.Defender.unit.Square;

            shooterType = parameters.Attacker.unit.UnitType;
            targetType = parameters.Defender.unit.UnitType;
            targetUnit = parameters.Defender;
        }
        else
        {
            WinFireBox.SetupFire(parameters.Attacker, parameters.Defender, parameters.shootingAction);
            shooterSquare = parameters.shootingAction.ShooterSquare;
            targetSquare = parameters.shootingAction.TargetSquare;

            shooterType = parameters.Attacker.unit.UnitType;
            targetType = parameters.Defender.unit.UnitType;
            targetUnit = parameters.Defender;
        }

        // Read once, when the state is entered; a null option means no rerolls for the whole
        // combat.
        RecruitmentOption veteranOption = parameters.Attacker.GetVeteranOption();
        this.numOfVeteranAvailableAtStart = (veteranOption == null) ? 0 : veteranOption.Count;
        this.numOfVeteranUsedNow = 0;

        // GetWorldPosition_Units takes the micro y coordinate before the micro x coordinate.
        shooterPos = Parent.CIM.game_world.GAME_Scenario.MapManager.GetWorldPosition_Units(shooterSquare.Position.Micro_y, shooterSquare.Position.Micro_x, shooterType);
        targetPos = Parent.CIM.game_world.GAME_Scenario.MapManager.GetWorldPosition_Units(targetSquare.Position.Micro_y, targetSquare.Position.Micro_x, targetType);
        Parent.CIM.EffectsManager.DrawMirinoAnimation(shooterPos, targetPos, eFireTargetResult.VALID, false, parameters.Attacker.ArmyDirection, eArrowType.Arrow, true);
        // targetUnit is null for destruction. OnExit hides both the arrows and these penalties.
        Parent.CIM.EffectsManager.DrawLOSPenalties(parameters.combatType, shooterSquare, targetSquare, parameters.Attacker, targetUnit, parameters.Weapon);

        bSetupCompleted = true;

        WinDiceCamera = (vWinDiceCamera)Parent.CIM.NguiWindowsManager.GetWindow(vWinDiceCamera.Name);
        WinDiceCamera.Setup();

        WinFireButtons = Parent.CIM.NguiWindowsManager.WinFireButtons;
        winMessages = (vWinMessages)Parent.CIM.NguiWindowsManager.GetWindow(vWinMessages.Name);

        // Existing destination highlights are hidden before the target square is marked.
        Parent.CIM.EffectsManager.Hide_HighlightDestinationAreas();

        // Requests one MAP_AREAOUTSIDE_RED effect and uses the first element. It is set to rotate
        // over the target square at 0.15 and punch-scaled by 3 on each axis for 2 seconds.
        GameObject effect = Parent.CIM.EffectsManager.GetEffects(1, eEffectTypes.MAP_AREAOUTSIDE_RED)[0];

        AnimateRotateObject animRotate = effect.GetComponent<AnimateRotateObject>();
        animRotate.Setup(targetSquare, Parent.CIM.game_world, 0.15f);

        iTween.PunchScale(effect, new Vector3(3.0f, 3.0f, 3.0f), 2.0f);
    }

    /// <summary>
    /// True while fewer rerolls have been used than were available at entry; with 0 available it is
    /// always false.
    /// </summary>
    bool canUseReroll()
    {
        if (this.numOfVeteranUsedNow < this.numOfVeteranAvailableAtStart)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public override void OnUpdate()
    {
    }

    /// <summary>
    /// Compares the popped state by its ToString text. Returning from BasicGameStateTackle does
    /// nothing; any other popped state runs OnEnterActions, whose body is empty.
    /// </summary>
    public override void OnEnterFromPop(FSMState state_pushed)
    {
        Debug.Log(string.Format("{0}: Entering", this));
        string popState = state_pushed.ToString();
        if (popState == "BasicGameStateTackle")
        {
            // nothing to do
        }
        else
        {
            OnEnterActions();
        }
    }

    /// <summary>
    /// Removes the arrows and LOS penalties drawn in OnEnter.
    /// </summary>
    public override void OnExit()
    {
        Parent.CIM.EffectsManager.HideArrows();
        Parent.CIM.EffectsManager.HideLosPenalties();
        Settings.DebugLog(string.Format("{0}: Exiting for {1}", this, Parent.NextState));
    }

    public override void Event_SimpleTap(System.Collections.Hashtable obj3D, System.Collections.Hashtable obj2D, Gesture g)
    {
    }

    public override void Event_TouchStart(System.Collections.Hashtable obj3D, System.Collections.Hashtable obj2D, Gesture g)
    {
    }

    /// <summary>
    /// A touch during the animation phase jumps to FireEndPhase, whose branch in Proceed is empty.
    /// </summary>
    public override void Event_TouchDown(System.Collections.Hashtable obj3D, System.Collections.Hashtable obj2D, Gesture g)
    {
        if (FireGUIState == eFireGUIState.FireShowAnimation)
        {
            Proceed(eFireGUIState.FireEndPhase);
        }
    }

    public override void Event_TouchUp(System.Collections.Hashtable obj3D, System.Collections.Hashtable obj2D, Gesture g)
    {
    }

    public override void Event_DragStart(System.Collections.Hashtable obj3D, System.Collections.Hashtable obj2D, Gesture g)
    {
    }

    public override void Event_Drag(System.Collections.Hashtable obj3D, System.Collections.Hashtable obj2D, Gesture g)
    {
    }

    public override void Event_DragEnd(System.Collections.Hashtable obj3D, System.Collections.Hashtable obj2D, Gesture g)
    {
    }

    public override void Event_SwipeStart2Fingers(System.Collections.Hashtable obj3D, System.Collections.Hashtable obj2D, Gesture g)
    {
    }

    public override void Event_Swipe2Fingers(System.Collections.Hashtable obj3D, System.Collections.Hashtable obj2D, Gesture g)
    {
    }

    public override void Event_SwipeEnd2Fingers(System.Collections.Hashtable obj3D, System.Collections.Hashtable obj2D, Gesture g)
    {
    }

    public override void Event_Cancel2Fingers(System.Collections.Hashtable obj3D, System.Collections.Hashtable obj2D, Gesture g)
    {
    }

    public override void ButtonClicked(GameObject button)
    {
    }

    /// <summary>
    /// When fire is true, repeats the current kind of roll without a reroll reason: the hit roll if
    /// RollingForFire, otherwise the damage-marker roll. When fire is false, closes the window and
    /// returns to the active state with the same unit reselected, without rolling.
    /// </summary>
    public void ButtonFireActionClicked(ShootingAction sa, bool fire)
    {
        shootingAction = sa;
        if (fire)
        {
            if (FireRollDiceStatus == eFireRollDiceStatus.RollingForFire)
            {
                Proceed(eFireGUIState.FireRollDice);
            }
            else
            {
                Proceed(eFireGUIState.FireRollDamageMarkers);
            }
        }
        else
        {
            WinFireBox.Close();

            Parent.GoToState(Parent.S_BasicGameStateActive, eStateActive_EnterAction.RESELECT_SAMEUNIT);
        }
    }

    /// <summary>
    /// Acts only when the parameters carry a sticky-bomb action. After a 0.25 second wait, the
    /// coroutine registers the action, updates the defender's sticky bombs, closes the window and
    /// returns to the active state.
    /// </summary>
    public void StickyBombPlaced()
    {
        if (parameters.stickyBombAction != null)
        {
            StartCoroutine(routine_PlaceStickyBomb());
        }
    }

    private System.Collections.IEnumerator routine_PlaceStickyBomb()
    {
        yield return new WaitForSeconds(0.25f);

        parameters.stickyBombAction.DoAction(mustRegister: true);
        parameters.Defender.UpdateStickyBombs(parameters.Attacker);
        this.WinFireBox.Close();

        this.Parent.GoToState(Parent.S_BasicGameStateActive, eStateActive_EnterAction.RESELECT_SAMEUNIT);
    }

    /// <summary>
    /// A null option means no reroll is taken, so the combat moves on to damage-marker setup. A
    /// non-null option repeats the roll in progress with that option as the reason, and Proceed
    /// counts it as one used veteran. Any other status does nothing.
    /// </summary>
    public override void Event_Reroll(RecruitmentOption ro)
    {
        if (ro == null)
        {
            this.Proceed(eFireGUIState.FireRollDamageMarkersSetup);
        }
        else
        {
            if (FireRollDiceStatus == eFireRollDiceStatus.RollingForFire)
            {
                Proceed(eFireGUIState.FireRollDice, ro);
            }
            else if (FireRollDiceStatus == eFireRollDiceStatus.RollingForDamageMarkers)
            {
                Proceed(eFireGUIState.FireRollDamageMarkers, ro);
            }
        }
    }

    /// <summary>
    /// Each call runs the body of one phase. Several phases call Proceed again for the next phase,
    /// so one call can run all the way from marker setup to the animation handoff. reasonForReroll
    /// is non-null only for a veteran reroll.
    /// </summary>
    public void Proceed(eFireGUIState guiState, RecruitmentOption reasonForReroll = null)
    {
        #region PHASE - ROLL DICE
        if (guiState == eFireGUIState.FireRollDice)
        {
            FireRollDiceStatus = eFireRollDiceStatus.RollingForFire;

            // For FIRE, rolls the shooting dice and launches the sniper or normal dice camera. For
            // DESTRUCTION, rolls the building dice, with suppression dice when required, or else
            // the wreck dice. Any other combat type only has its status set.
            if (parameters.combatType == eCombatType.FIRE)
            {
                parameters.shootingAction.RollDice(reasonForReroll);
                WinFireButtons.CombatResult_ShowDamageTarget(parameters.Defender);
                if (parameters.Weapon.WeaponType == eWeaponType.SniperRifle)
                {
                    WinDiceCamera.LaunchSniper(parameters.shootingAction.Shooter, parameters.shootingAction.target, parameters.shootingAction);
                    WinFireButtons.CombatResult_ShowSniperResult(true);
                }
                else
                {
                    WinDiceCamera.LaunchFire(parameters.shootingAction.Shooter, parameters.shootingAction.target, eAbilities.normalfire, parameters.shootingAction);
                }

                if (reasonForReroll != null)
                {
                    numOfVeteranUsedNow++;
                }
            }
            else if (parameters.combatType == eCombatType.DESTRUCTION)
            {
                if (parameters.bda != null)
                {
                    parameters.bda.RollDestructionDice(reasonForReroll);
                    if (parameters.bda.MustRollSuppressionDice == true)
                    {
                        // The suppression roll always gets a null reason, so a veteran reroll
                        // never passes to it.
                        parameters.bda.RollSuppressionDice(null);
                    }
                }
                else if (parameters.wda != null)
                {
                    parameters.wda.RollDice(reasonForReroll);
                }

                WinFireButtons.DestructionResult_ShowDamageTarget(parameters.TargetWreckUnit, parameters.TargetBuilding);
                WinDiceCamera.LaunchDestruction(parameters.Attacker.unit, parameters.bda, parameters.wda);

                if (reasonForReroll != null)
                {
                    numOfVeteranUsedNow++;
                }
            }
        }
        #endregion
        #region PHASE - ASK REROLL
        else if (guiState == eFireGUIState.FireAskForReroll)
        {
            // Reroll con veterano ?? 
            if (this.FireRollDiceStatus == eFireRollDiceStatus.RollingForFire)
            {
                // A hit roll is offered a reroll only for FIRE, with a veteran left, and when the
                // best die of the last attacker roll is below MinRollRequired. For example, with
                // MinRollRequired 4, best 3 and one veteran left, the reroll window opens.
                // Destruction and every other case go straight to damage-marker setup.
                if (parameters.combatType == eCombatType.FIRE &&
                    this.canUseReroll() &&
                    parameters.shootingAction.AttackerDiceRolls.LastDiceRoll.Best < parameters.shootingAction.MinRollRequired)
                {
                    WinReroll.Show(parameters.Attacker.GetVeteranOption(), this, this.numOfVeteranAvailableAtStart - this.numOfVeteranUsedNow);
                }
                else if (parameters.combatType == eCombatType.DESTRUCTION)
                {
                    //if we don't have reroll we proceed with giving the damages.
                    this.Proceed(eFireGUIState.FireRollDamageMarkersSetup);
                }
                else
                {
                    this.Proceed(eFireGUIState.FireRollDamageMarkersSetup);
                }
            }
            else if (this.FireRollDiceStatus == eFireRollDiceStatus.RollingForDamageMarkers)
            {
                // The result is worked out first, so a reroll of the damage markers is offered
                // only while a veteran remains and the shot has not already killed.
                parameters.result = CheckCombatResult();
                if (this.canUseReroll() && parameters.result != eCombatResult.KILL )
                {
                    WinReroll.Show(parameters.Attacker.GetVeteranOption(), this, this.numOfVeteranAvailableAtStart - this.numOfVeteranUsedNow);
                }
                else
                {
                    this.Proceed(eFireGUIState.FireRollDamageMarkersSetup);
                }
            }  
        }
        #endregion
        #region DAMAGE TANKS DICE
        else if (guiState == eFireGUIState.FireRollDamageMarkersSetup)
        {
            // Damage-marker dice are rolled only for FIRE when the shooting action needs them. The
            // status switch makes later fire clicks and rerolls repeat this roll. Otherwise the
            // combat goes straight to the animation phase.
            if (parameters.combatType == eCombatType.FIRE && parameters.shootingAction.MustRollDamageMarkerDice == true)
            {
                FireRollDiceStatus = eFireRollDiceStatus.RollingForDamageMarkers;
                WinFireButtons.CombatResult_ShowDamageMarkers(true, parameters.Defender);
                Proceed(eFireGUIState.FireRollDamageMarkers);
            }
            else
            {
                Proceed(eFireGUIState.FireShowAnimation);
            }
        }

        // Starts a new if chain. Each branch still tests guiState, so only one phase body matches
        // per call, while nested Proceed calls run inside the earlier branches.
        if (guiState == eFireGUIState.FireRollDamageMarkers)
        {
            if (parameters.combatType == eCombatType.FIRE)
            {
                // update defender dice shape (in case of being a tank)
                WinFireButtons.CombatResult_UpdateTankShapes(parameters.Defender);
                // The roll uses the reroll reason when given. After it, ability badges are shown
                // for a perforating weapon and for a defender whose current side has
                // PositiveWaves.
                parameters.shootingAction.RollDamageMarkerDice(reasonForReroll);
                WinFireButtons.CombatResult_ShowDamageMarkers_PartII();

                if (parameters.Weapon.Perforating == true)
                {
                    WinFireButtons.TankDamageAbilityShow(eAbilities.perforante);
                }

                if (parameters.Defender.unit.CurrentSide.PositiveWaves)
                {
                    WinFireButtons.TankDamageAbilityShow(eAbilities.positivewaves);
                }

                WinDiceCamera.LaunchDamageMarkers(parameters.shootingAction.Shooter, parameters.shootingAction.target, eAbilities.normalfire, parameters.shootingAction);

                if (reasonForReroll != null)
                {
                    numOfVeteranUsedNow++;
                }
            }
            else
            {
                // Combats other than FIRE have no damage markers and go directly to the animation
                // phase.
                Proceed(eFireGUIState.FireShowAnimation);
            }
        }
        else if (guiState == eFireGUIState.FireShowAnimation) // used in the STATECOMBATENDED to resume after the camera depossess
        {
            // The result is worked out again after DoAction, and that later value is what the
            // messages and the animation state receive.
            parameters.result = CheckCombatResult();

            if (parameters.combatType == eCombatType.FIRE)
            {
                parameters.shootingAction.DoAction(mustRegister: true);
                parameters.result = CheckCombatResult();
                winMessages.DisplayResultMessages_FIRE(parameters.result, parameters.shootingAction, parameters.Defender, 1);
                // The same parameter object goes to the combat-animation state as its user data,
                // carrying the result.
                Parent.GoToState(Parent.S_BasicGameStateCombatAnimation, parameters);
            }
            else if (parameters.combatType == eCombatType.DESTRUCTION)
            {
                if (parameters.bda != null)
                {
                    parameters.bda.DoAction(mustRegister: true);
                }
                else
                {
                    parameters.wda.DoAction(mustRegister: true);
                }

                parameters.result = CheckCombatResult();
                Parent.GoToState(Parent.S_BasicGameStateCombatAnimation, parameters);
            }

            // Runs after GoToState returns, so it resets the roll status for the next combat.
            FireRollDiceStatus = eFireRollDiceStatus.RollingForFire;
        }
        else if (guiState == eFireGUIState.FireEndPhase)
        {
        }
        #endregion
    }

    /// <summary>
    /// For FIRE, suppressive fire gives SUPPRESSIONMARKERS when Consequence_Outcome is above 0. A
    /// hit on infantry gives KILL when Consequence_TargetSquare is null and DAMAGE otherwise. A hit
    /// on a vehicle gives KILL. A hit on any other type gives KILL if the target side is a wreck
    /// and DAMAGEMARKERS otherwise. A miss gives FAIL. For DESTRUCTION, DestructionHits and
    /// DestructionKill on the parameters are also written. Any other combat type gives FAIL.
    /// </summary>
    private eCombatResult CheckCombatResult()
    {
        eCombatResult result = eCombatResult.FAIL;

        if (parameters.combatType == eCombatType.FIRE)
        {
            ShootingAction sa = parameters.shootingAction;

            result = eCombatResult.FAIL;

            if (sa.IsSuppressiveFire == true)
            {
                if (sa.Consequence_Outcome > 0)
                {
                    result = eCombatResult.SUPPRESSIONMARKERS;
                }
            }
            // damage
            else if (sa.Consequence_Hit == true)
            {
                if (parameters.Defender.unit.UnitType == UnitType.INFANTRY)
                {
                    if (sa.Consequence_TargetSquare == null)
                    {
                        result = eCombatResult.KILL;
                    }
                    else
                    {
                        result = eCombatResult.DAMAGE;
                    }
                }
                else if (parameters.Defender.unit.UnitType == UnitType.VEHICLE)
                {
                    result = eCombatResult.KILL;
                }
                else
                {
                    if (sa.Consequence_TargetSide.IsWreck == true)
                    {
                        result = eCombatResult.KILL;
                    }
                    else
                    {
                        result = eCombatResult.DAMAGEMARKERS;
                    }
                }
            }
            else
            {
                result = eCombatResult.FAIL;
            }
        }
        else if (parameters.combatType == eCombatType.DESTRUCTION)
        {
            // Example: a building action with 2 hits and not destroyed gives DESTRUCTION_DAMAGE,
            // DestructionHits 2 and DestructionKill false. 0 hits leaves FAIL with DestructionHits
            // 0.
            if (parameters.bda != null)
            {
                if (parameters.bda.Consequence_Destroyed == true)
                {
                    result = eCombatResult.DESTRUCTION_KILL;
                    parameters.DestructionHits = parameters.bda.Consequence_Hits;
                    parameters.DestructionKill = true;
                }
                else if (parameters.bda.Consequence_Hits > 0)
                {
                    result = eCombatResult.DESTRUCTION_DAMAGE;
                    parameters.DestructionHits = parameters.bda.Consequence_Hits;
                    parameters.DestructionKill = false;
                }
                else
                {
                    parameters.DestructionHits = 0;
                    parameters.DestructionKill = false;
                }
            }
            else
            {
                if (parameters.wda.Consequence_Destroyed == true)
                {
                    result = eCombatResult.DESTRUCTION_KILL;
                    parameters.DestructionHits = parameters.wda.Consequence_Hits;
                    parameters.DestructionKill = true;
                }
                else if (parameters.wda.Consequence_Hits > 0)
                {
                    result = eCombatResult.DESTRUCTION_DAMAGE;
                    parameters.DestructionHits = parameters.wda.Consequence_Hits;
                    parameters.DestructionKill = false;
                }
                else
                {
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

    public void ButtonClicked()
    {
    }
}

/// <summary>
/// Carries one combat's inputs into the fire state and its result onward to the animation state.
/// Each constructor fixes combatType: the area constructor sets BLAST, the shooting and sticky-bomb
/// constructors set FIRE, and the destruction constructor sets DESTRUCTION.
/// </summary>
public class cWinFireButtonsParameter
{
    public cGameUnit Attacker;
    public cGameUnit Defender;

    public ShootingAction shootingAction;
    public StickyBombAction stickyBombAction;
    public AssaultAction assaultAction;
    public AreaShootingAction areaShootingAction;

    /// <summary>
    /// Written by the fire state's CheckCombatResult before it hands off to the animation state.
    /// </summary>
    public eCombatResult result;
    public bool isAI;

    public eCombatType combatType;
    public UnitWeapon Weapon;
    public BuildingDestructionAction bda;
    public WreckDestructionAction wda;
    public int DestructionHits;
    public bool DestructionKill;
    public int UsedRerollsCount;

    public cWinFireButtonsParameter(cGameUnit att, cGameUnit def, AreaShootingAction _asa, ShootingAction currentShoot, bool _isAI)
    {
        this.Attacker = att;
        this.Defender = def;
        this.shootingAction = currentShoot;
        this.areaShootingAction = _asa;
        this.isAI = _isAI;
        // _asa must be non-null, because the weapon is read from it.
        this.Weapon = _asa.Weapon;
        this.combatType = eCombatType.BLAST;
        this.UsedRerollsCount = 0;
    }

    public cWinFireButtonsParameter(cGameUnit att, cGameUnit def, ShootingAction sa, bool _isAI)
    {
        this.Attacker = att;
        this.Defender = def;
        this.shootingAction = sa;
        this.areaShootingAction = null;
        this.isAI = _isAI;
        this.Weapon = sa.Weapon;
        this.combatType = eCombatType.FIRE;
    }

    /// <summary>
    /// Sets FIRE with no shooting action. The fire state sends this case to the sticky-bomb setup
    /// through Weapon.IsStickyBomb, not through combatType.
    /// </summary>
    public cWinFireButtonsParameter(cGameUnit att, cGameUnit def, StickyBombAction sba, bool _isAI)
    {
        this.Attacker = att;
        this.Defender = def;
        this.stickyBombAction = sba;
        this.shootingAction = null;
        this.areaShootingAction = null;
        this.isAI = _isAI;
        this.Weapon = sba.Weapon;
        this.combatType = eCombatType.FIRE;
    }

    /// <summary>
    /// Leaves Defender unset. The weapon comes from _bda when given, otherwise from _wda, so at
    /// least one of them must be non-null.
    /// </summary>
    public cWinFireButtonsParameter(cGameUnit att, BuildingDestructionAction _bda, WreckDestructionAction _wda, bool _isAI)
    {
        this.Attacker = att;
        this.bda = _bda;
        this.wda = _wda;
        this.isAI = _isAI;
        if (this.bda != null)
        {
            this.Weapon = this.bda.Weapon;
        }
        else
        {
            this.Weapon = this.wda.Weapon;
        }
        this.combatType = eCombatType.DESTRUCTION;
    }

    /// <summary>
    /// Reads the weapon type from the action that matches combatType, falling back to Rifles for
    /// any other combat type.
    /// </summary>
    public eWeaponType WeaponType
    {
        get
        {
            if (this.combatType == eCombatType.FIRE)
            {
                return this.shootingAction.Weapon.WeaponType;
            }
            else if (this.combatType == eCombatType.BLAST)
            {
                return this.areaShootingAction.Weapon.WeaponType;
            }
            else if (this.combatType == eCombatType.DESTRUCTION)
            {
                if (this.bda != null)
                {
                    return this.bda.Weapon.WeaponType;
                }
                else
                {
                    return this.wda.Weapon.WeaponType;
                }
            }
            return eWeaponType.Rifles;
        }
    }

    /// <summary>
    /// Looks up the wreck target's unit through the global scenario, passing false. It returns null
    /// when there is no wreck action.
    /// </summary>
    public cGameUnit TargetWreckUnit
    {
        get
        {
            if (this.wda != null)
            {
                return Settings.GAMEWORLD.GAME_Scenario.GetUnitByUnitInBothArmies(this.wda.target, false);
            }
            else return null;
        }
    }

    /// <summary>
    /// Looks up the building target through the global scenario, or returns null when there is no
    /// building action.
    /// </summary>
    public cGameBuilding TargetBuilding
    {
        get
        {
            if (this.bda != null)
            {
                return Settings.GAMEWORLD.GAME_Scenario.GetBuilding(this.bda.Target);
            }
            else return null;
        }
    }

    /// <summary>
    /// Null outside DESTRUCTION. The building action takes precedence over the wreck action,
    /// matching the order the constructor uses for the weapon.
    /// </summary>
    public MapSquare DestructionShooterSquare
    {
        get
        {
            if (this.combatType == eCombatType.DESTRUCTION)
            {
                if (this.bda != null)
                {
                    return this.bda.ShooterSquare;
                }
                else return this.wda.ShooterSquare;
            }
            else return null;
        }
    }

    /// <summary>
    /// Uses the same precedence as DestructionShooterSquare. OnEnter reads both squares to place
    /// the aiming arrow and the target highlight.
    /// </summary>
    public MapSquare DestructionTargetSquare
    {
        get
        {
            if (this.combatType == eCombatType.DESTRUCTION)
            {
                if (this.bda != null)
                {
                    return this.bda.TargetSquare;
                }
                else return this.wda.TargetSquare;
            }
            else return null;
        }
    }
}
