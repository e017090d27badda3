/*
 * Binds a game-rules Unit to its GameObject on the board and keeps the two in step. Setup, or a
 * lighter variant for items and info panels, links the unit, loads materials, the turret sprite
 * and sizes from the unit XML, finds child objects and finally places the piece on its square.
 * After that the component turns rule state into visuals: facing from eight direction codes, order
 * and activation tokens, sticky bombs, the armor badge and the wreck damage marker. It also
 * forwards move and fire queries to a vUnitMovementsManager. Infantry move their own object, while
 * other types are moved through a parent object, and DraggableObject hides that difference.
 * StartDrag records square, facing and rotation, and the ghost-clone methods use them to build
 * transparent copies that cannot be picked.
 */
using System.Collections;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Xml;
using System.Globalization;
using System.Linq.Expressions;
using System.Security;
using System.Security.Permissions;

using UnityEngine;
/// <summary>
/// Scene component for one board piece. The wrapped Unit holds the rule state, and most members
/// read or write through it, so one of the setup methods must assign unit before any other member
/// is used.
/// </summary>
public class cGameUnit : cSelectableObject {

    /// <summary>
    /// Fetched and set up in Setup, or added if missing in SetupNPCItem; the bomb coroutine plays
    /// its sounds through it.
    /// </summary>
    public cGameUnitSound gameUnitSound;


    public cInfantryAnimationInfo InfantryAnimationInfo;
    /// <summary>
    /// Rebuilt on every AssignUnitNumbers call, and only for infantry and jeeps; DrawDynamicArmor
    /// dereferences it, so other unit types must not reach that method.
    /// </summary>
    public cUnitNumbers vUnitNumbers;

    /// <summary>
    /// Visual bomb objects that UpdateStickyBombs keeps at the same count as unit.StickyBombs;
    /// index 0 is the oldest and is the first one removed.
    /// </summary>
    public List<GameObject> StickyBombs = new List<GameObject>();

    /// <summary>
    /// Facing passed in at Setup; infantry take it as their unit direction, and ghosts built by
    /// GetGhostClone reuse it.
    /// </summary>
    public int ArmyDirection;

    /// <summary>
    /// The child named TANK_TURRET under DraggableObject, picked up in Setup when it exists.
    /// </summary>
    public GameObject Tank_Turret;
    public GameObject Plane_Turret;

    /// <summary>
    /// Track trail children, looked up in Setup only for tanks and vehicles; ShowTankTracks needs
    /// both to be set.
    /// </summary>
    public GameObject TankTrackTrailLeft;
    public GameObject TankTrackTrailRight;

    /// <summary>
    /// Material captured right after the main texture is loaded; Material_MakeTransparent borrows
    /// its texture and Material_MakeNormal puts it back.
    /// </summary>
    Material origMaterial;
    GameObject goFireMods;

    /// <summary>
    /// Created only in Setup; all the action query methods below depend on it.
    /// </summary>
    vUnitMovementsManager moveManager;

    /// <summary>
    /// Rotation saved by StartDrag and restored by EndDrag.
    /// </summary>
    public Quaternion origRotation;
    public int direction;
    public int SCENARIO_ID;
    [HideInInspector]
    public Unit unit;
    [HideInInspector]
	public cArmy Army;
    [HideInInspector]
    public eUnitSide Side;
    [HideInInspector]
    public int LIFE;
    [HideInInspector]
    public int SUPPRESSED;

    public bool hasAlreadyDamageSmokeEffect;
    public AnimateUnit scriptAnimateUnit;

    /// <summary>
    /// Child SPRITE_ORDER found in Setup; every order token display goes through this renderer.
    /// </summary>
    SpriteRenderer sprOrder;
    /// <summary>
    /// Created on the first UpdateWreckDamageMarker call as a separate scene object, not as a child
    /// of the unit.
    /// </summary>
    SpriteRenderer srpWreckDamageMarker;

    public bool isItem;
    public cGameItem parentItem;
    public bool canBeActivatedAtThisTime;

    /// <summary>
    /// Both setup paths set it and LIFE to 1.
    /// </summary>
    int orig_LIFE;

    [HideInInspector]
    public GAME_WORLD game_world;
    [HideInInspector]
    public int StartMovement_OrigDirectionValue;
    [HideInInspector]
    public MapSquare StartMovement_OrigSquare;
    [HideInInspector]
    public int TemporaryDirection;

    public Vector3 baseOrientation = Vector3.zero;
    /// <summary>
    /// Set from the square position with Y first and X second.
    /// </summary>
    Vector2 start_area = Vector2.zero;
    /// <summary>
    /// Machine-gun position read from MGLOCALPOS with y forced to 0; it stays zero when that node
    /// is absent.
    /// </summary>
    public Vector3 MG_LocalPosition = Vector3.zero;
    /// <summary>
    /// Z scale read from the DIMENSION node of the unit XML; 1 when the node is absent.
    /// </summary>
    public float DIMENSION_Z = 1f;
    /// <summary>
    /// Setup fills the four slots from the children go_visibility1..4 into indices 0..3; index 1
    /// anchors the enemy and activated order tokens. Until Setup runs the slots are null.
    /// </summary>
    public GameObject[] goVisibility = new GameObject[4];

    [HideInInspector]
    public cGameUnitMarkers scriptGameUnitMarkers {
        get {
            return transform.GetComponent<cGameUnitMarkers>();
        }
    }

    [HideInInspector]
    public GameObject DraggableObject {
        get {
            if (unit.UnitType == UnitType.INFANTRY) {
                return gameObject;

            } else {
                return transform.parent.gameObject;
            }
        }
    }


    /// <summary>
    /// True only for a piece that is on a square, active in the scene, not showing its wreck side
    /// and not frozen.
    /// </summary>
    public bool isInPlay
    {
        get
        {
            if (CurrentArea != null && gameObject.activeSelf && !unit.CurrentSide.IsWreck && !unit.IsFrozen)
                return true;

            return false;
        }
    }

    /// <summary>
    /// Same test as isInPlay, except that unit.IsFrozen must be true.
    /// </summary>
    public bool isFrozenButInPlay
    {
        get
        {
            if (CurrentArea != null && gameObject.activeSelf && !unit.CurrentSide.IsWreck && unit.IsFrozen)
                return true;

            return false;
        }
    }

    [HideInInspector]
    public MapSquare CurrentArea {
        get {
            return unit.Square;
        }

        set {
            unit.Square = value;
        }
    }

    public string UNIT_NAME
    {
        get
        {
            return unit.Name;
        }
    }


    /// <summary>
    /// Height taken from Settings: the infantry value for infantry and the tank value for every
    /// other type.
    /// </summary>
    public float basePosY {
        get {
            if (unit.UnitType == UnitType.INFANTRY)
                return Settings.units_posy_inf;
            else return Settings.units_posy_tank;            
        }
    }
    
    /// <summary>
    /// Sprite name for a missed shot: infantry and vehicles have their own names, and any other
    /// type, tanks included, gets the tank name.
    /// </summary>
    public string sprDamageName
    {
        get
        {
            if (unit.UnitType == UnitType.INFANTRY)
                return "DAMAGE_MISS";
            else if (unit.UnitType == UnitType.VEHICLE)
                return "DAMAGE_MISS_LV";
            else return "DAMAGE_MISS_TANK";

        }
    }

    /// <summary>
    /// current resolves to the unit's current side. English nationality is checked before PlayerSide,
    /// so English units use their own atlas. Sides other than allied and German get null.
    /// </summary>
    public UIAtlas GetEditorAtlas_WIKI(eUnitSideAtlas side)
    {
        if (side == eUnitSideAtlas.current)
            side = unit.CurrentSide.IsFront ? eUnitSideAtlas.front : eUnitSideAtlas.back;

        if (side == eUnitSideAtlas.front)
        {


            if (unit.Nationality != null && unit.Nationality.ToUpper() == "ENG")
                return InfoUnitsPanelHandler.instance.GetAtlas( AtlasEnum.UnitENG );

            else if (unit.PlayerSide == PlayerSide.ALLIES)
                return InfoUnitsPanelHandler.instance.GetAtlas( AtlasEnum.UnitUSA );

            else if (unit.PlayerSide == PlayerSide.GERMAN)
                return InfoUnitsPanelHandler.instance.GetAtlas( AtlasEnum.UnitGER);

        }
        else
        {
            if (unit.Nationality != null && unit.Nationality.ToUpper() == "ENG")
                return InfoUnitsPanelHandler.instance.GetAtlas( AtlasEnum.UnitENG_BACK);

            else if (unit.PlayerSide == PlayerSide.ALLIES)
                return InfoUnitsPanelHandler.instance.GetAtlas( AtlasEnum.UnitUSA_BACK);

            else if (unit.PlayerSide == PlayerSide.GERMAN)
                return InfoUnitsPanelHandler.instance.GetAtlas( AtlasEnum.UnitGER_BACK);
        }

        return null;
    }


    /// <summary>
    /// Makes the same side and nation choice as GetEditorAtlas_WIKI, but loads the atlases by name
    /// through Settings.GAMEWORLD.CIM.getAtlas. Example: a German unit currently on its back side
    /// resolves current to back, then to "UnitGERAtlas_back". The ENG check ignores case and is
    /// tested before PlayerSide.
    /// </summary>
    public UIAtlas GetEditorAtlas(eUnitSideAtlas side)
    {
        if (side == eUnitSideAtlas.current)
            side = unit.CurrentSide.IsFront ? eUnitSideAtlas.front : eUnitSideAtlas.back;

        if (side == eUnitSideAtlas.front)
        {


            if (unit.Nationality != null && unit.Nationality.ToUpper() == "ENG")
                return Settings.GAMEWORLD.CIM.getAtlas("UnitENGAtlas");

            else if (unit.PlayerSide == PlayerSide.ALLIES)
                return Settings.GAMEWORLD.CIM.getAtlas("UnitUSAAtlas");

            else if (unit.PlayerSide == PlayerSide.GERMAN)
                return Settings.GAMEWORLD.CIM.getAtlas("UnitGERAtlas");

        }
        else
        {
            if (unit.Nationality != null && unit.Nationality.ToUpper() == "ENG")
                return Settings.GAMEWORLD.CIM.getAtlas("UnitENGAtlas_back");

            else if (unit.PlayerSide == PlayerSide.ALLIES)
                return Settings.GAMEWORLD.CIM.getAtlas("UnitUSAAtlas_back");

            else if (unit.PlayerSide == PlayerSide.GERMAN)
                return Settings.GAMEWORLD.CIM.getAtlas("UnitGERAtlas_back");
        }
        
        return null;
    }
    
