/*
 * A finite-state-machine state that runs while the player drags an aiming reticle from an
 * attacking unit across the map. On entry it receives a cDragMirinoParameter, builds the shooting
 * or sticky-bomb actions for the chosen weapon, opens the fire-info window and takes pooled marker
 * effects. Each OnUpdate raycasts the pointer onto the map, classifies the square under it with
 * CheckTarget, runs a line-of-sight check, places the blocking and penalty markers and draws the
 * reticle arrow. On release, getBack evaluates the target again and either moves to the fire box
 * state with the matching action or returns to the active state.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Parse;

[System.Serializable]
public class BasicGameStateDragMirino : FSMState 
{
	bool DragIsMap;

    // PARAMS
    cDragMirinoParameter pars;

    /// <summary>
    /// Both window references are fetched in OnEnter(object), so that entry must run before
    /// OnUpdate or getBack use them.
    /// </summary>
    vWinMessages            WinMessages;
    vWinFireButtons         WinFireButtons;


    /// <summary>
    /// Gates OnUpdate: set true on entry and false in getBack, so the reticle stops updating once
    /// the release has been handled.
    /// </summary>
    bool                     bShowFireArrow;

    /// <summary>
    /// Only one of these two lists is filled in OnEnter, depending on IsStickyBomb; the other stays
    /// an empty list, so loops over it in CheckTarget and LaunchFireMirino run zero times.
    /// </summary>
    List<ShootingAction> lst;
    List<StickyBombAction> lstBomb;

    Color arrowColor = Color.white;

    Color lastArrowColor = Color.white;

    /// <summary>
    /// Scratch values shared by OnUpdate and getBack; each of them rebuilds the ray, hit and result
    /// from the current pointer position.
    /// </summary>
    Ray  ray3D;

    RaycastHit  hitInfo;

    eFireTargetResult           res;

    /// <summary>
    /// Square content from the last successful raycast; it is only overwritten on a hit, so a frame
    /// whose ray misses keeps the previous content.
    /// </summary>
    MapSquareContent content;

    Vector3                 start = Vector3.zero;
    Vector3                 mousePos = Vector3.zero;
    Vector3                 target = Vector3.zero;

    float dist;

    /// <summary>
    /// Hit unit and square recorded on every successful raycast; OnUpdate compares the new hit
    /// against them to compute bShootable, and getBack passes them to the launch methods.
    /// </summary>
    cGameUnit lastUnitLocked;
    MapSquare lastCheckedSquare;
    MapSquare lastDestructionSquare;
    MapSquare nowCheckedSquare;

    /// <summary>
    /// Square where the LOS check stopped, plus its world position lifted to marker height.
    /// </summary>
    MapSquare blockingSquare;
    Vector3 blockingSquarePos = Vector3.zero;

    /// <summary>
    /// Pooled effects taken in OnEnter: one block highlight and ten markers each for -1 and -2
    /// terrain penalties, which is why the placement loop caps its indexes at 10.
    /// </summary>
    GameObject goSquareHighlighted;
    GameObject[] goSquareHighLosMinus1;
    GameObject[] goSquareHighLosMinus2;

    GameObject cube;

    /// <summary>
    /// Rebuilt whenever the checked square changes: htSquares is a set of square string keys
    /// already summed, and htPenalties maps each MapSquare to its total smoke penalty.
    /// </summary>
    Hashtable htSquares = new Hashtable();
    Hashtable htPenalties = new Hashtable();


    /// <summary>
    /// Builds the edge rectangles that MAP_SCROLL tests against, so this must run before the first
    /// update scrolls the map.
    /// </summary>
    void Start()                                                                        
    {

        // Impostazione per lo scroll della mappa: determinazione area per trigger
        MAP_SCROLL_SETUP();
        cube = GameObject.Find("CUBE_ONLY_FOR_ARROW");
        
    }

    public void OnEnterActions( )
    {
    }

    /// <summary>
    /// Resets only the release guard, so the next press-up is handled once by getBack.
    /// </summary>
    public override void OnEnter ( )
    {

        PressUpEventAlreadyManaged = false;
        
    }

    public override void OnEnter ( object userData)
    {

        Debug.Log(String.Format("{0}: Entering With data", this));

        PressUpEventAlreadyManaged = false;

        // Hides the buttons of the unit/weapon info window while aiming.
        vWinInfo_Unit_Weapon winInfo = (vWinInfo_Unit_Weapon)Parent.CIM.NguiWindowsManager.GetWindow(vWinInfo_Unit_Weapon.Name);
        winInfo.HideAllButtons();

        // Save parameters
        pars = (cDragMirinoParameter)userData;
        bShowFireArrow = true;

        lst = new List<ShootingAction>();
        lstBomb = new List<StickyBombAction>();
        // A sticky-bomb weapon enumerates StickyBombAction targets; any other weapon enumerates
        // ShootingAction targets.
        if (pars.Weapon.IsStickyBomb)
        {
            lstBomb = pars.Weapon.GetStickyBombEnumerator(pars.Attacker.unit).EnumerateAsList(true);
        }
        else
        {
            lst = pars.Weapon.GetShootingEnumerator(pars.Attacker.unit).EnumerateAsList(true);
        }

        //Prendi riferimenti di finestre in linea
        WinMessages = (vWinMessages)Parent.CIM.NguiWindowsManager.GetWindow(vWinMessages.Name);
        WinFireButtons = (vWinFireButtons)Parent.CIM.NguiWindowsManager.GetWindow(vWinFireButtons.Name);

        // Mostra popup previsione danni fuoco
        WinFireButtons.ShowFireInfo_HUMAN(pars);

        pars.Attacker.gameUnitSound.PlaySound("VARIOUS", eSoundsVARIOUS.short_woosh_4.ToString(), 0, 0);                   //create delay

        // Takes a single block-highlight effect; it is moved and toggled every frame in OnUpdate
        // and hidden again in OnExit.
        goSquareHighlighted = Parent.CIM.EffectsManager.GetEffects(1, eEffectTypes.MAP_AREAOUTSIDE_BLOCKLOS)[0];  // CUBO "LUCCICANTE" ORANGIONE

        goSquareHighLosMinus1 = Parent.CIM.EffectsManager.GetEffects(10, eEffectTypes.MAP_LOSPEN_1);  // MINUS 1
        goSquareHighLosMinus2 = Parent.CIM.EffectsManager.GetEffects(10, eEffectTypes.MAP_LOSPEN_2);  // MINUS 2

        // Starts with every penalty marker hidden so only markers placed by OnUpdate are visible.
        HideLosPenalties( );

    }
    /// <summary>
    /// Deactivates all -1 and -2 terrain markers and hides smoke labels through the effects
    /// manager; it runs on entry, whenever the checked square changes, when no square is under the
    /// pointer, and on exit.
    /// </summary>
    void HideLosPenalties()
    {
        foreach (GameObject go in goSquareHighLosMinus1)
        {
            go.SetActive(false);
        }
        foreach (GameObject goo in goSquareHighLosMinus2)
        {
            goo.SetActive(false);
        }
        Parent.CIM.EffectsManager.HideAll(eEffectTypes.MAP_LOSPEN_SMOKE);
    }

    void  Setup ( )
    {
    }
    
    
    
    /// <summary>
    /// Runs every frame until getBack clears bShowFireArrow: scroll at screen edges, raycast,
    /// classify the target, check line of sight, place markers, draw the arrow, then refresh the
    /// message and fire preview.
    /// </summary>
    public override void  OnUpdate ()                    
	{

		if ( bShowFireArrow )
		{
            MAP_SCROLL(Input.mousePosition);

            // True only when the hit unit (or, for destruction targets, the hit square) differs
            // from the previous frame's. Example: the pointer rests on unit A for three frames; it
            // is true on the first frame, if the previous hit was something else, and false on the
            // next two. It is passed to DrawMirino and gates the fire preview below.
            bool bShootable = true;

			//  Start position del mirino = Stating position dell'UNITA'
			start = pars.Attacker.DraggableObject.transform.position;

            mousePos = Input.mousePosition;

            target = Vector3.zero;
            ray3D = Parent.CIM.mainCamera3D.ScreenPointToRay(mousePos);

            // Stays NO_TARGET when the ray misses both map layers within 300 units.
            res = eFireTargetResult.NO_TARGET;

			if (Physics.Raycast (ray3D, out hitInfo, 300f,  Settings.lmGUI_MAP | Settings.lmGUI_MAPBACK ) && hitInfo.transform != null )
			{
                target = hitInfo.point;

                content = Parent.CIM.game_world.GAME_Scenario.MapManager.GetMapSquareContentByHitPoint( target );
 
                res = CheckTarget( pars.Attacker, content, pars.Weapon, pars );
                // A destruction result compares squares with the previous frame; the complementary
                // check below compares units.
                if (res == eFireTargetResult.VALID_DESTRUCTION_BUILDING || res == eFireTargetResult.VALID_DESTRUCTION_WRECK)
                {
                    // Se entro nello stesso quadrato dello scorso check non faccio nulla
                    if (lastDestructionSquare == content.Square )
                    {
                        bShootable = false;
                    }
                }
                if (res != eFireTargetResult.VALID_DESTRUCTION_BUILDING && res != eFireTargetResult.VALID_DESTRUCTION_WRECK)
                {
                    if (content.Unit == lastUnitLocked)
                    {
                        bShootable = false;
                    }
                }

                // Recorded after the comparisons, so the next frame compares against this frame's
                // hit.
                lastUnitLocked = content.Unit;
                lastDestructionSquare = content.Square;
			}

            // CHECK 1: TARGET DISTRUTTIBILE CON MIRINO?
            bool hasMirinoDestructionTargetInArea = false;
            // Set when the square under the pointer matches any precomputed wreck or building
            // destruction action; the flag suppresses the LOS block highlight and makes the arrow
            // drawn as a destruction aim.
            bool destructibleTargetInArea = false;
            if (pars.currentWreckShoots != null && pars.currentWreckShoots.Count > 0)
            {
                foreach (WreckDestructionAction shoot in pars.currentWreckShoots)
                {
                    if (shoot.TargetSquare == content.Square)
                    {
                        destructibleTargetInArea = true;
                        break;
                    }
                }
            }
            if (pars.currentBuildingShoots != null && pars.currentBuildingShoots.Count > 0)
            {
                foreach (BuildingDestructionAction shoot in pars.currentBuildingShoots)
                {
                    if (shoot.TargetSquare == content.Square)
                    {
                        destructibleTargetInArea = true;
                        break;
                    }
                }
            }
            if (destructibleTargetInArea == true)
            {
                hasMirinoDestructionTargetInArea = true;
            }

            LOSChecker checker = null;
            bool errorCheckingLos = false;

            // The LOS check and its markers need a square under the pointer; otherwise the markers
            // are hidden in the else branch.
            if (content != null && content.Square != null)
            {
                // A destroyed unit counts as no unit, so the LOS check then targets the square
                // instead.
                bool hasUnit = content != null && content.Unit != null && content.Unit.unit != null && !content.Unit.unit.IsDestroyed;

                // DistanceForPenalty is 7 for ordinary weapons and null for Hawkeye, howitzer or
                // indirect-fire weapons.
                checker = new LOSChecker
                {
                    Target = hasUnit ? content.Unit.unit : null,
                    TargetSquare = hasUnit ? null : content.Square,
                    Watcher = pars.Attacker.unit,
                    LimitedRange = pars.Weapon.LimitedRange,
                    DistanceForPenalty =
                        pars.Weapon.Hawkeye || pars.Weapon.Howitzer.HasValue || pars.Weapon.IndirectFire.HasValue ? null :
                            (int?)7
                };


                // The return value is kept as errorCheckingLos; the block highlight and the
                // blocked-arrow branch below run only when it is false.
                errorCheckingLos = checker.CheckLOS();
                // Out of range overrides the CheckTarget result: VALID_NORANGE when aiming at a
                // live unit, NO_TARGET_NORANGE for an empty square.
                if (checker.NoRange)
                {
                    if (hasUnit)
                    {
                        //  TARGET FUORI RANGE!
                        res = eFireTargetResult.VALID_NORANGE;
                    }
                    else
                    {
                        //  NON CI SONO TARGET FUORI RANGE!
                        res = eFireTargetResult.NO_TARGET_NORANGE;
                    }

                }

                //
                // LOS MARKER
                //
                if (errorCheckingLos == false && checker.LastCheckedSquare != null && !hasMirinoDestructionTargetInArea)
                {
                    // LastCheckedSquare is where the LOS line stopped; the highlight is placed on
                    // that square at height 2.5.
                    blockingSquare = checker.LastCheckedSquare;

                    // GetWorldPosition_Square takes Micro_y before Micro_x, throughout this file.
                    blockingSquarePos = Parent.CIM.game_world.GAME_Scenario.MapManager.GetWorldPosition_Square(
                        blockingSquare.Position.Micro_y,
                        blockingSquare.Position.Micro_x);

                    blockingSquarePos.y = 2.5f;

                    goSquareHighlighted.transform.position = blockingSquarePos;
                    goSquareHighlighted.gameObject.SetActive( true );
                }
                else
                {
                    goSquareHighlighted.gameObject.SetActive(false);
                }

                
                // Penalty markers are rebuilt only when the pointer enters a new square, not on
                // every frame.
                if (lastCheckedSquare != content.Square)
                {
                    lastCheckedSquare = content.Square;

                    int idx = 0;
                    int idx2 = 0;

                    // Clears the previous square's markers before placing the new ones.
                    HideLosPenalties();

                    if (checker.Penalties != null && checker.Penalties.Count > 0)
                    {
                        foreach (var penalty in checker.Penalties)
                        {

                            // Only LOS_TERRAIN penalties whose TotalValue is exactly -1 or -2 get
                            // a terrain marker; beyond ten of either value the extra penalties get
                            // none, because the pool holds ten.
                            if (penalty.Type == BonusModifierType.LOS_TERRAIN)
                            {
                                int val = penalty.TotalValue;
                                if (val == -1 && idx < 10)
                                {
                                    Vector3 posMinus1 = Parent.CIM.game_world.GAME_Scenario.MapManager.GetWorldPosition_Square(
                                        penalty.Square.Position.Micro_y,
                                        penalty.Square.Position.Micro_x);

                                    // With a SquareBeforeBlock the marker goes halfway between the
                                    // two squares. Example: centres at x=10 and x=12 put it at
                                    // x=11, on their shared edge.
                                    if (penalty.SquareBeforeBlock != null)
                                    {
                                        Vector3 posMinus1Last = Settings.GAMEWORLD.GAME_Scenario.MapManager.GetWorldPosition_Square(penalty.SquareBeforeBlock.Position.Micro_y, penalty.SquareBeforeBlock.Position.Micro_x);
                                        posMinus1 = Vector3.Lerp(posMinus1, posMinus1Last, 0.5f);
                                    }

                                    posMinus1.y = 2.5f;

                                    goSquareHighLosMinus1[idx].transform.position = posMinus1;
                                    goSquareHighLosMinus1[idx].SetActive(true);
                                    idx++;
                                }
                                if (val == -2 && idx2 < 10)
                                {
                                    Vector3 posMinus2 = Parent.CIM.game_world.GAME_Scenario.MapManager.GetWorldPosition_Square(
                                        penalty.Square.Position.Micro_y,
                                        penalty.Square.Position.Micro_x);

                                    if (penalty.SquareBeforeBlock != null)
                                    {
                                        Vector3 posMinus2Last = Settings.GAMEWORLD.GAME_Scenario.MapManager.GetWorldPosition_Square(penalty.SquareBeforeBlock.Position.Micro_y, penalty.SquareBeforeBlock.Position.Micro_x);
                                        posMinus2 = Vector3.Lerp(posMinus2, posMinus2Last, 0.5f);
                                    }

                                    posMinus2.y = 2.5f;

                                    goSquareHighLosMinus2[idx2].transform.position = posMinus2;
                                    goSquareHighLosMinus2[idx2].SetActive(true);
                                    idx2++;
                                }
                            }

                        }

                        #region LOS_SMOKE

                        // Groups LOS_SMOKE penalties by square and sums their Value. Example: two
                        // smoke penalties on one square with values -1 and -2 produce a single
                        // label reading -3.
                        htSquares.Clear();
                        htPenalties.Clear();
                        
                        int p = 0;
                        foreach (var penalty in checker.Penalties)
                        {
                            // Reset for each penalty, so a total never carries over from another
                            // square.
                            p=0;
                            if (penalty.Type == BonusModifierType.LOS_SMOKE)
                            {
                                string posKey = penalty.Square.ToString();
                                // Only the first penalty seen for a square starts a sum; later
                                // ones with the same key are skipped here because the inner loop
                                // already added them.
                                if (!htSquares.ContainsKey(posKey))
                                {
                                    p = penalty.Value;
                                    htSquares.Add(posKey, null);

                                    foreach (var penalty2 in checker.Penalties)
                                    {
                                        // Other penalties are matched by string key, and the
                                        // current penalty is excluded by reference because its
                                        // value is already in p.
                                        if (penalty2 != penalty && penalty2.Type == BonusModifierType.LOS_SMOKE && penalty2.Square.ToString() == posKey)
                                        {
                                            p += penalty2.Value;
                                        }
                                    }

                                    htPenalties.Add(penalty.Square, p);
                                }
                            }
                        }
                        if (htPenalties.Count > 0)
                        {
                            // Requests one smoke effect for each distinct square.
                            GameObject[] goSmokes2 = Parent.CIM.EffectsManager.GetEffects(htPenalties.Count, eEffectTypes.MAP_LOSPEN_SMOKE);

                            int pp = 0;
                            foreach (DictionaryEntry ento in htPenalties)
                            {
                                MapSquare target = (MapSquare)ento.Key;
                                int value = (int)ento.Value;

                                Vector3 posMinus2 = Settings.GAMEWORLD.GAME_Scenario.MapManager.GetWorldPosition_Square(
                                    target.Position.Micro_y,
                                    target.Position.Micro_x);

                                // Labels sit at marker height and are shifted 2 units back on z
                                // from the square centre.
                                posMinus2.y = 2.5f;
                                posMinus2.z -= 2;

                                // Each smoke effect carries a UILabel at the child path
                                // Container/Label, which shows the summed value.
                                UILabel lblSmoke = goSmokes2[pp].transform.FindChild("Container/Label").gameObject.GetComponent<UILabel>();
                                lblSmoke.text = value.ToString();

                                goSmokes2[pp].transform.position = posMinus2;
                                goSmokes2[pp].SetActive(true);
                                pp++;
                            }
                        }

                        #endregion 

                        

                        


                    }

                    lastCheckedSquare = content.Square;
                }
                
                


            }
            else
            {
                // Nothing under the pointer, so any markers left from the previous square are
                // hidden.
                HideLosPenalties();
            }
		


		//  Scelta delle frecce del mirino

            MapSquare sqStart = null;
            // The arrow starts at the watcher square reported by the LOS check when there is one,
            // else at the attacker's square; this replaces the start taken from the draggable
            // object above.
            if (checker != null && checker.WatcherSquare != null)
            {
                sqStart = checker.WatcherSquare;
            }
            else
            {
                sqStart = pars.Attacker.unit.Square;
            }

            start = Parent.CIM.game_world.GAME_Scenario.MapManager.GetWorldPosition_Square(
                    sqStart.Position.Micro_y,
                    sqStart.Position.Micro_x);

            // Three drawing cases: a destruction target, a line blocked before the target, or a
            // plain arrow coloured by res.
            if (hasMirinoDestructionTargetInArea)
			{
				Parent.CIM.EffectsManager.DrawMirino(start, target, eFireTargetResult.VALID_DESTRUCTION_BUILDING, bShootable, pars.Attacker.ArmyDirection, eArrowType.Arrow, true );
			}
            else if (!errorCheckingLos && checker != null && checker.LastCheckedSquare != null)
            {
                Vector3 watcherPos = Parent.CIM.game_world.GAME_Scenario.MapManager.GetWorldPosition_Square(
                    sqStart.Position.Micro_y,
                    sqStart.Position.Micro_x);

                Vector3 lastPos = Parent.CIM.game_world.GAME_Scenario.MapManager.GetWorldPosition_Square(
                    checker.LastCheckedSquare.Position.Micro_y,
                    checker.LastCheckedSquare.Position.Micro_x);

                // Converts the aim direction into a heading on the x-z plane. Angle is measured
                // from +z and negated when the target is right of or level with the watcher, then
                // 90 is added. Example: aiming along +x gives 90, negated to -90, plus 90 is 0, so
                // cos and sin give (1,0,0); aiming along +z gives 0+90, giving (0,0,1).
                Vector3 newTarget = target - watcherPos;
                float angle = Vector3.Angle(newTarget, new Vector3(0, 0, 1));
                Vector3 tgtinverted = pars.Attacker.gameObject.transform.InverseTransformPoint(watcherPos);
                if (target.x >= watcherPos.x)
                {
                    angle = -angle;
                }

                float f1 = Vector3.Distance(watcherPos, lastPos);
                // prolunga di un 90°
                angle += 90;

                // Point along the aim direction at the distance where LOS stopped, so the first
                // segment of the arrow ends at the block.
                Vector3 lastPoint = (watcherPos) + new Vector3(
                    Mathf.Cos((Mathf.Deg2Rad) * angle),
                    0,
                    Mathf.Sin((Mathf.Deg2Rad) * angle)) * f1;

                lastPoint.y = 2f;

                // A blocked line always reports NO_LOS, overriding the CheckTarget result for both
                // the arrow and the message.
                res = eFireTargetResult.NO_LOS;

                Parent.CIM.EffectsManager.DrawMirino(start, lastPoint, start, target, res, bShootable, pars.Attacker.ArmyDirection, eArrowType.Arrow, true);
            }
            else
			{
				Parent.CIM.EffectsManager.DrawMirino(start, target, res, bShootable, pars.Attacker.ArmyDirection, eArrowType.Arrow, true );
            }

            // The on-screen message shows the final res after range and LOS overrides.
            WinMessages.DisplayLabelMessageFireTarget(res);

            // Preview refreshes only on the frame the target changes; it searches lst only, so
            // sticky-bomb targets never get a preview here.
            if (bShootable && content.Unit != null)
            {
                bool isSuppressFire = pars.fireAbility == eAbilities.suppressfire;

                foreach (ShootingAction sh in lst)
                {
                    if (sh.Target == content.Unit.unit)
                    {
                        WinFireButtons.ShowFirePreview(sh, isSuppressFire);
                        break;
                    }
                    
                    
                }
            }
            else if(content.Unit == null)
            {
                WinFireButtons.HideFirePreview();
            }

		}
        
    }
    /// <summary>
    /// Each edge is tested on its own, so in a corner the camera is dragged in two directions in
    /// the same frame.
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
    /// Strips are 1/60 of the width and 1/50 of the height, with integer division. Example: at
    /// 1920x1080 the left strip is 32 pixels wide, the top strip 21 pixels high, and the right rect
    /// starts at x=1888.
    /// </summary>
    public void MAP_SCROLL_SETUP()
    {
        // LEFT
        rLeft = new Rect(0, 0, Screen.width / 60, Screen.height);
        // TOP
        rTop = new Rect(0, 0, Screen.width, Screen.height / 50);
        // RIGHT
        rRight = new Rect(Screen.width - Screen.width / 60, 0, Screen.width, Screen.height);
        // BOTTOM
        rBottom = new Rect(
            0,
            Screen.height - Screen.height / 50,
            Screen.width,
            Screen.height);
    }

    public override void Event_Drag(Hashtable obj3D, Hashtable obj2D, Gesture g)
	{    
	}
    
    /// <summary>
    /// Branch order matters: an empty square can only be a building target, a wreck only a wreck
    /// target, an enemy is checked against the enumerated actions, and a friendly unit gives
    /// FRIEND. None of the loops break, so with several matches the last one in the list decides
    /// the result.
    /// </summary>
    public eFireTargetResult CheckTarget(cGameUnit firing, MapSquareContent content, UnitWeapon weapon, cDragMirinoParameter pars)
    {
        eFireTargetResult res = eFireTargetResult.NO_TARGET;

        if (content.Unit == null)
        {
            foreach (BuildingDestructionAction shoot in pars.currentBuildingShoots)
            {
                if (shoot.TargetSquare == content.Square)
                {
                    res = eFireTargetResult.VALID_DESTRUCTION_BUILDING;
                }
            }
        }
        else if (content.Unit != null && content.Unit.unit.CurrentSide.IsWreck)
        {
            foreach (WreckDestructionAction shoot in pars.currentWreckShoots)
            {
                if (shoot.TargetSquare == content.Square)
                {
                    res = eFireTargetResult.VALID_DESTRUCTION_WRECK;
                }
            }
        }
        // A questo punto è un controllo per un normale bersaglio
        else if (content.Unit != null && content.Unit.unit.PlayerSide != firing.unit.PlayerSide)
        {
            // AttackValues is indexed by the target's unit type; a null entry means this weapon
            // cannot attack that type, which gives VALID_NOWEAPON.
            if (weapon.AttackValues[(int)content.Unit.unit.UnitType] != null)           // weaponcontrop01: not null
            {

                bool findAnyPath = false;

                foreach (ShootingAction shoot in lst)
                {
                    if (shoot.Target == content.Unit.unit && shoot.Weapon == weapon)
                    {
                        res = eFireTargetResult.VALID;
                        findAnyPath = true;
                    }
                    else if (shoot.target == content.Unit.unit && shoot.Weapon != weapon)
                    {
                        res = eFireTargetResult.VALID_OTHERWEAPON;
                        findAnyPath = true;
                    }
                }
                foreach (StickyBombAction stickyShoot in lstBomb)
                {
                    if (stickyShoot.Target == content.Unit.unit && stickyShoot.Weapon == weapon)
                    {
                        res = eFireTargetResult.VALID;
                        findAnyPath = true;
                    }
                    else if (stickyShoot.Target == content.Unit.unit && stickyShoot.Weapon != weapon)
                    {
                        res = eFireTargetResult.VALID_OTHERWEAPON;
                        findAnyPath = true;
                    }
                }

                // An enemy the weapon can attack but with no enumerated action in either list is
                // reported as VALID_NOLOS.
                if (!findAnyPath)
                {
                    res = eFireTargetResult.VALID_NOLOS;
                }
            }
            else
            {
                res = eFireTargetResult.VALID_NOWEAPON;                                     // weaponcontrop01: not null else NOWEAPON
            }
            
        }
        else if (content.Unit != null && content.Unit.unit.PlayerSide == firing.unit.PlayerSide)
        {
            res = eFireTargetResult.FRIEND;
        }

        return res;
    }

    /// <summary>
    /// Returning from a pushed state: nothing happens after the tackle state, matched by its
    /// ToString name; any other state calls OnEnterActions, whose body here is empty.
    /// </summary>
    public override void  OnEnterFromPop ( FSMState state_pushed)
    {

        Debug.Log(String.Format("{0}: Entering", this));


        if (state_pushed.ToString() == "BasicGameStateTackle")
        { }
		else
			OnEnterActions ();

    }

    /// <summary>
    /// Arrows and the message label are hidden in getBack; exit clears the penalty markers and the
    /// block highlight.
    /// </summary>
    public override void  OnExit ()
    {
        HideLosPenalties();
        goSquareHighlighted.gameObject.SetActive(false);
        Settings.DebugLog(String.Format("{0}: Exiting for {1}", this, Parent.NextState));
    }
    
    public override void  Event_SimpleTap (Hashtable obj3D, Hashtable obj2D, Gesture g)                   { }

    bool waitForTouchToExit = false;

    public override void  Event_TouchStart(Hashtable obj3D, Hashtable obj2D, Gesture g)                   
    {
        if (waitForTouchToExit == true)
        {
        }
    }
    /// <summary>
    /// A touch release and an NGUI release both end in getBack; PressUpEventAlreadyManaged ensures
    /// only the first one acts.
    /// </summary>
    public override void  Event_TouchUp (Hashtable obj3D, Hashtable obj2D, Gesture g) 
    {
        getBack();
    }
    public override void  Event_DragStart (Hashtable obj3D, Hashtable obj2D, Gesture g)
    {
	}
    public override void Event_DragEnd(Hashtable obj3D, Hashtable obj2D, Gesture g)
    {
	}
    public override void  Event_SwipeStart2Fingers (Hashtable obj3D, Hashtable obj2D, Gesture g) 
    {    
    }
    public override void Event_Swipe2Fingers(Hashtable obj3D, Hashtable obj2D, Gesture g)
    {
    }
    /// <summary>
    /// After a two-finger swipe ends or is cancelled, the camera position is checked only when
    /// camera dragging is allowed.
    /// </summary>
    public override void Event_SwipeEnd2Fingers(Hashtable obj3D, Hashtable obj2D, Gesture g)
    {
        if (CameraCanDrag == true)
        {
            Parent.CIM.CheckCameraPosition();
        }
    }
    public override void Event_Cancel2Fingers(Hashtable obj3D, Hashtable obj2D, Gesture g)
    {
        if (CameraCanDrag == true)
        {
            Parent.CIM.CheckCameraPosition();
        }
    }

    /// <summary>
    /// Handles the release once: hides the aiming visuals, stops OnUpdate, then classifies the
    /// target at the release position with CheckTarget alone; the LOS and range checks of OnUpdate
    /// are not repeated here.
    /// </summary>
    private void getBack()
    {
        if (PressUpEventAlreadyManaged)
        {
            return;
        }
        PressUpEventAlreadyManaged = true;
        
		WinMessages.HideLabelMessageFireTarget();

		Parent.CIM.EffectsManager.HideArrows();
		
		bShowFireArrow = false;

        // LAUNCH ATTACK          
        //  Gli passo anche il target calcolato tramite raycast, in maniera tale che se sparo ad una unità fuori LOS,
        //      non lo vada a cercare perchè al 99% sarà marcato con selectable false. Ad esempio un'artiglieria.

        mousePos = Input.mousePosition;

        target = Vector3.zero;
        ray3D = Parent.CIM.mainCamera3D.ScreenPointToRay(mousePos);
        
        //  RICALCOLO
        res = eFireTargetResult.NO_TARGET;
        // On a miss res stays NO_TARGET and the state returns to the active state, even though
        // lastUnitLocked still holds the previous hit.
        if (Physics.Raycast(ray3D, out hitInfo, 300f, Settings.lmGUI_MAP | Settings.lmGUI_MAPBACK) && hitInfo.transform != null)
		{
            target = hitInfo.point;

            content = Parent.CIM.game_world.GAME_Scenario.MapManager.GetMapSquareContentByHitPoint(target);

            res = CheckTarget(pars.Attacker, content, pars.Weapon, pars);

            lastUnitLocked = content.Unit;
            lastDestructionSquare = content.Square;
        }

        // Only VALID launches a shot; VALID_OTHERWEAPON, VALID_NOLOS, VALID_NOWEAPON, FRIEND and
        // NO_TARGET all play the lock sound and reselect the same unit.
        if (res == eFireTargetResult.VALID)
        {
            LaunchFireMirino(lastUnitLocked, pars.fireAbility, pars.Weapon);
        }
        else if (res == eFireTargetResult.VALID_DESTRUCTION_BUILDING)
        {
            LaunchDestructionMirino(lastDestructionSquare, eAbilities.destruction, pars.Weapon);
        }
        else if (res == eFireTargetResult.VALID_DESTRUCTION_WRECK)
        {
            LaunchDestructionMirino(lastDestructionSquare, eAbilities.destruction, pars.Weapon);
        }
        else
        {
            pars.Attacker.gameUnitSound.PlaySound("VARIOUS", eSoundsVARIOUS.lock_deadbolt.ToString(), 0, 0);

            Parent.GoToState( Parent.S_BasicGameStateActive, eStateActive_EnterAction.RESELECT_SAMEUNIT);
        }
    }

    /// <summary>
    /// Looks for this weapon's action against the target in the attacker's freshly fetched shooting
    /// actions, and in lstBomb for sticky bombs. A shooting action takes precedence over a sticky
    /// one; if neither is found it returns without changing state.
    /// </summary>
    public void LaunchFireMirino( cGameUnit target, eAbilities fireAbility , UnitWeapon weapon )
	{
        List<ShootingAction> actions = pars.Attacker.GetShootingActions(weapon);
        ShootingAction action = null;
        StickyBombAction stickyAction = null;

        bool suppressFire = false;

        if (fireAbility == eAbilities.suppressfire)
        {
            suppressFire = true;
        }

        foreach (ShootingAction act in actions)
        {
                if (weapon == act.Weapon && act.target == target.unit && act.Shooter == pars.Attacker.unit)
                {
                    action = act;
                    // The matched action object itself is marked as suppressive fire when the
                    // ability is suppressfire, before it is handed to the fire box.
                    action.IsSuppressiveFire = suppressFire;
                }
        }

        foreach (StickyBombAction act in lstBomb)
        {
            if (weapon == act.Weapon && act.Target == target.unit)
            {
                stickyAction = act;
            }
        }

        if (action == null && stickyAction == null)
		{
			return;
		}
        
        cWinFireButtonsParameter parsWinFire = null;
        if (action != null)
        {
            parsWinFire = new cWinFireButtonsParameter(pars.Attacker, target, action, false);
        }
        else if (stickyAction != null)
        {
            parsWinFire = new cWinFireButtonsParameter(pars.Attacker, target, stickyAction, false);
        }

        Parent.GoToState(Parent.S_BasicGameStateFireBox, parsWinFire);

        
	}
    /// <summary>
    /// Finds the building and wreck destruction actions aimed at the square, the last match of each
    /// kind winning. Both go to the fire box, one of them possibly null, and an exception is thrown
    /// only when neither exists; fireAbility is not read.
    /// </summary>
    public void LaunchDestructionMirino(MapSquare targetSquare, eAbilities fireAbility, UnitWeapon weapon)
    {
        BuildingDestructionAction myShootBuilding = null;
        WreckDestructionAction myShootWreck = null;

        foreach (BuildingDestructionAction shoot in pars.currentBuildingShoots)
        {
            if (shoot.TargetSquare == targetSquare)
            {
                myShootBuilding = shoot;
            }
        }
        foreach (WreckDestructionAction shoot in pars.currentWreckShoots)
        {
            if (shoot.TargetSquare == targetSquare)
            {
                myShootWreck = shoot;
            }
        }


        if (myShootBuilding == null && myShootWreck == null)
        {
            throw new Exception("No destruction actions!!");
        }

        cWinFireButtonsParameter parsWinFire = new cWinFireButtonsParameter(pars.Attacker, myShootBuilding, myShootWreck, false);
        Parent.GoToState(Parent.S_BasicGameStateFireBox, parsWinFire);


    }

    /// <summary>
    /// A release reported through NGUI ends aiming the same way as a touch release.
    /// </summary>
    public override void Event_NGUI_OnPress(bool isPressed)
    {
        Debug.Log("!! PRESS " + isPressed);
        if (isPressed == false)
        {
            getBack();
        }
    }
}



/// <summary>
/// Carries the attacker, weapon, fire ability and precomputed building and wreck destruction
/// actions into the state through OnEnter(object). CheckTarget and LaunchDestructionMirino iterate
/// both destruction lists directly, so those lists need to be non-null when a square is checked.
/// </summary>
public class cDragMirinoParameter
{
	public cGameUnit		Attacker;
    public UnitWeapon Weapon;
    public eAbilities fireAbility;
    public int weaponIndex;

    public List<BuildingDestructionAction> currentBuildingShoots;
    public List<WreckDestructionAction> currentWreckShoots;
    public List<StickyBombAction> currentStickyShoots;

    public cDragMirinoParameter(cGameUnit att, UnitWeapon wea, eAbilities fireAb, int weaponIdx, List<BuildingDestructionAction> _currentBuildingShoots, List<WreckDestructionAction> _currentWreckShoots, List<StickyBombAction> _currentStickyShoots)
    {
        Attacker = att;                         //  Chi spara?
        Weapon = wea;                           //  Quale weapon usa
        fireAbility = fireAb;
        weaponIndex = weaponIdx;
        currentBuildingShoots = _currentBuildingShoots;
        currentWreckShoots = _currentWreckShoots; 
        currentStickyShoots = _currentStickyShoots;
    }
}
