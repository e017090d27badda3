/*
 * Runs the drag-to-aim step for an area (blast) weapon as one state of the game's state machine.
 * OnEnter with a cDragMirinoParameter stores the attacker and weapon, lists the weapon's
 * area-shooting actions, highlights them and shows the fire HUD. While the arrow is shown, each
 * OnUpdate scrolls the camera at screen edges and casts the pointer ray to pick the blast pattern
 * under it, refreshing the HUD when the pick changes. A touch-up or bottom-bar press calls getBack
 * once per entry, which either fires the picked action through the fire-box state or returns to
 * the active state. OnEnter with data must run before OnUpdate, since pars and the window
 * references are set there.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class BasicGameStateDragMirinoBlast : FSMState
{
    private Color arrowColor = Color.white;
    private Color lastArrowColor = Color.white;
    private bool DragIsMap;
    /// <summary>
    /// Attacker, weapon and fire ability for this aim, set only by OnEnter with user data.
    /// </summary>
    private cDragMirinoParameter pars;
    private vWinMessages WinMessages;
    private vWinFireButtons WinFireButtons;
    /// <summary>
    /// True from OnEnter with data until getBack; OnUpdate does nothing while false.
    /// </summary>
    private bool bShowFireArrow;
    private Vector3 start = Vector3.zero;
    private Vector3 mousePos = Vector3.zero;
    private Vector3 target = Vector3.zero;
    /// <summary>
    /// Area-shooting actions enumerated on entry; CheckTarget also loops over them.
    /// </summary>
    private List<AreaShootingAction> lst;

    private Ray ray3D;
    private RaycastHit hitInfo;
    private eFireTargetResult res;
    private MapSquareContent content;
    private float dist;
    private cGameUnit lastUnitLocked;
    private bool waitForTouchToExit = false;
    // for arrow visualize
    private GameObject cube;
    /// <summary>
    /// Action under the pointer at the last update, or null; used both to detect a change of pick
    /// and by getBack to decide whether to fire.
    /// </summary>
    private AreaShootingAction lastAreaShootingActionSelected;
  
  #region STANDARD_METHODS

  /// <summary>
  /// Builds the edge-scroll rectangles from the screen size at start and finds the arrow cube by
  /// name.
  /// </summary>
  private void Start()
  {
    MAP_SCROLL_SETUP();
    cube = GameObject.Find("CUBE_ONLY_FOR_ARROW");
    }
    //----------------------------------
    // OnEnterActions
    //----------------------------------
    public void OnEnterActions()
    {
  
    }
    /// <summary>
    /// Without data only the press guard is reset; pars and the windows keep the values from an
    /// earlier entry.
    /// </summary>
    public override void OnEnter()
    {
    // Lets getBack act again for this entry.
    PressUpEventAlreadyManaged = false;
    //note in mirino with drag, PressUp doesn't clean gamestate.
    }
    public override void OnEnter(System.Object userData)
    {
 
    Debug.Log(String.Format("{0}: Entering With data", this));
    PressUpEventAlreadyManaged = false;
    //occorre nascondere la info della tab

    vWinInfo_Unit_Weapon tempWindow = (vWinInfo_Unit_Weapon)Parent.CIM.NguiWindowsManager.GetWindow(vWinInfo_Unit_Weapon.Name);
    tempWindow.HideAllButtons();
    pars = (cDragMirinoParameter)userData;
    bShowFireArrow = true;
    lst = pars.Weapon.GetAreaShootingEnumerator(pars.Attacker.unit).EnumerateAsList(true);
    Parent.CIM.EffectsManager.HIDE_SHOOT_AREAS();
    Parent.CIM.EffectsManager.HIDE_SHOOT_GRENADE_AREAS();
    // With no actions nothing is highlighted, but aiming still runs and can only end by going
    // back.
    if (lst != null && lst.Count > 0)
    {
      Parent.CIM.EffectsManager.Highlight_GrenadeAreas(lst, pars.Attacker);
      }


    WinMessages = (vWinMessages)Parent.CIM.NguiWindowsManager.GetWindow(vWinMessages.Name);

    WinFireButtons = (vWinFireButtons)Parent.CIM.NguiWindowsManager.GetWindow(vWinFireButtons.Name);
     

     
    WinFireButtons.ShowFireInfo_HUMAN(pars);


    pars.Attacker.gameUnitSound.PlaySound("VARIOUS", eSoundsVARIOUS.short_woosh_4.ToString());
   
 
  }
  private void Setup()
  {
  }


 
  public override void OnUpdate()
  {
        if (bShowFireArrow)
        {

            MAP_SCROLL(new Vector2(Input.mousePosition.x, Input.mousePosition.y));
            // Starts true and turns false only when the same action is hit again, so a first hit,
            // a no-hit and a hit on an object without the component all count as changes.
            bool isChangedStatus = true;
            start = pars.Attacker.DraggableObject.transform.position;
            mousePos = Input.mousePosition;
            target = Vector3.zero;
            Vector3 drawMirinoTarget = Vector3.zero;

            ray3D = Parent.CIM.mainCamera3D.ScreenPointToRay(mousePos);
            res = eFireTargetResult.NO_TARGET;

            // This cast only places the sight on map surfaces and never changes res; on a miss the
            // sight target stays at the origin.
            if (Physics.Raycast(ray3D, out hitInfo,
                          300f, (int)Settings.lmGUI_MAP | (int)Settings.lmGUI_MAPBACK))
            {
                if (hitInfo.transform != null)
                {
                    drawMirinoTarget = hitInfo.point;
                }

            }


            // Only a hit on the blast-pattern layer can select an action; a hit lacking
            // AnimateRotateObject leaves res at NO_TARGET and keeps the previous pick.
            if (Physics.Raycast(ray3D, out hitInfo,
                          300f, (int)Settings.lmBLASTPATTERN))
            {
                target = hitInfo.point;


                if (hitInfo.transform != null)
                {
                    AnimateRotateObject ar = hitInfo.transform.GetComponent<AnimateRotateObject>();
                    if (ar != null)
                    {
                        AreaShootingAction sa = ar.areashoot;
                        res = eFireTargetResult.VALID;
                        if (sa == lastAreaShootingActionSelected)
                        {
                            isChangedStatus = false;
                        }
                        lastAreaShootingActionSelected = sa;
                    }
                }
            }
            else
            {
                res = eFireTargetResult.NO_TARGET;
                lastAreaShootingActionSelected = null;
            }

            Parent.CIM.EffectsManager.DrawMirino(start, drawMirinoTarget, res, isChangedStatus, pars.Attacker.ArmyDirection, eArrowType.Circle, false);

            // Details are redrawn only for a new pick, while with no pick they are hidden again on
            // every frame; an unchanged pick does nothing.
            if (lastAreaShootingActionSelected != null && isChangedStatus)
            {
                WinFireButtons.ShowBlastInfo(lastAreaShootingActionSelected.BlastArea, false);
                WinFireButtons.ShowIndirectFireInfo(true, lastAreaShootingActionSelected.IsDirectShot, pars.Attacker);
                Parent.CIM.EffectsManager.Highlight_BlastAreas(lastAreaShootingActionSelected);
            }
            else if (lastAreaShootingActionSelected == null)
            {
                WinFireButtons.HideBlastInfo();
                WinMessages.DisplayLabelMessageFireBlastTarget(false, false);
                WinFireButtons.ShowIndirectFireInfo(false, false, null);
                Parent.CIM.EffectsManager.HIDE_BlastAreas();
            }
        }
    }

    /// <summary>
    /// Each edge is tested on its own, so a pointer in a corner drags the camera in two directions
    /// in one frame.
    /// </summary>
    public void MAP_SCROLL(Vector2 position)
  {
    if (Utilities.IsInRect(rLeft, position))
    {
      Parent.CIM.DragCamera(eCameraDragDirections.Left);
    }

    if (Utilities.IsInRect(rTop, position))
    {
      Parent.CIM.DragCamera(eCameraDragDirections.Top);
    }
    if (Utilities.IsInRect(rRight, position))
    {
      Parent.CIM.DragCamera(eCameraDragDirections.Right);
    }
    if (Utilities.IsInRect(rBottom, position))
    {
      Parent.CIM.DragCamera(eCameraDragDirections.Bottom);
    }
  }
  /// <summary>
  /// With integer division on a 1920x1080 screen, rLeft is 32 pixels wide, rTop 21 high, and rRight
  /// starts at x 1888.
  /// </summary>
  public void MAP_SCROLL_SETUP()
  {
    //se mouse in rLeft dragsx; se rRigth dragdesx, etc
    rLeft = new Rect(0, 0, (Screen.width / 60), Screen.height);
    rTop = new Rect(0, 0, Screen.width, Screen.height / 50);
    rRight = new Rect((Screen.width - (Screen.width / 60)), 0, (Screen.width), Screen.height);
    rBottom = new Rect(0, (Screen.height - (Screen.height / 50)), Screen.width, (Screen.height));
    
  }
  #endregion

  #region EVENT_HANDLER
  public override void Event_Drag(Hashtable obj3D, Hashtable obj2D, Gesture g)
  {
    Debug.Log("DRAG");
    
  }
 

  /// <summary>
  /// Gives NO_TARGET for an empty square, FRIEND for a unit of the firing side, VALID_NOWEAPON when
  /// the weapon has no attack value for the enemy's unit type, and otherwise VALID_NOLOS, since
  /// nothing in the loop sets IsBlocked.
  /// </summary>
  public eFireTargetResult CheckTarget(cGameUnit firing, MapSquareContent content, UnitWeapon weapon)
  {
    eFireTargetResult result = eFireTargetResult.NO_TARGET;
    if (content.Unit == null)
      result = eFireTargetResult.NO_TARGET;
    else if (content.Unit != null && content.Unit.unit.PlayerSide != firing.unit.PlayerSide)
    {

      if (weapon.AttackValues[(int)content.Unit.unit.UnitType].HasValue)
      {
        bool IsBlocked = false;
        foreach ( AreaShootingAction a in  lst)
        {
        }

 
        if (!IsBlocked)
               result = eFireTargetResult.VALID_NOLOS;
      }
      else
        result = eFireTargetResult.VALID_NOWEAPON;
    }
    else if (content.Unit != null && content.Unit.unit.PlayerSide == firing.unit.PlayerSide)
      result = eFireTargetResult.FRIEND;

    return result;

  }
  /// <summary>
  /// Coming back from a state named BasicGameStateTackle does nothing; any other pushed state runs
  /// OnEnterActions.
  /// </summary>
  public override void OnEnterFromPop(FSMState state_pushed)

  {
    Debug.Log(String.Format("{0}: Entering", this));
    if (state_pushed.ToString() == "BasicGameStateTackle")
      return;
   
    else
      OnEnterActions();
  }

  /// <summary>
  /// Only the grenade area highlights are hidden here.
  /// </summary>
  public override void OnExit()
  {
    Parent.CIM.EffectsManager.HIDE_SHOOT_GRENADE_AREAS();
    
    Settings.DebugLog(String.Format("{0}: Exiting for {1}", this, Parent.NextState));
  }
   public override void Event_SimpleTap(Hashtable obj3D, Hashtable obj2D, Gesture g)
  {

  }
  public override void Event_TouchStart(Hashtable obj3D, Hashtable obj2D, Gesture g)
  {
    if (waitForTouchToExit)
    {
    }
  }
  /// <summary>
  /// Lifting the finger ends the aim, firing at the current pick if there is one.
  /// </summary>
  public override void Event_TouchUp(Hashtable obj3D, Hashtable obj2D, Gesture g)
  {
    getBack();
    
  }
  //evento dalla bottonera inferiore per tasto back
  public override void Event_NGUI_OnPress(bool isPressed)
  {
    // The back button of the lower bar ends the aim the same way as touch-up.
    getBack();
    
  }

  public override void Event_DragStart(Hashtable obj3D, Hashtable obj2D, Gesture g)
  {
    
  }
  public override void Event_DragEnd(Hashtable obj3D, Hashtable obj2D, Gesture g)
  {
   
   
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
  #endregion

  private void getBack()
  {
    // Runs on every call, before the guard, so the indirect-fire info is hidden even on a repeated
    // press.
    WinFireButtons.ShowIndirectFireInfo(false, false, null);
    // Touch-up and the bottom-bar press both land here; only the first one per entry goes on.
    if (PressUpEventAlreadyManaged)
      return;
    PressUpEventAlreadyManaged = true;

    Parent.CIM.EffectsManager.HideArrows();

    // Stops OnUpdate from redrawing the sight after the aim ends.
    bShowFireArrow = false;

    // Fires when the pointer was on a blast pattern at the last update; otherwise it plays a lock
    // sound and returns to the active state with the same unit reselected.
    if (lastAreaShootingActionSelected != null)
    {

      LaunchFireMirino(lastUnitLocked, pars.fireAbility, pars.Weapon);
    }
    else
    {
      pars.Attacker.gameUnitSound.PlaySound("VARIOUS", eSoundsVARIOUS.lock_deadbolt.ToString());
      Parent.GoToState(Parent.S_BasicGameStateActive, eStateActive_EnterAction.RESELECT_SAMEUNIT);
    }
  }

  /// <summary>
  /// Needs a non-null lastAreaShootingActionSelected; it passes the attacker and that action to the
  /// fire-box blast state.
  /// </summary>
  public void LaunchFireMirino(cGameUnit target, eAbilities fireAbility, UnitWeapon weapon)
  {
	  //tutorial actions can modify this action blastarea (in tutorial blastarea is mostly unique)
	if (lastAreaShootingActionSelected.GameState.CurrentTutorialItem != null)
	{
		// During a tutorial step of this type, the tutorial's own action replaces the pick, so
		// that blast is the one fired.
		if (lastAreaShootingActionSelected.GameState.CurrentTutorialItem.Type == TutorialItemType.AREASHOOTINGACTION)
		{
			AreaShootingAction ActionInTutorial = (AreaShootingAction)lastAreaShootingActionSelected.GameState.CurrentTutorialItem.GetAction(null);
			lastAreaShootingActionSelected = ActionInTutorial;
		}
	}
	// Moves the tutorial text on when the game model has a current tutorial item.
	if (Parent.CIM.game_world.GAME_Model.gameState.CurrentTutorialItem != null) {	
		vWinTutorialMessage tut = (vWinTutorialMessage)Settings.GAMEWORLD.CIM.NguiWindowsManager.GetWindow(vWinTutorialMessage.Name);
		tut.HandleNextMessage();
	}
	cFireBlastParameter par = new cFireBlastParameter(pars.Attacker, lastAreaShootingActionSelected);
    Parent.GoToState(Parent.S_BasicGameStateFireBoxBlast, par);
  }

}