    /// <summary>
    /// Brings the visual bomb list to the count in unit.StickyBombs, which is the source of truth;
    /// a null array leaves the visuals unchanged. When a bomber is given, new bombs are animated
    /// flying from that unit. Example: the unit holds 3 bombs and 1 is shown, so 2 are created,
    /// named STICKY_BOMB_1 and STICKY_BOMB_2, with indices 1 and 2.
    /// </summary>
    public void UpdateStickyBombs(cGameUnit bomber = null)
    {
        if (unit.StickyBombs == null)
            return;

        //se le bombe assegnate <  di quelle effettive
        if (unit.StickyBombs.Length > StickyBombs.Count)
        {
            int bombsToAssign = unit.StickyBombs.Length - StickyBombs.Count;

            for (int i = 0; i < bombsToAssign; i++)
            {
                // Each new bomb comes from the scenario for the unit's own side and is positioned
                // by a coroutine, so it appears at least 0.1 s later.
                GameObject newBomb = Settings.GAMEWORLD.GAME_Scenario.GetNewStickyBomb(unit.PlayerSide);
                newBomb.name = "STICKY_BOMB_" + StickyBombs.Count;
                StickyBombs.Add(newBomb);

                int stickyIndex = StickyBombs.Count - 1;
               
                StartCoroutine(routine_PlaceBomb(newBomb,bomber, stickyIndex));
            }           
        }
        else if (unit.StickyBombs.Length < StickyBombs.Count)
        {
            // A destroyed unit drops every visual bomb at once; otherwise the surplus is taken
            // from the front of the list, oldest first.
            if (unit.IsDestroyed)
            {
                foreach (GameObject go in StickyBombs)
                    DestroyImmediate(go);

                StickyBombs.Clear();
            }
            else
            {
                int bombsToRemove = StickyBombs.Count - unit.StickyBombs.Length;

                for (int i = 0; i < bombsToRemove; i++)
                {
                    GameObject toRemove = (GameObject)StickyBombs[0];
                    StickyBombs.RemoveAt(0);
                    DestroyImmediate(toRemove);
                }
            }
        }
    }

    /// <summary>
    /// Returns the oldest visual bomb, the same one a later decrease would remove first, or null
    /// when none is shown.
    /// </summary>
    public GameObject GetAStickyBomb()
    {
        if (StickyBombs != null && StickyBombs.Count > 0)
            return (GameObject)StickyBombs[0];

        return null;
    }

    /// <summary>
    /// Places one bomb, offset by its index so that several bombs sit side by side: index 2 lands 6
    /// further along x and 2 along z, at height 2.7. With a bomber, the bomb first rises from y -1
    /// to 2.5 at the bomber, pauses, flies to the target and bounces; counting the first wait this
    /// takes about 1.85 s. Without a bomber it is attached at once. Either way it ends parented to
    /// DraggableObject at the local offset and gets an AnimateStickyBomb component if it lacks one.
    /// </summary>
    IEnumerator routine_PlaceBomb(GameObject bomb, cGameUnit bomber,int index)
    {
        yield return new WaitForSeconds(0.1f);

        Vector3 unitLocalPos = gameObject.transform.localPosition;
        // The local target is built from this object's local position and applied only after the
        // bomb is reparented to DraggableObject.
        Vector3 BombLocalPos = unitLocalPos;
        BombLocalPos.x += 3 * index;
        BombLocalPos.y = 2.5f + 0.1f*index;
        BombLocalPos.z += 1 * index;

        // World target for the flight, with the same offsets as the local target.
        Vector3 BombWorldPos = gameObject.transform.position;
        BombWorldPos.x += 3*index;
        BombWorldPos.y = 2.5f + 0.1f * index;
        BombWorldPos.z += 1*index;

        if (bomber != null)
        {
            Vector3 bomberPos = bomber.transform.position;
            
            Vector3 steponeFrom = bomberPos;
            steponeFrom.y = -1f;
            Vector3 steponeTO = bomberPos;
            steponeTO.y = 2.5f;

            bomb.transform.position = steponeFrom;
            bomb.gameObject.SetActive(true);
            gameUnitSound.PlaySound("VARIOUS", eSoundsVARIOUS.S039572052_gun_cocking_01.ToString());
            iTween.MoveTo(bomb, iTween.Hash("position", steponeTO, "time", 0.5f, "easetype", iTween.EaseType.easeOutElastic));
            // Each wait is at least as long as the tween before it, so the next move starts only
            // after the previous one has finished.
            yield return new WaitForSeconds(.75f);
            gameUnitSound.PlaySound("VARIOUS", eSoundsVARIOUS.S008861719_knife_throw.ToString());
            iTween.MoveTo(bomb, iTween.Hash("position", BombWorldPos, "time", 0.5f, "easetype", iTween.EaseType.easeInBack));
            yield return new WaitForSeconds(0.5f);
            iTween.PunchScale(bomb, new Vector3(3, 1, 3), 0.5f);
            yield return new WaitForSeconds(0.5f);
            // Reparenting happens after the flight, so the tweens run in world space; the local
            // position then fixes the bomb relative to the piece so it follows later moves.
            bomb.transform.parent = DraggableObject.transform;
            bomb.transform.localPosition = BombLocalPos;
           
        }
        else
        {
               bomb.transform.parent = DraggableObject.transform;
            bomb.transform.localPosition = BombLocalPos;
            bomb.gameObject.SetActive(true);
        }

        
        NGUITools.AddMissingComponent<AnimateStickyBomb>(bomb);
    }


    /// <summary>
    /// current returns the texture of whichever side is showing; front and back pick that side no
    /// matter which one is current.
    /// </summary>
    public string GetEditorSpriteName(eUnitSideAtlas side)
    {
        if (side == eUnitSideAtlas.current)
            return unit.CurrentSide.Texture_Editor;
        else
        {
            if (side == eUnitSideAtlas.front)
                return unit.FrontSide.Texture_Editor;
            else
                return unit.BackSide.Texture_Editor;
        }
    }


    /// <summary>
    /// Board position of the current square from MapManager, with micro y passed before micro x;
    /// Vector3.zero when the unit has no square. The camera helpers aim at this value.
    /// </summary>
    public Vector3 WorldPosition
    {
        get
        {
            if (CurrentArea != null)
                return game_world.GAME_Scenario.MapManager.GetWorldPosition_Units(CurrentArea.Position.Micro_y, CurrentArea.Position.Micro_x, unit.UnitType);

            return Vector3.zero;
        }
        
    }

    /// <summary>
    /// Position of the rear square for units that have one, otherwise the position of the current
    /// square, which must then exist.
    /// </summary>
    public Vector3 WorldPosition_Rear
    {
        get
        {
            if (unit.Rear != null)
                return game_world.GAME_Scenario.MapManager.GetWorldPosition_Units(unit.Rear.Position.Micro_y, unit.Rear.Position.Micro_x, unit.UnitType);

            else return game_world.GAME_Scenario.MapManager.GetWorldPosition_Units(CurrentArea.Position.Micro_y, CurrentArea.Position.Micro_x, unit.UnitType);
        }

    }

    
    /// <summary>
    /// Infantry use the position of their square. Other types use the midpoint of the front and
    /// rear squares (Lerp at 0.5), so effects are centered on a two-square piece, and for them
    /// unit.Rear must be set. Example: squares at x 10 and x 20 give x 15.
    /// </summary>
    public Vector3 WorldPositionForParticles
    {
        get
        {
            if (unit.UnitType == UnitType.INFANTRY)
                return game_world.GAME_Scenario.MapManager.GetWorldPosition_Units(CurrentArea.Position.Micro_y, CurrentArea.Position.Micro_x, unit.UnitType);

            Vector3 pos1 = game_world.GAME_Scenario.MapManager.GetWorldPosition_Units(CurrentArea.Position.Micro_y, CurrentArea.Position.Micro_x, unit.UnitType);
            Vector3 pos2 = game_world.GAME_Scenario.MapManager.GetWorldPosition_Units(unit.Rear.Position.Micro_y, unit.Rear.Position.Micro_x, unit.UnitType);

            Vector3 ret = Vector3.Lerp(pos1, pos2, .5f);            
            return ret;
        }

    }


    /// <summary>
    /// True when the current side has any ambush value, true or false; isInAmbush checks that the
    /// value is true.
    /// </summary>
    public bool hasAmbush()
    {
        return (unit.CurrentSide.Ambush.HasValue);
    }

    /// <summary>
    /// Builds a throwaway AmbushAction for this unit and reports whether its rules allow the action
    /// now; canTripodNow and canOppFireActionNow follow the same pattern with their own action
    /// types.
    /// </summary>
    public bool canAmbushNow()
    {
        AmbushAction am = new AmbushAction(unit);
        return am.Consequence_CanDoAction;
    }

    public bool hasTripod()
    {
        return (unit.CurrentSide.Tripod.HasValue);
    }

    public bool canTripodNow()
    {
        TripodAction am = new TripodAction(unit);
        return am.Consequence_CanDoAction;
    }

    public bool canOppFireActionNow()
    {
        OpportunityFireAction am = new OpportunityFireAction(unit);
        return am.Consequence_CanDoAction;
    }

    public bool hasOpportunityFire()
    {
        return unit.HasOpportunityFire;
    }
   
   

    /// <summary>
    /// True when the options returned with the flags true, false, false include one named exactly
    /// PANZERFAUST.
    /// </summary>
    public bool hasAttchablePanzerFaust()
    {
        List<RecruitmentOption> options = unit.GetUsableRecruitmentOptions(true,false,false);
        RecruitmentOption panzF = options.Find(x => x.Name == "PANZERFAUST");

        return panzF != null;
    }

