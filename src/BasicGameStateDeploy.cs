/*
 * Runs the deployment phase as one state of a finite-state machine, turning touch, mouse and
 * keyboard input into unit selection, camera scrolling and moves into other states. On the
 * parameterless entry it caches the UI windows, puts every in-play unit of the player's own army
 * into an active list, and selects the first one that is not frozen. SelectUnit, called from
 * entry, taps and touch-down, then drives the highlights, the fire buttons and the info panel. The
 * `selected` field is shared by all handlers and kept across exits, so later entries can restore
 * the selection. A steady single-finger hold on an own selectable unit hands off to the unit-drag
 * deploy state, while other single-finger drags scroll the camera.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

[Serializable()]
public class BasicGameStateDeploy : FSMState {


	// Fields
	private List<cGameUnit> lstActiveUnits = new List<cGameUnit>();
	
	/// <summary>
	/// GameObject of the current selection, or null when nothing is selected; it is not cleared on
	/// exit, which lets OnEnter(userData) and OnEnterFromPop select it again.
	/// </summary>
	private GameObject selected;
	/// <summary>
	/// These window references are assigned only in the parameterless OnEnter, so that entry must
	/// run before SelectUnit or DeselectUnit, which both use WinFireButtons.
	/// </summary>
	private vWinFireButtons WinFireButtons;
	private vWinMessageWait WinMessageWait;
	private vWinMessages WinMessages;
	private vWinPhase WinPhase;
	
	public bool bShowFireArrow; // Is the Arrow To show the fire potential ON ?
	public GameObject goArrow;  // The Go of the arrow
	public GameObject mirino;   // The GO of the marker in the target square

	// Methods
	public BasicGameStateDeploy()
	{
	}
	
	/// <summary>
	/// Looks up the cGameUnit component on each access, so it follows `selected` and gives null
	/// whenever `selected` is null.
	/// </summary>
	private cGameUnit selectedGameUnit
	{
		get
		{
			if (selected != null) {
				return selected.GetComponent<cGameUnit> ();
			} else {
				return null;
			}
		}
	}
	private Scenario scenario
	{
		get
		{
			return Parent.CIM.game_world.GAME_Model.scenario;
		}
	}
	private GameState gs
	{
		get
		{
			return Parent.CIM.game_world.GAME_Model.gameState;
		}
	}
	
	/// <summary>
	/// Forwards to the shared input manager, so clearing it at drag end also clears it for the
	/// other states.
	/// </summary>
	private cSelectableObject DraggingObject
	{
		get
		{
			return Parent.CIM.DraggingObject;
		}
		set
		{
			Parent.CIM.DraggingObject = value;
		}
	}
	
	/// <summary>
	/// The gesture is not used; OnUpdate calls this with null. Input.mousePosition has its origin
	/// at the bottom-left, so rTop, which starts at y 0, is really the bottom edge of the screen
	/// and drives Bottom, and rBottom drives Top. When the cursor is in a corner, two rectangles
	/// match and the camera is dragged in two directions in the same call.
	/// </summary>
	public void MAP_SCROLL(Gesture g)
	{
		if (rLeft.Contains(Input.mousePosition)) {
			Parent.CIM.DragCamera(eCameraDragDirections.Left);
		}
		if (rTop.Contains(Input.mousePosition)) {
			Parent.CIM.DragCamera(eCameraDragDirections.Bottom);
		}
		if (rRight.Contains(Input.mousePosition)) {
			Parent.CIM.DragCamera(eCameraDragDirections.Right);
		}
		if (rBottom.Contains(Input.mousePosition)) {
			Parent.CIM.DragCamera(eCameraDragDirections.Top);
		}

	}
	
	/// <summary>
	/// Uses integer division on the screen size. For 1920x1080, rLeft is 32 px wide, rTop is 21 px
	/// high, rRight starts at x 1888 and rBottom starts at y 1062. Both entry methods run this, so
	/// a change in screen size is picked up on the next entry.
	/// </summary>
	public void MAP_SCROLL_SETUP()
	{
		rLeft = new Rect (0, 0, Screen.width / 60, Screen.height);
		rTop = new Rect (0, 0, Screen.width, Screen.height / 50);
		rRight = new Rect (Screen.width - Screen.width / 60, 0, Screen.width, Screen.height);
		rBottom = new Rect (0, Screen.height - Screen.height / 60, Screen.width, Screen.height);
	}
	
	public void OnEnterActions()
	{
	}
	
	/// <summary>
	/// Picks the first active unit that is not frozen. For example, with [frozen, frozen, free] it
	/// picks index 2. If every unit is frozen, idx stays 0 and the first unit is used anyway. An
	/// empty list does nothing.
	/// </summary>
	private void PHASES_MoveToFirstActiveUnit()
	{
		if (lstActiveUnits.Count > 0) {
			int idx = 0;
			for (int a = 0; a < lstActiveUnits.Count; a ++) {
				if (!lstActiveUnits [a].unit.IsFrozen) {
					idx = a;
					break;
				}
			}
			lstActiveUnits [idx].MoveCameraHere ();
			SelectUnit (lstActiveUnits [idx].gameObject);
		}
	}

	/// <summary>
	/// Linear membership test on the list built in OnEnter; it returns false for any unit that was
	/// not in play at entry, and for every unit when the list is empty.
	/// </summary>
	private bool PHASE_UnitCanBeActivated(cGameUnit unit)
	{
		foreach (cGameUnit a in lstActiveUnits) {
			if (a == unit) {
					return true;
				}
			}
		return false;
	}

	public override void Event_DoubleTap(Hashtable obj3D, Hashtable obj2D, Gesture g)
	{
		ShowContextInfo(Parent, obj3D, obj2D, g);
	}
	
	
	/// <summary>
	/// selected is cleared before baseSetup and before units are added, so the later
	/// PHASES_MoveToFirstActiveUnit call starts from no selection and SelectUnit treats its pick as
	/// a changed unit.
	/// </summary>
	public override void OnEnter()
	{
		UnityEngine.Debug.Log(string.Format("{0}: Entering", this));
		WinFireButtons = (vWinFireButtons)Parent.CIM.NguiWindowsManager.GetWindow(vWinFireButtons.Name);
		WinMessages = (vWinMessages)Parent.CIM.NguiWindowsManager.GetWindow(vWinMessages.Name);
		WinMessageWait = (vWinMessageWait)Parent.CIM.NguiWindowsManager.GetWindow(vWinMessageWait.Name);
		WinPhase = (vWinPhase)Parent.CIM.NguiWindowsManager.GetWindow(vWinPhase.Name);
		
		
		WinPhase.ShowTitle();
		WinMessages = (vWinMessages)Parent.CIM.NguiWindowsManager.GetWindow(vWinMessages.Name);
		
		selected = null;
		
		baseSetup();
		
		// Prepare Active Units
		/* At the beginning of the phase there may be more active units for human army.
		 * We must identify all units which can be activated 
		 * in this phase, at orient them for existing action. */
		
		foreach (cGameUnit x in Parent.CIM.game_world.OwnArmy.Units) {
			// Only in-play units are marked and listed. The canBeActivatedAtThisTime flag is set
			// on every unit either way, so no flag is left over from an earlier phase.
			if (x.isInPlay) {
								x.DisplayUnitIsActivableThisTurn();
								lstActiveUnits.Add (x);
								x.canBeActivatedAtThisTime = true;
								x.Float(false);
			} else {
						x.canBeActivatedAtThisTime = false;
			}
		}
		
		PHASES_MoveToFirstActiveUnit();
			
		Parent.CIM.NguiWindowsManager.WinBoxRight.ShowMainButtons(true);
		MAP_SCROLL_SETUP();
	}
	
	// Enter State with Data
	// Mostly this is a state that will be entered frequently after using stacks.
	public override void OnEnter(object userData)
	{
		// userData is read by its string form, and the parse ignores case. Enum.Parse throws on a
		// name that is not in eStateActive_EnterAction.
		UnityEngine.Debug.Log(string.Format("{0}: Entering With data", this));
		baseSetup();
		
		eStateActive_EnterAction action = (eStateActive_EnterAction)Enum.Parse(typeof(eStateActive_EnterAction), userData.ToString(), true);
		
		// The earlier selection is restored only if it still exists and its unit still has a
		// square; in every other case the highlights are cleared and nothing stays selected.
		if (action==eStateActive_EnterAction.RESELECT_SAMEUNIT && selected!=null && selectedGameUnit.unit.Square!=null)
		{
			SelectUnit(selected);
		}
		else
		{
			DeselectUnit();
		}

		Parent.CIM.NguiWindowsManager.WinBoxRight.ShowMainButtons(true);
		MAP_SCROLL_SETUP();
	}

	// This one does a base setup on enter, mostly this has to be done whichever of my Active State you will enter.
	// I separated this beceause both through OnEnter and OnEnter(userData) the setup should be the same.
	private void baseSetup()
	{
		// Run by both entry methods. It passes null to DisplayUnitInfo to clear the panel before
		// any selection fills it again.
		CameraCanDrag = true;
		Parent.CIM.NguiWindowsManager.WinBoxRight.Show();
		Parent.CIM.NguiWindowsManager.WinBoxRight.DisplayUnitInfo(null);
	}
	
	public override void OnEnterFromPop(FSMState state_pushed)
	{
		// Selecting the same GameObject again sets unitchanged to false, so highlights and buttons
		// are redrawn without a deselect.
		UnityEngine.Debug.Log(string.Format("{0}: Entering from pop", this));
		if (selected != null) {
						SelectUnit(selected);
				}
 }
	
	/// <summary>
	/// Hides the main buttons that both entry methods showed.
	/// </summary>
	public override void OnExit()
	{
		
		Parent.CIM.NguiWindowsManager.WinBoxRight.ShowMainButtons(false);
		Settings.DebugLog(string.Format("{0}: Exiting for {1}", this, Parent.NextState));
	}
	
	
	// THIS IS A KEY METHOD 
	// ALWAYS use this call to select a unit. 
	// don't use it in anothr way, otherwise currently selected unit will be lost.
	public void SelectUnit(GameObject go)
	{
		
		// A unit that is not in play is ignored, and any earlier selection stays. Picking a
		// different unit, or picking one when none is selected, first runs DeselectUnit. If the
		// new unit has no square, the method then returns with nothing selected; Event_TouchDown
		// checks `selected` afterwards for this reason.
		cGameUnit selectedUnit = go.GetComponent<cGameUnit>();
		if (selectedUnit.isInPlay) {
		
			// DID YOU CHANGE YOUR SELECTION ?
			bool unitchanged = false;
		
			// You changed your selection
			if (selected != null && selectedGameUnit != selectedUnit) {
			
			unitchanged = true;
			}
			else if (selected==null)
			{
				unitchanged = true;
			}
		
			if (unitchanged) {
					DeselectUnit ();
			}
			
			// If the square target is null, don't do anything.
			if (selectedUnit.unit.Square == null) {
					return;
			}
			
			
			selected = go;
			// A new unit gets its weapon chosen from scratch; picking the same unit again goes
			// through SelectWeaponSmart.
			if (unitchanged) {
				SelectFirstBestWeapon (selectedUnit);
			} else {
				SelectWeaponSmart ();
			}
			Highlight_AllActionsAreas (selectedUnit);
			
			// Three button layouts: frozen-but-in-play units get the frozen setup, units in the
			// active list get the full human setup, and all others get the inactive setup.
			if (selectedUnit.isFrozenButInPlay) {
					WinFireButtons.Setup_HUMAN_FROZEN (selectedGameUnit);
			} else {
				bool bCanBeActivated = PHASE_UnitCanBeActivated(selectedUnit);
				
				
				if (bCanBeActivated) {
						WinFireButtons.Setup_HUMAN(selectedGameUnit, null, eWinFireStatus.UnitSelected, null, null, eAbilities.normalfire);
				} else {
						WinFireButtons.Setup_Inactive(selectedGameUnit);
				}	
			}

			Parent.CIM.NguiWindowsManager.WinBoxRight.DisplayUnitInfo(selectedUnit);
		}
	}
	
	private int numCurrentAvailableCombats(cGameUnit unit)
	{
		int res = 0;
		
		return res;
	}
	
	// Highlights All the potential actions areas for this unit, that means move and fire squares
	/*
	 * NOTE WELL: it is perfectly normal if I call this method more than one, self-hiding and overwriting.
	 */
	private void Highlight_AllActionsAreas(cGameUnit unit)
	{
		// Uses the deploy destinations, not the normal move ones, so the highlighted squares are
		// where the unit may be placed in this phase.
		List<MapSquare> sqs = unit.GetPossibleDestinationsForDeploy();
		Parent.CIM.EffectsManager.Highlight_AllActions_Areas(sqs, unit);
	}
	// Select The Best Weapon to show at first when elementart selects a Unit
	public void SelectFirstBestWeapon(cGameUnit unit)
	{
		// Goes through the usable weapons in list order and stops at the first one whose matching
		// enumerator (direct, sticky bomb or area) gives at least one action. For example, with
		// [area weapon with no targets, direct weapon with targets] it picks the second. If none
		// has a target, it falls back to the first usable weapon, or null if the list is empty.
		List<UnitWeapon> lstW = unit.unit.UsableWeapons;
		UnitWeapon weapontoselect = null;
		UnitWeapon firstvalidweapon = unit.unit.UsableWeapons.Count>0 ? unit.unit.UsableWeapons[0] : null;
		
		if (lstW!=null) {
				foreach (UnitWeapon w in lstW) {
					if (!w.IsAreaWeapon && w.GetShootingEnumerator(unit.unit).EnumerateAsList(true).Count>0) {
						weapontoselect=w;
						break;
					} else if(w.IsStickyBomb && w.GetStickyBombEnumerator(unit.unit).EnumerateAsList(true).Count>0)
					{
						weapontoselect = w;
						break;
					} else if(w.IsAreaWeapon && w.GetAreaShootingEnumerator(unit.unit).EnumerateAsList(true).Count>0)
					{
						weapontoselect = w;
						break;
					}
				}
				
		}

		if (weapontoselect!=null)
		{
					SelectWeapon(weapontoselect, eAbilities.normalfire);
		}
		else
		{
					SelectWeapon(firstvalidweapon,eAbilities.normalfire);
		}

	}
	
	// Method to chose the best weapon when you select a unit that was selected also before, 
	// so keeping the same weapon selected before gives a best UI experience.
	public void SelectWeaponSmart()
	{
	}
	
	public void SelectWeapon(UnitWeapon weapon, eAbilities fireability)
	{	
	}
	
	public void DeselectUnit()
	{
		// selected is cleared first, so a SelectUnit that returns early leaves no stale selection
		// behind while the move, start and destination highlights are hidden.
		selected = null;

		Parent.CIM.EffectsManager.HIDE_MOVE_AREAS();
		Parent.CIM.EffectsManager.Hide_HighlightStartAreas();
		Parent.CIM.EffectsManager.Hide_HighlightDestinationAreas();
		WinFireButtons.ShowUnfreezeAreasForThisUnit(null, false);
	}
	
	/*
	 * THIS SORT OF METHOD IS CALLED TO LAUNCH THE FIRE FROM ANOTHER STATE (not MAYBE FREEZING)
	 */
	public void LaunchFire(cWinFireButtonsParameter parameters)
	{
		// The parameters go unchanged to the fire-box state as its entry data.
		Parent.GoToState(Parent.S_BasicGameStateFireBox, parameters);
	}
	
	private ShootingAction isMapSquarePossibileShootingDestination(cGameUnit unit)
	{
			return null;
	}
	
	
	
	
	public override void Event_TouchStart(Hashtable obj3D, Hashtable obj2D, Gesture g)
	{
	}
	
	/// <summary>
	/// Only single-finger taps on a unit of the player's own nation that is in play and not a wreck
	/// select it. Taps on enemy units are ignored in this phase.
	/// </summary>
	public override void Event_SimpleTap(Hashtable obj3D, Hashtable obj2D, Gesture g)
	{
		
		//Action to select what we tap but only if we do not touch objects with more than 1 fingers..
		if (g.touchCount==1 && obj3D.Contains(Settings.TAG_UNIT))
		{
			GameObject u= (GameObject)obj3D[Settings.TAG_UNIT];
			cGameUnit cu = u.GetComponent<cGameUnit>();
			if (Parent.CIM.game_world.OwnArmy.NATION == (cu.unit.PlayerSide) ) {
				if (!cu.unit.CurrentSide.IsWreck && cu.isInPlay) {
					SelectUnit (u);
				}
			} else
			{
				// No enemies can be selected in deploy task
			}
		}
	}
	
	
	/// <summary>
	/// A unit drag starts only when all of these hold: one finger, a hit on a selectable own unit,
	/// a hold longer than 0.01 s, and movement of no more than 100 px on each axis. For example, a
	/// move of (120, 10) returns without a drag.
	/// </summary>
	public override void Event_TouchDown(Hashtable obj3D, Hashtable obj2D, Gesture g)
	{
		// Checking to drag a unitr
		if (g.touchCount == 1) {
			
			
			bool dodragScroll = false;
			if (obj3D.Contains(Settings.TAG_UNIT))
			{
						GameObject u= (GameObject)obj3D[Settings.TAG_UNIT];
						cGameUnit cu = u.GetComponent<cGameUnit>();
						if (cu.unit.PlayerSide != Parent.CIM.game_world.OwnArmy.NATION)
						{
								//OBV THIS CANNOT HAPPEN
						} else {
							if (cu.isSelectable()) {
									dodragScroll = true;
							}
							
							if (g.actionTime>0.01f & dodragScroll)
							{
									Vector2 dif = g.position - g.startPosition ;
									if (Mathf.Abs(dif.x)>100 | Mathf.Abs(dif.y) >100 )
									{
												return ;
									}
									// check if unit can be dragged,i.e. if it is in its own territory
									if (Parent.CIM.game_world.OwnArmy.NATION == cu.unit.PlayerSide)
									{
												SelectUnit(u);
												// SelectUnit can leave nothing selected (a unit not
												// in play or without a square), so the state changes
												// only when the selection really took. The
												// GameObject is passed as the drag state's data.
												if (selected == u) {
													Parent.GoToState(Parent.S_BasicGameStateDragUnitDeploy, selected);
												}
										}
							}
						}
			}
		}
	}
	public override void Event_TouchUp(Hashtable obj3D, Hashtable obj2D, Gesture g)
	{
		
		if (g.touchCount == 1) {
		}
	}
	
	/// <summary>
	/// Scrolling is on by default and is switched off only when the finger starts on an activable
	/// unit. It also needs drag scrolling enabled in the settings and CameraCanDrag, which
	/// baseSetup sets.
	/// </summary>
	public override void Event_DragStart(Hashtable obj3D, Hashtable obj2D, Gesture g)
	{
		if (g.touchCount == 1) {
			bool dodragScroll = true;
			if (obj3D.Contains(Settings.TAG_UNIT))
			{
					GameObject u= (GameObject)obj3D[Settings.TAG_UNIT];
					cGameUnit cu = u.GetComponent<cGameUnit>();
					if (cu.isActivable()) {
							dodragScroll = false;
					}
			}
			
			if (Settings.GET_DRAGSCROLL_ENABLED() && CameraCanDrag && dodragScroll) {
					ScrollActivated = true;
			}
		}
	
	}
	public override void Event_Drag(Hashtable obj3D, Hashtable obj2D, Gesture g)
	{
		// I didn't drag a unit, so I drag the scroll
		if (g.touchCount == 1 && ScrollActivated) {
			if (Settings.GET_DRAGSCROLL_ENABLED()) {
				Parent.CIM.DragCamera(g);
			}
		} else {
			ScrollActivated = false;
		}
	}
	public override void Event_DragEnd(Hashtable obj3D, Hashtable obj2D, Gesture g)
	{
		
		// Checks the camera position once the drag is over, then resets the scroll and
		// dragged-object state so the next gesture starts fresh.
		Parent.CIM.CheckCameraPosition();
		
		ScrollActivated = false;
		DraggingObject = null;
	}
	
	
	public override void Event_SwipeStart2Fingers(Hashtable obj3D, Hashtable obj2D, Gesture g)
	{
	}
	public override void Event_Swipe2Fingers(Hashtable obj3D, Hashtable obj2D, Gesture g)
	{
	}
	public override void Event_SwipeEnd2Fingers(Hashtable obj3D, Hashtable obj2D, Gesture g)
	{
	}
	public override void Event_Cancel2Fingers(Hashtable obj3D, Hashtable obj2D, Gesture g)
	{
	}
	public void ShowFireArrow(int weaponIdx, eAbilities fireAbility)
	{
		// weaponIdx indexes UsableWeapons of the selected unit. Area weapons go to the
		// blast-aiming state and all others to the single-target aiming state. With no selection,
		// nothing happens.
		if (selected != null) {
				UnitWeapon currentWeapon = selectedGameUnit.unit.UsableWeapons[weaponIdx];
				SelectWeapon(currentWeapon, fireAbility);
				cDragMirinoParameter p = new cDragMirinoParameter(selectedGameUnit, currentWeapon, fireAbility, weaponIdx, null, null, null);
				if (currentWeapon.IsAreaWeapon) {
					Parent.GoToState(Parent.S_BasicGameStateDragMirinoBlast, p);
				} else {
					Parent.GoToState(Parent.S_BasicGameStateDragMirino, p);
				}				
				return;
			} 
		
	}
	public void HideFireArrow()
	{
		UnityEngine.Debug.Log("AAA");
		bShowFireArrow = false;
	}

	/// <summary>
	/// Empty square gives NO_TARGET and a unit of the same side gives FRIEND. For an enemy, a
	/// missing attack value for its unit type gives VALID_NOWEAPON. Otherwise the weapon's shooting
	/// actions are scanned, and if none targets the unit the result is VALID_NOLOS.
	/// </summary>
	public eFireTargetResult CheckTarget(cGameUnit firing, MapSquareContent content, UnitWeapon weapon)
	{

		List<ShootingAction> actions = weapon.GetShootingEnumerator(firing.unit).EnumerateAsList(true); 
		eFireTargetResult res = eFireTargetResult.NO_TARGET;
		
		if (content.Unit==null) {
				res = eFireTargetResult.NO_TARGET;
		} else if (content.Unit!=null && content.Unit.unit.PlayerSide != firing.unit.PlayerSide)
		{
				if(weapon.AttackValues[(int)(content.Unit.unit.UnitType)].HasValue) {
						bool foundtarget = false;
						// The loop does not stop at a match, so the last matching action decides.
						// For example, [this weapon at X, other weapon at X] ends as
						// VALID_OTHERWEAPON.
						foreach (ShootingAction sa in actions) {
								if (sa.Target==content.Unit.unit && sa.Weapon == weapon) {
									res=eFireTargetResult.VALID;
									foundtarget= true;
								} else if (sa.target==content.Unit.unit && sa.Weapon != weapon ) {
									res = eFireTargetResult.VALID_OTHERWEAPON;	
									foundtarget = true;
								}
						}
						if (!foundtarget) {
							res = eFireTargetResult.VALID_NOLOS;
						}
				} else {
						res = eFireTargetResult.VALID_NOWEAPON;
				}
		} else if (content.Unit!=null && content.Unit.unit.PlayerSide == firing.unit.PlayerSide)
		{
				res = eFireTargetResult.FRIEND;
		}
		return res;
	}
	
	// Codice di debug
	void OnGUI2()
	{
	
			
			// Holding F logs where a named unit appears on screen. Input.ResetInputAxes clears all
			// input for one frame so the same press is not handled again elsewhere.
			if (Input.GetKey(KeyCode.F))
			{
				cGameUnit me = GameObject.Find("GERMAN_GER_PANZER_IV_0_1").GetComponentInChildren<cGameUnit>();
				
				Vector3 test = Settings.GAMEWORLD.CIM.mainCamera3D.WorldToScreenPoint(me.transform.position);
				
				Debug.Log(test);
				
				Input.ResetInputAxes();
				
			}
		
			RaycastHit hit;
			// Casts a ray from the screen centre, up to 300 units, against the map layer only, and
			// logs whether it hit.
			Ray r = Parent.CIM.mainCamera3D.ScreenPointToRay(new Vector3((float)Screen.width/2,(float)Screen.height/2,0));
		
			if (Physics.Raycast(r, out hit, 300, Settings.lmGUI_MAP)) {
					if (hit.transform!=null)
					{
						Debug.Log("MAP HIT");
					}
					else
					{
						Debug.Log("MAP NOT HIT");
					}
				
			}
			else
			{
				Debug.Log("MAP NOT HIT");
			}
		
	}
	
	// Codice di debug
	void OnGUI_()
	{
		
		// Key-driven debug actions in priority order; only the first held key in the chain is
		// handled in a frame.
		if (Input.GetKey(KeyCode.O))
		{
			
			GameState gs = Settings.GAMEWORLD.GAME_Model.ComputerPlayer.GameState;
			int numsqs = gs.Squares.Length;
			GameObject[] goger = Settings.GAMEWORLD.CIM.EffectsManager.GetEffects(numsqs, eEffectTypes.MAP_SYMBOL_GER2);
			GameObject[] goalli = Settings.GAMEWORLD.CIM.EffectsManager.GetEffects(numsqs, eEffectTypes.MAP_SYMBOL_US2);
			
			int idx=0;
			
			foreach (MapSquare ms in gs.Squares)
			{
				// Each square of the computer player's game state gets its own pooled marker,
				// since both arrays are requested at the square count and idx moves on once per
				// square. The marker sits offset by 4 on x and z at height 1 and shows the
				// square's OwnerDepth.
				Vector3 pos = Settings.GAMEWORLD.GAME_Scenario.MapManager.GetWorldPosition_Units(ms.Position.Micro_y, ms.Position.Micro_x, UnitType.INFANTRY);
				pos.y = 1f;
				pos.x += 4f;
				pos.z += 4f;
				PlayerSide pls = ms.Owner;
				if (pls== PlayerSide.ALLIES)
				{
					goalli[idx].transform.position = pos;
					goalli[idx].gameObject.SetActive(true);
					goalli[idx].gameObject.transform.FindChild("GameObject").GetComponent<TextMesh>().text = ms.OwnerDepth.ToString();
					
				} else
				{
					goger[idx].transform.position = pos;
					goger[idx].gameObject.SetActive(true);
					goger[idx].gameObject.transform.FindChild("GameObject").GetComponent<TextMesh>().text = ms.OwnerDepth.ToString();
				}
				idx ++;
			}
			
			
			Input.ResetInputAxes();
		}
		else if (Input.GetKey(KeyCode.P))
		{
			Settings.GAMEWORLD.CIM.EffectsManager.HideAll(eEffectTypes.MAP_SYMBOL_US2);
			Settings.GAMEWORLD.CIM.EffectsManager.HideAll(eEffectTypes.MAP_SYMBOL_GER2);
			
			Input.ResetInputAxes();
		}
		else if (Input.GetKey(KeyCode.F))
		{
			
			cGameUnit ally = GameObject.Find("ALLIES_US_8TH_FIRE_0_4").GetComponentInChildren<cGameUnit>();
			cGameUnit german = GameObject.Find("GERMAN_GER_FIRE_901_0_2").GetComponentInChildren<cGameUnit>();
			
			Parent.CIM.EffectsManager.EffectsFire.ExecSampleFire(ally, german, eCombatResult.FAIL, ally.unit.UsableWeapons[0], null, german.unit.Rear);
			
			Input.ResetInputAxes();
		}
		else if (Input.GetKey(KeyCode.S))
		{
			
			
			// The scenario is saved as XML under the same PlayerPrefs key that the L branch then
			// names as the current scenario before reloading the scene.
			PlayerPrefs.DeleteKey("SAVETEMP");
			string s = scenario.ToXmlString();
			Debug.Log("SAVE " + s);
			PlayerPrefs.SetString("SAVETEMP",s);
			Input.ResetInputAxes();
		}
		else if (Input.GetKey(KeyCode.L))
		{
			
			Settings.SCENARIO_LOADSAVEDGAME = true;
			Settings.SCENARIO_CURRENT_NAME = "SAVETEMP";
			SMSceneManager s = GameEnvironment.Instance.SceneManager;
			s.LoadLevel("FieldMain", "Transitions/SMFadeTransition");
			
			Input.ResetInputAxes();
		}
		else if (Input.GetKey(KeyCode.Z))
		{

				Parent.CIM.Weather.SetTimeOfDay(Parent.CIM.Weather.currentTimeIdx+1);
				Debug.Log("WEATHER " + Parent.CIM.Weather.currentTimeIdx);
			
			Input.ResetInputAxes();
		}
		else if (Input.GetKey(KeyCode.U))
		{
			// The last action is undone, then the scenario and the acted-on unit are stored in
			// Settings for the reloaded scene to pick up. With no recorded action, only the input
			// is reset.
			PlayerAction pa = Parent.CIM.game_world.GAME_Model.lastActionForUndo;
			if (pa!=null)
			{
				pa.UndoAction(true);
				Settings.SCENARIO_FROMUNDO = Settings.GAMEWORLD.GAME_Model.scenario;
				Settings.SCENARIO_LOADFROMUNDO = true;
				Settings.UnitFromUndo = pa.Subject;
				SMSceneManager s = GameEnvironment.Instance.SceneManager;
				s.LoadLevel("FieldMain", "Transitions/SMFadeTransition");
			}
			Input.ResetInputAxes();
		}
		else if (Input.GetKey(KeyCode.Y))
		{
			
			
			GameObject d = GameObject.Find("Dice1");
			GameObject c = GameObject.Find("sprArrow_CR");
			// Projects the arrow sprite from the 2D UI camera to screen space, then casts from the
			// dice camera onto the dice layer, so the die is moved to the point under the sprite.
			Vector3 p = Parent.CIM.nguiCamera2D.WorldToScreenPoint(c.transform.position);
			Ray r = Parent.CIM.diceCamera3D.ScreenPointToRay(p);

			Vector3 target= Vector3.zero;

			RaycastHit hit;
			if (Physics.Raycast(r, out hit, 300, Settings.lmGUI_DICE)) {
					if (hit.transform!=null)
			{
						target = hit.point;
						d.transform.position = target;
			 }
				
			}


			Input.ResetInputAxes();
		}

		Event e = Event.current;
		string action = string.Empty;
        string key = string.Empty;
	}
	
	/*
	 * This method gets called when we press Right Mouse Button!!!
	 */
	public override void Event_RMB(Hashtable obj3D, Hashtable obj2D)
	{		
		// Shows the same context info as a double tap, but with no gesture.
		ShowContextInfo(Parent, obj3D, obj2D, null);
		
	}
	
	
	/// <summary>
	/// Keyboard scrolling, and edge scrolling when drag scrolling is disabled, run only while no
	/// single-finger drag scroll is active. The camera-position check runs once, when both
	/// scrolling flags are set, and then clears both flags.
	/// </summary>
	public override void OnUpdate()
	{
		// Only if I don't have an already started 1 finger drag...
		if (!ScrollActivated) {
				CheckScroll_KB ();
				if (!Settings.GET_DRAGSCROLL_ENABLED()) {
					MAP_SCROLL (null);
					if (bMapJustEndedScrolling && bMapStartedScrolling) {
							    Parent.CIM.CheckCameraPosition ();
							    bMapJustEndedScrolling = false;
							    bMapStartedScrolling = false;
					}
			
				}
		}
		
	}
}
