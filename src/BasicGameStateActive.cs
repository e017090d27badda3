/*
 * Runs the player's turn in the active state of a finite-state machine. It tracks the selected
 * own-army unit, its chosen weapon and fire ability, and caches the lists of combat actions that
 * weapon allows (assaults, shots at units, buildings, wrecks, areas and sticky bombs). On entry it
 * rebuilds the set of units that may act in the current activation or supply phase, selects the
 * first one and reports whether the phase's work is finished. Touch, drag and update events then
 * select units, scroll the camera or hand off to drag and aiming states, passing the cached lists
 * along. SelectWeapon must run only after `selected` is set, because it refills those shared lists
 * and the highlights from the selected unit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[System.Serializable]
public class BasicGameStateActive : FSMState
{

	/// <summary>
	/// GameObject of the selected unit; null means no selection. selectedGameUnit reads the
	/// cGameUnit component from it on each access.
	/// </summary>
	private GameObject selected = null;
	/// <summary>
	/// Weapon that the cached action lists below are computed for. DeselectUnit sets it to null
	/// until SelectWeapon runs again.
	/// </summary>
	private UnitWeapon selectedWeapon = null;
	private eAbilities selectedWeaponAbility = eAbilities.normalfire;
	/// <summary>
	/// These lists are overwritten by both Highlight_AllActionsAreas and
	/// numCurrentAvailableCombats. Event_TouchDown and ShowFireArrow pass the building, wreck and
	/// sticky lists to the aiming states, so those lists must belong to the unit and weapon being
	/// aimed.
	/// </summary>
	private List<AssaultAction> assaults;
	private List<ShootingAction> currentShoots;
	private List<BuildingDestructionAction> currentBuildingShoots;
	private List<WreckDestructionAction> currentWreckShoots;
	private List<AreaShootingAction> currentAreaShoots;
	private List<StickyBombAction> currentStickyShoots;
	vWinMessageWait WinMessageWait;
	vWinMessages WinMessages;
	/// <summary>
	/// Units allowed to act in the current phase, in the order of OwnArmy.Units.
	/// PHASES_SetupForCurrentPhase clears and rebuilds it.
	/// </summary>
	private List<cGameUnit> lstActiveUnits = new List<cGameUnit>();
	
	#region [Properties]
	
	/// <summary>
	/// Fetches the component on each access, so it returns null whenever nothing is selected.
	/// </summary>
	private cGameUnit selectedGameUnit {
		get 
		{
			if (selected != null)
			{
				return selected.GetComponent<cGameUnit> ();
			}
			return null;
		}
	}

	private vWinFireButtons WinFireButtons {
		get 
		{
			return (vWinFireButtons)Parent.CIM.NguiWindowsManager.GetWindow(vWinFireButtons.Name);
		}
	}

	private GameState gs {
		get 
		{
			return Parent.CIM.game_world.GAME_Model.gameState;
		}
	}

	private cSelectableObject DraggingObject {
		get 
		{
			return Parent.CIM.DraggingObject;
		}
		set 
		{
			Parent.CIM.DraggingObject = value;
		}
	}
	
	#endregion
	
	#region [States]
	
	public void OnEnterActions ()
	{

	}

	/// <summary>
	/// Edge scrolling: each of the four strips set up by MAP_SCROLL_SETUP drags the camera while
	/// the mouse is inside it. The gesture argument is not read, which is why OnUpdate can pass
	/// null. The checks are independent, so a corner lies in two strips and drags both ways in one
	/// frame. Input.mousePosition has its origin at the bottom-left, so rTop, starting at y 0, is
	/// really the bottom edge and drags toward Bottom.
	/// </summary>
	public void MAP_SCROLL (Gesture g) {
		if(rLeft.Contains(Input.mousePosition)) {
			Parent.CIM.DragCamera(eCameraDragDirections.Left);
		}
		
		if (rTop.Contains (Input.mousePosition)) {
			Parent.CIM.DragCamera (eCameraDragDirections.Bottom);
		}
		
		if(rRight.Contains(Input.mousePosition)) {
			Parent.CIM.DragCamera(eCameraDragDirections.Right);
		}
		
		if(rBottom.Contains(Input.mousePosition)) {
			Parent.CIM.DragCamera(eCameraDragDirections.Top);
		}
	}

	/// <summary>
	/// Must run before MAP_SCROLL, and both OnEnter overloads call it last so the strips match the
	/// current screen size. The strips are 1/60 of the width and 1/50 of the height, using integer
	/// division. Example: on 1920x1080, the side strips are 1920/60 = 32 px wide and the top and
	/// bottom strips are 1080/50 = 21 px tall.
	/// </summary>
	public void MAP_SCROLL_SETUP() {
		rLeft = new Rect (0, 0, Screen.width/60, Screen.height); // x,y, width, height
		rTop = new Rect(0, 0, Screen.width, Screen.height/50);
		rRight = new Rect(Screen.width - Screen.width/60, 0, Screen.width, Screen.height);
		rBottom = new Rect(0, Screen.height - Screen.height/50, Screen.width, Screen.height);
	}

	/// <summary>
	/// Special actions to handle PHASES : acivation, supply
	/// </summary>
	#region [PHASES]
	private bool PHASES_CheckJobDone()
	{
		// Rebuilds lstActiveUnits first, so the answer reflects the current phase and activation
		// count. The result is true when the player has nothing left to do in the phase: in
		// activation only the first listed unit is judged, and in supply every listed unit must
		// have moved.
		PHASES_SetupForCurrentPhase ();
		
		bool allDone = false;
		if (gs.Phase == Phase.ACTIVATION)
		{
			// With an empty list there is no unit to wait for, so the phase counts as done.
			cGameUnit unit = (lstActiveUnits == null || lstActiveUnits.Count == 0) ? null : lstActiveUnits[0];
			
			if(unit == null)
				return true;
			
			int totalAttackActions = 0;
			if (unit.isInPlay) {
				// With no weapon chosen, it selects the unit. This also chooses its best weapon
				// and fills the cached lists.
				if(selectedWeapon == null)
					SelectUnit(unit.gameObject);
				
				// The count uses this unit's own weapon. When another unit is selected, its weapon,
				// ability and cached action lists are put back afterwards. Otherwise this also
				// overwrites the cached action lists used by highlighting and the aim states.
				if (selected != null && selectedGameUnit != unit) {
					GameObject keptSelected = selected;
					UnitWeapon keptWeapon = selectedWeapon;
					eAbilities keptAbility = selectedWeaponAbility;
					selected = unit.gameObject;
					SelectFirstBestWeapon(unit);
					totalAttackActions = numCurrentAvailableCombats (unit);
					selected = keptSelected;
					SelectWeapon(keptWeapon, keptAbility);
				} else
					totalAttackActions = numCurrentAvailableCombats (unit);
				bool unitHasMoved = unit.unit.HasMoved;
				int movements = unit.unit.AvailableMovements;
				
				bool canMove = (movements > 0) ? true : false;
				bool unitHasFired = false;
				foreach (UnitWeapon uw in unit.unit.UsableWeapons) {
					if (uw.HasFired == true) {
						unitHasFired = true;
					}
				}
				// Permanent weapons are the non-consumable ones plus consumables marked permanent.
				// A tank counts as spent only when every one of these has fired. Example: a fired
				// cannon and an unfired machine gun leave totalWeaponHasFired false.
				List<UnitWeapon> permanentWeapons = new List<UnitWeapon>();
				foreach (UnitWeapon uw in unit.unit.UsableWeapons) {
					if (!uw.IsConsumable || (uw.IsConsumable && uw.IsPermanentWeapon))
						permanentWeapons.Add(uw);
				}
				
				bool totalWeaponHasFired = true;
				foreach (UnitWeapon uw in permanentWeapons) {
					if (uw.HasFired != true)
						totalWeaponHasFired = false;
				}
				
				bool gunnersMoved = false;
				foreach (UnitWeapon uw in unit.unit.UsableWeapons) {
					if (uw.FireOnMove == null && uw.HasFired == true) {
						gunnersMoved = true;
					}
				}
				
				// True when any weapon with a FireOnMove value has not fired yet, meaning a moved
				// unit still has something it could fire.
				bool mgunMoved = false;
				foreach (UnitWeapon uw in unit.unit.UsableWeapons) {
					if (uw.FireOnMove != null && uw.HasFired == false) {
						mgunMoved = true;
					}
				}
				
				// Any available attack keeps the unit busy. Otherwise: no movement left means
				// done; a tank is done when all its permanent weapons have fired; any other unit
				// is done when it has moved and has no unfired fire-on-move weapon. Example:
				// infantry that moved, has 2 movements left, 0 attacks and no FireOnMove weapon is
				// done.
				if (!canMove && totalAttackActions == 0)
					allDone = true;
				else if (totalAttackActions == 0) {
					if (unit.unit.UnitType == UnitType.TANK && totalWeaponHasFired) {
						allDone = true;
					} else if (unit.unit.UnitType != UnitType.TANK) {
						if (canMove == false) {
							allDone = true;
						} else if (unitHasMoved && canMove && mgunMoved == false) {
							// traveling, cannon no more available
							allDone = true;
						}
					}
					
				}
			} else {
				// destroied
				allDone = true;
			}
		}
		else if (gs.Phase == Phase.SUPPLY)
		{
			// Counts are kept in fields. The phase is done only when no listed unit still has
			// HasMoved false.
			supplyphase_totunits = lstActiveUnits.Count;
			supplyphase_unitsleft = 0;
			foreach(cGameUnit unit in lstActiveUnits) 
			{
				if(!unit.unit.HasMoved)
					supplyphase_unitsleft++;
			}
			
			if (supplyphase_unitsleft > 0)
				allDone = false;
			else
				allDone = true;
		}
		return allDone;
	}
	
	/// <summary>
	/// Number of units the last setup put into lstActiveUnits.
	/// </summary>
	public int iTotalUnitsActivable = 0;
	
	int supplyphase_totunits;
	int supplyphase_unitsleft;
	
	/// <summary>
	/// Clears lstActiveUnits and refills it, setting canBeActivatedAtThisTime on each own unit. In
	/// any other phase the list stays empty and the flags are left as they were.
	/// </summary>
	private void PHASES_SetupForCurrentPhase()
	{
		lstActiveUnits.Clear ();
		if (gs.Phase == Phase.ACTIVATION)
		{
			iTotalUnitsActivable = 0;
			int activationOrder = gs.ActivationCount;
			foreach (cGameUnit unit in Parent.CIM.game_world.OwnArmy.Units) 
			{
				// A unit qualifies when it is in play and its Order equals ActivationCount, or
				// when it is in play, not yet activated and its current side is Autonomous. So
				// several units can share one activation step.
				if((unit.isInPlay && unit.unit.Order == activationOrder) || (unit.isInPlay && !unit.unit.IsActivated && unit.unit.CurrentSide.Autonomous)) 
				{
					unit.DisplayUnitIsActivableThisTurn();
					lstActiveUnits.Add(unit);
					iTotalUnitsActivable++;
					unit.canBeActivatedAtThisTime = true;
				} 
				else 
				{
					unit.canBeActivatedAtThisTime = false;
				}
			}
		}
		else if (gs.Phase == Phase.SUPPLY)
		{
			iTotalUnitsActivable = 0;
			foreach (cGameUnit unit in Parent.CIM.game_world.OwnArmy.Units) 
			{
				// In supply, every in-play unit not yet activated qualifies, and each one is given
				// a supply order before being shown as activable.
				if (unit.isInPlay && !unit.unit.IsActivated) 
				{
					unit.AssignSupplyOrder();
					unit.DisplayUnitIsActivableThisTurn();
					lstActiveUnits.Add(unit);
					unit.canBeActivatedAtThisTime = true;
					iTotalUnitsActivable++;
				}
				else 
				{
					unit.canBeActivatedAtThisTime = false;
				}
			}
		}
	}

	/// <summary>
	/// Centres the camera on the first unfrozen active unit and selects it. If all are frozen,
	/// startIdx stays 0 and the first unit is used; with an empty list nothing happens.
	/// </summary>
	private void PHASES_MoveToFirstActiveUnit()
	{
		if (lstActiveUnits.Count > 0) 
		{
			int startIdx = 0;
				for(int x=0; x < lstActiveUnits.Count; x++) {
					if(lstActiveUnits[x].unit.IsFrozen == false) {
						startIdx = x;
						break;
					}
				}
			
			lstActiveUnits[startIdx].MoveCameraHere();
			SelectUnit(lstActiveUnits[startIdx].gameObject);
		}
	}


	/// <summary>
	/// Membership test by reference in lstActiveUnits; a null unit is never found.
	/// </summary>
	private bool PHASE_UnitCanBeActivated(cGameUnit unit)
	{
		foreach (cGameUnit u in lstActiveUnits) 
		{
			if (u == unit) 
			{
				return true;
			}
		}
		return false;
	}
	#endregion

	#region EVENTS
	
	public override void Event_DoubleTap(Hashtable obj3D, Hashtable obj2D, Gesture g) {
		ShowContextInfo(this.Parent, obj3D, obj2D, g);
	}

	
		public override void OnEnter ()
	{
		// The message windows are looked up only here. OnEnter(object) and
		// routine_ManageNotActiveUnit rely on this overload having run first.
		WinMessageWait = (vWinMessageWait)Parent.CIM.NguiWindowsManager.GetWindow(vWinMessageWait.Name);

		Settings.GAMEWORLD.CIM.NguiWindowsManager.WinPhase.ShowTitle();

		WinMessages = (vWinMessages)Parent.CIM.NguiWindowsManager.GetWindow(vWinMessages.Name);
		UnityEngine.Debug.Log(string.Format("{0}: Entering", this));
		selected = null;
		selected = null;
		
		baseSetup ();

		// The list must be rebuilt before selecting the first active unit, since that step reads
		// it. This also leaves a selection and cached lists in place before DisplayJobDone
		// evaluates the phase.
		PHASES_SetupForCurrentPhase ();
		PHASES_MoveToFirstActiveUnit();
		

		Parent.CIM.NguiWindowsManager.WinBoxRight.ShowMainButtons(true);
		Parent.CIM.NguiWindowsManager.WinBoxRight.DisplayJobDone(PHASES_CheckJobDone());

		// Clears the three undo settings that the "u" key handler sets before reloading the scene,
		// so the handoff is used only once.
		if (Settings.UnitFromUndo != null) {
			cGameUnit found = Settings.GAMEWORLD.GAME_Scenario.GetUnitByUnitInBothArmies(Settings.UnitFromUndo);

			Settings.SCENARIO_FROMUNDO = null;
			Settings.SCENARIO_LOADFROMUNDO = false;
			Settings.UnitFromUndo = null;
		}

		MAP_SCROLL_SETUP ();
	}

	
	/// <summary>
	/// userData is turned into text and parsed case-insensitively as an eStateActive_EnterAction.
	/// Enum.Parse throws on text that matches no member, and null userData fails at ToString.
	/// </summary>
	public override void OnEnter (object userData) {
		
		UnityEngine.Debug.Log(string.Format("{0}: Entering With data", this));
		Settings.GAMEWORLD.CIM.NguiWindowsManager.WinPhase.ShowTitle();

		// PushState returns before the rest of this method runs, so the spotted-event state is
		// pushed on top and this method still finishes the setup below.
		if (MustCheckActionsForPossibleSpotting())
			Parent.PushState (Parent.S_BasicGameStateSpottedEvent);
		
		if (selected != null) 
		{
			cGameUnit s_u = selected.GetComponent<cGameUnit>();
			// Calls Float(false) on the previously selected unit before selection is decided.
			s_u.Float(false);
		}
		
		baseSetup ();
		
		eStateActive_EnterAction action = (eStateActive_EnterAction)Enum.Parse(typeof(eStateActive_EnterAction), userData.ToString(), true) ;
		
		if (action == eStateActive_EnterAction.RESELECT_SAMEUNIT) 
		{
			// Only RESELECT_SAMEUNIT keeps the selection, and only if the unit is still on a map
			// square. Every other action clears it.
			if(selected != null && selectedGameUnit.unit.Square != null) 
			{
				SelectUnit(selected);
			} 
			else 
			{
				DeselectUnit();
			}
		} 
		else 
		{
			DeselectUnit();
		}

		Parent.CIM.NguiWindowsManager.WinBoxRight.ShowMainButtons(true);
		Parent.CIM.NguiWindowsManager.WinBoxRight.DisplayJobDone(PHASES_CheckJobDone());
		MAP_SCROLL_SETUP ();
	}


	/// <summary>
	/// Returns true in every case, so each entry with data pushes the spotting state.
	/// </summary>
	bool MustCheckActionsForPossibleSpotting()
	{
		return true;
	}
	
	/// <summary>
	/// Shared by both OnEnter overloads: allows camera dragging, shows the right-hand box and
	/// clears its unit info.
	/// </summary>
	void baseSetup () 
	{
		CameraCanDrag = true;
		
		Parent.CIM.NguiWindowsManager.WinBoxRight.Show();
		Parent.CIM.NguiWindowsManager.WinBoxRight.DisplayUnitInfo (null);
	}
	
	/// <summary>
	/// Returning from a pushed state does not clear the selection. It reselects the kept unit to
	/// rebuild its highlights and fire buttons.
	/// </summary>
	public override void OnEnterFromPop (FSMState state_pushed) {
		UnityEngine.Debug.Log(string.Format("{0}: Entering", this));
		if(selected != null) 
			SelectUnit(selected);
	}
	
	public override void OnExit () {
		Parent.CIM.NguiWindowsManager.WinBoxRight.ShowMainButtons (false);
		Settings.DebugLog(string.Format("{0}: Exiting for {1}", this, Parent.NextState));
	}

	/// <summary>
	/// Plays a sound and warns the player, then after 0.45 s moves the selection back to the first
	/// active unit. That call selects a listed unit, so it does not start this routine again.
	/// </summary>
	private IEnumerator routine_ManageNotActiveUnit(cGameUnit unit) {
		unit.gameUnitSound.PlaySound("VARIOUS", eSoundsVARIOUS.slide_22.ToString());
		string msg = "Please use your active unit";
		string title = "Activation phase";
		
		WinMessages.DisplayMessageBox(msg, title);

		yield return new WaitForSeconds(0.45f);
		PHASES_MoveToFirstActiveUnit();
		yield return new WaitForEndOfFrame();
	}

	
	/// <summary>
	/// Units neither in play nor frozen-but-in-play are ignored. During activation, picking an
	/// unlisted unit still selects it with inactive buttons, but it also starts the redirect
	/// routine. avoidCheckCanBeActivated skips that redirect, which the drag path in
	/// Event_TouchDown relies on.
	/// </summary>
	public void SelectUnit (GameObject go, bool avoidCheckCanBeActivated=false)
	{
		cGameUnit unitnew = go.GetComponent<cGameUnit> ();
		
		if (unitnew.isInPlay || unitnew.isFrozenButInPlay) {


			bool actionEnabled = PHASE_UnitCanBeActivated(unitnew);
			
			if (gs.Phase == Phase.ACTIVATION && actionEnabled == false && avoidCheckCanBeActivated == false && lstActiveUnits != null && lstActiveUnits.Count > 0 && lstActiveUnits[0] != null) {
				StartCoroutine(routine_ManageNotActiveUnit(unitnew));
			}


			bool newSelect = false;
			// A new selection is either a different unit or one chosen when nothing was selected.
			// Reselecting the same unit keeps its weapon and only re-checks it through
			// SelectWeaponSmart.
			if (selected != null && selectedGameUnit != unitnew) {
				newSelect = true;
			} else if(selected == null) {
				newSelect = true;
			}
			
			if (newSelect)
				DeselectUnit();
			
			// A unit without a square is not selected: after a new-unit deselect, `selected` stays
			// null.
			if (unitnew.unit.Square == null)
				return;
			
			selected = go;
			// A tutorial shooting step forces its own weapon, and suppressive fire when the step
			// asks for it, over the normal choice.
			if(gs.CurrentTutorialItem != null && gs.CurrentTutorialItem.Type == TutorialItemType.SHOOTINGACTION)
			{
				ShootingAction sinfo = (ShootingAction)gs.CurrentTutorialItem.GetAction(null);
				eAbilities abilityType = eAbilities.normalfire;
				if(sinfo.IsSuppressiveFire) {
					abilityType = eAbilities.suppressfire;
				}

				SelectWeapon(sinfo.Weapon, abilityType);
			} else if(newSelect) {
				// make only the fireable weapon visible
				SelectFirstBestWeapon(unitnew);
			} else {
				SelectWeaponSmart();
			}
			
			// Refreshes the highlights and cached lists for whichever weapon the branch above
			// settled on.
			this.Highlight_AllActionsAreas();
			
			if (unitnew.isFrozenButInPlay) {
				WinFireButtons.Setup_HUMAN_FROZEN (selectedGameUnit);
			} else if (actionEnabled) {
				WinFireButtons.Setup_HUMAN (selectedGameUnit, null, eWinFireStatus.UnitSelected, null, selectedWeapon, selectedWeaponAbility);
			} else {
				WinFireButtons.Setup_Inactive (selectedGameUnit);
			}
			
			Parent.CIM.NguiWindowsManager.WinBoxRight.DisplayUnitInfo (unitnew);

			// The autonomous dialog is considered only on a new selection. It is shown during the
			// player's own activation turn when any listed autonomous unit is neither activated
			// nor destroyed.
			if (Settings.GAME_SETTINGS_SHOWCLINTWINDOW && newSelect) {
				bool showDialog = false;
				if (gs.Phase == Phase.ACTIVATION &&
				    gs.TurnSide == gs.OwnSide) 
				{
					foreach (cGameUnit u in lstActiveUnits) {
						if (u.unit.CurrentSide.Autonomous && !u.unit.IsActivated && !u.unit.IsDestroyed) {
							showDialog = true;
						}   
					}
				}
				WinMessages.ShowAutonomous(showDialog);
			}


			if (Settings.GAME_SETTINGS_SHOWACTIVEUNITSLIST) {
				if (gs.Phase == Phase.SUPPLY) {
					List<cGameUnit> remainingUnits = new List<cGameUnit>();
					foreach (cGameUnit u in Parent.CIM.game_world.OwnArmy.Units) {
						// Lists live, in-play units whose Order is null or negative. A null Order
						// fails the `< 0` test, so it is checked separately.
						if (!u.unit.IsDestroyed && u.isInPlay && (u.unit.Order == null || u.unit.Order < 0)) {
							remainingUnits.Add(u);
						}
						
					}
					WinMessages.ShowActiveUnits(remainingUnits, true);
					remainingUnits = null;
				} else if (gs.Phase == Phase.ACTIVATION) {
					WinMessages.ShowActiveUnits(lstActiveUnits, true);
				} else {
					WinMessages.ShowActiveUnits(null, false);
				}
			}


		}
		
	}
	
	/// <summary>
	/// Returns the total number of combat actions for the selected weapon, adding up the non-null
	/// lists. It also overwrites the shared cached lists as a side effect. In supply, wreck and
	/// area actions are forced empty. Example: 1 assault and 2 shots give 3.
	/// </summary>
	private int numCurrentAvailableCombats(cGameUnit unit)
	{
		assaults = unit.GetPossibleAssaults ();
		currentShoots = unit.GetShootingActions (selectedWeapon);
		currentBuildingShoots = unit.GetBuildingShootingActions (selectedWeapon);
		currentStickyShoots = unit.GetStickyBombActions (selectedWeapon);

		if (gs.Phase == Phase.SUPPLY)
		{
			currentWreckShoots = new List<WreckDestructionAction> ();
			currentAreaShoots = new List<AreaShootingAction> ();
		} else
		{
			currentWreckShoots = unit.GetWreckDestructionActions (selectedWeapon);
			currentAreaShoots = unit.GetAreaShootingActions (selectedWeapon);
		}
		
		int count = 0;
		if(assaults != null)
			count = count + assaults.Count;
		if(currentShoots != null)
			count = count + currentShoots.Count;
		if(currentStickyShoots != null)
			count = count + currentStickyShoots.Count;
		if(currentBuildingShoots != null)
			count = count + currentBuildingShoots.Count;
		if(currentWreckShoots != null)
			count = count + currentWreckShoots.Count;
		if(currentAreaShoots != null)
			count = count + currentAreaShoots.Count;
		
		return count;
	}
	
	
	/// <summary>
	/// Calls all the possiblities
	/// </summary>
	private void Highlight_AllActionsAreas()
	{	
		List<MovementAction> moves = selectedGameUnit.GetPossibleMoves();
		assaults = selectedGameUnit.GetPossibleAssaults();
		currentShoots = selectedGameUnit.GetShootingActions(selectedWeapon);
		currentBuildingShoots = selectedGameUnit.GetBuildingShootingActions (selectedWeapon);
		currentStickyShoots = selectedGameUnit.GetStickyBombActions (selectedWeapon);

		if (gs.Phase == Phase.SUPPLY)
		{
			currentWreckShoots = new List<WreckDestructionAction> ();
			currentAreaShoots = new List<AreaShootingAction> ();
		}
		else
		{
			currentWreckShoots = selectedGameUnit.GetWreckDestructionActions (selectedWeapon);
			currentAreaShoots = selectedGameUnit.GetAreaShootingActions (selectedWeapon);
		}
		
		bool actionEnabled = PHASE_UnitCanBeActivated(selectedGameUnit);
		
		this.Parent.CIM.EffectsManager.Highlight_AllActions_Areas(moves, assaults, currentShoots,currentBuildingShoots,
		                                                          currentWreckShoots, currentAreaShoots, currentStickyShoots, selectedGameUnit, actionEnabled);
	}	

	/// <summary>
	/// Picks the first usable weapon, in list order, whose matching enumerator yields at least one
	/// action. Non-area weapons are tried with the shooting enumerator before the sticky-bomb test.
	/// If none has a target, it falls back to the first weapon, or null for an empty list. It
	/// always chooses normal fire. Example: [rifle with no targets, area mortar with targets]
	/// selects the mortar.
	/// </summary>
	public void SelectFirstBestWeapon (cGameUnit unit)
	{	

		List<UnitWeapon> weapons = unit.unit.UsableWeapons;
		UnitWeapon unRandom = null;
		UnitWeapon dat = unit.unit.UsableWeapons.Count > 0 ? unit.unit.UsableWeapons[0] : null;
		if (weapons != null) 
		{
			foreach (UnitWeapon uw in weapons) 
			{
				if (!uw.IsAreaWeapon && uw.GetShootingEnumerator(unit.unit).EnumerateAsList(true).Count > 0)
				{
					unRandom = uw;
					break;
				}
				else if(uw.IsStickyBomb && uw.GetStickyBombEnumerator(unit.unit).EnumerateAsList(true).Count > 0)
				{
					unRandom = uw;
					break;
				}
				else if (uw.IsAreaWeapon && uw.GetAreaShootingEnumerator(unit.unit).EnumerateAsList(true).Count > 0)
				{
					unRandom = uw;
					break;
				}
			}
		}
		
		if (unRandom != null) 
			SelectWeapon(unRandom, eAbilities.normalfire);
		else
			SelectWeapon(dat, eAbilities.normalfire);
	}
	
	
	/// <summary>
	/// Keeps the current weapon and ability unless the weapon now has no actions, or its
	/// RecruitmentOption list exists but is empty. In those cases it falls back to
	/// SelectFirstBestWeapon. It does nothing without both a weapon and a unit.
	/// </summary>
	public void SelectWeaponSmart() {
		if (selectedWeapon != null && selectedGameUnit != null) 
		{
			bool doReselect = false;
			if(!selectedWeapon.IsAreaWeapon && selectedWeapon.GetShootingEnumerator(selectedGameUnit.unit).EnumerateAsList(true).Count == 0) {
				doReselect = true;
			} else if(selectedWeapon.IsStickyBomb && selectedWeapon.GetStickyBombEnumerator(selectedGameUnit.unit).EnumerateAsList(true).Count == 0) {
				doReselect = true;
			} else if (selectedWeapon.IsAreaWeapon && selectedWeapon.GetAreaShootingEnumerator(selectedGameUnit.unit).EnumerateAsList(true).Count == 0)
			{
				doReselect = true;
			}
			if (selectedWeapon.RecruitmentOption != null && selectedWeapon.RecruitmentOption.Count == 0)
			{
				doReselect = true;
			}
			if(doReselect)
				SelectFirstBestWeapon(selectedGameUnit);
		}
	}
	
	/// <summary>
	/// Both fields must be set before highlighting, because Highlight_AllActionsAreas computes the
	/// lists from selectedWeapon.
	/// </summary>
	public void SelectWeapon (UnitWeapon weapon, eAbilities fireability)
	{
		selectedWeaponAbility = fireability;
		selectedWeapon = weapon;
		Highlight_AllActionsAreas ();
	}
	
	/// <summary>
	/// Clears the unit and weapon but leaves selectedWeaponAbility and the cached lists as they
	/// are, then hides every move and area highlight.
	/// </summary>
	public void DeselectUnit ()
	{
		selected = null;
		selectedWeapon = null;
		
		Parent.CIM.EffectsManager.HIDE_MOVE_AREAS ();
		Parent.CIM.EffectsManager.Hide_HighlightStartAreas ();
		Parent.CIM.EffectsManager.Hide_HighlightDestinationAreas ();
		
		WinFireButtons.ShowUnfreezeAreasForThisUnit(null, false);
	}

	public void LaunchFire (cWinFireButtonsParameter parameters)
	{
		Parent.GoToState (Parent.S_BasicGameStateFireBox, parameters);
	}

	/// <summary>
	/// Returns the first cached shot whose target square has the same micro coordinates as any
	/// square the unit occupies, or null. It reads currentShoots, so highlights must have run
	/// first.
	/// </summary>
	private ShootingAction isMapSquarePossibileShootingDestination(cGameUnit unit)
	{
		foreach (MapSquare itms in unit.unit.Squares)
		{
			MapSquare msq = itms;
			foreach (ShootingAction sa in this.currentShoots)
			{
				if (sa.TargetSquare.Position.Micro_x == msq.Position.Micro_x && sa.TargetSquare.Position.Micro_y == msq.Position.Micro_y)
				{
					return sa;
				}
			}
		}
		return null;
	}

	public override void Event_TouchStart (Hashtable obj3D, Hashtable obj2D, Gesture g)
	{
		
	}

	/// <summary>
	/// Only a single-finger tap on an own unit that is not a wreck selects it.
	/// </summary>
	public override void Event_SimpleTap (Hashtable obj3D, Hashtable obj2D, Gesture g)
	{
		if (g.touchCount == 1 && obj3D.Contains (Settings.TAG_UNIT)) {
			GameObject rclickedObj = (GameObject)obj3D [Settings.TAG_UNIT];
			cGameUnit unitClicked = rclickedObj.GetComponent<cGameUnit> ();
			if (Parent.CIM.game_world.OwnArmy.NATION == unitClicked.unit.PlayerSide) {
				if(unitClicked.unit.CurrentSide.IsWreck == false)
					SelectUnit(rclickedObj);
			}
		}
	}
	
	/// <summary>
	/// A press on an own, selectable unit lasting over 0.01 s selects it, skipping the activation
	/// redirect, and moves to the drag state. This happens only if the finger stayed within 100 px
	/// of its start on both axes. A press on an enemy unit opens aiming instead.
	/// </summary>
	public override void Event_TouchDown (Hashtable obj3D, Hashtable obj2D, Gesture g)
	{
		if (g.touchCount == 1) 
		{
			bool bUnitIsSelectableAvailable = false;
			if (obj3D.Contains (Settings.TAG_UNIT))
			{
				GameObject rclickedObj = (GameObject)obj3D [Settings.TAG_UNIT];
				cGameUnit unitClicked = rclickedObj.GetComponent<cGameUnit> ();
				if(unitClicked.unit.PlayerSide == Parent.CIM.game_world.OwnArmy.NATION) {
					if(unitClicked.isSelectable()) {
						bUnitIsSelectableAvailable = true;

				}
					if (g.actionTime > 0.01f && bUnitIsSelectableAvailable) {
						Vector2 diff = g.position - g.startPosition;
						if (Mathf.Abs(diff.x) > 100 || Mathf.Abs (diff.y) > 100) {
							return;
						}
						if(Parent.CIM.game_world.OwnArmy.NATION == unitClicked.unit.PlayerSide) 
						{
							SelectUnit (rclickedObj, true);
							Parent.GoToState(Parent.S_BasicGameStateDragUnit, selected);
						}
					}
				}
				// FIRE WEAPON AREA
				else if(gs.Phase == Phase.ACTIVATION && g.actionTime > 0.1f ||
				        selectedWeapon != null && selectedWeapon.WeaponType == eWeaponType.StickyBomb && g.actionTime > 0.1f )
				{
					if (selectedGameUnit != null && selectedGameUnit.unit.UsableWeapons.Count > 0 && PHASE_UnitCanBeActivated(selectedGameUnit)) 
					{
						UnitWeapon w = selectedWeapon;
						// Finds the weapon's index by reference in UsableWeapons; if it is not
						// found, idx ends equal to the weapon count.
						int idx = 0;
						foreach (UnitWeapon xw in selectedGameUnit.unit.UsableWeapons)
						{
							if (xw == w)
								break;
							idx++;
						}
						cDragMirinoParameter param = new cDragMirinoParameter(selectedGameUnit, w, selectedWeaponAbility, idx, this.currentBuildingShoots, this.currentWreckShoots, currentStickyShoots);

						if (w.IsAreaWeapon) 
						{
							Parent.GoToState (Parent.S_BasicGameStateDragMirinoBlast, param);
						}
						else 
						{
							Parent.GoToState (Parent.S_BasicGameStateDragMirino, param);
						}
						
					} else if (!PHASE_UnitCanBeActivated(selectedGameUnit)) {
						string msg = "You cannot open fire now with this unit." +
							"\\nOnly the unit with [FFAA00]order #" + gs.ActivationCount + "[-] can be activated now";
						WinMessages.DisplayMessageBox(msg, "Unit not active");
					}
				} else if(gs.Phase == Phase.SUPPLY && g.actionTime > 0.1f)	
				{
					// During supply, a selected sticky bomb gets no warning here, and this branch
					// takes no action.
					if(selectedWeapon != null && selectedWeapon.WeaponType == eWeaponType.StickyBomb) {
						
					} else {
						string msg = "During the supply phase you cannot make any combat action";
						WinMessages.DisplayMessageBox(msg, "No combat during SUPPLY");
					}
				}
			
			}
		}
	}

	public override void Event_TouchUp (Hashtable obj3D, Hashtable obj2D, Gesture g)
	{
		if (g.touchCount == 1) 
		{
		} 
	}

	/// <summary>
	/// Scrolling starts only if the drag did not begin on an activable unit, drag-scroll is enabled
	/// and the camera may be dragged.
	/// </summary>
	public override void Event_DragStart (Hashtable obj3D, Hashtable obj2D, Gesture g)
	{		
		if (g.touchCount == 1) {
			bool isUnit = true;
			// check if unit
			if (obj3D.Contains (Settings.TAG_UNIT))
			{
				GameObject rclickedObj = (GameObject)obj3D [Settings.TAG_UNIT];
				cGameUnit unitClicked = rclickedObj.GetComponent<cGameUnit> ();
				if(unitClicked.isActivable()) {
					isUnit = false;
				}
			}
			
			if(Settings.GET_DRAGSCROLL_ENABLED() && CameraCanDrag && isUnit) {
				ScrollActivated = true;
			}
		}
	}
	
	/// <summary>
	/// The camera follows the drag only while a single-finger scroll is active; a multi-finger drag
	/// ends scrolling.
	/// </summary>
	public override void Event_Drag (Hashtable obj3D, Hashtable obj2D, Gesture g)
	{
		if(g.touchCount == 1 && ScrollActivated) {
			
			if(Settings.GET_DRAGSCROLL_ENABLED()) {
				Parent.CIM.DragCamera(g);
			}
			
		} else {
			ScrollActivated = false;
		}
	}
	
	/// <summary>
	/// Rechecks the camera position and resets both the scroll flag and the shared dragging object.
	/// </summary>
	public override void Event_DragEnd (Hashtable obj3D, Hashtable obj2D, Gesture g)
	{
		Parent.CIM.CheckCameraPosition ();
		
		ScrollActivated = false;
		DraggingObject = null;
	}
	
	public override void Event_SwipeStart2Fingers (Hashtable obj3D, Hashtable obj2D, Gesture g) {}
	
	public override void Event_Swipe2Fingers (Hashtable obj3D, Hashtable obj2D, Gesture g) {}
	
	public override void Event_SwipeEnd2Fingers (Hashtable obj3D, Hashtable obj2D, Gesture g) {}
	
	public override void Event_Cancel2Fingers (Hashtable obj3D, Hashtable obj2D, Gesture g) {}

	/// <summary>
	/// Selects the weapon at weaponIdx, which refreshes the cached lists first, then opens the
	/// blast aim state for area weapons or the ordinary aim state otherwise. An index outside
	/// UsableWeapons throws.
	/// </summary>
	public void ShowFireArrow(int weaponIdx, eAbilities fireAbility) {
		if (selected != null) {
			UnitWeapon w = selectedGameUnit.unit.UsableWeapons[weaponIdx];
			SelectWeapon(w, fireAbility);
			cDragMirinoParameter param = new cDragMirinoParameter(selectedGameUnit, w, fireAbility, weaponIdx, this.currentBuildingShoots, this.currentWreckShoots, currentStickyShoots);
			
			if (w.IsAreaWeapon) 
			{
				Parent.GoToState (Parent.S_BasicGameStateDragMirinoBlast, param);
			}
			else 
			{
				Parent.GoToState (Parent.S_BasicGameStateDragMirino, param);
			}
		}
	}

	/// <summary>
	/// Only clears bShowFireArrow; no other state is changed.
	/// </summary>
	public void HideFireArrow() {
		Debug.Log ("AAA");
		bShowFireArrow = false;
	}

	public bool bShowFireArrow;
	public GameObject goArrow;
	public GameObject mirino;

	/// <summary>
	/// Classifies a square's content: empty gives NO_TARGET and a same-side unit gives FRIEND. An
	/// enemy whose UnitType has no attack value gives VALID_NOWEAPON. Otherwise the loop does not
	/// stop early, so the last matching action decides between VALID and VALID_OTHERWEAPON, and no
	/// match gives VALID_NOLOS.
	/// </summary>
	public eFireTargetResult CheckTarget(cGameUnit firing, MapSquareContent content, UnitWeapon weapon) {
		List<ShootingAction> actions = weapon.GetShootingEnumerator(firing.unit).EnumerateAsList(true);
		eFireTargetResult overallResult = eFireTargetResult.NO_TARGET;

		if (content.Unit == null) {
			overallResult = eFireTargetResult.NO_TARGET;
		} else if (content.Unit != null && content.Unit.unit.PlayerSide != firing.unit.PlayerSide) {
			if(weapon.AttackValues[(int)content.Unit.unit.UnitType].HasValue) {
				bool foundCombination = false;
				foreach (ShootingAction sa in actions) {
					if (sa.Target == content.Unit.unit && sa.Weapon == weapon) {
						overallResult = eFireTargetResult.VALID;
						foundCombination = true;
					} else if (sa.target == content.Unit.unit && sa.Weapon != weapon) {
						overallResult = eFireTargetResult.VALID_OTHERWEAPON;
						foundCombination = true;
					}
				}
				if(!foundCombination) {
					overallResult = eFireTargetResult.VALID_NOLOS;
				}
			} else {
				overallResult = eFireTargetResult.VALID_NOWEAPON;
			}
			
		} else if (content.Unit != null && content.Unit.unit.PlayerSide == firing.unit.PlayerSide) { 
			overallResult = eFireTargetResult.FRIEND;
		}

		return overallResult;

	}

	/// <summary>
	/// Holding "p" serialises the scenario to XML, logs it and stores it in PlayerPrefs under
	/// SAVETEMP, replacing the earlier entry. It then resets input for one frame.
	/// </summary>
	void OnGUI__ () {
		if(UnityEngine.Input.GetKey("p")) {
			PlayerPrefs.DeleteKey("SAVETEMP");
			string xmlSave = scenario.ToXmlString();
			Debug.Log("SAVE " + xmlSave);
			PlayerPrefs.SetString("SAVETEMP", xmlSave);
			UnityEngine.Input.ResetInputAxes();
		}
	}

	private Scenario scenario {
		get {
			return Parent.CIM.game_world.GAME_Model.scenario;
		}
	}

	/// <summary>
	/// Debug key handlers in an else-if chain, so only the first matching key acts. "o" overlays
	/// each square's OwnerDepth, using one symbol type for ALLIES and the other for every other
	/// owner. "l" reloads the SAVETEMP game, and "z" advances the time of day.
	/// </summary>
	void OnGUI_ () {
		if(UnityEngine.Input.GetKey("j")) {
			GameState gss = Settings.GAMEWORLD.GAME_Model.ComputerPlayer.GameState;
			foreach(Unit u in gss.Units) {
				Debug.Log("UNIT " + u.Name + " " + u.Square.ToString() + " " + u.Square.Id);
			}
			UnityEngine.Input.ResetInputAxes();
		}

		if(UnityEngine.Input.GetKey("o")) {
			GameState g1 = Settings.GAMEWORLD.GAME_Model.ComputerPlayer.GameState;

			int ll = g1.Squares.Length;
			
			// One effect per square is fetched for each side. Both arrays are indexed by the same
			// square counter x, so each square uses its own slot.
			GameObject[] gs = Settings.GAMEWORLD.CIM.EffectsManager.GetEffects(ll, eEffectTypes.MAP_SYMBOL_GER2);
			GameObject[] gs2 = Settings.GAMEWORLD.CIM.EffectsManager.GetEffects(ll, eEffectTypes.MAP_SYMBOL_US2);

			int x = 0;

			foreach (MapSquare sq in g1.Squares) {
				Vector3 newPos = Settings.GAMEWORLD.GAME_Scenario.MapManager.GetWorldPosition_Units(sq.Position.Micro_y, sq.Position.Micro_x, UnitType.INFANTRY);
				newPos.y = 1f; newPos.x = newPos.x + 4f; newPos.z = newPos.z + 4f;
				PlayerSide s = sq.Owner;
				if (s == PlayerSide.ALLIES) {
					gs2 [x].transform.position = newPos;
					gs2 [x].gameObject.SetActive (true);
					gs2 [x].gameObject.transform.FindChild ("GameObject").GetComponent<TextMesh> ().text = sq.OwnerDepth.ToString();
				}
				else {
					gs [x].transform.position = newPos;
					gs [x].gameObject.SetActive (true);
					gs [x].gameObject.transform.FindChild ("GameObject").GetComponent<TextMesh> ().text = sq.OwnerDepth.ToString();
				}
					
				x++;
			}
			UnityEngine.Input.ResetInputAxes();
		} else if(UnityEngine.Input.GetKey("p")) {
			Settings.GAMEWORLD.CIM.EffectsManager.HideAll(eEffectTypes.MAP_SYMBOL_US2);
			Settings.GAMEWORLD.CIM.EffectsManager.HideAll(eEffectTypes.MAP_SYMBOL_GER2);
			UnityEngine.Input.ResetInputAxes();
		} else if(UnityEngine.Input.GetKey("f")) {
			// Plays a sample fire effect between two scene objects found by name, using the first
			// weapon of the unit found first.
			cGameUnit unit_to = GameObject.Find("ALLIES_US_8TH_FIRE_0_4").GetComponentInChildren<cGameUnit>();
			cGameUnit unit_from = GameObject.Find("GERMAN_GER_FIRE_901_0_2").GetComponentInChildren<cGameUnit>();
			Parent.CIM.EffectsManager.EffectsFire.ExecSampleFire(unit_to, unit_from, eCombatResult.FAIL, unit_to.unit.UsableWeapons[0], null, unit_from.unit.Rear);
			UnityEngine.Input.ResetInputAxes();
		} else if(UnityEngine.Input.GetKey("p")) {
			PlayerPrefs.DeleteKey("SAVETEMP");
			string xmlSave = scenario.ToXmlString();
			Debug.Log("SAVE " + xmlSave);
			PlayerPrefs.SetString("SAVETEMP", xmlSave);
			UnityEngine.Input.ResetInputAxes();
		} else if(UnityEngine.Input.GetKey("l")) {
			Settings.SCENARIO_LOADSAVEDGAME = true;
			Settings.SCENARIO_CURRENT_NAME = "SAVETEMP";
			
			SMSceneManager sceneSwitch = GameEnvironment.Instance.SceneManager;
			sceneSwitch.LoadLevel("FieldMain", "Transitions/SMFadeTransition");
			UnityEngine.Input.ResetInputAxes();
		} else if(UnityEngine.Input.GetKey("z")) {
			Parent.CIM.Weather.SetTimeOfDay (Parent.CIM.Weather.currentTimeIdx+1);
			Debug.Log ("WEATHER " + Parent.CIM.Weather.currentTimeIdx);
			UnityEngine.Input.ResetInputAxes();
		} else if (UnityEngine.Input.GetKey ("u")) {
			// Undoes the last action, then stores the scenario and the acting unit in Settings
			// before reloading the scene. OnEnter later clears these values.
			PlayerAction a = Parent.CIM.game_world.GAME_Model.lastActionForUndo;
			if (a != null) {
				a.UndoAction(true);
				
				Settings.SCENARIO_FROMUNDO = Settings.GAMEWORLD.GAME_Model.scenario;
				Settings.SCENARIO_LOADFROMUNDO = true;
				Settings.UnitFromUndo = a.Subject;
				
				SMSceneManager sceneSwitch = GameEnvironment.Instance.SceneManager;
				sceneSwitch.LoadLevel("FieldMain", "Transitions/SMFadeTransition");
			}
			UnityEngine.Input.ResetInputAxes();
		} else if (UnityEngine.Input.GetKey ("y")) {
			// Moves the first die to where a ray from the dice camera, aimed through the screen
			// point of an arrow sprite, hits the dice layer within 300 units.
			GameObject Dice1 = GameObject.Find("Dice1");
			GameObject go_destination = GameObject.Find("sprArrow_CR");
			Vector3 guiPlus2D = Parent.CIM.nguiCamera2D.WorldToScreenPoint (go_destination.transform.position);
			Ray r1 = Parent.CIM.diceCamera3D.ScreenPointToRay (guiPlus2D);
			Vector3 diceDest_y2 = Vector3.zero;
			RaycastHit hit;
			if (Physics.Raycast (r1, out hit, 300f, ((int)Settings.lmGUI_DICE))) {
				if (hit.transform != null) {
					diceDest_y2 = hit.point;
					Dice1.transform.position = diceDest_y2;
				}
			}
			UnityEngine.Input.ResetInputAxes();
		}
		Event e = Event.current;
		string ctrlm = "", guisel = "";


	}

	/// <summary>
	/// A right click shows the same context info as a double tap, without a gesture.
	/// </summary>
	public override void Event_RMB (Hashtable obj3D, Hashtable obj2D)
	{
		ShowContextInfo(this.Parent, obj3D, obj2D);
	}

	/// <summary>
	/// Keyboard and edge scrolling run only while no drag-scroll is active, and edge scrolling only
	/// when drag-scroll is turned off. The camera position is checked once, after both the started
	/// and just-ended scroll flags are set, and then both flags are cleared.
	/// </summary>
	public override void OnUpdate () 
	{
		if (ScrollActivated == false) {
			this.CheckScroll_KB();
			if (!Settings.GET_DRAGSCROLL_ENABLED()) {
				this.MAP_SCROLL(null);
				if (bMapJustEndedScrolling && bMapStartedScrolling) {
					this.Parent.CIM.CheckCameraPosition();
					
					bMapJustEndedScrolling = false;
					bMapStartedScrolling = false;
				}
			}
		}
	}

	
	#endregion

	#endregion
	
}