    /// <summary>
    /// Two-letter prefix used in order token sprite names: US or GE, and null for any other side.
    /// </summary>
    public string nationPrefix2char
    {
        get
        {
            if (unit.PlayerSide == PlayerSide.ALLIES)
                return "US";

            else if (unit.PlayerSide == PlayerSide.GERMAN)
                return "GE";

            return null;
        }
    }

    /// <summary>
    /// Allied units get UK when Nationality equals ENG exactly, case included, unlike the atlas
    /// methods, which upper-case it first; other allied units get US, German units get GER and any
    /// other side gets null.
    /// </summary>
    public string nationPrefix3charForHelmet
    {
        get
        {
            if (unit.PlayerSide == PlayerSide.ALLIES)
            {
                if (unit.Nationality == "ENG")
                    return "UK";
                else
                    return "US";
            }
                

            else if (unit.PlayerSide == PlayerSide.GERMAN)
                return "GER";

            return null;
        }
    }

    /// <summary>
    /// Three-letter prefix, US or GER, used to build the SYMBOL_ sprite names; null for other
    /// sides.
    /// </summary>
    public string nationPrefix3char
    {
        get
        {
            if (unit.PlayerSide == PlayerSide.ALLIES)
                return "US";

            else if (unit.PlayerSide == PlayerSide.GERMAN)
                return "GER";

            return null;
        }
    }

    /// <summary>
    /// Prefix of the opposite side: allied units give GER, German units give US, and other sides
    /// give null.
    /// </summary>
    public string nationPrefix3charEnemy
    {
        get
        {
            if (unit.PlayerSide == PlayerSide.ALLIES)
                return "GER";

            else if (unit.PlayerSide == PlayerSide.GERMAN)
                return "US";

            return null;
        }
    }

    /// <summary>
    /// True when the unit belongs to the nation stored as the enemy army in the game world;
    /// AssignOrder uses it to show a nation symbol instead of the order number.
    /// </summary>
    bool isEnemy
    {
        get
        {
            return unit.PlayerSide == Settings.GAMEWORLD.EnemyArmy.NATION;
        }
    }

    /// <summary>
    /// Only tints the order sprite. AssignOrder calls it after PositionOrder, because PositionOrder
    /// sets the color last and would overwrite the green.
    /// </summary>
    public void DisplayUnitIsActivableThisTurn()
    {
        sprOrder.color = Color.green;
    }
   

    /// <summary>
    /// Example: an allied unit gives SYMBOL_US2 and a German unit gives SYMBOL_GER2.
    /// </summary>
    string spriteName_NationSymbol
    {
        get
        {
            return "SYMBOL_" + nationPrefix3char + "2";
        }
    }

    /// <summary>
    /// Shows the nation symbol in blue at a fixed local offset; the supply branch does not read the
    /// order number.
    /// </summary>
    public void AssignSupplyOrder()
    {
        PositionOrder(eOrderAppearance.Supply, 0);
    }
    
    /// <summary>
    /// Chooses the sprite, color, scale and position of the order token for one appearance, then
    /// applies them at the end in a fixed order: sprite, position, color. Enemy and activated
    /// tokens are placed in world space above visibility token 1, while supply and friendly tokens
    /// use a local offset. The sprite is loaded from Resources under GAME_TEXTURES/ORDERS/.
    /// </summary>
    void PositionOrder(eOrderAppearance oa, int? orderNumber)
    {
        Color cl   = Color.white;
        Vector3 vSize = renderer.bounds.size;
        float OrderSign_Height = 3;
        Vector3 localPos = Vector3.zero;
        string spriteName = string.Empty;
        float yModifier = 0;

        if (DraggableObject.name == "GERMAN_GE_SUPPORT_PZ_KPFWII_LUCHS_0_6")
            yModifier = 0;

        if (DraggableObject.name == "GERMAN_GE_FIRE_901_0_3")
            yModifier = 0;

        // Height used for world and friendly placement: 1 for infantry and 1.25 for other types.
        // Example: an infantry enemy token sits at y = 1 + 1.25 = 2.25, and a tank's at 2.5.
        if (unit.UnitType == UnitType.INFANTRY)
            yModifier = 1;
        else
            yModifier = 1.25f;

        Vector3 vWorldPos = Vector3.zero;
        bool localpos = false;

        if (oa == eOrderAppearance.EnemyNormal)
        {
            sprOrder.transform.localScale = Settings.ORDER_SPRITE_BASE_SCALE_NATIONSYMBOL;

            cl = Color.white;
            spriteName = spriteName_NationSymbol;
            // Only x and z of visibility token 1 are kept; y is replaced, and because localpos is
            // set the value is later applied as a world position.
            vWorldPos = goVisibility[1].transform.position;
            vWorldPos.y = yModifier + 1.25f;
            localpos = true;
        }
        else if (oa == eOrderAppearance.Activated)
        {
            sprOrder.gameObject.SetActive(true);
            sprOrder.transform.localScale = Settings.ORDER_SPRITE_BASE_SCALE_NATIONSYMBOL;
            cl = Color.white;

            // Both paths choose the same activated symbol by side, so the order number does not
            // change the sprite.
            if (unit.Order.HasValue && unit.Order.Value >= 0)
            {
                string ordin = (unit.Order.Value + 1).ToString("00");

                if (unit.PlayerSide == PlayerSide.GERMAN)
                    spriteName = "SYMBOL_GER2_ACTIVATED";
                else
                    spriteName = "SYMBOL_US2_ACTIVATED";
            }
            else
            {
                if (unit.PlayerSide == PlayerSide.GERMAN)
                    spriteName = "SYMBOL_GER2_ACTIVATED";
                else
                    spriteName = "SYMBOL_US2_ACTIVATED";
            }
           
            vWorldPos = goVisibility[1].transform.position;
            vWorldPos.y = yModifier + 1.25f;
            localpos = true;
        }
        else if (oa == eOrderAppearance.Supply)
        {
            spriteName = spriteName_NationSymbol;
            sprOrder.sprite = Resources.Load<Sprite>("GAME_TEXTURES/ORDERS/" + spriteName );
            sprOrder.gameObject.SetActive(true);

            sprOrder.transform.localScale = Settings.ORDER_SPRITE_BASE_SCALE_NATIONSYMBOL;
            cl = Color.blue;

            // Supply offsets: infantry are lifted by 0.5, and other types are lifted by 1.25 and
            // shifted 8.73 along z.
            if (unit.UnitType == UnitType.INFANTRY)
                localPos = new Vector3(0, 0.5f, 0);
            else
             localPos = new Vector3(0, 1.25f, 8.73f);
            
        }
        else if (oa == eOrderAppearance.FriendNormal || oa == eOrderAppearance.FriendActive)
        {
            sprOrder.transform.localScale = Settings.ORDER_SPRITE_BASE_SCALE;

            if (unit.UnitType == UnitType.INFANTRY)
                localPos = new Vector3(0, yModifier, 0);
            else
                localPos = new Vector3(0, yModifier, 0);

            if (oa == eOrderAppearance.FriendNormal)
                cl = Color.white;
            else if (oa == eOrderAppearance.FriendActive)
                cl = Color.green;

            // Friendly token sprite: order 0 becomes "01", so an allied unit with order 4 shows
            // US-ORDER-TOKEN-FRONT-05. An order of -1 gives the bluff token, and other negative
            // values set no name.
            if (orderNumber.HasValue)
            {
                if (orderNumber >= 0)
                {
                    int orderint = orderNumber.Value;

                    string ordin = (orderint + 1).ToString("00");

                    spriteName = nationPrefix2char + "-ORDER-TOKEN-FRONT-" + ordin;
                }
                else if (orderNumber == -1)
                {
                    spriteName = nationPrefix2char + "-ORDER-BLUFF";
                }
                    
            }
        }
        else if (oa == eOrderAppearance.Deactivate)
        {
            // Hides the token and resets its scale to 3,3,1 for the next time it is shown.
            sprOrder.gameObject.SetActive(false);
            sprOrder.transform.localScale = new Vector3(3, 3, 1);
            sprOrder.color = Color.white;
        }

        
                
        sprOrder.sprite = Resources.Load<Sprite>("GAME_TEXTURES/ORDERS/" + spriteName);


        // Only the supply and friendly branches write localPos; the other branches set a world
        // position instead.
        if (localpos == false)
            sprOrder.transform.localPosition = localPos;
        else
            sprOrder.transform.position = vWorldPos;

        sprOrder.color = cl;
    }

    /// <summary>
    /// A null order clears unit.Order and hides the token. Otherwise the order is stored on the
    /// unit, and the token is drawn as a nation symbol for the enemy or as a numbered token for the
    /// player. It is tinted green when this order is the next to activate, then shown, with an
    /// optional punch animation.
    /// </summary>
    public void AssignOrder(int? orderNumber, bool animate)
    {

        if (orderNumber == null)
        {
            unit.Order = null;
            sprOrder.gameObject.SetActive(false);
        }
        else
        {
            int orderint = orderNumber.Value;            
            // Stored before drawing, because the green check below compares unit.Order.
            unit.Order = orderint;

            string orderpath = null;

            if (isEnemy)
            {
                PositionOrder(eOrderAppearance.EnemyNormal, 0);
            }
            else
            {
                PositionOrder(eOrderAppearance.FriendNormal, orderNumber);
            }



            // Green only when the stored order equals the activation count, it is this unit's
            // side's turn and the phase is ACTIVATION. Example: with an activation count of 2, a
            // unit holding order 2 turns green during its side's activation phase.
            if (unit.Order == game_world.GAME_Model.gameState.ActivationCount
                        && game_world.GAME_Model.gameState.TurnSide == unit.PlayerSide
                        && game_world.GAME_Model.gameState.Phase == Phase.ACTIVATION)
            {
                DisplayUnitIsActivableThisTurn();
            }


            // Shown after positioning, so a token hidden by an earlier null order reappears.
            sprOrder.gameObject.SetActive(true);

            if (animate)
                iTween.PunchScale(sprOrder.gameObject, new Vector3(3, 3, 3), 1);
        }

    }

  
    /// <summary>
    /// Returns the first usable option that allows a re-roll, or null when there is none.
    /// </summary>
    public RecruitmentOption GetVeteranOption()
    {
        List<RecruitmentOption> options = unit.GetUsableRecruitmentOptions(true,false,false).FindAll(x=> x.AllowsReRoll == true);

        if (options != null && options.Count > 0)
            return options[0];

        return null;    
    }



