/*
 * Drives the combat result window for fire, assault, area-blast, sticky-bomb and destruction
 * actions. A Setup* entry point stores the units and the action, puts the player's own unit at the
 * bottom and the other unit at the top, and configures the companion vWinFireButtons window. It
 * then fills the modifier slots and final-value widgets and slides the window in. Modifier display
 * has two steps: CreateLogicalFireMods_Att/_Def turn a Hashtable of modifier values into an
 * indexed FireModInfo list, then DisplayAttMods/DisplayDefMods copy a four-entry window of that
 * list, offset by GlobalAttModsShift, into the sprite and label slots. UpdateDieResult runs after
 * a roll: it scrolls to the die entry, writes the rolled value and totals, and pulses the winning
 * side's final value. attacker, defender, unit_up, unit_down, combatType and the current action
 * are shared state, so a Setup* call must come before UpdateDieResult and the scroll buttons.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class vWinFireBox : vNguiWindow
{
    /// <summary>
    /// Window key used to fetch this window through the windows manager; GetType returns the same
    /// text.
    /// </summary>
    public static string Name = "vWinFireBox";
    private Camera camera3D;
    private Camera camera2D;
    /// <summary>
    /// Units of the current action; defender is null for building destruction and for a blast whose
    /// area holds no shooting action.
    /// </summary>
    private cGameUnit attacker, defender;
    /// <summary>
    /// Filled by Manage_UP_DOWN_Units: unit_down gets the attacking unit when it belongs to
    /// gs.OwnSide and the defender otherwise; unit_up gets the remaining one.
    /// </summary>
    private cGameUnit unit_up;
    private cGameUnit unit_down;
    /// <summary>
    /// Stored by SetupFireDestruction; at most one of them picks the target, with bda checked
    /// first.
    /// </summary>
    private BuildingDestructionAction bda;
    private WreckDestructionAction wda;
    private MapBuilding targetBld;
    /// <summary>
    /// Current action objects; which of them are non-null depends on the Setup* method last called.
    /// </summary>
    private AssaultAction assaultAction;
    private ShootingAction shootingAction;
    private StickyBombAction stickyAction;
    private AreaShootingAction areaShootingAction;

    /// <summary>
    /// Set to true at the end of every Setup* entry point, after the window is filled and its
    /// opening tween started.
    /// </summary>
    public bool setupOK;

    /// <summary>
    /// Number of modifier slots per side; it matches the four-entry
    /// up_mod/down_mod/up_label/down_label arrays and is the width of the scroll window in
    /// DisplayAttMods and DisplayDefMods.
    /// </summary>
    private const int maxFireBonus = 4;

    /// <summary>
    /// Overwritten by AnimateOpenWindow from the right box pivots each time the window opens.
    /// </summary>
    private Vector3 posPivot1 = Vector3.zero;
    private Vector3 posPivot2 = Vector3.zero;

    /// <summary>
    /// Shortcut to the current game state through the global game world; read for OwnSide and the
    /// tutorial flags.
    /// </summary>
    GameState gs
    {
        get
        {
            return Settings.GAMEWORLD.GAME_Model.gameState;
        }
    }

    /// <summary>
    /// Unity start hook: caches cameras, panels and child widgets, then stops the position tween
    /// and hides the buttons.
    /// </summary>
    void Start()
    {
        // FindGameObjectWithTag returns null when no object carries the tag, so both tags must
        // exist in the scene before this window starts.
        camera3D = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
        camera2D = GameObject.FindGameObjectWithTag("CAMERA2D").GetComponent<Camera>();
        htButtons = new Hashtable();
        Panel = transform.GetComponent<UIPanel>();

        // Panel_Tutorial must be assigned before SetupAll, which looks the tutorial widgets up
        // under it.
        Panel_Tutorial = transform.FindChild("Panel_Tutorial").GetComponent<UIPanel>();

        // SetupAll must run before HideAllButtons below, because HideAllButtons reads
        // texture.mainTexture.
        SetupAll();
        //get the panel componentd
        TweenPosition tp = GetComponent<TweenPosition>();
        // Stops any coroutine started on the TweenPosition component, so the window is moved only
        // by AnimateOpenWindow and Close.
        tp.StopAllCoroutines();

        this.HideAllButtons();
    }

    /// <summary>
    /// Besides the base hiding, picks the background texture that matches the player's side.
    /// </summary>
    public override void HideAllButtons()
    {
        base.HideAllButtons();

        // Skipped while the game world, its model or the game state is not yet available.
        if (game_world != null && game_world.GAME_Model != null && game_world.GAME_Model.gameState != null)
        {
            // Example: with OwnSide GERMAN the name is "mainbar_fire_ger"; any other side appends
            // the scenario's main allies nationality string.
            string tn = "mainbar_fire_";

            if(game_world.GAME_Model.gameState.OwnSide == PlayerSide.GERMAN){
                tn += "ger";
            } else {
                tn += Settings.GAMEWORLD.GAME_Scenario.GetMainAlliesNationality();
            }

            // Comparing names means Resources.Load runs only when the side has changed;
            // Resources.Load returns null when no asset sits at that path.
            if ( texture.mainTexture.name != tn )
            {
                texture.mainTexture = (Texture) Resources.Load("GAME_TEXTURES/GUI/"+tn);
            }
        }
    }

    /// <summary>
    /// Window background; its local x offsets the opening tween and every Setup* method activates
    /// it.
    /// </summary>
    private UITexture texture;
    private UISprite down_mod_final;
    private UISprite up_mod_final;

    /// <summary>
    /// Two-entry final-value labels per side: index 0 carries the attack total and index 1 the
    /// defense total, and the setup methods hide whichever one does not apply to that side.
    /// </summary>
    private UILabel[] up_label_final, down_label_final;

    /// <summary>
    /// Four modifier slots per side, paired by index with up_label/down_label.
    /// </summary>
    private UISprite[] up_mod = new UISprite[4];
    private UISprite[] down_mod = new UISprite[4];

    private UILabel[] up_label = new UILabel[4];
    private UILabel[] down_label = new UILabel[4];

    private string baseButtonName = "Button";

    /// <summary>
    /// Dice sprites; the assault layout uses entries 0 to 3, 0 and 1 for the attacking unit and 2
    /// and 3 for the defender.
    /// </summary>
    private UISprite[] spriteDice = new UISprite[4];

    /// <summary>
    /// t_unit_up/t_unit_down show infantry; the vehicle sprites show every other unit type.
    /// </summary>
    private UISprite t_unit_up, t_unit_down;
    private UISprite t_unit_up_vehicle, t_unit_down_vehicle;

    private UITexture FIREMODS_UP, FIREMODS_DOWN;

    private UILabel lblUpName, lblDownName;

    /// <summary>
    /// Scroll arrows for the attack modifier list: btn_down_* belong to the bottom side and
    /// btn_up_* to the top, and AttackerModsPosition decides which pair is managed.
    /// </summary>
    private UISprite btn_down_up, btn_down_down, btn_up_up, btn_up_down;

    /// <summary>
    /// Chooses the branches taken in CreateLogicalFireMods_Att/_Def and UpdateDieResult.
    /// </summary>
    private eCombatType combatType;

    private bool isAI;

    private vWinFireBoxBarra winFireBoxBarra;

    /// <summary>
    /// Companion buttons window, fetched by name on every Setup* call and configured with the same
    /// units and action.
    /// </summary>
    private vWinFireButtons WinFireButtons;

    /// <summary>
    /// Attack modifiers last built by a SetupWindow* method; kept so UpdateDieResult and the scroll
    /// buttons can redraw without rebuilding the table.
    /// </summary>
    private Hashtable htAttMods = new Hashtable();


    /// <summary>
    /// Caches the child widgets by name once at start; later methods use these references without
    /// null checks.
    /// </summary>
    void SetupAll()
    {
        this.texture = getTexture("Texture");
        
        this.up_mod = getSprites(4, 1, 4, "up_mod_");
        this.down_mod = getSprites(4, 1, 4, "down_mod_");

        this.up_label = getLabels(4, 1, 4, "up_label_");
        this.down_label = getLabels(4, 1, 4, "down_label_");

        this.down_mod_final = getSprite("down_mod_final");
        this.up_mod_final = getSprite("up_mod_final");

        this.up_label_final = getLabels(2, 1, 2, "up_label_final");
        this.down_label_final = getLabels(2, 1, 2, "down_label_final");

        this.spriteDice = getSprites(6, 1, 6, "SpriteDice");

        this.t_unit_up = getSprite("unit_up");
        this.t_unit_down = getSprite("unit_down");

        this.FIREMODS_UP = getTexture("FIREMODS_UP");
        this.FIREMODS_DOWN = getTexture("FIREMODS_DOWN");

        this.t_unit_up_vehicle = getSprite("unit_up_vehicle");
        this.t_unit_down_vehicle = getSprite("unit_down_vehicle");

        this.lblUpName = getLabel("lblUpName");
        this.lblDownName = getLabel("lblDownName");

        btn_down_up = getSprite("btn_down_up");
        btn_down_down = getSprite("btn_down_down");
        btn_up_up = getSprite("btn_up_up");
        btn_up_down = getSprite("btn_up_down");

        // The tutorial widgets are searched under Panel_Tutorial rather than under the window
        // root.
        widget_myunit = getWidget("widget_myunit", Panel_Tutorial);
        widget_enemyunit = getWidget("widget_enemyunit", Panel_Tutorial);
        widget_die = getWidget("widget_die", Panel_Tutorial);
        widget_weapon = getWidget("widget_weapon", Panel_Tutorial);

        // Hiding does not wait, so the tutorial widgets are already off when Start continues.
        ShowTutorialPanel(false);
    }

    private UIWidget widget_myunit, widget_enemyunit, widget_die, widget_weapon;

    /// <summary>
    /// Human-controlled assault overload.
    /// </summary>
    public void SetupAssault(cGameUnit _attacker, cGameUnit _defender, AssaultAction aa)
    {
        SetupAssault(_attacker, _defender, aa, false);
    }

    /// <summary>
    /// Assault entry point: stores the units and action, arranges top and bottom, sets up the
    /// buttons window, fills the panel and starts the opening tween.
    /// </summary>
    public void SetupAssault(cGameUnit _attacker, cGameUnit _defender, AssaultAction aa, bool _isAI)
    {
        HideAllButtons();

        combatType = eCombatType.ASSAULT;

        isAI = _isAI;

        texture.gameObject.SetActive(true);
        
        attacker = _attacker;
        defender = _defender;

        this.assaultAction = aa;
        
        // Must run before SetupWindowAssault, which reads unit_up and unit_down.
        Manage_UP_DOWN_Units();

        WinFireButtons = (vWinFireButtons)game_world.CIM.NguiWindowsManager.GetWindow(vWinFireButtons.Name);
        // The assault buttons are set up with the HUMAN variant whatever _isAI holds.
        WinFireButtons.SetupAssault_HUMAN(attacker, defender, aa);
        SetupWindowAssault();

        StartCoroutine( this.AnimateOpenWindow() );

        setupOK = true;
    }
    
    /// <summary>
    /// Human-controlled blast overload.
    /// </summary>
    public void SetupFireBlast(cGameUnit _attacker, AreaShootingAction shoot,int currentBlastShootIndex, bool scatter)
    {
        this.SetupFireBlast(_attacker, shoot, currentBlastShootIndex, scatter, false);
    }

    /// <summary>
    /// Blast entry point; currentBlastShootIndex and scatter are only passed on to the buttons
    /// window.
    /// </summary>
    public void SetupFireBlast(cGameUnit _attacker, AreaShootingAction shoot,int currentBlastShootIndex, bool scatter, bool _isAI)
    {
        isAI = _isAI;
        HideAllButtons();

        combatType = eCombatType.BLAST;

        //show the background
        texture.gameObject.SetActive(true);

        // Only the first shooting action of the blast area is shown; with none, shootingAction and
        // defender stay null and SetupWindowFireBlast skips the final values.
        if (shoot.BlastArea.ShootingActions.Count > 0)
        {
            shootingAction = shoot.BlastArea.ShootingActions[0];
        }
        else
        {
            shootingAction = null;
        }

        // Cleared so shared code that tests stickyAction takes the shooting branch.
        stickyAction = null;

        attacker = _attacker;
        if (shootingAction != null)
        {
            // Resolves the action's target into the cGameUnit searched in both armies.
            defender = Settings.GAMEWORLD.GAME_Scenario.GetUnitByUnitInBothArmies(shootingAction.target, false);
        }
        else
        {
            defender = null;
        }

        areaShootingAction = shoot;

        Manage_UP_DOWN_Units();

        WinFireButtons = (vWinFireButtons)game_world.CIM.NguiWindowsManager.GetWindow(vWinFireButtons.Name);


        // The two branches differ only in the last flag, which carries isAI.
        if (! isAI)
        {
            WinFireButtons.SetupFireBlast_DICE(attacker, shoot, currentBlastShootIndex, scatter, false);
        }
        else
        {
            WinFireButtons.SetupFireBlast_DICE(attacker, shoot, currentBlastShootIndex, scatter,  true);
        }
        

        SetupWindowFireBlast();

        StartCoroutine( this.AnimateOpenWindow() );

        setupOK = true;
    }
    
     
    /// <summary>
    /// Human-controlled fire overload.
    /// </summary>
    public void SetupFire(cGameUnit _attacker, cGameUnit _defender, ShootingAction shoot)
    {
        SetupFire(_attacker, _defender, shoot, false);
    }

    /// <summary>
    /// Runs through a coroutine so that showing can be delayed.
    /// </summary>
    void ShowTutorialPanel(bool show)
    {
        StartCoroutine(this.routine_ShowTutorialPanel(show));
    }

    /// <summary>
    /// Toggles the four tutorial widgets and, when showing, replays the panel's scale tween.
    /// </summary>
    IEnumerator routine_ShowTutorialPanel(bool show)
    {
        // Only showing waits 0.75 s; when hiding there is no yield, so the widgets turn off inside
        // the StartCoroutine call.
        if(show)
            yield return new WaitForSeconds(.75f);

        widget_myunit.gameObject.SetActive(show);
        widget_enemyunit.gameObject.SetActive(show);
        widget_die.gameObject.SetActive(show);
        widget_weapon.gameObject.SetActive(show);

        if (show)
        {
            // Resetting before PlayForward makes the scale animation start from its beginning
            // every time.
            var ts = Panel_Tutorial.GetComponent<TweenScale>();
            ts.ResetToBeginning();
            ts.PlayForward();
        }
    }

    /// <summary>
    /// Fire entry point: same order as the other setups, plus the tutorial panel and tutorial
    /// message handling.
    /// </summary>
    public void SetupFire(cGameUnit _attacker, cGameUnit _defender, ShootingAction shoot, bool _isAI)
    {
        isAI = _isAI;
        HideAllButtons();

        // The tutorial overlay appears only when the game state's tutorial fire-window flag is
        // set.
        if (gs.ShowTutorialFireWindows)
            ShowTutorialPanel(true);

        combatType = eCombatType.FIRE;

        //show the background
        texture.gameObject.SetActive(true);

        attacker = _attacker;
        defender = _defender;

        shootingAction = shoot;
        stickyAction = null;

        Manage_UP_DOWN_Units();

        WinFireButtons = (vWinFireButtons)game_world.CIM.NguiWindowsManager.GetWindow(vWinFireButtons.Name);

        // Human and AI use different dice setups on the buttons window.
        if (! isAI)
        {
            WinFireButtons.SetupFire_DICE(attacker, defender, shoot);
        }
        else
        {
            WinFireButtons.SetupFire_DICE_AI(attacker, defender, shoot);
        }

        SetupWindowFire();
        
        StartCoroutine( this.AnimateOpenWindow() );

        // With a tutorial item active, its message index is rewound to 0 and the tutorial window
        // advances to the next message.
        if (gs.CurrentTutorialItem != null)
        {
            vWinTutorialMessage vwtm = (vWinTutorialMessage)Settings.GAMEWORLD.CIM.NguiWindowsManager.GetWindow(vWinTutorialMessage.Name);
            
            gs.CurrentTutorialItem.CurrentMessageIndex = 0;
            vwtm.HandleNextMessage();
        }

        setupOK = true;
    }

    /// <summary>
    /// resolveFire picks which action the window shows: false keeps only sba, true keeps only sa,
    /// so exactly one of stickyAction and shootingAction is non-null, which SetupWindowFireSticky
    /// relies on.
    /// </summary>
    public void SetupFireSticky(cGameUnit _attacker, cGameUnit _defender, StickyBombAction sba, ShootingAction sa, bool _isAI, bool resolveFire)
    {
        isAI = _isAI;

        HideAllButtons();

        // Uses the FIRE layout, so the branches that test stickyAction decide between sticky and
        // shooting values.
        combatType = eCombatType.FIRE;

        //show the background
        texture.gameObject.SetActive(true);

        attacker = _attacker;
        defender = _defender;

        if (!resolveFire)
        {
            this.shootingAction = null;
            this.stickyAction = sba;
        }
        else
        {
            this.shootingAction = sa;
            this.stickyAction = null;
        }

        Manage_UP_DOWN_Units();

        WinFireButtons = (vWinFireButtons)game_world.CIM.NguiWindowsManager.GetWindow(vWinFireButtons.Name);

        // Both actions, one of them null, and the flag are passed on unchanged.
        WinFireButtons.SetupSticky(attacker, defender, stickyAction, shootingAction, isAI, resolveFire);

        SetupWindowFireSticky();

        StartCoroutine(AnimateOpenWindow());

        setupOK = true;
    }


    /// <summary>
    /// Destruction entry point: no top/bottom arrangement and no modifier display here; only the
    /// buttons window and the opening tween are set up.
    /// </summary>
    public void SetupFireDestruction(cGameUnit _attacker, BuildingDestructionAction _bda, WreckDestructionAction _wda, bool _isAI)
    {
        isAI = _isAI;
        HideAllButtons();

        combatType = eCombatType.DESTRUCTION;

        //show the background
        texture.gameObject.SetActive(true);

        attacker = _attacker;
        defender = null;
        shootingAction = null;

        bda = _bda;
        wda = _wda;

        // A building target is stored in targetBld; a wreck target instead becomes the defender
        // unit; with neither, defender stays null.
        if (bda != null)
        {
            targetBld = bda.Target;
        }
        else if (wda != null)
        {
            defender = game_world.GAME_Scenario.GetUnitByUnitInBothArmies(wda.Target, false);
        }

        WinFireButtons = (vWinFireButtons)game_world.CIM.NguiWindowsManager.GetWindow(vWinFireButtons.Name);

        if (!isAI)
        {
            WinFireButtons.SetupDestruction_DICE(attacker, bda, wda, false);
        }
        else
        {
            WinFireButtons.SetupDestruction_DICE(attacker, bda, wda, true);

        }

        StartCoroutine(AnimateOpenWindow());

        setupOK = true;
    }

    /// <summary>
    /// Slides the window between the right box's two pivots.
    /// </summary>
    IEnumerator AnimateOpenWindow()
    {
        TweenPosition script = GetComponent<TweenPosition>();

        posPivot1 = Settings.GAMEWORLD.CIM.NguiWindowsManager.WinBoxRight.goPivotOut.transform.localPosition;
        posPivot2 = Settings.GAMEWORLD.CIM.NguiWindowsManager.WinBoxRight.goPivotIn.transform.localPosition;

        // Both tween ends are offset by the texture's local x, so the texture rather than the
        // window root lands on the pivot x; e.g. pivot x 800 and texture x 100 give 700.
        script.to.x = posPivot1.x - texture.transform.localPosition.x;
        script.from.x = posPivot2.x - texture.transform.localPosition.x;

        // Plays from the in pivot toward the out pivot; Close plays the same tween in reverse.
        script.PlayForward();
        // The coroutine ends 0.1 s after the tween's duration.
        yield return new WaitForSeconds(script.duration + .1f);
    }

    public void StartAnimationEnded()
    {
    }

    /// <summary>
    /// Fills the assault layout: both modifier lists, both final totals and the four dice sprites.
    /// </summary>
    private void SetupWindowAssault()
    {
        SetupUnitsTextures();
        // Clears highlight scale and colour left from a previous UpdateDieResult.
        StopModsAnimation();

        htAttMods = new Hashtable();
        // Only SUPPRESSED_TOKEN and ASSAULT are shown; Hashtable.Add throws on a repeated key, so
        // each of these types may appear once in the list.
        foreach (BonusModifier bm in this.assaultAction.AttackerModifiers)
        {
            if (bm.Type == BonusModifierType.SUPPRESSED_TOKEN)
            {
                htAttMods.Add(eFireAttMods.SUPPRESSED, bm.TotalValue);
            }
            else if (bm.Type == BonusModifierType.ASSAULT)
            {
                htAttMods.Add(eFireAttMods.ASSAULTBONUS, bm.TotalValue);
            } 

        }

        DisplayAttMods(htAttMods, true);

        Hashtable htDefMods = new Hashtable();
        // Assault defender keys are eFireAttMods, not eFireDefMods, because the assault branch of
        // CreateLogicalFireMods_Def casts keys to eFireAttMods.
        foreach (BonusModifier bm in this.assaultAction.DefenderModifiers)
        {
            
            Debug.Log("Def mod " + bm.Type);
            string msg = bm.Type.ToString();
            if (bm.Type == BonusModifierType.DEFENSE_TERRAIN)
            {
                htDefMods.Add(eFireAttMods.TERRAIN, bm.TotalValue);
            }
            else if (bm.Type == BonusModifierType.SUPPRESSED_TOKEN)
            {
                htDefMods.Add(eFireAttMods.SUPPRESSED, bm.TotalValue);
            }

        }

        DisplayDefMods(htDefMods);

        

        //////////////////////////////////////////////////////////////
        //////////////////////////////////////////////////////////////

        if (unit_down.unit.UnitType == UnitType.INFANTRY)
        {
            this.up_mod_final.spriteName = "fire_att_inf";
        }
        else if (unit_down.unit.UnitType == UnitType.VEHICLE)
        {
            this.up_mod_final.spriteName = "fire_att_lv";
        }

        if (unit_down.unit.UnitType == UnitType.TANK)
        {
            this.up_mod_final.spriteName = "fire_att_tank";
        }

        this.up_mod_final.gameObject.SetActive(true);

        // The top total is the attacking unit's sum when the top unit is on its side, else the
        // defender's; "+0;-0;+0" renders 3 as "+3", -2 as "-2" and 0 as "+0".
        if (unit_up.unit.PlayerSide == this.assaultAction.Attacker.PlayerSide)
        {
            this.up_label_final[0].text = this.assaultAction.AttackerModifiersSum.ToString("+0;-0;+0");
            this.up_label_final[0].gameObject.SetActive(true);

            // Assault uses only label 0 on each side.
            this.up_label_final[1].gameObject.SetActive(false);
        }
        else
        {
            this.up_label_final[0].text = this.assaultAction.DefenderModifiersSum.ToString("+0;-0;+0");
            this.up_label_final[0].gameObject.SetActive(true);

            this.up_label_final[1].gameObject.SetActive(false);
        }
        //////////////////////////////////////////////////////////////
        //////////////////////////////////////////////////////////////

        if (unit_up.unit.UnitType == UnitType.INFANTRY)
        {
            this.down_mod_final.spriteName = "fire_att_inf";
        }
        else if (unit_up.unit.UnitType == UnitType.VEHICLE)
        {
            this.down_mod_final.spriteName = "fire_att_lv";
        }

        if (unit_up.unit.UnitType == UnitType.TANK)
        {
            this.down_mod_final.spriteName = "fire_att_tank";
        }

        this.down_mod_final.gameObject.SetActive(true);

        if (unit_down.unit.PlayerSide == this.assaultAction.Attacker.PlayerSide)
        {
            this.down_label_final[0].text = this.assaultAction.AttackerModifiersSum.ToString("+0;-0;+0");
            this.down_label_final[0].gameObject.SetActive(true);

            this.down_label_final[1].gameObject.SetActive(false);
        }
        else
        {
            this.down_label_final[0].text = this.assaultAction.DefenderModifiersSum.ToString("+0;-0;+0");
            this.down_label_final[0].gameObject.SetActive(true);

            this.down_label_final[1].gameObject.SetActive(false);
        }
        //////////////////////////////////////////////////////////////
        //////////////////////////////////////////////////////////////

        string PREFIX = "DIE_GREEN_";

        string side_att = string.Empty;
        string side_def = string.Empty;

        // Any non-German attacking side maps to "US"; e.g. a German attacking unit gives
        // DIE_GREEN_GER for dice 0 and 1 and DIE_GREEN_US for 2 and 3.
        if (attacker.unit.PlayerSide == PlayerSide.GERMAN)
        {
            side_att = "GER";
            side_def = "US";
        }
        else
        {
            side_att = "US";
            side_def = "GER";
        }

        spriteDice[0].gameObject.SetActive(true);
        spriteDice[1].gameObject.SetActive(true);

        spriteDice[2].gameObject.SetActive(true);
        spriteDice[3].gameObject.SetActive(true);

        spriteDice[0].gameObject.GetComponent<UISprite>().spriteName = PREFIX + side_att;
        spriteDice[1].gameObject.GetComponent<UISprite>().spriteName = PREFIX + side_att;

        spriteDice[2].gameObject.GetComponent<UISprite>().spriteName = PREFIX + side_def;
        spriteDice[3].gameObject.GetComponent<UISprite>().spriteName = PREFIX + side_def;

        // With one die, the first die of the pair is tinted grey; otherwise it is reset to white,
        // since the sprite keeps its tint from the previous assault.
        if (assaultAction.AttackerDiceCount == 1)
        {
            spriteDice[0].gameObject.GetComponent<UISprite>().color = new Color(.4f, .4f, .4f);
        }
        else
        {
            spriteDice[0].gameObject.GetComponent<UISprite>().color = Color.white;
        }

        if (assaultAction.DefenderDiceCount == 1)
        {
            spriteDice[2].gameObject.GetComponent<UISprite>().color = new Color(.4f, .4f, .4f);
        }
        else
        {
            spriteDice[2].gameObject.GetComponent<UISprite>().color = Color.white;
        }
    }
    

    #region MainUnis
    /// <summary>
    /// Puts the player's own unit at the bottom and the other at the top, records where the attack
    /// modifiers go, and tints the side highlights.
    /// </summary>
    void Manage_UP_DOWN_Units()
    {
        // Without an attacking unit the previous unit_up, unit_down and AttackerModsPosition are
        // kept.
        if (attacker == null)
            return;

        if (attacker.unit.PlayerSide == gs.OwnSide)
        {
            this.unit_down = attacker;
            this.unit_up = defender;

            // Read later by Manage_updown_buttons_visibility, UpdateDieResult and Button_Click.
            AttackerModsPosition = eAttackerModsPosition.DOWN;
        }
        else
        {
            this.unit_down = defender;
            this.unit_up = attacker;

            AttackerModsPosition = eAttackerModsPosition.UP;
        }

        // Both the infantry and the vehicle sprite get the side colour, so whichever one
        // SetupUnitsTextures shows matches.
        if(unit_up != null)
            this.t_unit_up.transform.FindChild("sprHigh").GetComponent<UISprite>().color = GetSideColor(unit_up.unit.PlayerSide);

        if (unit_up != null)
            this.t_unit_up_vehicle.transform.FindChild("sprHigh").GetComponent<UISprite>().color = GetSideColor(unit_up.unit.PlayerSide);


        if (unit_down != null)
            this.t_unit_down.transform.FindChild("sprHigh").GetComponent<UISprite>().color = GetSideColor(unit_down.unit.PlayerSide);


        if (unit_down != null)
            this.t_unit_down_vehicle.transform.FindChild("sprHigh").GetComponent<UISprite>().color = GetSideColor(unit_down.unit.PlayerSide);
    }

    /// <summary>
    /// Only ALLIES gets the first colour; every other side, GERMAN included, gets the second.
    /// </summary>
    private Color GetSideColor(PlayerSide ps)
    {
        if(ps == PlayerSide.ALLIES)
            return new Color(99f/255f, 131f/255f, 44f/255f);
        else
            return new Color(114f/255f, 191f/255f, 1f);
    }

    /// <summary>
    /// Shows each unit with the infantry or the vehicle sprite, sets its name label, and squeezes
    /// shallow vehicles.
    /// </summary>
    private void SetupUnitsTextures()
    {
        // Must come first: the squeeze below edits scale and subtracts from x, so without this
        // reset each call would shift the sprite further.
        Reset_Unit_Vehicles();
        //UP
        if (unit_up != null)
        {
            if (unit_up.unit.UnitType == UnitType.INFANTRY)
            {
                this.t_unit_up.atlas = unit_up.GetEditorAtlas(eUnitSideAtlas.current);
                this.t_unit_up.spriteName = unit_up.GetEditorSpriteName(eUnitSideAtlas.current);

                this.t_unit_up.gameObject.SetActive(true);
                this.t_unit_up_vehicle.gameObject.SetActive(false);

                //label
                this.lblUpName.text = unit_up.unit.Descr;
                this.lblUpName.color = unit_up.GetNationColor();
                this.lblUpName.gameObject.SetActive(true);

                // Infantry hides the turret child of the unused vehicle sprite.
                this.t_unit_up_vehicle.gameObject.transform.FindChild("Texture_UNIT_TANKTURRET").gameObject.SetActive(false);
            }
            else
            {
                this.t_unit_up.gameObject.SetActive(false);

                this.t_unit_up_vehicle.atlas = unit_up.GetEditorAtlas(eUnitSideAtlas.current);
                this.t_unit_up_vehicle.spriteName = unit_up.GetEditorSpriteName(eUnitSideAtlas.current);

                this.t_unit_up_vehicle.gameObject.SetActive(true);

                //label
                this.lblUpName.text = unit_up.unit.Descr;
                this.lblUpName.color = unit_up.GetNationColor();
                this.lblUpName.gameObject.SetActive(true);

                // Units with DIMENSION_Z under 1 get y scale DIMENSION_Z and move left by half the
                // lost width of 214; e.g. 0.5 gives 214 - 107 = 107, halved to 53.5 left.
                if (unit_up.DIMENSION_Z < 1f)
                {
                    Vector3 localScale = this.t_unit_up_vehicle.gameObject.transform.localScale;
                    localScale.y = unit_up.DIMENSION_Z;

                    this.t_unit_up_vehicle.gameObject.transform.localScale = localScale;

                    float w = 214f;

                    float val = unit_up.DIMENSION_Z * w;
                    val = w - val;
                    val /= 2;
                    val = Math.Abs(val);

                    

                    Vector3 localPosition = this.t_unit_up_vehicle.gameObject.transform.localPosition;
                    localPosition.x -= val;

                    this.t_unit_up_vehicle.gameObject.transform.localPosition = localPosition;
                }
            }
        }
        //DOWN
        if (unit_down != null)
        {
            if (unit_down.unit.UnitType == UnitType.INFANTRY)
            {
                this.t_unit_down.atlas = unit_down.GetEditorAtlas(eUnitSideAtlas.current);
                this.t_unit_down.spriteName = unit_down.GetEditorSpriteName(eUnitSideAtlas.current);

                this.t_unit_down.gameObject.SetActive(true);
                this.t_unit_down_vehicle.gameObject.SetActive(false);

                //label
                this.lblDownName.text = unit_down.unit.Descr;
                this.lblDownName.color = unit_down.GetNationColor();
                this.lblDownName.gameObject.SetActive(true);

                this.t_unit_down_vehicle.gameObject.transform.FindChild("Texture_UNIT_TANKTURRET").gameObject.SetActive(false);
            }
            else
            {
                this.t_unit_down.gameObject.SetActive(false);

                this.t_unit_down_vehicle.atlas = unit_down.GetEditorAtlas(eUnitSideAtlas.current);
                this.t_unit_down_vehicle.spriteName = unit_down.GetEditorSpriteName(eUnitSideAtlas.current);

                this.t_unit_down_vehicle.gameObject.SetActive(true);

                //label
                this.lblDownName.text = unit_down.unit.Descr;
                this.lblDownName.color = unit_down.GetNationColor();
                this.lblDownName.gameObject.SetActive(true);

                // Same squeeze and shift as for the top vehicle, applied to the bottom vehicle
                // sprite.
                if (unit_down.DIMENSION_Z < 1f)
                {
                    Vector3 localScale = this.t_unit_down.gameObject.transform.localScale;
                    localScale.y = unit_down.DIMENSION_Z;

                    this.t_unit_down_vehicle.gameObject.transform.localScale = localScale;

                    float w = 214f;

                    float val = unit_down.DIMENSION_Z * w;
                    val = w - val;
                    val /= 2;
                    val = System.Math.Abs(val);

                    Vector3 localPosition = this.t_unit_down_vehicle.gameObject.transform.localPosition;
                    localPosition.x -= val;

                    this.t_unit_down_vehicle.gameObject.transform.localPosition = localPosition;
                }
            }
        }
    }

    /// <summary>
    /// Restores unit scale and fixed local positions for both vehicle sprites before
    /// SetupUnitsTextures squeezes them.
    /// </summary>
    private void Reset_Unit_Vehicles()
    {
        Vector3 down_scale = new Vector3(1, 1, 1);
        this.t_unit_down_vehicle.gameObject.transform.localScale = down_scale;

        Vector3 down_v = new Vector3(491, -314, 0f);
        this.t_unit_down_vehicle.gameObject.transform.localPosition = down_v;


        Vector3 up_scale = new Vector3(1, 1, 1);
        this.t_unit_up_vehicle.gameObject.transform.localScale = up_scale;

        Vector3 up_v = new Vector3(491, 208, 0f);
        this.t_unit_up_vehicle.gameObject.transform.localPosition = up_v;
    }
    #endregion

    #region FIREMODS
    /// <summary>
    /// Undoes the highlight left by UpdateDieResult: rewinds and disables every final scale tween,
    /// sets final labels back to white and forces unit scale.
    /// </summary>
    void StopModsAnimation()
    {
        TweenScale ts = null;

        ts = this.up_mod_final.GetComponent<TweenScale>();
        ts.ResetToBeginning();
        ts.enabled = false;

        ts = this.down_mod_final.GetComponent<TweenScale>();
        ts.ResetToBeginning();
        ts.enabled = false;


        foreach (UILabel ul in this.up_label_final)
        {
            ts = ul.GetComponent<TweenScale>();
            ts.ResetToBeginning();
            ts.enabled = false;

            ul.color = Color.white;
        }

        foreach (UILabel ul in this.down_label_final)
        {
            ts = ul.GetComponent<TweenScale>();
            ts.ResetToBeginning();
            ts.enabled = false;

            ul.color = Color.white;
        }

        // Scales are set explicitly after the tweens are disabled, so the widgets end at unit
        // scale.
        this.up_mod_final.transform.localScale = new Vector3(1, 1, 1);
        this.down_mod_final.transform.localScale = new Vector3(1, 1, 1);

        foreach (UILabel ul in this.up_label_final)
        {
            ul.transform.localScale = new Vector3(1, 1, 1);
        }
        foreach (UILabel ul in this.down_label_final)
        {
            ul.transform.localScale = new Vector3(1, 1, 1);
        }
    }

    /// <summary>
    /// Fills the fire layout: groups the shooting action's attack modifiers, then its defense
    /// modifiers, then the two final totals.
    /// </summary>
    public void SetupWindowFire()
    {
        this.SetupUnitsTextures();
        this.StopModsAnimation();

        //ATT
        htAttMods = new Hashtable();
        int ammoTot = 0;

        htAttMods.Clear();
        Hashtable htAmmoBySlot = new Hashtable();
        foreach (BonusModifier bm in shootingAction.AttackerModifiers)
        {
            // RANGE, SUPPRESSED and FIREONTHEMOVE are added once each, as Add throws on a repeated
            // key; LOS_TERRAIN and LOS_SMOKE are summed, e.g. two LOS_TERRAIN of -1 make OBSTACLES
            // -2.
            if (bm.Type == BonusModifierType.RANGE)
            {
                htAttMods.Add(eFireAttMods.RANGE, bm.TotalValue);
            }
            else if (bm.Type == BonusModifierType.LOS_TERRAIN)
            {
                if (htAttMods.ContainsKey(eFireAttMods.OBSTACLES))
                {
                    // Values are stored boxed and read back through their text form before adding.
                    int tmp = System.Convert.ToInt32(htAttMods[eFireAttMods.OBSTACLES].ToString());
                    htAttMods[eFireAttMods.OBSTACLES] = tmp + bm.TotalValue;
                }
                else
                {
                    htAttMods.Add(eFireAttMods.OBSTACLES, bm.TotalValue);
                }
            }
            else if (bm.Type == BonusModifierType.LOS_SMOKE)
            {
                if (htAttMods.ContainsKey(eFireAttMods.SMOKE))
                {
                    int tmp = System.Convert.ToInt32(htAttMods[eFireAttMods.SMOKE].ToString());
                    htAttMods[eFireAttMods.SMOKE] = tmp + bm.TotalValue;
                }
                else
                {
                    htAttMods.Add(eFireAttMods.SMOKE, bm.TotalValue);
                }
            }
            else if (bm.Type == BonusModifierType.SUPPRESSED_TOKEN)
            {
                htAttMods.Add(eFireAttMods.SUPPRESSED, bm.TotalValue);
            }
            else if (bm.Type == BonusModifierType.FIREONTHEMOVE && bm.TotalValue != 0)
            {
                htAttMods.Add(eFireAttMods.FIREONTHEMOVE, bm.TotalValue);
            }

            Debug.Log("FIRE ATT MOD " + bm.Type + " " + bm.TotalValue);

            // Ammo is tracked per recruitment slot: every RECRUITMENT_OPTION resets its slot to 0,
            // then stores its value if the option name contains "AMMO", so a later option in the
            // same slot replaces an earlier one.
            if ( bm.Type == BonusModifierType.RECRUITMENT_OPTION ) {
                string optionName = bm.RecruitmentOption.Name;
                string slot = bm.RecruitmentOption.RecruitmentSlot.ToString();

                if (!htAmmoBySlot.ContainsKey(slot))
                    htAmmoBySlot.Add(slot, 0);
                else
                    htAmmoBySlot[slot] = 0;

                if (optionName.Contains("AMMO"))
                {
                    ammoTot = bm.TotalValue;
                    htAmmoBySlot[slot] = bm.TotalValue;
                }
            }

        }

        // Slot values 1 and 2 give AMMO +3; the entry is added only when the total is positive.
        int ammoSum = 0;
        foreach (DictionaryEntry entry in htAmmoBySlot)
        {
            ammoSum += (int)entry.Value;
        }

        if (ammoSum > 0)
        {
            htAttMods.Add(eFireAttMods.AMMO, ammoSum);
        }
        
        // With reset, the scroll offset moves to the list end, so the last four entries, die
        // included, are visible.
        DisplayAttMods(htAttMods, true);

        //DEF
        Hashtable htDefMods = new Hashtable();
        // Only DEFENSE_TERRAIN is shown, keyed by eFireDefMods.TERRAIN, the key type the fire
        // branch of CreateLogicalFireMods_Def casts to.
        foreach (BonusModifier bm in shootingAction.DefenderModifiers)
        {
           
            Debug.Log("Def mod " + bm.Type);
            if (bm.Type == BonusModifierType.DEFENSE_TERRAIN)
            {
                htDefMods.Add(eFireDefMods.TERRAIN, bm.TotalValue);
            }

        }

        DisplayDefMods(htDefMods);

        UISprite up_final = null;
        UILabel down_final_1 = null;

        UISprite down_final = null;
        UILabel up_final_1 = null;


        // The attack total goes to the final sprite and label[0] on the attacking unit's side, the
        // defense total to the other side's sprite and label[1]; the unused label on each side is
        // hidden. up_final/down_final_1 hold the attack widgets whatever their position.
        if (unit_up.unit.PlayerSide == this.attacker.unit.PlayerSide)
        {
            up_final = up_mod_final;
            down_final_1 = up_label_final[0];
            down_final = down_mod_final;
            up_final_1 = down_label_final[1];

            this.down_label_final[0].gameObject.SetActive(false);
            this.up_label_final[1].gameObject.SetActive(false);
        }
        else
        {
            up_final = down_mod_final;
            down_final_1 = down_label_final[0];
            down_final = up_mod_final;
            up_final_1 = up_label_final[1];

            this.down_label_final[1].gameObject.SetActive(false);
            this.up_label_final[0].gameObject.SetActive(false);
        }
        
        //FINAL FIRE ATT VALUE
        if (defender.unit.UnitType == UnitType.INFANTRY)
        {
            up_final.spriteName = "fire_att_inf";
        }
        else if (defender.unit.UnitType == UnitType.VEHICLE)
        {
            up_final.spriteName = "fire_att_lv";
        }
        else if (defender.unit.UnitType == UnitType.TANK)
        {
            up_final.spriteName = "fire_att_tank";
        }

        up_final.gameObject.SetActive(true);

        down_final_1.text = this.shootingAction.AttackerModifiersSum.ToString("+0;-0;+0");
        down_final_1.gameObject.SetActive(true);
        //-------------------------------------------------

        //FINAL FIRE DEF VALUE
        if (defender.unit.UnitType == UnitType.INFANTRY)
        {
            down_final.spriteName = "fire_def_inf";
        }
        else if (defender.unit.UnitType == UnitType.VEHICLE)
        {
            down_final.spriteName = "fire_def_lv";
        }
        else if (defender.unit.UnitType == UnitType.TANK)
        {
            down_final.spriteName = "fire_def_tanks";
        }

        down_final.gameObject.SetActive(true);

        // The defense sum is printed without a sign, e.g. 5 as "5".
        up_final_1.text = this.shootingAction.DefenderModifiersSum.ToString();
        up_final_1.gameObject.SetActive(true);
        //-------------------------------------------------
    }

    /// <summary>
    /// Same final layout as SetupWindowFire, but with empty modifier tables, so only the base
    /// entries and the die appear and the totals come straight from the weapon and the target.
    /// </summary>
    public void SetupWindowFireSticky()
    {
        // Returns before touching any widget when no attacking unit is set.
        if (attacker == null)
            return;

        this.SetupUnitsTextures();
        this.StopModsAnimation();

        htAttMods = new Hashtable();
        int ammoTot = 0;

        //ATT
        htAttMods.Clear();
        

        // The empty table still yields the base entry and the die through
        // CreateLogicalFireMods_Att.
        this.DisplayAttMods(htAttMods, true);

        //DEF
        Hashtable htDefMods = new Hashtable();
        

        this.DisplayDefMods(htDefMods);

        UISprite up_final = null;
        UILabel down_final_1 = null;

        UISprite down_final = null;
        UILabel up_final_1 = null;

        // Same side mapping as SetupWindowFire: attack widgets on the attacking unit's side,
        // defense widgets opposite.
        if (unit_up.unit.PlayerSide == this.attacker.unit.PlayerSide)
        {
            up_final = up_mod_final;
            down_final_1 = up_label_final[0];
            down_final = down_mod_final;
            up_final_1 = down_label_final[1];

            this.down_label_final[0].gameObject.SetActive(false);
            this.up_label_final[1].gameObject.SetActive(false);
        }
        else
        {
            up_final = down_mod_final;
            down_final_1 = down_label_final[0];
            down_final = up_mod_final;
            up_final_1 = up_label_final[1];

            this.down_label_final[1].gameObject.SetActive(false);
            this.up_label_final[0].gameObject.SetActive(false);
        }
        
        //FINAL FIRE ATT VALUE
        if (defender.unit.UnitType == UnitType.INFANTRY)
        {
            up_final.spriteName = "fire_att_inf";
        }
        else if (defender.unit.UnitType == UnitType.VEHICLE)
        {
            up_final.spriteName = "fire_att_lv";
        }
        else if (defender.unit.UnitType == UnitType.TANK)
        {
            up_final.spriteName = "fire_att_tank";
        }

        up_final.gameObject.SetActive(true);

        // AttackValues is indexed by the int value of the defender's UnitType; "+0" puts a plus
        // before non-negative values, e.g. 4 as "+4".
        if (this.stickyAction != null)
            down_final_1.text = this.stickyAction.Weapon.AttackValues[(int)defender.unit.UnitType].Value.ToString("+0");
        else
            down_final_1.text = this.shootingAction.Weapon.AttackValues[(int)defender.unit.UnitType].Value.ToString("+0");

        down_final_1.gameObject.SetActive(true);
        //-------------------------------------------------

        //FINAL FIRE DEF VALUE
        if (defender.unit.UnitType == UnitType.INFANTRY)
        {
            down_final.spriteName = "fire_def_inf";
        }
        else if (defender.unit.UnitType == UnitType.VEHICLE)
        {
            down_final.spriteName = "fire_def_lv";
        }
        else if (defender.unit.UnitType == UnitType.TANK)
        {
            down_final.spriteName = "fire_def_tanks";
        }

        down_final.gameObject.SetActive(true);

        // The defense shown is the target's current side DefenseValue.
        if (this.stickyAction != null)
            up_final_1.text = this.stickyAction.Target.CurrentSide.DefenseValue.ToString();
        else
            up_final_1.text = this.shootingAction.Target.CurrentSide.DefenseValue.ToString();
        
        up_final_1.gameObject.SetActive(true);
        //-------------------------------------------------
    }


    /// <summary>
    /// Fills the blast layout from the first shooting action of the area, or only clears the slots
    /// when there is none.
    /// </summary>
    public void SetupWindowFireBlast()
    {
        this.SetupUnitsTextures();
        this.StopModsAnimation();

        //ATT
        int ammoTot = 0;

        // Reuses the stored table; Clear empties it before refilling.
        htAttMods.Clear();

        // Same grouping as SetupWindowFire except that smoke and ammo are not collected.
        if (shootingAction != null)
        {
            foreach (BonusModifier bm_1 in shootingAction.AttackerModifiers)
            {
                if (bm_1.Type == BonusModifierType.RANGE)
                {
                    htAttMods.Add(eFireAttMods.RANGE, bm_1.TotalValue);
                }
                else if (bm_1.Type == BonusModifierType.LOS_TERRAIN)
                {
                    if (htAttMods.ContainsKey(eFireAttMods.OBSTACLES))
                    {
                        int tmp = System.Convert.ToInt32(htAttMods[eFireAttMods.OBSTACLES].ToString());
                        htAttMods[eFireAttMods.OBSTACLES] = tmp + bm_1.TotalValue;
                    }
                    else
                    {
                        htAttMods.Add(eFireAttMods.OBSTACLES, bm_1.TotalValue);
                    }
                }
                else if (bm_1.Type == BonusModifierType.SUPPRESSED_TOKEN)
                {
                    htAttMods.Add(eFireAttMods.SUPPRESSED, bm_1.TotalValue);
                }
                else if (bm_1.Type == BonusModifierType.FIREONTHEMOVE && bm_1.TotalValue != 0)
                {
                    htAttMods.Add(eFireAttMods.FIREONTHEMOVE, bm_1.TotalValue);
                }
            }

        }

        // Called without reset, so the scroll offset stays as last set; CreateLogicalFireMods_Att
        // has no BLAST branch, so its list stays empty and all four attack slots are hidden.
        this.DisplayAttMods(htAttMods);

        //DEF
        Hashtable htDefMods = new Hashtable();
        if (shootingAction != null)
        {
            foreach (BonusModifier bm_1 in shootingAction.DefenderModifiers)
            {

                Debug.Log("Def mod " + bm_1.Type);
                if (bm_1.Type == BonusModifierType.DEFENSE_TERRAIN)
                {
                    htDefMods.Add(eFireDefMods.TERRAIN, bm_1.TotalValue);
                }

            }
        }
        // For BLAST the defense list also stays empty; with a null defender DisplayDefMods returns
        // at once.
        this.DisplayDefMods(htDefMods);

        UISprite unitDownImage = null; UILabel unitDownLabel = null;
        UISprite unitUpImage = null; UILabel unitUpLabel = null;
        

        //////////////////////////////////////////////////////////////
        //////////////////////////////////////////////////////////////

        if (unit_up != null)
        {
            if (unit_up.unit.PlayerSide == this.attacker.unit.PlayerSide)
            {
                unitDownImage = up_mod_final;
                unitDownLabel = up_label_final[0];
                unitUpImage = down_mod_final;
                unitUpLabel = down_label_final[1];

                this.down_label_final[0].gameObject.SetActive(false);
                this.up_label_final[1].gameObject.SetActive(false);
            }
            else
            {
                unitDownImage = down_mod_final;
                unitDownLabel = down_label_final[0];
                unitUpImage = up_mod_final;
                unitUpLabel = up_label_final[1];

                this.down_label_final[1].gameObject.SetActive(false);
                this.up_label_final[0].gameObject.SetActive(false);
            }
        }
        //////////////////////////////////////////////////////////////
        //////////////////////////////////////////////////////////////

        //UP
        if (defender != null)
        {
            if (defender.unit.UnitType == UnitType.INFANTRY)
            {
                unitDownImage.spriteName = "fire_att_inf";
            }
            else if (defender.unit.UnitType == UnitType.VEHICLE)
            {
                unitDownImage.spriteName = "fire_att_lv";
            }
            else if (defender.unit.UnitType == UnitType.TANK)
            {
                unitDownImage.spriteName = "fire_att_tank";
            }

            unitDownImage.gameObject.SetActive(true);

            unitDownLabel.text = this.shootingAction.AttackerModifiersSum.ToString("+0;-0;+0");
            unitDownLabel.gameObject.SetActive(true);

            //-------------------------------------------------

            //DOWN
            if (defender.unit.UnitType == UnitType.INFANTRY)
            {
                unitUpImage.spriteName = "fire_def_inf";
            }
            else if (defender.unit.UnitType == UnitType.VEHICLE)
            {
                unitUpImage.spriteName = "fire_def_lv";
            }
            else if (defender.unit.UnitType == UnitType.TANK)
            {
                unitUpImage.spriteName = "fire_def_tanks";
            }

            unitUpImage.gameObject.SetActive(true);

            unitUpLabel.text = this.shootingAction.DefenderModifiersSum.ToString();
            unitUpLabel.gameObject.SetActive(true);
        }
    }
    /// <summary>
    /// Scroll state of the attack list: the shift is the index of the entry shown in the first
    /// slot, kept between 0 and count - 4, floored at 0.
    /// </summary>
    int GlobalAttModsShift, GlobalminShiftAtt, GlobalmaxShiftAtt;

    /// <summary>
    /// Set by Manage_UP_DOWN_Units to the side that shows the attack modifiers.
    /// </summary>
    eAttackerModsPosition AttackerModsPosition;

    /// <summary>
    /// Recomputes the bounds, optionally jumps to the end, adds shift and clamps. E.g. 6 entries:
    /// max 2, reset gives 2, and +1 clamps back to 2; 3 entries: max 0, reset gives -1, clamped to
    /// 0.
    /// </summary>
    private void SetupGlobalIndexAtt(bool resetGlobalIndexAtt, int shift = 0){
        GlobalminShiftAtt = 0;
        GlobalmaxShiftAtt = lstFireModsAtt.Count - 4;
        if (GlobalmaxShiftAtt < 0)
        {
            GlobalmaxShiftAtt = 0;
        }
        //reset or not?
        if (resetGlobalIndexAtt)
        {
            GlobalAttModsShift = lstFireModsAtt.Count - 4;
        }

        GlobalAttModsShift += shift;
        if (GlobalAttModsShift < GlobalminShiftAtt)
        {
            GlobalAttModsShift = GlobalminShiftAtt;
        }
        else if (GlobalAttModsShift > GlobalmaxShiftAtt)
        {
            GlobalAttModsShift = GlobalmaxShiftAtt;
        }

        //SHOW OR NOT  UP/DOWN ?
        Manage_updown_buttons_visibility();
    }

    /// <summary>
    /// Uses the max from the last SetupGlobalIndexAtt call without recomputing it.
    /// </summary>
    private void SetupGlobalIndexAttToTheTop()
    {
        GlobalAttModsShift = GlobalmaxShiftAtt;
    }

    /// <summary>
    /// Indexed attack entries: idx 0 is the base value, then one per modifier, then the die last.
    /// </summary>
    private List<FireModInfo> lstFireModsAtt = new List<FireModInfo>(); 
    /// <summary>
    /// Builds lstFireModsAtt from the modifier table for the current combat type; only FIRE and
    /// ASSAULT build entries, any other type leaves the list empty.
    /// </summary>
    private void CreateLogicalFireMods_Att(Hashtable htAttMods, bool resetGlobalIndexAtt = false)
    {
        lstFireModsAtt.Clear();

        //add base value and modifiers
        FireModInfo fm;

        SpriteInfoTypeData spriteInfoTypeData = null;
        eInfoSpriteType infoSpriteType = eInfoSpriteType.LONGRANGE;

        if (combatType == eCombatType.FIRE)
        {
            fm = new FireModInfo();
            // The base icon follows the defender's type; the separate TANK test acts like an
            // else-if.
            if (defender.unit.UnitType == UnitType.INFANTRY)
            {
                fm.spriteName = "fire_att_inf";
            }
            else if (defender.unit.UnitType == UnitType.VEHICLE)
            {
                fm.spriteName = "fire_att_lv";
            }
            if (defender.unit.UnitType == UnitType.TANK)
            {
                fm.spriteName = "fire_att_tank";
            }
            // With a sticky action the base label is the sticky weapon's attack value against the
            // defender's type; otherwise it is the combat bonus total, or "*" for a sniper rifle.
            if (combatType == eCombatType.FIRE && stickyAction != null)
                fm.labelText = stickyAction.Weapon.AttackValues[(int)defender.unit.UnitType].Value.ToString("+0");
            else if (combatType == eCombatType.FIRE || combatType == eCombatType.BLAST)
            {
                if(shootingAction.Weapon.WeaponType != eWeaponType.SniperRifle)
                    fm.labelText = shootingAction.CombatBonusModifier.TotalValue.ToString("+0");
                else
                    fm.labelText = "*";
            }

            spriteInfoTypeData = game_world.CIM.InfoTypeManager.GetInfo(eInfoSpriteType.COMBAT_BONUS);
            fm.data = spriteInfoTypeData;
            fm.idx = 0;

            lstFireModsAtt.Add(fm);

            int curIndex = 1;

            infoSpriteType = eInfoSpriteType.LONGRANGE;
            // Entries get idx 1 to n in the Hashtable's enumeration order, which need not follow
            // insertion order.
            foreach (DictionaryEntry mod in htAttMods)
            {
                fm = new FireModInfo();

                eFireAttMods fireAttMod = (eFireAttMods)mod.Key;
                int val = (int)mod.Value;

                infoSpriteType = eInfoSpriteType.LONGRANGE;
                if (fireAttMod == eFireAttMods.RANGE)
                {
                    fm.spriteName = "FireRange7";
                    infoSpriteType = eInfoSpriteType.LONGRANGE;
                }
                else if (fireAttMod == eFireAttMods.OBSTACLES)
                {
                    fm.spriteName = "fire_mod_obstacle";
                    infoSpriteType = eInfoSpriteType.OBSTACLES;
                }
                else if (fireAttMod == eFireAttMods.SMOKE)
                {
                    fm.spriteName = "fire_mod_smoke";
                    infoSpriteType = eInfoSpriteType.SMOKE;
                }
                else if (fireAttMod == eFireAttMods.SUPPRESSED)
                {
                    fm.spriteName = "fire_mod_suppressed";
                    infoSpriteType = eInfoSpriteType.SUPPRESSED;
                }
                else if (fireAttMod == eFireAttMods.FIREONTHEMOVE)
                {
                    fm.spriteName = "FireOnTheMove0";
                    infoSpriteType = eInfoSpriteType.FIREONTHEMOVE;
                }
                else if (fireAttMod == eFireAttMods.AMMO)
                {
                    fm.spriteName = "fire_mod_ammo";
                    // The info type name is "AMMO_" plus nationPrefix3char, parsed ignoring case;
                    // Enum.Parse throws when no member matches.
                    infoSpriteType = (eInfoSpriteType)Enum.Parse(typeof(eInfoSpriteType), "AMMO_" + attacker.nationPrefix3char, true);
                }
                else if (fireAttMod == eFireAttMods.ASSAULTBONUS)
                {
                    // E.g. val 2 gives sprite "fire_mod_assault2" and info type ASSAULT_BONUS2;
                    // val 0 or less uses "fire_mod_assault0".
                    if (val > 0)
                    {
                        fm.spriteName = "fire_mod_assault" + val.ToString();
                    }
                    else
                    {
                        fm.spriteName = "fire_mod_assault0";
                    }

                    infoSpriteType = (eInfoSpriteType)Enum.Parse(typeof(eInfoSpriteType), "ASSAULT_BONUS" + val.ToString(), true); ;

                }

                spriteInfoTypeData = game_world.CIM.InfoTypeManager.GetInfo(infoSpriteType);
                fm.data = spriteInfoTypeData;

                fm.labelText = val.ToString("+0;-0;+0");
                fm.idx = curIndex;

                lstFireModsAtt.Add(fm);

                curIndex += 1;
            }


            // && binds tighter than ||, so this is true when the attacking unit is German, or when
            // a defender exists and is not German.
            bool isGerman = (attacker != null && attacker.unit.PlayerSide == PlayerSide.GERMAN || defender != null && defender.unit.PlayerSide != PlayerSide.GERMAN);
            if (isGerman)
            {
                infoSpriteType = eInfoSpriteType.DIE_GER;
            }
            else
            {
                infoSpriteType = eInfoSpriteType.DIE_US;
            }
            // The die entry comes last with label "?" until UpdateDieResult writes the roll;
            // isThisTheDie is how that method finds its slot.
            fm = new FireModInfo();
            fm.idx = curIndex;
            fm.spriteName = "die_3d_" + (isGerman ? "ger" : "us");
            fm.labelText = "?";
            fm.data = game_world.CIM.InfoTypeManager.GetInfo(infoSpriteType);
            fm.isThisTheDie = true;

            lstFireModsAtt.Add(fm);
        
        }
        else if (combatType == eCombatType.ASSAULT)
        {
            //Assault Att values
            fm = new FireModInfo();
            if (defender.unit.UnitType == UnitType.INFANTRY)
            {
                fm.spriteName = "fire_att_inf";
            }
            else if (defender.unit.UnitType == UnitType.VEHICLE)
            {
                fm.spriteName = "fire_att_lv";
            }
            if (defender.unit.UnitType == UnitType.TANK)
            {
                fm.spriteName = "fire_att_tank";
            }
            // The assault base label is the attacking weapon's attack value against the defender's
            // type.
            fm.labelText = this.assaultAction.AttackerWeapon.AttackValues[(int)defender.unit.UnitType].Value.ToString("+0;-0;+0");
            spriteInfoTypeData = game_world.CIM.InfoTypeManager.GetInfo(eInfoSpriteType.COMBAT_BONUS);
            fm.data = spriteInfoTypeData;
            fm.idx = 0;

            lstFireModsAtt.Add(fm);

            //########################################
            int curIndex = 1;

            infoSpriteType = eInfoSpriteType.LONGRANGE;
            foreach (DictionaryEntry mod in htAttMods)
            {
                fm = new FireModInfo();

                eFireAttMods fireAttMod = (eFireAttMods)mod.Key;
                int val = (int)mod.Value;

                infoSpriteType = eInfoSpriteType.LONGRANGE;
                if (fireAttMod == eFireAttMods.SUPPRESSED)
                {
                    fm.spriteName = "fire_mod_suppressed";
                    infoSpriteType = eInfoSpriteType.SUPPRESSED;
                }
                else if (fireAttMod == eFireAttMods.ASSAULTBONUS)
                {
                    if (val > 0)
                    {
                        fm.spriteName = "fire_mod_assault" + val.ToString();
                    }
                    else
                    {
                        fm.spriteName = "fire_mod_assault0";
                    }

                    infoSpriteType = (eInfoSpriteType)Enum.Parse(typeof(eInfoSpriteType), "ASSAULT_BONUS" + val.ToString(), true); ;

                }

                spriteInfoTypeData = game_world.CIM.InfoTypeManager.GetInfo(infoSpriteType);
                fm.data = spriteInfoTypeData;

                fm.labelText = val.ToString("+0;-0;+0");
                fm.idx = curIndex;

                lstFireModsAtt.Add(fm);

                curIndex += 1;
            }

            if (attacker.unit.PlayerSide == PlayerSide.GERMAN)
            {
                infoSpriteType = eInfoSpriteType.DIE_GER;
            }
            else
            {
                infoSpriteType = eInfoSpriteType.DIE_US;
            }
            fm = new FireModInfo();
            fm.idx = curIndex ;
            // The die sprite uses the attacking unit's nation prefix in lower case.
            fm.spriteName = "die_3d_" + attacker.nationPrefix3char.ToLower();
            fm.labelText = "?";
            fm.data = game_world.CIM.InfoTypeManager.GetInfo(infoSpriteType);
            fm.isThisTheDie = true;

            lstFireModsAtt.Add(fm);
        }

        // The offset is recomputed only on reset; e.g. a 6-entry list sets it to 2.
        if (resetGlobalIndexAtt)
            this.SetupGlobalIndexAtt(true);
    }

    /// <summary>
    /// Shows or hides the scroll arrows on the side that holds the attack modifiers.
    /// </summary>
    private void Manage_updown_buttons_visibility()
    {
        UISprite spr_up = null;
        UISprite spr_down = null;

        if (this.AttackerModsPosition == eAttackerModsPosition.DOWN)
        {
            spr_up = this.btn_down_up;
            spr_down = this.btn_down_down;
        }
        else
        {
            spr_up = this.btn_up_up;
            spr_down = this.btn_up_down;
        }


        // A max under 1 means four or fewer entries, so there is nothing to scroll toward the end.
        if (GlobalmaxShiftAtt < 1)
        {

            spr_up.gameObject.SetActive(false);
        }
        else
        {
            if (GlobalAttModsShift < GlobalmaxShiftAtt)
            {
                
                spr_up.gameObject.SetActive(true);
            }
            else
            {
                
                spr_up.gameObject.SetActive(false);
            }
        }

        // The down arrow shows whenever the window has moved off the first entry; e.g. with max 2,
        // offset 2 shows only down and offset 0 shows only up.
        if (GlobalAttModsShift > 0)
        {
            spr_down.gameObject.SetActive(true);
        }
        else
        {
            spr_down.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Indexed defense entries, shown through the same offset as the attack list.
    /// </summary>
    private List<FireModInfo> lstFireModsDef = new List<FireModInfo>(); 
    /// <summary>
    /// Builds lstFireModsDef for FIRE or ASSAULT; other combat types leave it empty.
    /// </summary>
    private void CreateLogicalFireMods_Def(Hashtable htDefMods, bool resetGlobalIndexDef = false)
    {
        lstFireModsDef.Clear();

        FireModInfo fm_2;
        SpriteInfoTypeData spriteInfoTypeData;
        int count;

        if (combatType == eCombatType.FIRE)
        {
            fm_2 = new FireModInfo();
            if (defender.unit.UnitType == UnitType.INFANTRY)
            {
                fm_2.spriteName = "fire_def_inf";
            }
            else if (defender.unit.UnitType == UnitType.VEHICLE)
            {
                fm_2.spriteName = "fire_def_lv";
            }
            if (defender.unit.UnitType == UnitType.TANK)
            {
                fm_2.spriteName = "fire_def_tanks";
            }

            // Sticky fire shows the target's current DefenseValue; plain fire shows the shooting
            // action's DefenderValue.
            if (combatType == eCombatType.FIRE && stickyAction != null)
                fm_2.labelText = stickyAction.Target.CurrentSide.DefenseValue.ToString();
            else if (combatType == eCombatType.FIRE || combatType == eCombatType.BLAST)
                fm_2.labelText = shootingAction.DefenderValue.ToString();
            
            spriteInfoTypeData = game_world.CIM.InfoTypeManager.GetInfo(eInfoSpriteType.DEFENSIVE_BONUS);
            fm_2.data = spriteInfoTypeData;
            fm_2.idx = 0;

            lstFireModsDef.Add(fm_2);

            count = 0;
            int curIndex = 1;

            eInfoSpriteType infoSpriteType = eInfoSpriteType.LONGRANGE;
            // Each terrain entry gets the next idx after the base; the fire defense list has no
            // die entry.
            foreach (DictionaryEntry mod in htDefMods)
            {
                fm_2 = new FireModInfo();

                eFireDefMods fireDefMod = (eFireDefMods)mod.Key;
                count = (int)mod.Value;

                infoSpriteType = eInfoSpriteType.TERRAIN;
                if (fireDefMod == eFireDefMods.TERRAIN)
                {
                    fm_2.spriteName = "fire_mod_defpos";
                    infoSpriteType = eInfoSpriteType.TERRAIN;
                }

                spriteInfoTypeData = game_world.CIM.InfoTypeManager.GetInfo(infoSpriteType);
                fm_2.data = spriteInfoTypeData;

                fm_2.labelText = count.ToString("+0;-0;+0");
                fm_2.idx = curIndex;

                lstFireModsDef.Add(fm_2);

                curIndex += 1;
            }

        }
        else if (combatType == eCombatType.ASSAULT)
        {
            // The assault base entry is the defending weapon's attack value against the attacking
            // unit's type, with attack icons chosen by that type.
            FireModInfo fm;
            //Assault Att values
            fm = new FireModInfo();
            if (attacker.unit.UnitType == UnitType.INFANTRY)
            {
                fm.spriteName = "fire_att_inf";
            }
            else if (attacker.unit.UnitType == UnitType.VEHICLE)
            {
                fm.spriteName = "fire_att_lv";
            }
            if (attacker.unit.UnitType == UnitType.TANK)
            {
                fm.spriteName = "fire_att_tank";
            }
            fm.labelText = this.assaultAction.DefenderWeapon.AttackValues[(int)attacker.unit.UnitType].Value.ToString("+0;-0;+0");
            spriteInfoTypeData = game_world.CIM.InfoTypeManager.GetInfo(eInfoSpriteType.COMBAT_BONUS);
            fm.data = spriteInfoTypeData;
            fm.idx = 0;

            lstFireModsDef.Add(fm);

            //########################################
            //###MODS
            int curIndex = 1;

            eInfoSpriteType infoSpriteType = eInfoSpriteType.LONGRANGE;
            // Keys are cast to eFireAttMods here, matching the table SetupWindowAssault builds;
            // TERRAIN is handled in this branch too.
            foreach (DictionaryEntry mod in htDefMods)
            {
                fm = new FireModInfo();

                eFireAttMods fireAttMod = (eFireAttMods)mod.Key;
                int val = (int)mod.Value;

                infoSpriteType = eInfoSpriteType.LONGRANGE;
                if (fireAttMod == eFireAttMods.SUPPRESSED)
                {
                    fm.spriteName = "fire_mod_suppressed";
                    infoSpriteType = eInfoSpriteType.SUPPRESSED;
                }
                else if (fireAttMod == eFireAttMods.ASSAULTBONUS)
                {
                    if (val > 0)
                    {
                        fm.spriteName = "fire_mod_assault" + val.ToString();
                    }
                    else
                    {
                        fm.spriteName = "fire_mod_assault0";
                    }

                    infoSpriteType = (eInfoSpriteType)System.Enum.Parse(typeof(eInfoSpriteType), "ASSAULT_BONUS" + val.ToString(), true); ;

                }
                else if (fireAttMod == eFireAttMods.TERRAIN)
                {
                    fm.spriteName = "fire_mod_defpos";
                    infoSpriteType = eInfoSpriteType.TERRAIN;

                }

                spriteInfoTypeData = game_world.CIM.InfoTypeManager.GetInfo(infoSpriteType);
                fm.data = spriteInfoTypeData;

                fm.labelText = val.ToString("+0;-0;+0");
                fm.idx = curIndex;

                lstFireModsDef.Add(fm);

                curIndex += 1;
            }
            //#########################

            if (defender.unit.PlayerSide == PlayerSide.GERMAN)
            {
                infoSpriteType = eInfoSpriteType.DIE_GER;
            }
            else
            {
                infoSpriteType = eInfoSpriteType.DIE_US;
            }
            fm = new FireModInfo();
            fm.idx = curIndex;
            fm.spriteName = "die_3d_" + defender.nationPrefix3char.ToLower();
            fm.labelText = "?";
            fm.data = game_world.CIM.InfoTypeManager.GetInfo(infoSpriteType);
            fm.isThisTheDie = true;

            lstFireModsDef.Add(fm);
        }
    }

    /// <summary>
    /// Rebuilds the attack entries and copies the current four-entry window of them into the
    /// attacking side's slots.
    /// </summary>
    private void DisplayAttMods(Hashtable htAttMods, bool resetGlobalIndexAtt = false)
    {
        this.CreateLogicalFireMods_Att(htAttMods, resetGlobalIndexAtt);

        //COMBAT BONUS
        UISprite[] modSprites;
        UILabel[] labels;

        // When the defender is not on the player's side the attack lands at the bottom; with no
        // defender or an own-side defender it goes to the top.
        if (defender != null && defender.unit.PlayerSide != gs.OwnSide)
        {
            modSprites = this.down_mod;
            labels = this.down_label;
        }
        else
        {
            modSprites = this.up_mod;
            labels = this.up_label;
        }

        UISprite spr = null;
        UILabel l = null;

        // All four slots are hidden first, so entries from a longer previous list do not stay
        // visible.
        for (int i = 0; i < modSprites.Length; i++)
        {
            spr = modSprites[i];
            l = labels[i];

            spr.gameObject.SetActive(false);
            l.gameObject.SetActive(false);
        }

        scriptSpriteInfoType scriptSpriteInfoType = null;
        int idx = 0;
        // Slot i shows entry idx i + shift; e.g. shift 2 puts entries 2 to 5 in slots 0 to 3, and
        // a missing idx leaves its slot hidden.
        for (int i = 0; i < maxFireBonus; i++)
        {
            idx = i + GlobalAttModsShift;
            foreach (FireModInfo fm in lstFireModsAtt)
            {
                if (fm.idx == idx)
                {
                    spr = modSprites[i];
                    l = labels[i];

                    spr.spriteName = fm.spriteName;
                    l.text = fm.labelText;

                    spr.gameObject.SetActive(true);
                    l.gameObject.SetActive(true);

                    scriptSpriteInfoType = spr.gameObject.GetComponent<scriptSpriteInfoType>();
                    // Base-bonus entries are set up from the sprite and its description text,
                    // other entries from their info data.
                    if (fm.isThisBaseBonus)
                        scriptSpriteInfoType.Setup(spr, fm.data.DESCR, fm);
                    else
                        scriptSpriteInfoType.Setup(fm.data, fm);
                }
            }

        }
    }
    
    /// <summary>
    /// Rebuilds the defense entries and copies four of them into the defender's side; returns at
    /// once with no defender.
    /// </summary>
    private void DisplayDefMods(Hashtable htDefMods)
    {
        if (defender == null)
        {
            return;
        }

        this.CreateLogicalFireMods_Def(htDefMods);

        PlayerSide p = defender.unit.PlayerSide;
        
        UISprite[] modSprites;
        UILabel[] labels;

        // Opposite to DisplayAttMods: an own-side defender goes to the bottom.
        if (defender.unit.PlayerSide == gs.OwnSide)
        {
            modSprites = this.down_mod;
            labels = this.down_label;
        }
        else
        {
            modSprites = this.up_mod;
            labels = this.up_label;
        }

        UISprite spr;
        UILabel l;

        for (int i = 0; i < modSprites.Length; i++)
        {
            spr = modSprites[i];
            l = labels[i];

            spr.gameObject.SetActive(false);
            l.gameObject.SetActive(false);
        }

        scriptSpriteInfoType scriptSpriteInfoType = null;
        int idx = 0;
        for (int i = 0; i < maxFireBonus; i++)
        {
            // Uses the attack list's offset; the defense list has no scroll state of its own.
            idx = i + GlobalAttModsShift;
            foreach (FireModInfo fm in lstFireModsDef)
            {
                if (fm.idx == idx)
                {
                    spr = modSprites[i];
                    l = labels[i];

                    spr.spriteName = fm.spriteName;
                    l.text = fm.labelText;

                    spr.gameObject.SetActive(true);
                    l.gameObject.SetActive(true);

                    scriptSpriteInfoType = spr.gameObject.GetComponent<scriptSpriteInfoType>();
                    if (fm.isThisBaseBonus)
                        scriptSpriteInfoType.Setup(spr, fm.data.DESCR, fm);
                    else
                        scriptSpriteInfoType.Setup(fm.data, fm);
                }
            }

        }
    }

    /// <summary>
    /// Fills the defender's slots directly without a FireModInfo list: the base value in slot 0,
    /// then each table entry from slot 1 on, with no scrolling and keys cast to eFireDefMods.
    /// </summary>
    private void DisplayDefMods_OLD(Hashtable htDefMods)
    {
        //DEFENCE MODS
        UISprite[] modSprites;
        UILabel[] labels;

        if (defender.unit.PlayerSide == gs.OwnSide)
        {
            modSprites = this.down_mod;
            labels = this.down_label;
        }
        else
        {
            modSprites = this.up_mod;
            labels = this.up_label;
        }

        UISprite spr;
        UILabel l;

        for (int i = 0; i < modSprites.Length; i++)
        {
            spr = modSprites[i];
            l = labels[i];

            spr.gameObject.SetActive(false);
            l.gameObject.SetActive(false);
        }

        //Attacker is in combat or in assault (for defender)
        if (combatType == eCombatType.FIRE)
        {

            if (defender.unit.UnitType == UnitType.INFANTRY)
            {
                modSprites[0].spriteName = "fire_def_inf";
            }
            else if (defender.unit.UnitType == UnitType.VEHICLE)
            {
                modSprites[0].spriteName = "fire_def_lv";
            }
            if (defender.unit.UnitType == UnitType.TANK)
            {
                modSprites[0].spriteName = "fire_def_tanks";
            }


        }
        else if (combatType == eCombatType.ASSAULT)
        {
            if (attacker.unit.UnitType == UnitType.INFANTRY)
                modSprites[0].spriteName = "fire_att_inf";
            else if (attacker.unit.UnitType == UnitType.VEHICLE)
                modSprites[0].spriteName = "fire_att_lv";
            else if (attacker.unit.UnitType == UnitType.TANK)
                modSprites[0].spriteName = "fire_att_tank";

        }

        modSprites[0].gameObject.SetActive(true);


        // Sticky fire shows the target's defense value, fire or blast the shooting action's
        // DefenderValue, assault the signed assault DefenderValue.
        if (combatType == eCombatType.FIRE && stickyAction != null)
        {
            labels[0].text = stickyAction.Target.CurrentSide.DefenseValue.ToString();
            labels[0].gameObject.SetActive(true);
        }
        else if (combatType == eCombatType.FIRE || combatType == eCombatType.BLAST)
        {
            labels[0].text = shootingAction.DefenderValue.ToString();
            labels[0].gameObject.SetActive(true);
        }
        else if (combatType == eCombatType.ASSAULT)
        {
            labels[0].text = assaultAction.DefenderValue.ToString("+0;-0;+0");
            labels[0].gameObject.SetActive(true);
        }

        spr = modSprites[0];
        l = labels[0];

        SpriteInfoTypeData spriteInfoTypeData = game_world.CIM.InfoTypeManager.GetInfo(eInfoSpriteType.DEFENSIVE_BONUS);
        
        scriptSpriteInfoType scriptSpriteInfoType = spr.gameObject.GetComponent<scriptSpriteInfoType>();
        scriptSpriteInfoType.Setup(spr, spriteInfoTypeData.DESCR, null);

        // Entries start at slot 1, so the table must hold at most three entries to fit the four
        // slots.
        int count = 1;
        foreach (DictionaryEntry mod in htDefMods)
        {
            Debug.Log("IDX " + count + " " + mod.Key.ToString() + " >" + mod.Value.ToString());

            eFireDefMods mytype = (eFireDefMods)mod.Key;
            Debug.Log(mytype);

            spr = modSprites[count];
            l = labels[count];

            eInfoSpriteType infoSpriteType = eInfoSpriteType.TERRAIN;
            if (mytype == eFireDefMods.TERRAIN)
            {
                spr.spriteName = "fire_mod_defpos";
                infoSpriteType = eInfoSpriteType.TERRAIN;
            }
            else if (mytype == eFireDefMods.SUPPRESSED)
            {
                spr.spriteName = "fire_mod_suppressed";
            }

            l.text = ((int)mod.Value).ToString("+0;-0;+0");

            spr.gameObject.SetActive(true);
            l.gameObject.SetActive(true);

            count += 1;


            spriteInfoTypeData = game_world.CIM.InfoTypeManager.GetInfo(infoSpriteType);
            scriptSpriteInfoType = spr.gameObject.GetComponent<scriptSpriteInfoType>();
            scriptSpriteInfoType.Setup(spriteInfoTypeData, null);
        }
    }

    #endregion

    #region DIE

    /// <summary>
    /// Shows a finished roll: scrolls to the die, writes roll and totals, and pulses the winning
    /// side's final value.
    /// </summary>
    public void UpdateDieResult(bool? assaultUpdateAttacker = null)
    {
        this.StopModsAnimation();

        UISprite[] down_mod, up_mod;
        UILabel[] down_label, up_label;
        UILabel[] down_label_final, up_label_final;
        UISprite up_mod_final, down_mod_final;

        // Locals are arranged so "down" means the attacking unit's side: when the attack modifiers
        // sit at the top, up and down are swapped.
        if (this.AttackerModsPosition == eAttackerModsPosition.DOWN)
        {
            down_mod = this.down_mod;
            down_label = this.down_label;

            up_mod = this.up_mod;
            up_label = this.up_label;

            down_mod_final = this.down_mod_final;
            up_mod_final = this.up_mod_final;

            down_label_final = this.down_label_final;
            up_label_final = this.up_label_final;

        }
        else
        {
            down_mod = this.up_mod;
            down_label = this.up_label;

            up_mod = this.down_mod;
            up_label = this.down_label;

            down_mod_final = this.up_mod_final;
            up_mod_final = this.down_mod_final;

            down_label_final = this.up_label_final;
            up_label_final = this.down_label_final;
            
        }

        // Jumping to the max offset brings the last entry, the die, into view before the redraw.
        this.SetupGlobalIndexAttToTheTop();
        DisplayAttMods(this.htAttMods);                

        // Only fire without a sticky bomb and assault are handled; blast and destruction take
        // neither branch.
        if (this.combatType == eCombatType.FIRE && this.shootingAction.Weapon.WeaponType != eWeaponType.StickyBomb)
        {
            scriptSpriteInfoType sc = null;

            for (int i = 0; i < down_mod.Length; i++)
            {
                sc = down_mod[i].gameObject.GetComponent<scriptSpriteInfoType>();

                // The die slot is found by the entry flag on the slot's scriptSpriteInfoType
                // rather than by position.
                if (sc.fm.isThisTheDie)
                {
                    down_label[i].text = this.shootingAction.AttackerDiceRolls.LastDiceRoll.Best.ToString();

                    iTween.PunchScale(down_label[i].gameObject, new Vector3(3, 3, 3), 0.75f);
                    break;
                }
            }

            bool finalvalueok = false; 
            // The shot succeeds when the best roll is at least MinRollRequired.
            if (shootingAction.AttackerDiceRolls.LastDiceRoll.Best >= shootingAction.MinRollRequired)
            {
                finalvalueok = true;
            }


            // E.g. modifier sum +2 and best roll 4 give 6, written into every active final label
            // on the attacking side.
            int finalvalue = this.shootingAction.AttackerModifiersSum + this.shootingAction.AttackerDiceRolls.LastDiceRoll.Best;

            foreach (UILabel ul in down_label_final)
            {
                if(ul.gameObject.activeSelf)
                    ul.text = finalvalue.ToString();
            }

            // Success pulses the attacking side's final widgets in green; failure pulses the
            // defender's instead.
            if (finalvalueok)
            {
                TweenScale ts = down_mod_final.GetComponent<TweenScale>();
                ts.ResetToBeginning();
                ts.enabled = true;
                ts.PlayForward();
                

                foreach (UILabel ul in down_label_final)
                {
                    if (ul.gameObject.activeSelf)
                    {
                        ts = ul.GetComponent<TweenScale>();
                        ts.ResetToBeginning();
                        ts.enabled = true;
                        ts.PlayForward();
                        ul.color = Color.green;
                    }
                }
            }
            else
            {
                TweenScale ts = up_mod_final.GetComponent<TweenScale>();
                ts.ResetToBeginning();
                ts.enabled = true;
                ts.PlayForward();

                foreach (UILabel ul in up_label_final)
                {
                    if (ul.gameObject.activeSelf)
                    {
                        ts = ul.GetComponent<TweenScale>();
                        ts.ResetToBeginning();
                        ts.enabled = true;
                        ts.PlayForward();
                        ul.color = Color.green;
                    }
                }
            }
        }
        else if (this.combatType == eCombatType.ASSAULT)
        {
            scriptSpriteInfoType sc = null;

            for (int i = 0; i < down_mod.Length; i++)
            {
                sc = down_mod[i].gameObject.GetComponent<scriptSpriteInfoType>();

                if (sc.fm.isThisTheDie)
                {
                    down_label[i].text = this.assaultAction.AttackerDiceRolls.LastDiceRoll.Best.ToString();

                    iTween.PunchScale(down_label[i].gameObject, new Vector3(3, 3, 3), 0.75f);
                    break;
                }
            }

            sc = null;
            for (int i = 0; i < up_mod.Length; i++)
            {
                sc = up_mod[i].gameObject.GetComponent<scriptSpriteInfoType>();

                if (sc.fm.isThisTheDie)
                {
                    up_label[i].text = this.assaultAction.DefenderDiceRolls.LastDiceRoll.Best.ToString();

                    iTween.PunchScale(up_label[i].gameObject, new Vector3(3, 3, 3), 0.75f);
                    break;
                }
            }


            // E.g. attack +1 with roll 5 gives 6 and defense +2 with roll 3 gives 5, so the
            // attacking unit wins.
            int attVal = this.assaultAction.AttackerModifiersSum + this.assaultAction.AttackerDiceRolls.LastDiceRoll.Best;
            int defVal = this.assaultAction.DefenderModifiersSum + this.assaultAction.DefenderDiceRolls.LastDiceRoll.Best;

            // A tie stays null and no side is highlighted.
            bool? hasAttackerWin = null;

            if (attVal > defVal)
            {
                hasAttackerWin = true;
            }
            else if (defVal > attVal)
            {
                hasAttackerWin = false;
            }
            else
            {
                hasAttackerWin = null;
            }

            foreach (UILabel ul in down_label_final)
            {
                if (ul.gameObject.activeSelf)
                    ul.text = attVal.ToString();
            }

            foreach (UILabel ul in up_label_final)
            {
                if (ul.gameObject.activeSelf)
                    ul.text = defVal.ToString();
            }

            // A side is highlighted only when it won and assaultUpdateAttacker names it: true for
            // an attacking win, false for a defending win; the default null highlights nothing.
            if (hasAttackerWin != null)
            {
                if (hasAttackerWin == true && assaultUpdateAttacker == true)
                {
                    TweenScale ts = down_mod_final.GetComponent<TweenScale>();
                    ts.ResetToBeginning();
                    ts.enabled = true;
                    ts.PlayForward();

                    foreach (UILabel ul in down_label_final)
                    {
                        if (ul.gameObject.activeSelf)
                        {
                            ts = ul.GetComponent<TweenScale>();
                            ts.ResetToBeginning();
                            ts.enabled = true;
                            ts.PlayForward();
                            ul.color = Color.green;
                        }
                    }

                }
                else if (hasAttackerWin == false && assaultUpdateAttacker == false)
                {
                    TweenScale ts = up_mod_final.GetComponent<TweenScale>();
                    ts.ResetToBeginning();
                    ts.enabled = true;
                    ts.PlayForward();

                    foreach (UILabel ul in up_label_final)
                    {
                        if (ul.gameObject.activeSelf)
                        {
                            ts = ul.GetComponent<TweenScale>();
                            ts.ResetToBeginning();
                            ts.enabled = true;
                            ts.PlayForward();
                            ul.color = Color.green;
                        }
                    }
                }
            }
        }
    }

    #endregion

    /// <summary>
    /// Tutorial overlay panel, found in Start and scaled in when shown.
    /// </summary>
    private UIPanel Panel_Tutorial;

    public override void ShowAllButtons()
    {
        base.ShowAllButtons();
    }

    /// <summary>
    /// Scroll handler: acts only while the current state type name, uppercased, is
    /// "BASICGAMESTATEFIREBOX", and only on the bottom arrows while the attack modifiers sit at the
    /// bottom.
    /// </summary>
    public override void Button_Click()
    {
        FSMState fsmState = game_world.CIM.GameStateBasic.CurrentState;
        string fsm_Type = fsmState.GetType().ToString().ToUpper();

        GameObject current_btn = UIButton.current.gameObject;
        if (fsm_Type == "BASICGAMESTATEFIREBOX")
        {
            if (current_btn.name == "btn_down_up")
            {
                if (AttackerModsPosition == eAttackerModsPosition.DOWN)
                {
                    // +1 moves toward later entries, -1 toward earlier ones; the offset is clamped
                    // before the redraw.
                    this.SetupGlobalIndexAtt(false, 1);
                    DisplayAttMods(htAttMods);
                }
            }
            else if (current_btn.name == "btn_down_down")
            {
                if (AttackerModsPosition == eAttackerModsPosition.DOWN)
                {
                    this.SetupGlobalIndexAtt(false, -1);
                    DisplayAttMods(htAttMods);
                }
            }
        }
    }

    /// <summary>
    /// Hides the tutorial overlay if it is in use, then plays the panel's position tween backward
    /// to slide the window out.
    /// </summary>
    public void Close()
    {
        if (gs.ShowTutorialFireWindows)
            ShowTutorialPanel(false);

        TweenPosition tp = Panel.GetComponent<TweenPosition>();
        tp.PlayReverse();
    }

    /// <summary>
    /// Returns the window name text, the same value as Name.
    /// </summary>
    public override string GetType()
    {
        return "vWinFireBox";
    }
}