    /// <summary>
    /// Each of these two methods acts only when the unit's IsActivated flag already matches:
    /// activation swaps in the activated symbol and deactivation hides the token.
    /// </summary>
    public void ActivateUnit()
    {
        if (unit.IsActivated)
        {
            PositionOrder(eOrderAppearance.Activated, 0);
        }
    }


    public void DeactivateUnit()
    {
        if (!unit.IsActivated)
        {
            PositionOrder(eOrderAppearance.Deactivate, 0);
        }
    }

    /// <summary>
    /// The animation wrappers here do nothing while the GameObject is inactive, so a hidden unit
    /// never starts an animation.
    /// </summary>
    public void DiscoverAmbush()
    {
        if (gameObject.activeSelf)
        {
            scriptAnimateUnit.AnimateDiscoverAmbush();
        }
    }

    public void Flip(bool fast, bool useOtherSide = false)
    {
        if (gameObject.activeSelf)
        {
            scriptAnimateUnit.AnimateFlip(fast, useOtherSide);
        }
    }

    public void AnimateRaiseAndShake()
    {
        if (gameObject.activeSelf)
            scriptAnimateUnit.AnimateRaiseAndShake();
    }


    public void AnimateRaiseAndShakeLongerForTutorial()
    {
        if (gameObject.activeSelf)
            scriptAnimateUnit.AnimateRaiseAndShakeLongerForTutorial();
    }

    public void AnimateRaiseUp()
    {
        if (gameObject.activeSelf)
            scriptAnimateUnit.AnimateRaiseUp();
    }

    /// <summary>
    /// Asks the effects manager for a raise-down effect, black or not, and hands it to the
    /// animation.
    /// </summary>
    public void AnimateRaiseDown(bool black)
    {
        if (gameObject.activeSelf)
        {
            GameObject fx = Settings.GAMEWORLD.CIM.EffectsManager.GetRaiseDownEffect(this,black);
            scriptAnimateUnit.AnimateRaiseDown(fx);
        }
    }
	
	/// <summary>
	/// Skips the animation when the effects manager returns no effect or no destination is given.
	/// </summary>
	public void AnimateRaiseDustOnGround(MapSquare destination){
		if (gameObject.activeSelf)
        {
            GameObject fx = Settings.GAMEWORLD.CIM.EffectsManager.GetRaiseDownEffect(this,false);
			if (fx != null && destination != null)
            {
                scriptAnimateUnit.Animate_RaiseDustOnGround(fx,destination);
           }
        }
	}


    /// <summary>
    /// Both trail objects must have been found in Setup, and only tanks and vehicles have them.
    /// </summary>
    public void ShowTankTracks( bool show)
    {
        TankTrackTrailLeft.gameObject.SetActive(show);
        TankTrackTrailRight.gameObject.SetActive(show);
    }


    /// <summary>
    /// Light setup for info panels: links the unit without a game world, army or visuals, faces
    /// direction 0 and sets life to 1. Members that need game_world, Army, moveManager or the child
    /// sprites cannot be used after this setup alone.
    /// </summary>
    public void Setup_FORINFOUNTIS(int ID, Unit _unit)
    {
        isItem = false;

        ArmyDirection = 0;
        game_world = null;
        unit = _unit;

        unit.Direction = new Direction45(0);

        SCENARIO_ID = ID;
        
        Army = null;

        StartMovement_OrigDirectionValue = unit.Direction.DirectionValue;
        orig_LIFE = 1;
        LIFE = 1;
    }

    /// <summary>
    /// Full setup for a board piece, in an order the later steps depend on. Unit data and Army come
    /// first, since AssignMainTexture reads Army for the object name, and the material is loaded
    /// before origMaterial is captured. Children such as the turret, order sprite and visibility
    /// tokens are found before they are hidden, infantry facing is then replaced by the army
    /// direction, and PlaceInSquare runs last with the final direction and square. GetGhostClone
    /// reuses this method.
    /// </summary>
    public void Setup(int ID, Unit _unit, cArmy a, GAME_WORLD gameworld, int _armyDirection, int _unitDirection, XmlDocument xmlUnitData)
    {
        isItem = false;


        ArmyDirection = _armyDirection;
        game_world = gameworld;
        unit = _unit;

        unit.Direction = new Direction45(_unitDirection);

        SCENARIO_ID = ID;

        Army = a;
        StartMovement_OrigDirectionValue = unit.Direction.DirectionValue;

        AssignMainTexture();

        scriptAnimateUnit = GetComponent<AnimateUnit>();


        orig_LIFE = 1;
        LIFE = 1;
        

        // Stored with Y first, then X.
        start_area = new Vector2(unit.Square.Position.Y, unit.Square.Position.X);

        moveManager = new vUnitMovementsManager(this);

        origMaterial = transform.renderer.material;

        // Tracks stay hidden for the side the player owns and are shown for the other side.
        if (unit.UnitType == UnitType.TANK || unit.UnitType == UnitType.VEHICLE)
        {
            //ATTACH TRACKS
            TankTrackTrailLeft = gameObject.transform.FindChild("TankTrackTrailLeft").gameObject;
            TankTrackTrailRight = gameObject.transform.FindChild("TankTrackTrailRight").gameObject;

            if (unit.PlayerSide == unit.GameState.OwnSide)
                ShowTankTracks( false);
            else
                ShowTankTracks( true);
        }



        Transform tt = DraggableObject.transform.FindChild("TANK_TURRET");
        if (tt != null)
            Tank_Turret = tt.gameObject;

        // Pieces longer than one square: tanks and vehicles get a turret sprite, a scale and sizes
        // from the XML, while other long pieces hide the turret, which must then exist.
        if (unit.Length > 1)
        {
            if (unit.UnitType == UnitType.TANK || unit.UnitType == UnitType.VEHICLE)
            {
                // The turret sprite uses the current side's texture name plus _TURRET.
                string fileT = "GAME_TEXTURES/" + unit.CurrentSide.Texture + "_TURRET";

                UnityEngine.Object obj = Resources.Load(fileT);
                Tank_Turret.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>(fileT);
                Tank_Turret.SetActive(true);

                DraggableObject.transform.localScale = GetUnitScale(unit);

                // Per-unit sizes come from nodes under //UNIT[@NAME='name'] in the unit XML.
                // Parsing with the invariant culture reads a decimal point regardless of the
                // device locale, so "1.5" becomes 1.5.
                XmlNode xmlNodeDimension = xmlUnitData.SelectSingleNode("//UNIT[@NAME='" + unit.Name + "']/DIMENSION");
                DIMENSION_Z = 1;

                if (xmlNodeDimension != null)
                {
                    string Zvalue = xmlNodeDimension.Attributes["Z"].Value.ToString();
                    DIMENSION_Z = float.Parse(Zvalue, CultureInfo.InvariantCulture);

                    Vector3 sc = gameObject.transform.localScale;
                    sc.z = DIMENSION_Z;
                    gameObject.transform.localScale = sc;
                }

                // TURRETLOCALPOS is required for every long tank or vehicle entry, because it is
                // read directly, unlike the optional DIMENSION, TURRETSCALE and MGLOCALPOS. Only x
                // and z are replaced, and the turret keeps its y.
                XmlNode xmlNodeTurretPos = xmlUnitData.SelectSingleNode("//UNIT[@NAME='" + unit.Name + "']/TURRETLOCALPOS");

                float xx = float.Parse(xmlNodeTurretPos.Attributes["X"].Value.ToString(), CultureInfo.InvariantCulture);
                float zz = float.Parse(xmlNodeTurretPos.Attributes["Z"].Value.ToString(), CultureInfo.InvariantCulture);

                Vector3 pos = Tank_Turret.transform.localPosition;
                pos.x = xx;
                pos.z = zz;                
                Tank_Turret.transform.localPosition = pos;



                // Optional node; when it is present the z scale is set to 1.
                XmlNode xmlNodeTurretSCALE = xmlUnitData.SelectSingleNode("//UNIT[@NAME='" + unit.Name + "']/TURRETSCALE");

                if (xmlNodeTurretSCALE != null)
                {
                    float scx = float.Parse(xmlNodeTurretSCALE.Attributes["SCALEX"].Value.ToString(), CultureInfo.InvariantCulture);
                    float scy = float.Parse(xmlNodeTurretSCALE.Attributes["SCALEY"].Value.ToString(), CultureInfo.InvariantCulture);

                    Tank_Turret.transform.localScale = new Vector3(scx, scy, 1);
                }
                    
                // Optional node; the stored position starts from the turret's position, takes x
                // and z from the XML and has y forced to 0.
                XmlNode xmlNodeMG = xmlUnitData.SelectSingleNode("//UNIT[@NAME='" + unit.Name + "']/MGLOCALPOS");

                if (xmlNodeMG != null)
                {
                    xx = float.Parse(xmlNodeMG.Attributes["X"].Value.ToString(), CultureInfo.InvariantCulture);
                     zz = float.Parse(xmlNodeMG.Attributes["Z"].Value.ToString(), CultureInfo.InvariantCulture);

                    MG_LocalPosition = Tank_Turret.transform.localPosition;
                    MG_LocalPosition.x = xx;
                    MG_LocalPosition.z = zz;
                    MG_LocalPosition.y = 0;
                }
                else
                    MG_LocalPosition = Vector3.zero;
            }
            else
            {
                Tank_Turret.SetActive(false);
            }
        }
        else
        {


            // Single-square pieces only get the scale for their type and an optional Z dimension.
            DraggableObject.transform.localScale = GetUnitScale(unit);

            XmlNode xmlNodeDimension = xmlUnitData.SelectSingleNode("//UNIT[@NAME='" + unit.Name + "']/DIMENSION");
           

            if (xmlNodeDimension != null)
            {
                string Zvalue = xmlNodeDimension.Attributes["Z"].Value.ToString();
                DIMENSION_Z = float.Parse(Zvalue, CultureInfo.InvariantCulture);

                Vector3 sc = gameObject.transform.localScale;
                sc.z = DIMENSION_Z;
                gameObject.transform.localScale = sc;
            }
        }

        // ASSIGN UNIT NUMBERS PANEL
        AssignUnitNumbers();
                     
        InfantryAnimationInfo = new cInfantryAnimationInfo();
        InfantryAnimationInfo.Setup(xmlUnitData, this);

        gameUnitSound = GetComponent<cGameUnitSound>();
        gameUnitSound.Setup(this);

        //SETUP ORDER

        sprOrder = DraggableObject.transform.FindChild("SPRITE_ORDER").gameObject.GetComponent<SpriteRenderer>();
        // The order token starts hidden until AssignOrder or ShowOrderTexture shows it.
        sprOrder.gameObject.SetActive(false);




        //cGameUnitMarkers SUPPRESSION
        cGameUnitMarkers scriptGameUnitMarkers2 = GetComponent<cGameUnitMarkers>();
        scriptGameUnitMarkers2.SetupSuppressionMarkers();

        // Fills goVisibility[0..3] from go_visibility1..go_visibility4, and each of those children
        // must exist.
        for (int i = 1; i <= 4; i++)
        {
            goVisibility[i - 1] = transform.FindChild("go_visibility" + (i)).gameObject;
        }

        ShowVisibilityTokens(false);


        //INFANTRY ROTATION
        if (unit.UnitType == UnitType.INFANTRY)
        {
            // Infantry facing is replaced by the army direction after all the visuals above were
            // set up with the unit direction.
            unit.Direction = new Direction45(_armyDirection);
        }

        // Rotates and moves the piece onto its square; this needs game_world, which was set above.
        PlaceInSquare(false);
    }


    /// <summary>
    /// Setup for non-combat items: marks isItem, stores the unit, facing, world and start data, and
    /// adds only a sound component. It does not create moveManager, the numbers panel, the order
    /// sprite or the visibility tokens, it does not place the piece, and it leaves Army unassigned.
    /// </summary>
    public void SetupNPCItem(int ID, Unit _unit, cArmy a, GAME_WORLD gameworld, int _armyDirection, int _unitDirection)
    {
        isItem = true;
        ArmyDirection = _armyDirection;
        game_world = gameworld;
        unit = _unit;
        
        unit.Direction = new Direction45(_unitDirection);
        SCENARIO_ID = ID;

        
        StartMovement_OrigDirectionValue = unit.Direction.DirectionValue;


        start_area = new Vector2(unit.Square.Position.Y, unit.Square.Position.X);

        origMaterial = transform.renderer.material;


        gameUnitSound = NGUITools.AddMissingComponent<cGameUnitSound>(gameObject);
        gameUnitSound.Setup(this);


        

    }


    /// <summary>
    /// Needs the array filled by Setup, since its entries are null before that.
    /// </summary>
    public void ShowVisibilityTokens(bool show)
    {
        foreach (GameObject go in goVisibility)
        {
            go.SetActive(show);
        }
    }


    /// <summary>
    /// Each of these variants loads a texture and then rebuilds the numbers panel, so the armor
    /// badge is redrawn for the new side.
    /// </summary>
    public void ManageTexturesForOtherSide()
    {
        AssignMainTexture(true);
        AssignUnitNumbers();
    }

    public void ManageTexturesForCurrentSide()
    {

        
        AssignMainTexture();
        AssignUnitNumbers();
    }
    public void ManageTexturesForFirstSide()
    {
        AssignFirstSideTexture();
        AssignUnitNumbers();
    }

    /// <summary>
    /// Only infantry and jeeps get a numbers panel; each call creates a new cUnitNumbers and
    /// redraws the armor badge with a punch animation.
    /// </summary>
    void AssignUnitNumbers()
    {
        if (unit.UnitType == UnitType.INFANTRY || unit.isJeep)
        {
           

            vUnitNumbers = new cUnitNumbers(this);
           
            DrawDynamicArmor(true); //ArmorUP value

        }
    }


    /// <summary>
    /// Loads GAME_MATERIALS/ plus the current side's texture, or the other side's when useOtherSide
    /// is set, and applies it to infantry, tanks and vehicles. It also renames DraggableObject as
    /// NATION_Name_ScenarioId_UnitId, so Army must be set.
    /// </summary>
    void AssignMainTexture(bool useOtherSide = false)
    {
        string fileName = null;

        fileName = "GAME_MATERIALS/" + unit.CurrentSide.Texture;

        if (useOtherSide)
            fileName = "GAME_MATERIALS/" + unit.OtherSide.Texture;

        if (unit.Descr == "SASHA")
            fileName = fileName ;

        Material m = (Material)Resources.Load(fileName, typeof(Material));


        if (unit.UnitType == UnitType.INFANTRY)
            gameObject.renderer.material = m;
        else
            if (unit.UnitType == UnitType.TANK)
                gameObject.renderer.material = m;
            else if (unit.UnitType == UnitType.VEHICLE)
            gameObject.renderer.material = m;

        
        
            DraggableObject.gameObject.name = Army.NATION.ToString() + "_" + unit.Name + "_" + SCENARIO_ID + "_" +unit.Id;

    }

    /// <summary>
    /// Works like AssignMainTexture but always uses the front side's texture.
    /// </summary>
    void AssignFirstSideTexture(bool useOtherSide = false)
    {
        string fileName = null;

        fileName = "GAME_MATERIALS/" + unit.FrontSide.Texture;

        if (unit.Descr == "SASHA")
            fileName = fileName;
        
        Material m = (Material)Resources.Load(fileName, typeof(Material));

        if (unit.UnitType == UnitType.INFANTRY)
            gameObject.renderer.material = m;
        else
            if (unit.UnitType == UnitType.TANK)
            gameObject.renderer.material = m;
        else if (unit.UnitType == UnitType.VEHICLE)
            gameObject.renderer.material = m;



        DraggableObject.gameObject.name = Army.NATION.ToString() + "_" + unit.Name + "_" + SCENARIO_ID+"_"+unit.Id;

    }


    /// <summary>
    /// For infantry on the board, reloads the current side's material only when the material's name
    /// differs from the side's texture name; other types and units off the board are left alone.
    /// </summary>
    public void CheckMainTexture_INF()
    {
        if (!unit.IsOnBoard)
            return;

        if (unit.UnitType == UnitType.INFANTRY)
        {
            string otherSide = unit.CurrentSide.Texture;

            string prefabname = gameObject.renderer.material.name;
            if (prefabname != otherSide)
            {

                string fileName = "GAME_MATERIALS/" + unit.CurrentSide.Texture;
                Material m = (Material)Resources.Load(fileName, typeof(Material));
                gameObject.renderer.material = m;
            }

        }
    }

    /// <summary>
    /// Shows the armor badge with the square's DefenseBonus only when the unit has at least one
    /// attack value, stands on a square, is not in ambush and the bonus is above 0; in every other
    /// case the badge is hidden. Example: a bonus of 2 shows 2, and a bonus of 0 hides it. Needs
    /// vUnitNumbers, which exists only for infantry and jeeps.
    /// </summary>
    public void DrawDynamicArmor(bool useTween)
    {
        if (HasAtLeasetOneValidWeapon())
        {
            if (unit.Square != null && !isInAmbush())
            {
                int cur_value = unit.Square.DefenseBonus;

                if (cur_value > 0)
                {
                    vUnitNumbers.armortexture.SetActive(true);
                    vUnitNumbers.DrawDynamicArmor(cur_value);

                    //punch
                    if (useTween)
                        iTween.PunchScale(vUnitNumbers.armortexture.gameObject, new Vector3(5, 5, 0), 0.6f);
                }
                else
                    vUnitNumbers.armortexture.SetActive(false);
            }
            else
                vUnitNumbers.armortexture.SetActive(false);
        }
        else
            vUnitNumbers.armortexture.SetActive(false);
    }

    /// <summary>
    /// Showing the token also calls AssignOrder with the unit's current order, which redraws it;
    /// with no order, AssignOrder hides it again.
    /// </summary>
    public void ShowOrderTexture(bool show)
    {
        sprOrder.gameObject.SetActive(show);

        if (show)
        {
            AssignOrder(unit.Order, false);
        }
    }

    /// <summary>
    /// Only infantry are checked for grenades; other types return false.
    /// </summary>
    public bool Has_Consumables_Grenade()
    {
        if (unit.UnitType == UnitType.INFANTRY)
        {
            List<RecruitmentOption> options = unit.GetUsableRecruitmentOptions(true,false,false)
                                                                        .FindAll(x => x.Name == "GRENADE" );

            return options.Count > 0;
        }

        return false;
    }


    /// <summary>
    /// Adds up the Count of each usable option named GRENADE; for example, options of 1 and 2 give
    /// 3. Non-infantry return 0.
    /// </summary>
    public int Get_Consumables_Grenade()
    {
        if (unit.UnitType == UnitType.INFANTRY)
        {
            int tot = 0;

            List<RecruitmentOption> options = unit.GetUsableRecruitmentOptions(true,false,false)
                                                        .FindAll(x => x.Name == "GRENADE");

            foreach (RecruitmentOption opt in options)
            {
                tot += opt.Count;                
            }

            return tot;            
        }

        return 0;
    }



    /// <summary>
    /// Looks among the options returned with the flags false, true, false for any that doubles
    /// assault hits.
    /// </summary>
    public bool Has_Trait_Bloodthirsty()
    {
        List<RecruitmentOption> options = unit.GetUsableRecruitmentOptions(false,true,false)
                                                    .FindAll(x => x.DoubleAssaultHits);

        return options.Count > 0;
    }



    /// <summary>
    /// Records square, facing and rotation at drag start, which the ghost clones and EndDrag read
    /// later. The unit needs a current square here, because its position is logged.
    /// </summary>
    public void StartDrag()
    {
        StartMovement_OrigDirectionValue = unit.Direction.DirectionValue;
        StartMovement_OrigSquare = unit.Square;

        Debug.Log("START MOVE ORIG SQ " + unit.Square.Position);

        origRotation = transform.rotation;
    }

    /// <summary>
    /// Restores only the rotation; position and the stored square are left as they are.
    /// </summary>
    public void EndDrag()
    {
        transform.rotation = origRotation;
    }

    /// <summary>
    /// Not selectable while an animation is running or when the unit is out of play.
    /// </summary>
    public override bool isSelectable()
    {
        if (scriptAnimateUnit.isAnimating) return false;
        if (!isInPlay) return false;

        return true;
    }

    /// <summary>
    /// True for in-play units of the side the player owns.
    /// </summary>
    public bool isActivable()
    {
        if (isInPlay && unit.PlayerSide == game_world.GAME_Model.gameState.OwnSide)
            return true;

        return false;
    }

    /// <summary>
    /// CanMove and CanFire only check isInPlay; the finer rules come from the action queries below.
    /// </summary>
    public bool CanMove() {
        if (!isInPlay)
            return false; 

        return true;
    }

    public bool CanFire() {
        if (!isInPlay)
            return false;               

        return true;
    }

    /// <summary>
    /// Rotates to the unit's stored direction, then moves to the square's world position: infantry
    /// move themselves, while other types move the parent so the turret and markers follow.
    /// resetOtherAxes is passed on to ChangeRotation.
    /// </summary>
    public void PlaceInSquare(bool resetOtherAxes) {




        ChangeRotation(unit.Direction.DirectionValue, resetOtherAxes);

        Vector3 absolutePos = game_world.GAME_Scenario.MapManager.GetWorldPosition_Units(unit.Square.Position.Micro_y, unit.Square.Position.Micro_x, unit.UnitType);

        if (unit.UnitType == UnitType.INFANTRY)
            transform.position = absolutePos;
        else
        {   
          transform.parent.transform.position = absolutePos;
        }

    }


    /// <summary>
    /// Places by the given direction, square and type instead of the unit's own square;
    /// ChangeRotation still writes unit.SimDirection and, for infantry, unit.Direction.
    /// </summary>
    public void PlaceInSquare_NOGAMESTATE(Direction45 direction, MapSquare Square, UnitType ut)
    {
        Debug.Log("PLACE IN SQUARE 99: " + Square.Position.ToString());

        ChangeRotation(direction.DirectionValue,false);

        Vector3 absolutePos = game_world.GAME_Scenario.MapManager.GetWorldPosition_Units(Square.Position.Micro_y, Square.Position.Micro_x, ut);

        if (ut == UnitType.INFANTRY)
            transform.position = absolutePos;
        else
        {            
            transform.parent.transform.position = absolutePos;
        }
    }


    /// <summary>
    /// Moves DraggableObject to the square, raised by yOffset, for any unit type.
    /// </summary>
    public void PlaceInSquare(MapSquare ms, float yOffset, int dir)
    {
        Debug.Log("PLACE IN SQUARE 2: " + ms.Position.ToString());

        ChangeRotation(dir, false);

        Vector3 absolutePos = game_world.GAME_Scenario.MapManager.GetWorldPosition_Units(ms.Position.Micro_y, ms.Position.Micro_x, unit.UnitType);

        absolutePos.y += yOffset;

        DraggableObject.transform.position = absolutePos;
    }



    /// <summary>
    /// Hands the target square and offset to the animation script, which performs the movement.
    /// </summary>
    public void PlaceInSquareAnimated(MapSquare ms, float yOffset, int dir)
    {
        Debug.Log(">>> PLACE IN SQUARE 3: " + ms.Position.ToString());


        Debug.Log("ANIMATE MOVE TO LAUNCHING");

        scriptAnimateUnit.AnimateMoveTo(ms, yOffset);      
    }

    /// <summary>
    /// The camera helpers aim at WorldPosition or at a square's position. Overloads without a time
    /// use 1 second, and the Y overloads also pass a camera height.
    /// </summary>
    public void MoveCameraHereImmediately() {
        game_world.CIM.cameraScript.scriptCamTest.GotoTargetImmediately(WorldPosition);
    }

    public void MoveCameraHere(float time) {
        game_world.CIM.cameraScript.scriptCamTest.GotoTarget(WorldPosition, time);
    }

    public void MoveCameraHere() {
        game_world.CIM.cameraScript.scriptCamTest.GotoTarget(WorldPosition, 1);
    }

    public void MoveCameraHere(int Y) {
        game_world.CIM.cameraScript.scriptCamTest.GotoTarget(WorldPosition, 1, Y);
    }

    public void HighlightOrderTexture()
    {
        iTween.PunchScale(this.sprOrder.gameObject, new Vector3(3, 3, 3), 2);
    }

    public void MoveCameraThere(MapSquare square) {
        Vector3 vv = game_world.GAME_Scenario.MapManager.GetWorldPosition_Units(square.Position.Micro_y, square.Position.Micro_x, unit.UnitType);
        game_world.CIM.cameraScript.scriptCamTest.GotoTarget(vv, 1);
    }

    public void MoveCameraThere(MapSquare square, float Y) {
        Vector3 vv = game_world.GAME_Scenario.MapManager.GetWorldPosition_Units(square.Position.Micro_y, square.Position.Micro_x, unit.UnitType);
        game_world.CIM.cameraScript.scriptCamTest.GotoTarget(vv, 1, Y);
    }

    public void MoveCameraInThisPosition(Vector3 pos, float time, float newY) {
        game_world.CIM.cameraScript.scriptCamTest.GotoTarget(pos, time, newY);
    }

    /// <summary>
    /// These animations run only for in-play units.
    /// </summary>
    public void RaiseDownAndUp() {
        if (isInPlay) {
            scriptAnimateUnit.AnimateRaiseDownAndUp();
        }
    }

    public void RaiseDownFromTheSky(GameObject effect)
    {
        if (isInPlay)
        {
            scriptAnimateUnit.RaiseDownFromTheSky(effect);
        }
    }

    /// <summary>
    /// Starts the floating animation when animate is true and stops it when false, only for in-play
    /// units.
    /// </summary>
    public void Float(bool animate) {
        Debug.Log("pre Float "+ animate);

        if (isInPlay) {
            Debug.Log("!! FLOAT " + animate);
            if (animate)
                scriptAnimateUnit.FloatingStart();
            else
                scriptAnimateUnit.FloatingStop();
        }
    }

    /// <summary>
    /// Maps a direction code 0..7 to a Y angle in 45° steps, with 0 giving 180 and 4 giving 0; code
    /// 8 or any other code leaves the angle at 0. With resetOtherAxes false, the X and Z angles
    /// come from this object's current rotation; otherwise they are set to zero. Infantry, and any
    /// type when asked, store the new direction on the unit, and SimDirection is always set.
    /// Example: dir 2 gives 270. Returns dir unchanged.
    /// </summary>
    public int ChangeRotation(int dir, bool resetOtherAxes, bool changeGamestateUnitDirection = false)
    {
        float angle = 0;

                            //vedere SubMove nelle Rotation
                            //0            1                2                3                4                 5                 6                  7                  8
                            //"NORTH", "NORTH_WEST", "WEST",     "SOUTH_WEST",   "SOUTH",     "SOUTH_EAST",   "EAST",     "NORTH_EAST",     "NONE"
        
       
        if (dir == 0)
            angle = 180;
        else if (dir == 1)
            angle = 225;
        else if (dir == 2)
            angle = 270;
        else if (dir == 3)
            angle = 315;
        else if (dir == 4)
            angle = 0;
        else if (dir == 5)
            angle = 45;
        else if (dir == 6)
            angle = 90;
        else if (dir == 7)
            angle = 135;
        
        if (resetOtherAxes == false)
            DraggableObject.transform.rotation = Quaternion.Euler(transform.rotation.eulerAngles.x, angle, transform.rotation.eulerAngles.z);  //IL TANK E RUOTATO SULLA PROPRIA Y
        else
            DraggableObject.transform.rotation = Quaternion.Euler(0, angle, 0);


        if (changeGamestateUnitDirection || unit.UnitType == UnitType.INFANTRY)
            unit.Direction = new Direction45(dir);

        unit.SimDirection = dir;

        return dir;
    }

    /// <summary>
    /// Picks a direction code from the change in X and Y between two squares and returns the Y
    /// angle for it. Example: going from (5,5) to (6,4), X rises and Y falls, so the code is 1 and
    /// the angle 225. Equal squares keep code 0 and give angle 180.
    /// </summary>
    static public int Get_Y_RotationByTargetSquare(MapSquare now, MapSquare then)
    {
        int iDir = 0;

        //NW
        if ((now.X > then.X) && (now.Y > then.Y))
        {
            iDir = 7;
        }

        //W
        else if ((now.X > then.X) && (now.Y == then.Y))
        {
            iDir = 6;
        }
        //SW
        else if ((now.X > then.X) && (now.Y < then.Y))
        {
            iDir = 5;
        }
        //N
        if ((now.X == then.X) && (now.Y > then.Y))
        {
            iDir = 0;
        }
        //S
        else if ((now.X == then.X) && (now.Y < then.Y))
        {
            iDir = 4;
        }
        //NE
        else if ((now.X < then.X) && (now.Y > then.Y))
        {
            iDir = 1;
        }
        //E
        else if ((now.X < then.X) && (now.Y == then.Y))
        {
            iDir = 2;
        }
        //SE
        else if ((now.X < then.X) && (now.Y < then.Y))
        {
            iDir = 3;
        }

        return cGameUnit.Get_Y_RotationByDirection(iDir);

    }

    /// <summary>
    /// Same table as ChangeRotation, except that code 4 returns 360, which is the same heading as
    /// 0; unknown codes return 0.
    /// </summary>
    static public int Get_Y_RotationByDirection(int dir)
    {
        int angle = 0;

        if (dir == 0)
            angle = 180;
        else if (dir == 1)
            angle = 225;
        else if (dir == 2)
            angle = 270;
        else if (dir == 3)
            angle = 315;
        else if (dir == 4)
            angle = 360;
        else if (dir == 5)
            angle = 45;
        else if (dir == 6)
            angle = 90;
        else if (dir == 7)
            angle = 135;

        return angle;
    }

    /// <summary>
    /// Wraps the angle from the table as a rotation around Y only.
    /// </summary>
    public Vector3 Get_RotationByDirection(int dir)
    {
        //vedere SubMove nelle Rotation
        //0            1                2                3                4                5                 6                  7                  8
        //"NORTH", "NORTH_WEST", "WEST",     "SOUTH_WEST",   "SOUTH",     "SOUTH_EAST",   "EAST",     "NORTH_EAST",     "NONE"
        int angle = Get_Y_RotationByDirection(dir);
        Vector3 rot = new Vector3(0, angle, 0);

        return rot;
    }

    /// <summary>
    /// The action queries from here on delegate to moveManager, which exists only after Setup.
    /// </summary>
    public List<MovementAction> GetPossibleMoves()
    {
        return moveManager.GetPossibleMoves();
    }

    public List<MapSquare> GetPossibleDestinationsForDeploy()
    {
        return moveManager.GetPossibleDestinationsForDeploy();
    }

    public List<AssaultAction> GetPossibleAssaults()
    {
        return moveManager.GetPossibleAssaults();
    }

    public List<ShootingAction> GetShootingActions()
    {
        return moveManager.GetShootingActions();
    }

    public List<ShootingAction> GetShootingActions(UnitWeapon w) //USED BY HOTSPOTS           
    {
        return moveManager.GetShootingActions(w);
    }

    public List<AreaShootingAction> GetAreaShootingActions(UnitWeapon w)	
    {
        return moveManager.GetAreaShootingActions(w);
    }

    public List<StickyBombAction> GetStickyBombActions(UnitWeapon w)
    {
        return moveManager.GetStickyBombActions(w);
    }

    public List<BuildingDestructionAction> GetBuildingShootingActions()
    {
        return moveManager.GetBuildingShootingActions();
    }

    public List<WreckDestructionAction> GetWreckDestructionActions()
    {
        return moveManager.GetWreckShootingActions();
    }

    public List<BuildingDestructionAction> GetBuildingShootingActions(UnitWeapon weapon) //used by hotspots
    {
        return moveManager.GetBuildingShootingActions(weapon);
    }

    public List<WreckDestructionAction> GetWreckDestructionActions(UnitWeapon weapon)
    {
        return moveManager.GetWreckShootingActions(weapon);
    }

    public List<MovementAction> GetDestinationDirections(MapSquare target)
    {
        return moveManager.getDirectionsByDestination(target);
    }

    public MovementAction GetMovementActionByDestinationAndDirection(MapSquare target, int direction)
    {
        return moveManager.getMovementActionByDestinationAndDirection(target, direction);
    }

    /// <summary>
    /// Swaps in the transparent material but keeps the unit's own picture by copying the main
    /// texture of origMaterial.
    /// </summary>
    public void Material_MakeTransparent()
    {
        transform.renderer.material = (Material)Resources.Load("GAME_MATERIALS/NEW_UNIT_TRANSP");
        transform.renderer.material.mainTexture = origMaterial.mainTexture;
    }

    public void Material_MakeNormal()
    {
        transform.renderer.material = origMaterial;
    }

    /// <summary>
    /// Builds a see-through copy of this piece that cannot be picked, placed at the drag-start
    /// square and facing. Tanks and vehicles are copied under a new GHOST_PARENT positioned like
    /// DraggableObject, so the copy's parent is the piece root; infantry are copied with no parent.
    /// The copy gets a fresh Unit that holds only direction, square, type and length.
    /// </summary>
    public cGameUnit GetGhostClone2( int idx)	
    {
        cGameUnit ghostScript = null;
        GameObject parent = null;
        GameObject clone = null;
        if (unit.UnitType != UnitType.INFANTRY)
        {
            parent = null;
           
            clone = null;

            parent = new GameObject("GHOST_PARENT");
            parent.transform.position = DraggableObject.transform.position;
            parent.transform.rotation = DraggableObject.transform.rotation;

            clone = (GameObject)Instantiate(gameObject);
            clone.transform.parent = parent.transform;
            clone.transform.rotation = transform.rotation;
            clone.transform.localPosition = transform.localPosition;

            clone.name = gameObject.name + "_CLONE_" + idx;

            ghostScript = clone.GetComponent<cGameUnit>();

            ghostScript.unit = new Unit();
            ghostScript.unit.Direction = new Direction45(StartMovement_OrigDirectionValue);        //SIMULATED EF START
            ghostScript.unit.Square = StartMovement_OrigSquare;

            ghostScript.unit.UnitType = unit.UnitType;
            ghostScript.unit.Length = unit.Length;
            ghostScript.origMaterial = ghostScript.transform.renderer.material;
           
            // Disabling the collider keeps the ghost out of any collider-based picking.
            BoxCollider collider = ghostScript.transform.GetComponent<BoxCollider>();
            collider.enabled = false;

            // PlaceInSquare reads the new Unit's square and direction and moves GHOST_PARENT,
            // because for non-infantry DraggableObject is the parent.
            ghostScript.PlaceInSquare(false);
            ghostScript.Material_MakeTransparent();

        }
        else
        {
            Debug.Log("Creating ghos infantry");
            parent = null;
            
            clone = null;

            clone = (GameObject)Instantiate(gameObject);
            clone.transform.parent = null;
            clone.transform.rotation = transform.rotation;
            clone.transform.localPosition = transform.localPosition;
            clone.name = gameObject.name + "_CLONE_" + idx;

            Debug.Log("Creating ghos infantry");
            ghostScript = clone.GetComponent<cGameUnit>();

            ghostScript.unit = new Unit();
            ghostScript.unit.Direction = new Direction45(StartMovement_OrigDirectionValue);        //SIMULATED EF START
            ghostScript.unit.Square = StartMovement_OrigSquare;

            ghostScript.unit.UnitType = unit.UnitType;
            ghostScript.unit.Length = unit.Length;
            ghostScript.origMaterial = ghostScript.transform.renderer.material;

            BoxCollider collider = ghostScript.transform.GetComponent<BoxCollider>();
            collider.enabled = false;

            Debug.Log("Creating ghos infantry");
            ghostScript.PlaceInSquare_NOGAMESTATE(new Direction45(StartMovement_OrigDirectionValue), StartMovement_OrigSquare, unit.UnitType); 
                
            ghostScript.Material_MakeTransparent();

        }

        
        return ghostScript;
    }

    /// <summary>
    /// Builds the ghost at the square and facing recorded by StartDrag.
    /// </summary>
    public cGameUnit GetGhostClone(int idx, MovementAction ma)	{
        return GetGhostClone(idx,StartMovement_OrigSquare,StartMovement_OrigDirectionValue, ma);
    }


    /// <summary>
    /// Ghost builder that copies this GameObject itself. For tanks and vehicles it creates a
    /// GHOST_PARENT that also holds a copy of the turret. The ghost Unit is marked IsGhost, linked
    /// to the game state and given the square and facing passed in.
    /// </summary>
    public cGameUnit GetGhostClone_ORIG(int idx, MapSquare ms, int dirValue, MovementAction ma)
    {
        cGameUnit ghostScript = null;
        GameObject parent = null;
        GameObject clone = null;

        GameObject clone2 = null;

        if (unit.UnitType != UnitType.INFANTRY)
        {
            parent = null;

            clone = null;

            parent = new GameObject("GHOST_PARENT");
            parent.transform.position = DraggableObject.transform.position;
            parent.transform.rotation = DraggableObject.transform.rotation;

            clone = (GameObject)Instantiate(gameObject);
            clone.transform.parent = parent.transform;
            clone.transform.rotation = transform.rotation;
            clone.transform.localPosition = transform.localPosition;

            clone.name = gameObject.name + "_CLONE_" + idx;

            clone2 = null;

            if (Tank_Turret != null)
            {
                clone2 = (GameObject)Instantiate(Tank_Turret);
                clone2.transform.parent = parent.transform;
                clone2.transform.rotation = Tank_Turret.transform.rotation;
                clone2.transform.localPosition = Tank_Turret.transform.localPosition;
            }
            
            ghostScript = clone.GetComponent<cGameUnit>();

            ghostScript.unit = new Unit();
            ghostScript.unit.IsGhost = true;
            ghostScript.unit.Name = "BABBONATALE";
            ghostScript.unit.PlayerSide = unit.PlayerSide;
            
            ghostScript.unit.Parent = game_world.GAME_Model.gameState;


            ghostScript.unit.Direction = new Direction45(dirValue);        //SIMULATED EF START
            ghostScript.unit.Square = ms;

            ghostScript.unit.UnitType = unit.UnitType;
            ghostScript.unit.Length = unit.Length;
            ghostScript.unit.isJeep = unit.isJeep;

            ghostScript.origMaterial = ghostScript.transform.renderer.material;

            BoxCollider collider = ghostScript.transform.GetComponent<BoxCollider>();
            collider.enabled = false;


            ghostScript.PlaceInSquare_NOGAMESTATE(new Direction45(dirValue), ms, unit.UnitType);

            ghostScript.Material_MakeTransparent();

        }
        else
        {
            parent = null;

            clone = null;
            
            

            // Stops any running tweens on the original before it is copied.
            iTween.Stop(gameObject);            
            
            clone = (GameObject)Instantiate(gameObject);
            clone.transform.parent = null;
            clone.transform.rotation = transform.rotation;
            clone.transform.localPosition = transform.localPosition;
            clone.name = gameObject.name + "_CLONE_" + idx;

            ghostScript = clone.GetComponent<cGameUnit>();

            ghostScript.unit = new Unit();
            ghostScript.unit.IsGhost = true;
            ghostScript.unit.Parent = game_world.GAME_Model.gameState;
            // The second assignment wins, so the infantry ghost's side is always GERMAN.
            ghostScript.unit.PlayerSide = unit.PlayerSide;
            ghostScript.unit.PlayerSide = PlayerSide.GERMAN;
            ghostScript.unit.Direction = new Direction45(dirValue);        //SIMULATED EF START
            ghostScript.unit.Square = ms;

            ghostScript.unit.UnitType = unit.UnitType;
            ghostScript.unit.Length = unit.Length;
            ghostScript.origMaterial = ghostScript.transform.renderer.material;

            BoxCollider collider = ghostScript.transform.GetComponent<BoxCollider>();
            collider.enabled = false;
            
            ghostScript.PlaceInSquare_NOGAMESTATE(new Direction45(dirValue), ms, unit.UnitType);

            ghostScript.Material_MakeTransparent();

        }


        return ghostScript;
    }


    /// <summary>
    /// Builds the ghost from a fresh prefab chosen by type instead of copying this object. For
    /// tanks and vehicles the cGameUnit is added to child 0, which matches the parent-child layout
    /// that DraggableObject expects.
    /// </summary>
    public cGameUnit GetGhostClone(int idx, MapSquare ms, int dirValue, MovementAction ma)
    {

        GameObject newClone = null;
        cGameUnit newCloneScript = null;
        GameObject newClone2 = null;

        
        if (unit.UnitType == UnitType.INFANTRY)
        {
            newClone = (GameObject)Instantiate(Settings.GAMEWORLD.GAME_Scenario.MapManager.PREFAB_UNIT_1);
            newClone.AddComponent(typeof(cGameUnit));
            newCloneScript = (cGameUnit)newClone.GetComponent(typeof(cGameUnit));
        }
        else if (unit.UnitType == UnitType.TANK)
        {
            newClone = (GameObject)Instantiate(Settings.GAMEWORLD.GAME_Scenario.MapManager.PREFAB_TANK_1);
            newClone2 = newClone.transform.GetChild(0).gameObject;
            newClone2.AddComponent(typeof(cGameUnit));
            newCloneScript = (cGameUnit)newClone2.GetComponent(typeof(cGameUnit));
        }
        else if (unit.UnitType == UnitType.VEHICLE && unit.isJeep == false)
        {
            newClone = (GameObject)Instantiate(Settings.GAMEWORLD.GAME_Scenario.MapManager.PREFAB_TANK_1);
            newClone2 = newClone.transform.GetChild(0).gameObject;
            newClone2.AddComponent(typeof(cGameUnit));
            newCloneScript = (cGameUnit)newClone2.GetComponent(typeof(cGameUnit));
        }
        else if (unit.UnitType == UnitType.VEHICLE && unit.isJeep)
        {
            newClone = (GameObject)Instantiate(Settings.GAMEWORLD.GAME_Scenario.MapManager.PREFAB_JEEP_1);
            newClone2 = newClone.transform.GetChild(0).gameObject;
            newClone2.AddComponent(typeof(cGameUnit));
            newCloneScript = (cGameUnit)newClone2.GetComponent(typeof(cGameUnit));

                        

        }

        cGameUnit ghostScript = newCloneScript;


        #region data

        // The ghost Unit copies all stats through an XML round trip (ToXmlString, then
        // LoadFromXml), so it is a separate object from the real unit. It then takes the square,
        // facing and side from before the movement action.
        Unit ghostUnit = new Unit();
        ghostUnit.Parent = this.unit.Parent;
        ghostUnit.Src = unit.Name;


        //STATS
        ghostUnit.LoadFromXml(this.unit.ToXmlString());

        ghostUnit.IsGhost = true;

        ghostUnit.Square = ma.Source;
        ghostUnit.Direction = new Direction45(ma.DirectionBefore.DirectionValue); 
        ghostUnit.CurrentSide = (ma.UnitSideBefore.IsFront) ? ghostUnit.FrontSide : ghostUnit.BackSide;

        #endregion


        ghostScript.gameObject.SetActive(true);

         // Runs the full Setup with the ID offset by 1000, so 7 becomes 1007. Setup places the
         // ghost at the action's source square, and the later PlaceInSquare_NOGAMESTATE moves it
         // to ms with dirValue.
         ghostScript.Setup(this.SCENARIO_ID+1000, ghostUnit, this.Army, Settings.GAMEWORLD, ArmyDirection, ghostUnit.Direction.DirectionValue, Settings.GAMEWORLD.GAME_Scenario.xmlUnitData);

        ghostScript.origMaterial = ghostScript.transform.renderer.material;

        BoxCollider collider = ghostScript.transform.GetComponent<BoxCollider>();
        collider.enabled = false;


        ghostScript.PlaceInSquare_NOGAMESTATE(new Direction45(dirValue), ms, ghostUnit.UnitType);

        ghostScript.Material_MakeTransparent();


        // The root name uses the description and 100 plus the scenario ID, so ID 7 gives the
        // suffix 107.
        newClone.name = "GHOST_" + this.unit.Descr+"_"+(100+SCENARIO_ID);
        
        newClone.gameObject.SetActive(true);

        if (newClone2 != null)
            newClone2.SetActive(true);

        return ghostScript;
    }


    /// <summary>
    /// Two colors for the unit's side: index 0 is white for both sides and index 1 differs; every
    /// side other than ALLIES gets the second set.
    /// </summary>
    public Color[] getColors() {
        Color[] c = new Color[2];
        if (unit.PlayerSide == PlayerSide.ALLIES) {
            c[0] = new Color(1f, 1f, 1f);
            c[1] = new Color(0.33f, 0.61f, 0.01f);
        } else {
            c[0] = new Color(1f, 1f, 1f);
            c[1] = new Color(0.33f, 0.41f, 0.46f);
        }

        return c;
    }


    /// <summary>
    /// Channel values are written as numbers from 0 to 255 divided by 255; every side other than
    /// ALLIES gets the second color.
    /// </summary>
    public Color GetNationColor()
    {
        Color c = Color.white;
        if (unit.PlayerSide == PlayerSide.ALLIES)
        {
            c = new Color(139f/255, 193f/255, 81f/255, 255f/255);

        }
        else
        {
            c = new Color(181f/255, 189f/255, 207f / 255);
        }

        return c;
    }


    /// <summary>
    /// Same pattern with alpha included: ALLIES get the first color and all other sides the second.
    /// </summary>
    public Color GetNationColorEditor_Light()
    {
        Color c = Color.white;
        if (unit.PlayerSide == PlayerSide.ALLIES)
        {
            c = new Color(195f/255, 160f/255, 77f/255, 168f/255);

        }
        else
        {
            c = new Color(134f / 255, 170f/255, 166f / 255,196f/255);
        }

        return c;
    }



    public Color GetNationColorEditor_Lighter()
    {
        Color c = Color.white;
        if (unit.PlayerSide == PlayerSide.ALLIES)
        {
            c = new Color(195f / 255, 160f / 255, 77f / 255, 72f / 255);

        }
        else
        {
            c = new Color(151f / 255, 195f / 255, 190f / 255, 71f / 255);
        }

        return c;
    }

    public Color GetNationColorEditor_Wiki()
    {
        Color c = Color.white;
        if (unit.PlayerSide == PlayerSide.ALLIES)
        {
            c = new Color(107f/255, 136f/255, 74f/255, 0.7764706f);

        }
        else
        {
            c = new Color(67f / 255, 74f / 255, 78f / 255 , 0.6901961f);
        }

        return c;
    }
    


        public Color GetNationColorEditor_OLD() {
        Color c = Color.white;
        if (unit.PlayerSide == PlayerSide.ALLIES) {
            c = new Color(55f/255, 101f/255, 60f/255);

        } else {
            c = new Color(84f/255, 109f/255, 139f/255);
        }

        return c;
    }

    /// <summary>
    /// Scale by type: infantry are stretched to 2 on Y, tanks and vehicles to 1.4, and any other
    /// type stays at 1.
    /// </summary>
    Vector3 GetUnitScale(Unit unit) {
        Vector3 v = new Vector3(1, 1f, 1);

        if (unit.UnitType == UnitType.INFANTRY) {
            v = new Vector3(1, 2f, 1);
        }
        else if (unit.UnitType == UnitType.TANK || unit.UnitType == UnitType.VEHICLE)
        {
            v = new Vector3(1, 1.4f, 1);
        }


        return v;
    }

    /// <summary>
    /// True when any usable weapon has a non-null value in any of its first three AttackValues
    /// slots; an empty weapon list gives false. Each weapon needs at least three slots.
    /// </summary>
    public bool HasAtLeasetOneValidWeapon() {
        bool bValid = false;
        foreach (var item in unit.UsableWeapons) {
            if (item.AttackValues[0] != null)
                bValid = true;
            if (item.AttackValues[1] != null)
                bValid = true;
            if (item.AttackValues[2] != null)
                bValid = true;
        }

        return bValid;
    }


    /// <summary>
    /// True only when the ambush value is present and true, whereas hasAmbush is true for either
    /// value.
    /// </summary>
    public bool isInAmbush() {

        if (unit.CurrentSide.Ambush != null)
            if (unit.CurrentSide.Ambush == true)
            return true;

        return false;
    }


    /// <summary>
    /// For non-infantry on a square, shows a building-style defense marker above the piece. The
    /// marker is created once, then moved to y 3 and 5 further along z, scaled to 6.5 and tilted
    /// 90° on X so it lies flat. The sprite shows the full value while the wreck is intact and a
    /// red actual value when it is damaged: defense 4 with actual 2 loads BLD_RED_2.
    /// </summary>
    public void UpdateWreckDamageMarker()
    {
        if (unit.UnitType != UnitType.INFANTRY && unit.Square != null)
        {
            if (srpWreckDamageMarker == null)
            {
                GameObject go = new GameObject();
                go.name = "WRECK_DAMAGE_" + gameObject.name;

                srpWreckDamageMarker = NGUITools.AddMissingComponent<SpriteRenderer>(go);
            }

            //ADD BUILDING MARKER ON THE UNIT
            Vector3 v = gameObject.transform.position;
            v.y = 3;
            v.z += 5;
            srpWreckDamageMarker.transform.position = v;
            srpWreckDamageMarker.transform.localScale = new Vector3(6.5f, 6.5f, 1);
           
            srpWreckDamageMarker.transform.eulerAngles = new Vector3(90, 0, 0);

            string name = string.Empty;
            if (unit.CurrentSide.WreckDefenseValue == unit.CurrentSide.WreckActualDefenseValue)
                name = "BLD_" + unit.CurrentSide.WreckDefenseValue;
            else
                name = "BLD_RED_" + unit.CurrentSide.WreckActualDefenseValue;

            srpWreckDamageMarker.sprite = Resources.Load<Sprite>("GAME_TEXTURES/BUILDINGS/" + name);
        }
    }


    /// <summary>
    /// Only deactivates the marker; the object and its sprite are kept.
    /// </summary>
    public void HideWreckDamageMarker()
    {
        if (srpWreckDamageMarker != null)
            srpWreckDamageMarker.gameObject.SetActive(false);
    }


}
