/*
 * Runs the combat panel of an NGUI window. Start finds the child panels and widgets once, and each
 * Setup method then loads shared fields (att, def, the current action, combatType, isAI) and shows
 * the matching dice, progress bar, fire runtime button and texts. The test coroutine builds the
 * weapon slots for a selected unit from checkWeaponStatus and getButton_Texture. Button_Click
 * routes clicks by the upper-case type name of the current game state, and RollDice hands the roll
 * back to that state through ButtonFireActionClicked. The CombatResult, Destruction and Blast
 * methods then draw outcomes, so a Setup call must come first to fill the fields they read.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Random = UnityEngine.Random;

public class vWinFireButtons : vNguiWindow
{
    //attributes
    public static string Name = "vWinFireButtons";
    private string baseButtonName = "Button";

    private GameObject pivot;
    /// <summary>
    /// Found by tag in Start. camera3D also carries the CameraFade2 component that startCameraFade
    /// replaces, and both cameras are used to project a world position onto the 2D UI.
    /// </summary>
    private Camera camera3D;
    private Camera camera2D;
    /// <summary>
    /// Attacker and defender of the combat on screen, shared by all Setup methods and read by the
    /// sprite-name helpers for nation prefixes. def is null for blast fire and building
    /// destruction, and holds the wreck unit for wreck destruction.
    /// </summary>
    private cGameUnit att;
    private cGameUnit def;
    /// <summary>
    /// Building targeted by the current destruction roll; null when the target is a wreck.
    /// </summary>
    private cGameBuilding targetBld;

    /// <summary>
    /// Setup_HUMAN builds the weapon slots only when this is UnitSelected. Button_Click passes the
    /// stored value back when it rebuilds the window after an ability click.
    /// </summary>
    private eWinFireStatus winFireStatus;
    /// <summary>
    /// Direct-fire action in progress. It supplies MinRollRequired to the die face and decides the
    /// sticky-bomb dice art in EnableDice. ManageButtonMod writes the fire-on-the-move count into
    /// it, and RollDice hands it to the fire-box state.
    /// </summary>
    private ShootingAction shootingAction;
    /// <summary>
    /// Set only by the placement path of SetupSticky. A non-null value is what lets a
    /// btnConfirmSticky click through in Button_Click.
    /// </summary>
    private StickyBombAction stickyBombAction;
    private AssaultAction assaultAction;
    private AreaShootingAction areaShootingAction;
    private BuildingDestructionAction destructionBuildinAction;
    private WreckDestructionAction destructionWreckAction;

    /// <summary>
    /// Guard for the test coroutine: a call that arrives while a build is still waiting on frame
    /// ends returns without doing anything.
    /// </summary>
    private bool test_isRunning = false;

    /// <summary>
    /// Weapon choice kept together with SelectedWeapon, so an ability click can rebuild the slots
    /// with the same highlight through Setup_HUMAN.
    /// </summary>
    private eAbilities SeletedWeaponFireAbility = eAbilities.normalfire;

    private Hashtable htButtonAndAbility = new Hashtable();
    private ArrayList alButtonsDisplayed = new ArrayList();

    /// <summary>
    /// When true, the dice button is hidden or left unused and RollDice is started from code after
    /// a delay. A dice click in the human fire-box state is ignored.
    /// </summary>
    private bool isAI;

    //Top UI Panels
    private UIPanel Panel_ModsDuringFire;
    /// <summary>
    /// Sub-panels under the window's own panel. Start finds each one by its exact name, and
    /// ShowPanel and their position tweens show and hide them.
    /// </summary>
    private UIPanel Panel_BlastTargets;
    private UIPanel Panel_CombatResult;
    public UIPanel Panel_DamageMarkers;
    public UIPanel Panel_Sniper;
    private UIPanel Panel_BlastFireIndirect;

    //UI elements - Normal firing windows
    private UILabel[] lblWeapons;
    private UISprite[] btnFire;
    /// <summary>
    /// Copy of the chosen fire button shown on the fire bar while the roll is pending; its three
    /// lblfireMod children carry the weapon's attack values.
    /// </summary>
    private UISprite sprFireRuntime;
    private UISprite btnHigh;
    private UILabel[] lblFired;
    private UILabel lblInactiveUnitMsg;
    private UISprite btnDice;
    private UILabel lblDiceHelp;
    private UISprite sprDiceScatter;
    private UISprite btnHelmet;
    private UISprite sprResult;
    private UILabel[] lblFireMessage;
    private UISprite btn_Cancel;
    private UITexture sfondo;
    private UISprite ProgressBar;
    private UISprite Background;
    /// <summary>
    /// Modifier buttons, with their paired highlight sprites in btnHighMod. SetupFire_DICE fills
    /// index 0 and 1 with the ammo and fire-on-the-move options in that order, and ManageButtonMod
    /// cycles their state on click.
    /// </summary>
    private UISprite[] btnMod;
    private UISprite[] btnHighMod;
    private UISprite sprPlus;
    private UIPanel Panel_Sfondo;
    private UISprite sprArrow;
    /// <summary>
    /// Target thumbnails of the blast panel. ShowBlastInfo fills them in shooting-action order, and
    /// the Blast_ methods find them again by stored target.
    /// </summary>
    private UITexture[] TextureUnit;
    private UISprite Background_Blast;
    private UILabel lblResult;
    private UILabel lblMessage_Blast;
    private UISprite btn_CancelBlast;
    private UISprite btnConfirmSticky;
    private UILabel lblUnitFrozen;
    /// <summary>
    /// Terrifying badges: index 1 is used for the attacker and index 0 for the defender.
    /// </summary>
    private UISprite[] sprAbility;

    //UI elements - Combat result windows
    private UISprite sprArrow_CR;
    private UITexture TextureUnit_INF;
    private UITexture TextureUnit_TANK;
    private UISprite Background_CR;
    private UILabel lblResult_CR;
    private UIWidget Container_CR;
    private GameObject hitimpact_flesh_NGUI_CR;
    private UISprite btnUndo;

    //UI elements - Damage Markers windows
    private UISprite[] btnDM;
    private UISprite sprSfondoDM;
    private UISprite sprDamageDM;
    /// <summary>
    /// Overlays indexed the same way as a unit's DamageMarkers array; an entry is lit when that
    /// marker equals 1.
    /// </summary>
    private UISprite[] sprTankShape;
    /// <summary>
    /// Damage ability badges: index 0 is used for perforante and index 1 for positivewaves.
    /// </summary>
    private UISprite[] sprDamageAbilities;

    //UI elements - Sniper windows
    private UISprite[] btnSN;
    private UISprite sprSfondoSN;

    //UI elements - Sticky bomb
    private UISprite sprSfondoSC;
    private UILabel lblMessage1SC;
    private UILabel lblMessage2SC;
    private UISprite sprIconSC;
    private UISprite sprDieSC;
    private UISprite sprNoDieSC;
    

    //fire button logic
    private UnitWeapon SelectedWeapon = null;

    //fields
    private GameObject[] goEffectsUnfreeze;

    /// <summary>
    /// Filled by CheckBoxVisibility at the start of each slot build, then read when choosing the
    /// side-ability button.
    /// </summary>
    private bool unitHasAmbush;
    private bool unitHasOpportunityFire;
    private bool unitHasTripod;
    private bool unitHasGrenade;
    private int countWeapons;

    /// <summary>
    /// Next free fire slot while SetupWeapon runs. The setups reset it to 0, and
    /// Blast_HighlightCurrentTarget hides the blast cancel button while it is above 0.
    /// </summary>
    private int currentButtonIndex;

    private bool currentBlastIsScatter;//usato when blast fire and dice button must scatter or not

    private eCombatType combatType; //to know if the dice is for fire assault or destruction

    /// <summary>
    /// Fire box window taken from the windows manager. It is closed after a sticky bomb is placed
    /// and redrawn after a modifier click.
    /// </summary>
    private vWinFireBox WinFireBox;

    //Weapon position
    private bool[] weaponBox = new bool[2];

    //WAKE UP FUNCTION
    void Start()
    {
        // Both tagged cameras must exist: FindGameObjectWithTag returns null for a missing tag,
        // and the GetComponent call on it then throws.
        this.camera3D = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
        this.camera2D = GameObject.FindGameObjectWithTag("CAMERA2D").GetComponent<Camera>();

        // Fresh table for the base window's button registry each time this component starts.
        this.htButtons = new Hashtable();
        this.Panel = transform.GetComponent<UIPanel>();
        // Every child panel is found by exact name under the window's own UIPanel. A renamed child
        // makes FindChild return null, and the GetComponent call then throws.
        this.Panel_ModsDuringFire = this.Panel.transform.FindChild("Panel_ModsDuringFire").GetComponent<UIPanel>();
        this.Panel_BlastTargets = this.Panel.transform.FindChild("Panel_BlastTargets").GetComponent<UIPanel>();
        this.Panel_Sfondo = this.Panel.transform.FindChild("Panel_Sfondo").GetComponent<UIPanel>();
        this.Panel_CombatResult = this.Panel.transform.FindChild("Panel_CombatResult").GetComponent<UIPanel>();
        this.Panel_DamageMarkers = this.Panel.transform.FindChild("Panel_DamageMarkers").GetComponent<UIPanel>();
        this.Panel_Sniper = this.Panel.transform.FindChild("Panel_Sniper").GetComponent<UIPanel>();
        this.Panel_BlastFireIndirect = this.Panel.transform.FindChild("Panel_BlastFireIndirect").GetComponent<UIPanel>();
        // SetupAll must run after the panel lookups, because many of its widget searches use these
        // panels as parents.
        this.SetupAll();        

        // Looked up by the other window's static Name; the result is cast, so that window must be
        // a vWinFireBox.
        this.WinFireBox = (vWinFireBox)Settings.GAMEWORLD.CIM.NguiWindowsManager.GetWindow(vWinFireBox.Name);

        // Starts with every button hidden; each Setup method reveals only what its combat needs.
        this.HideAllButtons();
    }

    //FIRE WINDOW UI MANAGEMENT
    void SetupAll()
    {
        //Setup Panel_Window
        this.btnFire = this.getSprites(5, 1, 5, "btnFire");
        // Widget arrays are indexed directly elsewhere, so each must hold at least the slots used
        // there: btnFire 0 and 4, lblFireMessage 0 and 1, btnMod and btnHighMod 0 and 1,
        // sprAbility 0 and 1, sprTankShape 0 to 4, sprDamageAbilities 0 and 1.
        this.btnHigh = this.getSprite("button_high1");
        this.lblInactiveUnitMsg = this.getLabel("lblInactiveUnitMsg");
        this.btnDice = this.getSprite("btnDice");
        this.lblDiceHelp = this.getLabel("lblDiceHelp");
        this.sprDiceScatter = this.getSprite("sprDiceScatter");
        this.btnHelmet = this.getSprite("btnHelmet");
        this.sprResult = this.getSprite("sprResult");
        this.lblFireMessage = this.getLabels(2, 1, 2, "lblFireMessage");
        this.sprFireRuntime = this.getSprite("sprFireRuntime");
        this.btn_Cancel = this.getSprite("btn_Cancel");


        // Background texture of the fire bar. ChangeSfondo swaps its texture by side, and nearly
        // every setup switches it on again.
        this.sfondo = this.getTexture("Sfondo", this.Panel_Sfondo, true);
        this.ProgressBar = this.getSprite("ProgressBar");
        this.Background = this.getSprite("Background", this.Panel_Sfondo);

        //Panel Mods
        this.btnMod = this.getSprites(2, 1, 2, "btnMod", this.Panel_ModsDuringFire);
        this.sprPlus = this.getSprite("sprPlus", this.Panel_ModsDuringFire);
        this.btnHighMod = this.getSprites(2, 1, 2, "button_highMod", this.Panel_ModsDuringFire);

        //Panel Direct fire
        //others
        this.btnConfirmSticky = this.getSprite("btnConfirmSticky");
        this.lblUnitFrozen = this.getLabel("lblUnitFrozen");
        this.sprAbility = this.getSprites(2, 1, 2, "sprAbility");

        //Panel Blast fire
        this.sprArrow = this.getSprite("sprArrow", this.Panel_BlastTargets);
        this.TextureUnit = this.getTextures(4, 1, 4, "TextureUnit", this.Panel_BlastTargets);
        this.Background_Blast = getSprite("Background_Blast", this.Panel_BlastTargets);
        this.lblResult = this.getLabel("lblResult", this.Panel_BlastTargets);
        this.lblMessage_Blast = this.getLabel("lblMessage_Blast", this.Panel_BlastTargets);
        this.btn_CancelBlast = this.getSprite("btn_CancelBlast", this.Panel_BlastTargets);

        //Setup Panel combat result
        this.sprArrow_CR = this.getSprite("sprArrow_CR", Panel_CombatResult);
        this.TextureUnit_INF = this.getTexture("TextureUnit_INF", Panel_CombatResult, true);
        this.TextureUnit_TANK = this.getTexture("TextureUnit_TANK", Panel_CombatResult, true);
        this.Background_CR = this.getSprite("Background_CR", Panel_CombatResult);
        this.lblResult_CR = this.getLabel("lblResult_CR", Panel_CombatResult);
        this.Container_CR = getWidget("Container_CR", Panel_CombatResult);
        this.hitimpact_flesh_NGUI_CR = this.getGameObject("hitimpact_flesh_NGUI_CR", Panel_CombatResult);

        //Setup Section DAMAGE MARKERS
        //assegna gli info nei box
        this.sprDamageDM = getSprite("sprDamageDM", this.Panel_CombatResult);
        this.btnDM = getSprites(5, 1, 5, "btnDM", Panel_DamageMarkers);
        this.sprSfondoDM = this.getSprite("sprSfondoDM", this.Panel_DamageMarkers);
        this.sprTankShape = this.getSprites(5, 1, 5, "sprTankShape", this.Panel_DamageMarkers);
        this.sprDamageAbilities = this.getSprites(2, 1, 2, "sprSfondoAbility", this.Panel_DamageMarkers);
        // Each damage-marker button gets its info type in index order, so btnDM[i] matches
        // DAMAGE_MARKER(i+1).
        this.assignInfoSprite_NoSprite(this.btnDM[0], eInfoSpriteType.DAMAGE_MARKER1);
        this.assignInfoSprite_NoSprite(this.btnDM[1], eInfoSpriteType.DAMAGE_MARKER2);
        this.assignInfoSprite_NoSprite(this.btnDM[2], eInfoSpriteType.DAMAGE_MARKER3);
        this.assignInfoSprite_NoSprite(this.btnDM[3], eInfoSpriteType.DAMAGE_MARKER4);
        this.assignInfoSprite_NoSprite(this.btnDM[4], eInfoSpriteType.DAMAGE_MARKER5);

        //Setup Panel Sniper
        this.btnSN = this.getSprites(6,1, 6,"btnSN",this.Panel_Sniper);
        this.sprSfondoSN = getSprite("sprSfondoSN", this.Panel_Sniper);

        //Setup Panel STICKY BOMB
        this.sprSfondoSC = this.getSprite("sprSfondoSC", Panel_BlastFireIndirect);
        this.lblMessage1SC = this.getLabel("lblMessage1SC", Panel_BlastFireIndirect);
        this.lblMessage2SC = this.getLabel("lblMessage2SC", Panel_BlastFireIndirect);
        this.sprIconSC = this.getSprite("sprIconSC", Panel_BlastFireIndirect);
        this.sprDieSC = this.getSprite("sprDieSC", Panel_BlastFireIndirect);
        this.sprNoDieSC = this.getSprite("sprNoDieSC", Panel_BlastFireIndirect);

        //Undo action
        this.btnUndo = getSprite("btnUNDO");

        //FIRED
        this.lblFired = this.getLabels(1, 1, 1, "lblFired");
    }

    /// <summary>
    /// Hides every fire slot and the selection highlight. ShowFireInfo_HUMAN calls it once a weapon
    /// has been picked, so only the runtime copy stays on the bar.
    /// </summary>
    void HideFireButtons()
    {
        for (int i = 0; i < this.btnFire.Length; i++)
        {
            this.btnFire[i].gameObject.SetActive(false);
        }
        this.btnHigh.gameObject.SetActive(false);
    }


    //Result Dice
    private void UpdateResult_Dice(bool displayEnemyResult = false)
    {
        // Takes the required roll from the fire action first, then from the sticky-bomb action,
        // and falls back to 1 when neither is set.
        int minRollRequired = 1;
        if (this.shootingAction != null)
        {
            minRollRequired = this.shootingAction.MinRollRequired;
        }
        else if (this.stickyBombAction != null)
        {
            minRollRequired = this.stickyBombAction.MinRollRequired;
        }

        this.UpdateResult_Dice(minRollRequired, displayEnemyResult);
    }

    /// <summary>
    /// Shows the die face for the required roll, replays its spin and tints the plate behind it. A
    /// roll of 1 or less gives a green plate. Above 6 gives a red plate with face 0 from
    /// GetDieResultSpriteName. From 2 to 6 the plate is hidden. Example: a required roll of 9 shows
    /// face 0 on red.
    /// </summary>
    private void UpdateResult_Dice(int minRollRequired, bool displayEnemyResult = false)
    {
        this.sprResult.gameObject.SetActive(true);
        string spriteName = null;
        int diceresult = minRollRequired;
        spriteName = this.GetDieResultSpriteName(diceresult, this.att, displayEnemyResult);
        this.sprResult.spriteName = spriteName;
        this.sprResult.gameObject.transform.localScale = new Vector3(1, 1, 1);
        TweenRotation tr = this.sprResult.GetComponent<TweenRotation>();
        // Rewinds before playing, so the spin runs again on each update instead of staying at its
        // end state.
        tr.ResetToBeginning();
        tr.PlayForward();

        this.sfondo.gameObject.SetActive(true);

        //GERARCHIA DELLA TEXTURE NELLA GRID UI
        //sfondo
        //	sprDieResult
        //	    sprResultBack
        //		sprResult
        UISprite sprResultBack = this.sprResult.transform.FindChild("sprResultBack").gameObject.GetComponent<UISprite>();
        sprResultBack.gameObject.SetActive(true);

        if (diceresult <= 1)
        {
            sprResultBack.color = Color.green;
        }
        else if (diceresult > 6)
        {
            sprResultBack.color = Color.red;
        }
        else
        {
            sprResultBack.color = Color.white;
            sprResultBack.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Builds a die sprite name from a nation prefix and the required roll. The prefix comes from
    /// att, else def, else GER; with displayEnemyResult it is att's enemy prefix, so att must be
    /// set then. Rolls below 1 count as 1, and rolls above 6 use face 0. Example: a required roll
    /// of 4 gives dado_4_ followed by the prefix.
    /// </summary>
    private string GetDieResultSpriteName(int minroll, cGameUnit unit, bool displayEnemyResult = false)
    {
        string NATION = this.att != null ? this.att.nationPrefix3charForHelmet : this.def != null ? this.def.nationPrefix3charForHelmet : "GER";
        if (displayEnemyResult)
        {
            NATION = this.att.nationPrefix3charEnemy;
        }

        string textureDieName = string.Empty;

        if (minroll < 1)
        {
            minroll = 1;
        }
        if (minroll <= 6)
        {
            textureDieName = "dado_" + minroll.ToString() + "_" + NATION;
        }
        else
        {
            textureDieName = "dado_0" + "_" + NATION;
        }
        return textureDieName;
    }

    /// <summary>
    /// Slides in a note on whether a blast shot is direct or needs a scatter roll. With show false
    /// or no shooter, it only hides the panel.
    /// </summary>
    public void ShowIndirectFireInfo(bool show, bool isDirect = false, cGameUnit shooter = null)
    {
        if (!show || shooter == null)
        {
            this.ShowPanel(false, this.Panel_BlastFireIndirect);
        }
        else
        {
            this.ShowPanel(true, this.Panel_BlastFireIndirect);
            if (isDirect)
            {
                this.lblMessage1SC.text = "DIRECT FIRE";
                this.lblMessage1SC.color = Color.white;
                this.lblMessage2SC.text = "No scatter die roll required";                
                this.sprIconSC.color = Color.white;
                this.sprDieSC.gameObject.SetActive(false);
                this.sprNoDieSC.gameObject.SetActive(true);
            }
            else
            {
                this.lblMessage1SC.text = "INDIRECT FIRE";
                this.lblMessage1SC.color = Color.yellow;
                this.lblMessage2SC.text = "A die roll for scatter is required: actual shot may hit a nearby area";                
                this.sprIconSC.color = Color.yellow;
                // The die art follows the shooter's nation prefix; the no-die sprite is hidden in
                // this branch.
                sprDieSC.spriteName = "dado" + shooter.nationPrefix3char;
                this.sprNoDieSC.gameObject.SetActive(false);
            }
            // Rewinds and replays the slide each time, so the panel enters again even if it was
            // already shown.
            TweenPosition tw = this.Panel_BlastFireIndirect.GetComponent<TweenPosition>();
            tw.ResetToBeginning();
            tw.PlayForward();
        }        
    }

    /// <summary>
    /// Prepares the human direct-fire roll. att is not assigned here, so EnableDice and the sprite
    /// helpers read the attacker set by an earlier Setup_HUMAN.
    /// </summary>
    public void SetupFire_DICE(cGameUnit _attacker, cGameUnit _defender, ShootingAction shoot)
    {
        this.btnUndo.gameObject.SetActive(false);
        this.isAI = false;
        this.combatType = eCombatType.FIRE;
        this.def = _defender;
        this.shootingAction = shoot;

        // Cancel is shown only while that flag is false; otherwise the button keeps whatever
        // visibility it already had.
        if (!gs.IgnoreBaseBluffOrder)
        {
            this.btn_Cancel.gameObject.SetActive(true);
        }
        
        this.lblFireMessage[0].gameObject.SetActive(false);
        this.lblFireMessage[1].gameObject.SetActive(false);
        this.HelmetMoveAway(true);
        this.EnableDice(true);
        this.UpdateResult_Dice(false);
        this.sfondo.gameObject.SetActive(true);
        //Fire window appearance

        Utilities.soundManager.PlaySound("BASIC", eSoundsBASIC.slide_09.ToString(), 0, this.audioSource);

        // idx_mod is the next free modifier slot. Only the first recruitment-option modifier whose
        // name contains AMMO gets a button; hasAmmoModifier skips later ammo modifiers.
        int idx_mod = 0;
        bool hasAmmoModifier = false;
        foreach (BonusModifier bm in shoot.attackerModifiers)
        {
            GameObject go_btnMod = this.btnMod[idx_mod].gameObject;
            UISprite hbtnMod = this.btnHighMod[idx_mod];
            if (bm.Type == BonusModifierType.RECRUITMENT_OPTION)
            {
                string roName = bm.RecruitmentOption.Name;
                if (roName.Contains("AMMO") && !hasAmmoModifier)
                {
                    go_btnMod.gameObject.SetActive(true);
                    // The ammo button starts enabled, holding both the bonus modifier and its
                    // recruitment option; the option's Count becomes the number of uses.
                    this.assignButton_OPTION(go_btnMod, eAbilities.ammo, eButtonLogicalStatus.Enabled, hbtnMod, bm, bm.RecruitmentOption);                    
                    idx_mod++;
                    hasAmmoModifier = true;
                }
            }
        }
        //aggiungi Fire on the move se previsto
        if (shoot.FireOnTheMoveModifier != null && shoot.FireOnTheMoveModifier.IsEditable)
        {
            // Fire on the move takes the next slot after any ammo button, and only when the action
            // carries an editable modifier.
            GameObject go_btnMod = this.btnMod[idx_mod].gameObject;
            UISprite hbtnMod = this.btnHighMod[idx_mod];
            go_btnMod.gameObject.SetActive(true);
            // The default is fireonthemove2, kept when the weapon has no FireOnMove value or a
            // value other than 0, 1 or 2. Example: FireOnMove 1 gives fireonthemove1, whose labels
            // read -1.
            eAbilities fireOnMoveAbility = eAbilities.fireonthemove2;
            if (shoot != null && shoot.Weapon != null)
            {
                if (shoot.Weapon.FireOnMove.HasValue)
                {
                    if (shoot.Weapon.FireOnMove.Value == 0)
                    {
                        fireOnMoveAbility = eAbilities.fireonthemove0;
                    }
                    else if (shoot.Weapon.FireOnMove.Value == 1)
                    {
                        fireOnMoveAbility = eAbilities.fireonthemove1;
                    }
                    else if (shoot.Weapon.FireOnMove.Value == 2)
                    {
                        fireOnMoveAbility = eAbilities.fireonthemove2;
                    }
                }
            }
            // No modifier object is attached to this button. ManageButtonMod instead writes its
            // count onto the action's own fire-on-the-move modifier.
            this.assignButton_OPTION(go_btnMod, fireOnMoveAbility, eButtonLogicalStatus.Enabled, hbtnMod, null, null);
            idx_mod++;
        }

        // The plus sign appears only when at least one modifier button was filled.
        if (idx_mod > 0)
        {
            this.sprPlus.gameObject.SetActive(true);
        }
        else
        {
            this.sprPlus.gameObject.SetActive(false);
        }
    }

    //STICKY BOMBS
    public void SetupSticky(cGameUnit _attacker, cGameUnit _defender, StickyBombAction sba, ShootingAction sa, bool _isAI, bool resolveFire)
    {
        // Handles both steps of a sticky bomb. With resolveFire, the explosion roll is set up: a
        // human gets the dice, and the AI rolls after one second and shows the enemy-side result.
        // Without it, the bomb is being placed: the sticky action is stored, the confirm button
        // shown, and the AI confirms at once.
        this.btnUndo.gameObject.SetActive(false);
        this.isAI = _isAI;
        this.att = _attacker;
        this.combatType = eCombatType.FIRE;
        this.def = _defender;
        if (resolveFire)
        {
            if (!this.isAI)
            {
                this.shootingAction = sa;
                this.stickyBombAction = null;
                btnConfirmSticky.gameObject.SetActive(false);
                string nationDice = string.Empty;
                // The dice art for the explosion roll comes from the side opposite the target: GER
                // when the target is ALLIES, otherwise US.
                if (sa.target.PlayerSide == PlayerSide.ALLIES)
                {
                    nationDice = "GER";
                }
                else {
                    nationDice = "US";
                }
                this.EnableDice(true, nationDice);
                this.HelmetMoveAway(true);
                this.btn_Cancel.gameObject.SetActive(false);
                this.ShowFireRuntimeButton(this.shootingAction.Weapon, false);
                this.CombatResult_ShowDamageTarget(_defender);
                this.UpdateResult_Dice(false);
            }
            else
            {
                //resolveFire = true, is AI
                this.shootingAction = sa;
                this.stickyBombAction = null;
                btnConfirmSticky.gameObject.SetActive(false);
                this.EnableDice(false);
                this.HelmetMoveAway(true);
                this.btn_Cancel.gameObject.SetActive(false);
                this.ShowFireRuntimeButton(this.shootingAction.Weapon, true);
                this.CombatResult_ShowDamageTarget(_defender);
                // RollDice waits 1 s and then hands the roll to the AI fire-box state.
                this.StartCoroutine(this.RollDice(this.currentState,1f));
                this.UpdateResult_Dice(true);//show enemy result
            }
        }
        else
        {
            this.CombatResult_ShowDamageMarkers(false, null);
            this.shootingAction = null;
            this.stickyBombAction = sba;
            btnConfirmSticky.gameObject.SetActive(true);
            this.EnableDice(false);
            this.HelmetMoveAway(true);
            this.btn_Cancel.gameObject.SetActive(true);
            this.ShowFireRuntimeButton(this.stickyBombAction.Weapon, false);
            if (this.isAI)
            {
                this.btnConfirmSticky.gameObject.SetActive(false);
                // currentState must be the AI fire-box state here; the cast throws for any other
                // state.
                BasicGameStateFireBoxAI s = (BasicGameStateFireBoxAI)currentState;
                s.StickyBombPlaced();
                // The fire box is closed straight after placing, so the next target can be picked.
                this.WinFireBox.Close();
                this.UpdateResult_Dice(false);
            }
            else
            {
                this.UpdateResult_Dice(false);
            }
        }
        // For the AI, the cancel button ends up hidden whichever branch ran above.
        if (this.isAI)
        {
            this.btn_Cancel.gameObject.SetActive(false);
        }

        this.lblFireMessage[0].gameObject.SetActive(false);
        this.lblFireMessage[1].gameObject.SetActive(false);
        this.sfondo.gameObject.SetActive(true);

        // def must be set. The window background uses a side other than the defender's: the enemy
        // army's when the defender is on the own side, else the own side.
        PlayerSide sprSide = def.unit.PlayerSide;


        if (sprSide == Settings.GAMEWORLD.GAME_Model.gameState.OwnSide)
        {
            this.BringUpWindow(Settings.GAMEWORLD.GAME_Model.gameState.EnemyArmy.PlayerSide);
        }
        else
        {
            this.BringUpWindow(Settings.GAMEWORLD.GAME_Model.gameState.OwnSide.Value);
        }

        //Fire window appearance
        Utilities.soundManager.PlaySound("BASIC", eSoundsBASIC.slide_09.ToString(), 0, this.audioSource);

    }
    
    //AREA DESTRUCTION
    public void SetupDestruction_DICE(cGameUnit _attacker, BuildingDestructionAction _bda, WreckDestructionAction _wda, bool _isAI)
    {
        // Prepares a destruction roll: against a building when _bda is given, otherwise against
        // the wreck in _wda, which must then be non-null. def holds the wreck unit, or stays null
        // for a building, and DisplayFireTypeInfo words its text from that.
        this.btnUndo.gameObject.SetActive(false);
        this.isAI = _isAI;
        this.combatType = eCombatType.DESTRUCTION;
        this.def = null;
        this.shootingAction = null;
        this.att = _attacker;
        UnitWeapon weaponUsed = null;
        if (_bda != null)
        {
            this.destructionBuildinAction = _bda;
            this.targetBld = Settings.GAMEWORLD.GAME_Scenario.GetBuilding(_bda.Target);
            this.destructionWreckAction = null;            
            this.def = null;
            weaponUsed = _bda.Weapon;
        }
        else
        {
            this.destructionBuildinAction = null;
            this.targetBld = null;
            this.destructionWreckAction = _wda;
            this.def = Settings.GAMEWORLD.GAME_Scenario.GetUnitByUnitInBothArmies(_wda.Target, false);
            weaponUsed = _wda.Weapon;
        }

        // Humans get the cancel button and the dice; the AI gets neither and rolls by itself
        // below.
        if (this.isAI)
        {
            this.btn_Cancel.gameObject.SetActive(false);
            this.lblFireMessage[0].gameObject.SetActive(false);
            this.lblFireMessage[1].gameObject.SetActive(false);
            this.HelmetMoveAway(true);
            this.EnableDice(false);
        }
        else
        {
            this.btn_Cancel.gameObject.SetActive(true);
            this.lblFireMessage[0].gameObject.SetActive(false);
            this.lblFireMessage[1].gameObject.SetActive(false);
            this.HelmetMoveAway(true);
            this.EnableDice(true);
        }
        //Fire window appearance

        this.sfondo.gameObject.SetActive(true);
        // Only the AI path raises the window here. RollDice then waits 1 s before passing the roll
        // to the state.
        if (this.isAI)
        {
            this.BringUpWindow(Settings.GAMEWORLD.GAME_Model.gameState.EnemyArmy.PlayerSide);
            this.StartCoroutine(this.RollDice(this.currentState,1f));
        }

        this.sprArrow.gameObject.SetActive(false);
        this.DisplayFireTypeInfo(weaponUsed, eAbilities.destruction);
        // Bar percentage by destruction value, capped at 4: value 1 shows 50, 2 shows 75, 3 shows
        // 87, and 4 or more shows 93. Destruction must be at least 1 for the index to be valid.
        int[] progressPercent = { 50, 75, 87, 93 };
        int idxFirePercent = Math.Min(4, weaponUsed.Destruction);
        this.SetupProgressBar(progressPercent[idxFirePercent-1]);

        Utilities.soundManager.PlaySound("BASIC", eSoundsBASIC.slide_09.ToString(), 0, this.audioSource);

        this.sprPlus.gameObject.SetActive(false);
    }
    
    /// <summary>
    /// Shows or hides the dice button and its help label. Showing picks the dice art, restarts the
    /// scale tween and turns the UIButton back on; hiding leaves the UIButton component as it was.
    /// </summary>
    private void EnableDice(bool enable, string NATION=null)
    {
        if (enable)
        {
            
            // Sticky-bomb roll: the button's normal sprite comes from NATION, with anything other
            // than GER or US treated as US. The shown sprite comes from def's enemy prefix, so def
            // must be set.
            if (this.shootingAction!=null && this.shootingAction.Weapon.IsStickyBomb)
            {
                //SWITCH NATION (DICE ARE WITH THE OTHER THEAM NATION

                if (NATION == null || (NATION != "GER" && NATION != "US"))
                {
                    NATION = "US";
                }
                this.btnDice.GetComponent<UIButton>().normalSprite = "dado" + NATION;
                this.btnDice.spriteName = "dado" + this.def.nationPrefix3charEnemy;


            }
            else
            {
                // Both the UIButton normal sprite and the shown sprite are set, because NGUI's
                // UIButton puts normalSprite back when it returns to its normal state.
                this.btnDice.GetComponent<UIButton>().normalSprite = "dado" + this.att.nationPrefix3charForHelmet;
                this.btnDice.spriteName = "dado" + this.att.nationPrefix3charForHelmet;
            }
            this.btnDice.GetComponent<TweenScale>().enabled=true;
            this.btnDice.gameObject.SetActive(true);
            this.ManageDiceLabel(true);
            this.btnDice.GetComponent<UIButton>().enabled = true;
            this.DiceMoveAway(false);
        }
        else
        {
            this.btnDice.gameObject.SetActive(false);
            this.ManageDiceLabel(false);
        }
    }

    /// <summary>
    /// Puts a copy of the clicked fire slot on the bar, with the same atlas, sprite and position.
    /// Its three labels show AttackValues 0 to 2, with X for a missing value, so the weapon must
    /// have at least three entries.
    /// </summary>
    public void ShowFireRuntimeButton(UnitWeapon weapon, UISprite chosenButton)
    {
        this.sfondo.gameObject.SetActive(true);
        this.sprFireRuntime.atlas = chosenButton.atlas;
        this.sprFireRuntime.spriteName = chosenButton.spriteName;
        this.sprFireRuntime.gameObject.transform.position = chosenButton.gameObject.transform.position;
        this.sprFireRuntime.gameObject.SetActive(true);

        //set the values of destruction/penetration scatter
        for (int i = 1; i <= 3; i++)
        {
            string lblBaseName = "lblfireMod";
            UILabel sprLbl = this.sprFireRuntime.transform.FindChild(lblBaseName + i.ToString()).GetComponent<UILabel>();
            if (weapon.AttackValues[i - 1] != null)
            {
                sprLbl.text = weapon.AttackValues[i - 1].Value.ToString();
                sprLbl.gameObject.SetActive(true);
            }
            else {
                sprLbl.text = "X";
                sprLbl.gameObject.SetActive(true);
            }
        }

    }

    /// <summary>
    /// Same as the overload above, but without a clicked slot. The sprite is the weapon's enabled
    /// normal-fire art from getButton_Texture, with the enemy prefix for sticky bombs when asked,
    /// and the copy sits on slot 0.
    /// </summary>
    public void ShowFireRuntimeButton(UnitWeapon weapon, bool displayEnemyWeapon = false)
    {
        this.sfondo.gameObject.SetActive(true);
        this.sprFireRuntime.gameObject.SetActive(true);
        this.sprFireRuntime.spriteName = getButton_Texture(eAbilities.normalfire, eButtonLogicalStatus.Enabled, weapon, displayEnemyWeapon);
        this.sprFireRuntime.gameObject.transform.position = btnFire[0].gameObject.transform.position;

        //set the values of destruction/penetration scatter
        for (int i = 1; i <= 3; i++)
        {
            string lblBaseName = "lblfireMod";            
            UILabel sprLbl = this.sprFireRuntime.transform.FindChild(lblBaseName + i.ToString()).GetComponent<UILabel>();
            if (weapon.AttackValues[i - 1] != null)
            {
                sprLbl.text = weapon.AttackValues[i - 1].Value.ToString();
                sprLbl.gameObject.SetActive(true);
            }
            else
            {
                sprLbl.text = "X";
                sprLbl.gameObject.SetActive(true);
            }
        }

    }

    //ASSAULT
    public void SetupAssault_HUMAN(cGameUnit _attacker, cGameUnit _defender, AssaultAction aa)
    {
        // Prepares the human assault roll: stores the action, hides the slot buttons, shows the
        // attacker's weapon and assault text, enables the dice, fills the bar with the assault's
        // chance and plays the terrifying badges.
        this.assaultAction = aa;
        this.combatType = eCombatType.ASSAULT;
        this.att = _attacker;
        this.def = _defender;
        this.isAI = false;

        this.HideAllButtons();

        this.sfondo.gameObject.SetActive(true);
        this.SetupInactiveMsg(false);
        this.Background.gameObject.SetActive(true);
        this.sfondo.gameObject.SetActive(true);
        // The slot index is reset, so a later slot build starts from the first fire button.
        this.currentButtonIndex = 0;

        //Attacker
        this.ShowFireRuntimeButton(aa.AttackerWeapon, false);
        this.DisplayFireTypeInfo(aa.AttackerWeapon, eAbilities.assault);
        this.btn_Cancel.gameObject.SetActive(false);
        this.HelmetMoveAway(true);
        EnableDice(true);

        if (this.combatType == eCombatType.ASSAULT)
        {
            // The bar shows the assault's Consequence_Probability read as a percentage.
            this.SetupProgressBar(aa.Consequence_Probability);
        }


        this.Background.gameObject.SetActive(true);
        Utilities.soundManager.PlaySound("BASIC", eSoundsBASIC.slide_09.ToString(), 0, this.audioSource);
        // Runs as a coroutine, so the badges appear one second or more after the window.
        this.TerrifyingAbilityShow(_attacker,_defender);

    }

    /// <summary>
    /// Fills the bar with probability / 100 and colours its overlay: 40 or below red, 41 to 60
    /// yellow, above 60 green. Example: 75 gives a 0.75 fill in green.
    /// </summary>
    private void SetupProgressBar(int probability)
    {
        this.ProgressBar.gameObject.SetActive(true);
        this.ProgressBar.GetComponent<UIProgressBar>().value = (probability*1.0f) / 100;

        Color barColor = Color.white;
        if (probability <= 40)
        {
            barColor = Color.red;
        }
        else if (probability <= 60)
        {
            barColor = Color.yellow;
        }
        else
        {
            barColor = Color.green;
        }
        this.ProgressBar.transform.FindChild("Overlay").GetComponent<UISprite>().color = barColor;
    }

    //TWEEN IN PANEL
    public void BringUpWindow(PlayerSide side)
    {
        // Plays the panel's position tween from wherever it currently stands, so a window already
        // in place stays put; the reset variant below forces a new entry.
        this.ChangeSfondo(side);
        TweenPosition panelTw = this.GetComponent<TweenPosition>();
        panelTw.Play();
    }
    //TWEEN IN PANEL + RESET E PLAY FORWARD
    public void BringUpWindow_ResetAndForward(PlayerSide side)
    {
        // Rewinds before playing, so the slide-in runs again even when the window is already
        // shown.
        this.ChangeSfondo(side);
        TweenPosition panelTw = this.GetComponent<TweenPosition>();
        panelTw.ResetToBeginning();
        panelTw.PlayForward();
    }

    /// <summary>
    /// Picks the firebar texture by side: ger for GERMAN, otherwise the scenario's main allied
    /// nationality. Resources.Load runs only when the current texture is missing or has another
    /// name, so repeated calls for the same side do not reload it.
    /// </summary>
    private void ChangeSfondo(PlayerSide side)
    {
        string sfondoToLoad = "firebar_";
        if (side == PlayerSide.GERMAN)
        {
            sfondoToLoad += "ger";
        } else {
            sfondoToLoad += Settings.GAMEWORLD.GAME_Scenario.GetMainAlliesNationality();
        }
        if (this.sfondo.mainTexture == null || this.sfondo.mainTexture.name != sfondoToLoad)
        {
            this.sfondo.mainTexture = (Texture)Resources.Load("GAME_TEXTURES/GUI/" + sfondoToLoad);
        }        
    }

    //VERSIONE AI
    public void SetupFire_DICE_AI(cGameUnit _attacker, cGameUnit _defender, ShootingAction shoot)
    {
        // Prepares an AI direct-fire roll. Area weapons are worded as grenade, suppressive fire as
        // suppressive, and everything else as normal. DisplayFireTypeInfo checks the weapon type
        // before the ability, so this choice only matters for ordinary weapons.
        this.HideAllButtons();

        this.combatType = eCombatType.FIRE;

        this.isAI = true;
        this.winFireStatus = eWinFireStatus.UnitSelected;
        this.att = _attacker;
        this.def = _defender;
        this.shootingAction = shoot;

        //gestisci ingressi
        this.sfondo.gameObject.SetActive(true);
        this.BringUpWindow(this.att.unit.PlayerSide);
        this.SetupInactiveMsg(false);
        this.currentButtonIndex = 0;
        eAbilities ab;
        if (this.shootingAction.Weapon.IsAreaWeapon)
        {
            ab = eAbilities.grenade;
        }
        else if (this.shootingAction.IsSuppressiveFire)
        {
            ab = eAbilities.suppressfire;
        }
        else
        {
            ab = eAbilities.normalfire;
        }
        this.ShowFireRuntimeButton(shoot.Weapon, false);
        this.DisplayFireTypeInfo(shoot.Weapon, ab);
        this.btn_Cancel.gameObject.SetActive(false);
        this.HelmetMoveAway(true);
        this.UpdateResult_Dice(false);
        this.Background.gameObject.SetActive(true);
        Utilities.soundManager.PlaySound("BASIC", eSoundsBASIC.slide_09.ToString(), 0, this.audioSource);

        //setup end
        if (this.isAI)
        {
            // With that setting on, the dice wait for a click, which the AI fire-box branch of
            // Button_Click handles; otherwise the roll starts by itself after 1 s.
            if (Settings.GAME_SETTINGS_STOP_AT_AIFIRE)
            {
                EnableDice(true);
            }
            else
            {
                EnableDice(false);
                this.StartCoroutine(RollDice(this.currentState,1f));
            }
        }
        else
        {
            EnableDice(true);
        }
    }

    //extract the right button from the btnFire array depending to the weapon and fireAbility
    public UISprite GetFireButton(UnitWeapon w, eAbilities fireAbility)
    {
        // Returns the first fire slot bound to this exact weapon object and ability, or null if
        // none matches. Every slot must carry a scriptButtonFireType.
        UISprite uis = null;
        foreach (UISprite fb in this.btnFire)
        {
            scriptButtonFireType st = fb.GetComponent<scriptButtonFireType>();
            if (st.Weapon == w && st.FireAbility == fireAbility)
            {
                uis = fb;
                break;
            }
        }
        return uis;
    }

    //HUMAN
    public void ShowFireInfo_HUMAN(cDragMirinoParameter pars)
    {
        // Runs when the player aims with a chosen weapon. The slot is matched by weapon index and
        // ability, not by weapon object, and a match must exist, because the runtime copy is built
        // from it.
        UISprite buttonToUse = null;
        foreach (UISprite fb in this.btnFire)
        {
            scriptButtonFireType st = fb.GetComponent<scriptButtonFireType>();
            if (st.weaponIndex == pars.weaponIndex && st.FireAbility == pars.fireAbility)
            {
                buttonToUse = fb;
                break;
            }
        }


        Vector3 posFireRunime = this.btnFire[0].gameObject.transform.position;
        // Starts a 0.4 s iTween move of the runtime sprite toward slot 0; ShowFireRuntimeButton
        // below first places it on the chosen slot.
        iTween.MoveTo(this.sprFireRuntime.gameObject, posFireRunime, 0.4f);

        this.DisplayFireTypeInfo(this.att.unit.UsableWeapons[pars.weaponIndex], pars.fireAbility);
        this.HelmetMoveAway(true);
        this.ShowFireRuntimeButton(pars.Weapon, buttonToUse);
        this.Background.gameObject.SetActive(true);
        this.sfondo.gameObject.SetActive(true);
        // The slot buttons are hidden last, leaving only the runtime copy and the texts on the
        // bar.
        this.HideFireButtons();
    }

    /// <summary>
    /// Shows the die face for a candidate shot before it is launched. The suppressive flag is
    /// written onto the action object itself, so it stays set for later readers of that action.
    /// </summary>
    public void ShowFirePreview(ShootingAction shoot, bool isSuppressive)
    {
        shoot.IsSuppressiveFire = isSuppressive;
        this.HelmetMoveAway(true);
        this.EnableDice(true);
        this.UpdateResult_Dice(shoot.MinRollRequired, false);
        this.sfondo.gameObject.SetActive(true);
    }

    /// <summary>
    /// Undoes the preview: the helmet comes back with any hero portrait, and the dice and die face
    /// are hidden.
    /// </summary>
    public void HideFirePreview()
    {
        this.HelmetMoveAway(false);
        this.btnDice.gameObject.SetActive(false); this.ManageDiceLabel(false);
        this.sprResult.gameObject.SetActive(false);
        this.sfondo.gameObject.SetActive(true);
    }

    /// <summary>
    /// Fills the two message labels. Grenade, RifleGrenade, SniperRifle and StickyBomb weapons get
    /// fixed texts whatever the ability. Other weapons get their WeaponType name followed by the
    /// ability's name; example: Rifles with suppressfire reads Rifles Suppressive Fire. An ability
    /// outside the listed ones leaves just the type name and an empty description.
    /// </summary>
    private void DisplayFireTypeInfo(UnitWeapon weapon, eAbilities fireability)
    {
        string fireType = weapon.WeaponType.ToString();
        string fireDescr = string.Empty;
        string fireName = string.Empty;
        if (weapon.WeaponType == eWeaponType.Grenade)
        {
            fireName = "Grenade fire"; fireType = fireName;
            fireDescr = "Indirect fire. This weapon hits all areas adjacent to selected target blast area";
        }
        else if (weapon.WeaponType == eWeaponType.RifleGrenade)
        {
            fireName = "Riflegrenade fire"; fireType = fireName;
            fireDescr = "Indirect fire. This weapon hits all areas adjacent to selected target blast area";
        }
        else if (weapon.WeaponType == eWeaponType.SniperRifle)
        {
            fireName = "Sniper Rifle"; fireType = fireName;
            fireDescr = "Sniper Rifle is a special weapon: on a die roll of 4,5,6 it inflicts a hit to the target. "
            + "\\nOn a die roll of 2,3 it suppresses the target. "
            + "\\nOn a die roll of 1 it fails.";
        }
        else if (weapon.WeaponType == eWeaponType.StickyBomb)
        {
            fireName = "Sticky Bomb"; fireType = fireName;
            fireDescr = "This is a special weapon: you can place one or more bombs on the target veichle. "                
                + "\\n[FF0000]The bomb will explode at the end of the Supply Phase.[-]";
        }
        else if (fireability == eAbilities.normalfire)
        {
            fireName = "Normal Fire";
            fireType = fireType + " " + fireName;
            fireDescr += "Successful fire damages or kills the target unit";
        }
        else if (fireability == eAbilities.suppressfire)
        {
            fireName = "Suppressive Fire";
            fireType = fireType + " " + fireName;
            fireDescr += "Suppressive fire has more chances than normal fire. Target unit becomes suppressed: firepower and movement is limited";
        }
        else if (fireability == eAbilities.assault)
        {//ASSAULT
            fireName = "[FF0000]ASSAULT[-]";
            fireType = fireType + " " + fireName;
            fireDescr += LabelTranslator.Translate("ATTACKER_WINS_01", null, null, null);
        }
        else if (fireability == eAbilities.destruction)
        {//DESTRUCTION
            // def is set only for wreck targets, so a null def words the target as a building.
            string destName = this.def != null ? "vehicle wreck" : "building";
            fireName = "[FF0000]DESTRUCTION[-]";
            fireType = fireType + " " + fireName + " vs " + destName;
            string destructionMsg = "This weapon has {0} destruction power \nso you will roll {1} dice to damage this target";
            // The weapon's destruction value is passed twice, once for the power and once for the
            // dice count, which are the same number here.
            fireDescr += LabelTranslator.Translate(destructionMsg, weapon.Destruction.ToString(), weapon.Destruction.ToString(), null);
        }
        this.lblFireMessage[0].gameObject.SetActive(true);
        this.lblFireMessage[1].gameObject.SetActive(true);
        // The strings carry a literal backslash-n, which is turned into a real newline here.
        this.lblFireMessage[0].text = fireType.Replace("\\n", "\n");
        this.lblFireMessage[1].text = fireDescr.Replace("\\n", "\n");
        this.sfondo.gameObject.SetActive(true);
    }

    /// <summary>
    /// With goaway, the helmet button is hidden. Otherwise it is shown, and when att's unit has a
    /// hero texture the portrait child gets that sprite and a back tint by side: one fixed colour
    /// for ALLIES, another for other sides. Without a hero texture, the portrait is hidden.
    /// </summary>
    private void HelmetMoveAway(bool goaway)
    {
        if (goaway)
        {
            this.btnHelmet.gameObject.SetActive(false);
        }
        else
        {
            this.btnHelmet.gameObject.SetActive(true);
            if (this.att != null)
            {
                if (this.att.unit.HERO_TEXTURE != null && this.att.unit.HERO_TEXTURE.Length > 0)
                {
                    UISprite heroTexture = this.btnHelmet.transform.FindChild("spr_hero_texture").GetComponent<UISprite>();
                    if (heroTexture != null)
                    {
                        heroTexture.spriteName = this.att.unit.HERO_TEXTURE;
                        heroTexture.gameObject.SetActive(true);
                        UISprite heroBackSprite = heroTexture.transform.FindChild("hero_backsprite").GetComponent<UISprite>();
                        if (heroBackSprite != null)
                        {
                            if (this.att.unit.PlayerSide == PlayerSide.ALLIES)
                            {
                                heroBackSprite.color = new Color(0.466666675f, 0.529411793f, 0.392156899f);
                            }
                            else
                            {
                                heroBackSprite.color = new Color(0.8588235f, 0.8588235f, 0.8588235f);
                            }
                        }
                    }
                }
                else
                {
                    UISprite heroTexture = this.btnHelmet.transform.FindChild("spr_hero_texture").GetComponent<UISprite>();
                    if (heroTexture != null)
                    {
                        heroTexture.gameObject.SetActive(false);
                    }
                }
            }
        }
        this.sfondo.gameObject.SetActive(true);
    }

    private void DiceMoveAway(bool goaway)
    {
    }
    //METODI PUBBLICI___________________________________________________________________________________

    public void Setup_Inactive(cGameUnit attacker)
    {
        // Shows the window for a unit that cannot act now: target and action are cleared, slots
        // and undo hidden, and the reason printed by SetupInactiveMsg.
        this.winFireStatus = eWinFireStatus.NothingSelected;
        this.att = attacker;
        this.def = null;
        this.shootingAction = null;
        this.HideAllButtons();
        this.BringUpWindow(attacker.unit.PlayerSide);
        this.btnUndo.gameObject.SetActive(false);
        SetupInactiveMsg(true);
    }

    /// <summary>
    /// The reason is chosen in this order: already activated, then order value -1 (bluff), then any
    /// order of 0 or more, then no order. Example: a unit not yet activated with order 2 gets the
    /// has-an-order text. att must be set when display is true.
    /// </summary>
    public void SetupInactiveMsg(bool display)
    {
        if(!display)
        {
            this.lblInactiveUnitMsg.gameObject.SetActive(false);
        }
        else
        {
            string msg = string.Empty;
            if (this.att.unit.IsActivated)
            {
                msg = "This unit has already been activated";
            }
            else if (this.att.unit.Order != null && this.att.unit.Order.Value == -1)
            {
                msg = "This unit has a bluff order. \n It can be moved in the SUPPLY phase";
            }
            else if (this.att.unit.Order != null && this.att.unit.Order.Value >= 0)
            {
                msg = "This unit has an order \n it can be activated later in this phase";
            }
            else
            {
                msg = "This unit has no orders. \n It can be moved int he SUPPLY phase";
            }
            
            this.lblInactiveUnitMsg.text = msg;
            this.lblInactiveUnitMsg.gameObject.SetActive(true);
        }
    }

    public void SetupFrozenMessage(bool display)
    {
        this.lblUnitFrozen.gameObject.SetActive(display);

    }
    
    /// <summary>
    /// Shows a frozen unit: slots hidden, background swapped to its side without sliding the window
    /// in, the frozen label shown and its unfreeze areas marked on the map.
    /// </summary>
    public void Setup_HUMAN_FROZEN(cGameUnit attacker)
    {
        this.att = attacker;
        this.HideAllButtons();
        ChangeSfondo(attacker.unit.PlayerSide);
        this.SetupFrozenMessage(true);
        this.sfondo.gameObject.SetActive(true);
        
        ShowUnfreezeAreasForThisUnit(attacker,true);
    }

    /// <summary>
    /// Scans every condition for an UNITS_UNFREEZE consequence whose first actor is this unit. It
    /// then takes that many effects from the effects manager and puts one on each of the
    /// condition's locations at the infantry world position. With show false, the batch stored in
    /// goEffectsUnfreeze is switched off.
    /// </summary>
    public void ShowUnfreezeAreasForThisUnit(cGameUnit frozen,bool show)
    {
        if (show)
        {
            foreach (Condition c in gs.ConditionSet.Conditions)
            {
                foreach (Consequence con in c.Consequences)
                {
                    if (con.Action == ConsequenceAction.UNITS_UNFREEZE && con.Actors.Length > 0)
                    {
                        Unit frozenUnit = (Unit)con.Actors[0];
                        if (frozenUnit == frozen.unit)
                        {
                            MapPoint[] locations = c.Locations;
                            this.goEffectsUnfreeze = this.game_world.CIM.EffectsManager.GetEffects(locations.Length, eEffectTypes.Panel_TARGET_UNFREEZE);
                            for (int i = 0; i < locations.Length; i++)
                            {
                                MapPoint loc = locations[i];
                                // GetWorldPosition_Units takes Micro_y before Micro_x.
                                this.goEffectsUnfreeze[i].transform.position = this.game_world.GAME_Scenario.MapManager.GetWorldPosition_Units(loc.GetPosition().Micro_y, loc.GetPosition().Micro_x, UnitType.INFANTRY);
                                this.goEffectsUnfreeze[i].gameObject.SetActive(show);
                            }
                        }
                    }
                }
            }
        }
        else
        {
            if (this.goEffectsUnfreeze != null && this.goEffectsUnfreeze.Length > 0)
            {
                foreach (GameObject go in this.goEffectsUnfreeze)
                {
                    go.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Main refresh of the player's panel. A null attacker forces NothingSelected, which only hides
    /// the slots; UnitSelected starts the slot-building coroutine. Undo is offered only outside
    /// tutorials and only when a last action is stored.
    /// </summary>
    public void Setup_HUMAN(cGameUnit attacker, cGameUnit defender, eWinFireStatus FireStatus, ShootingAction shootaction, UnitWeapon selectedWeapon, eAbilities weaponfireability)
    {
        this.winFireStatus = FireStatus;
        this.att = attacker;
        this.def = defender;
        this.shootingAction = shootaction;
        this.SelectedWeapon = selectedWeapon;
        this.SeletedWeaponFireAbility = weaponfireability;

        if (attacker == null)
        {
            this.winFireStatus = eWinFireStatus.NothingSelected;
        }
        if (this.winFireStatus == eWinFireStatus.UnitSelected)
        {
            this.SetupUnitSelected(selectedWeapon, weaponfireability);
            
        }
        else
        {
            this.HideAllButtons();
        }
        if (attacker != null)
        {
            ChangeSfondo(attacker.unit.PlayerSide);
        }
        this.SetupInactiveMsg(false);
        this.sfondo.gameObject.SetActive(true);
        if(Settings.GAMEWORLD.GAME_Model.lastActionForUndo != null  && !Settings.GAMEWORLD.GAME_Model.gameState.IsTutorial)
        {
            // Undo appears after 0.5 s, plus 0.5 s per path step when the last action moved
            // infantry. Example: infantry moved along a 3-step path gives 2 s.
            float time = 0.5f;
            if (Settings.GAMEWORLD.GAME_Model.lastActionForUndo is MovementAction)
            {
                MovementAction ma = (MovementAction)Settings.GAMEWORLD.GAME_Model.lastActionForUndo;
                if (ma.Unit.UnitType == UnitType.INFANTRY)
                {
                    time += 0.5f * ma.GetPath().Count;
                }
            }
            this.StartCoroutine(this.activateButtonDelay(btnUndo,time));
        } else {
            this.btnUndo.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Switches the given sprite on after the delay in seconds.
    /// </summary>
    IEnumerator activateButtonDelay(UISprite spr,float delay)
    {
        yield return new WaitForSeconds(delay);
        spr.gameObject.SetActive(true);
    }
    
    /// <summary>
    /// Builds the fire slots for att. It clears the old buttons and tables, reads which side
    /// abilities the unit has and waits for the frame end. It then fills slot 4 and the weapon
    /// slots, highlights the chosen weapon, prepares the helmet and hidden dice art, and slides the
    /// window in.
    /// </summary>
    IEnumerator test(UnitWeapon selectedWeapon, eAbilities weaponfireability)
    {
        if (!this.test_isRunning)
        {
            this.test_isRunning = true;
            this.HideAllButtons();

            this.alButtonsDisplayed.Clear();
            this.htButtonAndAbility = new Hashtable();
            this.CheckBoxVisibility();
            yield return new WaitForEndOfFrame();
            this.currentButtonIndex = 0;
            
            // The side-ability button goes in slot 4; weapon slots fill from 0.
            int actionButtonIndex = 0+4;//slot starting from 4th
            // Only one side ability gets the slot, in the order ambush, tripod, opportunity. Its
            // enabled state comes from att's matching can...Now check.
            if (this.unitHasAmbush || this.unitHasTripod || this.unitHasOpportunityFire)
            {
                eAbilities ability = eAbilities.NONE;
                eButtonLogicalStatus bls = eButtonLogicalStatus.Disabled;
                GameObject button = this.btnFire[actionButtonIndex].gameObject;
                if (this.unitHasAmbush)
                {
                    ability = eAbilities.ambush;
                    button.GetComponent<UISprite>().spriteName = "AMBUSH_" + this.att.nationPrefix3char;
                    button.GetComponent<UIButton>().normalSprite = "AMBUSH_" + this.att.nationPrefix3char;
                    if (this.att.canAmbushNow())
                    {
                        bls = eButtonLogicalStatus.Enabled;
                    }
                    else
                    {
                        bls = eButtonLogicalStatus.Disabled;
                    }
                    Debug.Log("AMBUSH BUTTON STATUS " + bls.ToString());
                }
                else if (this.unitHasTripod)
                {
                    ability = eAbilities.tripod;
                    button.GetComponent<UISprite>().spriteName = "TRIPOD_" + this.att.nationPrefix3char;
                    button.GetComponent<UIButton>().normalSprite = "TRIPOD_" + this.att.nationPrefix3char;
                    if (this.att.canTripodNow())
                    {
                        bls = eButtonLogicalStatus.Enabled;
                    }
                    else
                    {
                        bls = eButtonLogicalStatus.Disabled;
                    }
                }
                else if (this.unitHasOpportunityFire)
                {
                    ability = eAbilities.opportunity;
                    // The OPPFIRE art is used when the side's OpportunityFire holds false, and the
                    // UNOPPFIRE art when it holds true.
                    if (att.unit.CurrentSide.OpportunityFire.HasValue && !att.unit.CurrentSide.OpportunityFire.Value)
                    {
                        button.GetComponent<UISprite>().spriteName = "OPPFIRE_" + this.att.nationPrefix3char;
                        button.GetComponent<UIButton>().normalSprite = "OPPFIRE_" + this.att.nationPrefix3char;
                    }
                    else
                    {
                        button.GetComponent<UISprite>().spriteName = "UNOPPFIRE_" + this.att.nationPrefix3char;
                        button.GetComponent<UIButton>().normalSprite = "UNOPPFIRE_" + this.att.nationPrefix3char;
                    }
                    if (this.att.canOppFireActionNow())
                    {
                        bls = eButtonLogicalStatus.Enabled;
                    }
                    else
                    {
                        bls = eButtonLogicalStatus.Disabled;
                    }
                }
                if (ability != eAbilities.NONE)
                {
                    button.gameObject.SetActive(true);
                    // Non-weapon buttons are bound to weapon index 0, so the unit needs at least
                    // one usable weapon; assignButton hides their attack labels.
                    assignButton(button, ability, 0, bls, null, eWeaponStatus.THIS_BUTTON_IS_NOT_A_WEAPON);
                }
            }
            yield return new WaitForEndOfFrame();
            // Only the first four weapon indexes get slots, and only the first Grenade weapon
            // among them; later grenades are skipped.
            bool grenadesAlreadyDisplayed = false;
            for (int idxWeapon = 0; idxWeapon < this.att.unit.UsableWeapons.Count; idxWeapon++)
            {
                eWeaponType wt = this.att.unit.UsableWeapons[idxWeapon].WeaponType;
                if (idxWeapon <= 3)//mx 4 weapons
                {
                    if (wt == eWeaponType.Grenade && grenadesAlreadyDisplayed)
                    {
                        //skip
                    }
                    else
                    {
                        this.SetupWeapon(idxWeapon);
                        if (wt == eWeaponType.Grenade)
                        {
                            grenadesAlreadyDisplayed = true;
                        }
                    }
                }
            }
            this.ShowSelectedWeapon(selectedWeapon, weaponfireability);
            this.btnHelmet.gameObject.SetActive(true);
            this.btnHelmet.spriteName = "HELMET_" + this.att.nationPrefix3charForHelmet;
            this.btnHelmet.GetComponent<UIButton>().normalSprite = "HELMET_" + this.att.nationPrefix3charForHelmet;
            this.btnDice.gameObject.SetActive(false); this.ManageDiceLabel(false);
            this.btnDice.spriteName = "dado" + this.att.nationPrefix3charForHelmet;
            this.btnDice.GetComponent<UIButton>().normalSprite = "dado" + this.att.nationPrefix3charForHelmet;
            this.sprResult.gameObject.SetActive(false);
            this.HelmetMoveAway(false);
            this.sfondo.gameObject.SetActive(true);

            // Resets and replays the slide, so the panel enters even if it was already up.
            BringUpWindow_ResetAndForward(this.att.unit.PlayerSide);

            //EFFETTI
            this.Show_Target_Gui(false);
            // The flag is cleared last, after every yield, so any call made during the build is
            // dropped.
            this.test_isRunning = false;
        }
    }

    /// <summary>
    /// Moves the highlight onto the first slot bound to this weapon and ability. With no match, the
    /// highlight keeps its previous place and visibility.
    /// </summary>
    private void ShowSelectedWeapon(UnitWeapon w, eAbilities weaponfireability)
    {
        foreach (UISprite btn in this.btnFire)
        {
            bool show = false;
            scriptButtonFireType sbn = btn.GetComponent<scriptButtonFireType>();
            if (sbn != null && sbn.Weapon == w && sbn.FireAbility == weaponfireability)
            {
                show = true;
                btnHigh.transform.position = btn.transform.position;
                this.btnHigh.gameObject.SetActive(show);
                break;
            }
        }
    }

    /// <summary>
    /// Shows the target marker for def with the current action, or hides all selected-target
    /// markers.
    /// </summary>
    private void Show_Target_Gui(bool show)
    {
        if (show)
        {
            cGameUnit[] cgu = new cGameUnit[1];
            cgu[0] = this.def;
            Settings.GAMEWORLD.CIM.EffectsManager.SHOW_TARGET_TRIS(cgu, this.shootingAction);
        }
        else
        {
            Settings.GAMEWORLD.CIM.EffectsManager.HideAll(eEffectTypes.TARGET_SELECTED_TRI);
        }
    }

    private void SetupUnitSelected(UnitWeapon selectedWeapon, eAbilities weaponfireability)
    {
        StartCoroutine(this.test(selectedWeapon, weaponfireability));
    }

    /// <summary>
    /// A side ability counts as present when its property on the current side is non-null, whatever
    /// its value.
    /// </summary>
    private void CheckBoxVisibility()
    {
        this.unitHasAmbush = this.att.unit.CurrentSide.Ambush != null;
        this.unitHasTripod = this.att.unit.CurrentSide.Tripod != null;
        this.unitHasOpportunityFire = this.att.unit.CurrentSide.OpportunityFire != null;
        this.unitHasGrenade = this.att.unit.GetUsableRecruitmentOptions(true,false,false).FindAll(x => x.Name == "GRENADE").Count>0;
        this.countWeapons = this.att.unit.UsableWeapons.Count;
    }
    
    //MANAGE THE ABILITIES AND WEAPONS DISPLAYED IN FIRE ZONE (BOX)
    //-------------------------------------------------------

    private void enableButton(GameObject button)
    {
        scriptButtonFireType sbft = button.GetComponent<scriptButtonFireType>();
        sbft.ButtonLogicalStatus = eButtonLogicalStatus.Enabled;
        sbft.sprHighlight.gameObject.SetActive(true);
        //logo e background
        UISprite sprButton = button.GetComponent<UISprite>();
        if (sbft.FireAbility == eAbilities.normalfire)
        {
            sprButton.spriteName = "BTN_FIRE_NORMAL" + (sbft.ButtonLogicalStatus == eButtonLogicalStatus.Disabled ? "_DISABLED" : string.Empty);
        }
        else if (sbft.FireAbility == eAbilities.suppressfire)
        {
            sprButton.spriteName = "BTN_SUPPRESSIVE" + (sbft.ButtonLogicalStatus == eButtonLogicalStatus.Disabled ? "_DISABLED" : string.Empty);
        }
        else if (sbft.FireAbility == eAbilities.spreadfire)
        {
            sprButton.spriteName = "BTN_SPREAD" + (sbft.ButtonLogicalStatus == eButtonLogicalStatus.Disabled ? "_DISABLED" : string.Empty);
        }
        UIButton uiButton = button.gameObject.GetComponent<UIButton>();
        uiButton.normalSprite = sprButton.spriteName;
        //PUNCH SCALE
        iTween.PunchScale(button.gameObject, new Vector3(0.5f,0.5f,0.5f), 0.75f);
    }

    private void disableButton(GameObject button)
    {
        scriptButtonFireType sbft = button.GetComponent<scriptButtonFireType>();
        sbft.ButtonLogicalStatus = eButtonLogicalStatus.Disabled;
        sbft.sprHighlight.gameObject.SetActive(false);

        UISprite sprButton = button.GetComponent<UISprite>();
        if (sbft.FireAbility == eAbilities.normalfire)
        {
            sprButton.spriteName = "BTN_FIRE_NORMAL" + (sbft.ButtonLogicalStatus == eButtonLogicalStatus.Disabled ? "_DISABLED" : string.Empty);
        }
        else if (sbft.FireAbility == eAbilities.suppressfire)
        {
            sprButton.spriteName = "BTN_SUPPRESSIVE" + (sbft.ButtonLogicalStatus == eButtonLogicalStatus.Disabled ? "_DISABLED" : string.Empty);
        }
        else if (sbft.FireAbility == eAbilities.spreadfire)
        {
            sprButton.spriteName = "BTN_SPREAD" + (sbft.ButtonLogicalStatus == eButtonLogicalStatus.Disabled ? "_DISABLED" : string.Empty);
        }

        UIButton uiButton = button.gameObject.GetComponent<UIButton>();
        uiButton.normalSprite = sprButton.spriteName;
    }

    /// <summary>
    /// Adds a normal-fire slot for the weapon, then a suppressive slot if the weapon allows it,
    /// advancing currentButtonIndex for each. The status comes from checkWeaponStatus. During a
    /// shooting tutorial step, it is then narrowed to the one weapon and mode the step expects.
    /// </summary>
    private void SetupWeapon(int weaponIdx)
    {
        if (this.att.unit.UsableWeapons.Count > weaponIdx)
        {
            UnitWeapon weapon = this.att.unit.UsableWeapons[weaponIdx];
            bool weaponHasSuppress = weapon.SuppressiveFire;
            WeaponStatus states = this.checkWeaponStatus(this.att.unit.UsableWeapons[weaponIdx]);
            bool isRestraining = false;
            ShootingAction saRestraining = null;
            eAbilities fireAbilityRestraining = eAbilities.normalfire;
            if (gs.CurrentTutorialItem != null && gs.CurrentTutorialItem.Type == TutorialItemType.SHOOTINGACTION)
            {
                saRestraining = (ShootingAction)gs.CurrentTutorialItem.GetAction(null);
                if (saRestraining.IsSuppressiveFire)
                {
                    fireAbilityRestraining = eAbilities.suppressfire;
                }
                isRestraining = true;
                //gestione restrizioni tutorial
                if (saRestraining.Weapon != weapon)
                {
                    // A weapon other than the tutorial's loses its enabled state and is shown as
                    // having no valid targets.
                    if (states.buttonStatus == eButtonLogicalStatus.Enabled)
                    {
                        states.buttonStatus = eButtonLogicalStatus.Disabled;
                        states.weaponStatus = eWeaponStatus.NO_VALID_TARGETS;
                    }
                }
                else
                {
                    // For the tutorial's weapon, the normal slot is disabled when the step asks
                    // for suppressive fire.
                    if (fireAbilityRestraining == eAbilities.suppressfire)
                    {
                        states.buttonStatus = eButtonLogicalStatus.Disabled;
                        states.weaponStatus = eWeaponStatus.NO_VALID_TARGETS;
                    }
                }
            }
            btnFire[this.currentButtonIndex].gameObject.SetActive(true);
            this.assignButton(btnFire[this.currentButtonIndex].gameObject, eAbilities.normalfire, weaponIdx, states.buttonStatus, null, states.weaponStatus);

            currentButtonIndex++;
            // The suppressive slot reuses the weapon's status, except that the tutorial forces it
            // on when it wants suppressive fire from this weapon, and off when it wants normal
            // fire. Example: the tutorial wants suppressive fire from weapon A; A's normal slot is
            // off, A's suppressive slot on, and every other weapon off.
            if (weaponHasSuppress)
            {
                if (isRestraining && fireAbilityRestraining == eAbilities.suppressfire && saRestraining.Weapon == weapon)
                {
                    states.buttonStatus = eButtonLogicalStatus.Enabled;
                    states.weaponStatus = eWeaponStatus.OK;
                }
                else if (isRestraining && fireAbilityRestraining == eAbilities.normalfire && saRestraining.Weapon == weapon)
                {
                    states.buttonStatus = eButtonLogicalStatus.Disabled;
                    states.weaponStatus = eWeaponStatus.NO_VALID_TARGETS;
                }

                // The second slot is skipped when the fire buttons run out, though the index still
                // advances.
                if (this.currentButtonIndex < this.btnFire.Length)
                {
                    this.btnFire[this.currentButtonIndex].gameObject.SetActive(true);
                    this.assignButton(this.btnFire[this.currentButtonIndex].gameObject, eAbilities.suppressfire, weaponIdx, states.buttonStatus, null, states.weaponStatus);
                }
                currentButtonIndex++;
            }
        }
    }

    

    /// <summary>
    /// Decides whether a weapon's slot is usable, and why not. Targets are counted first by weapon
    /// kind, then the first matching rule wins: supply phase (except sticky bombs), infantry unit
    /// already fired, weapon already fired, sticky bomb with targets, no fire on the move after
    /// moving, no targets, damaged primary weapon, crew damage once the crew weapon has fired, else
    /// OK.
    /// </summary>
    private WeaponStatus checkWeaponStatus(UnitWeapon w)
    {
        WeaponStatus ws = new WeaponStatus();
        bool isPrimary = w.IsPrimary;
        // The crew weapon is taken as usable weapon 0, so the list must not be empty.
        UnitWeapon crewWeapon = this.att.unit.UsableWeapons[0];
        int enumerateCount = 0;
        // Area weapons count blast targets plus wreck and building targets. Sticky bombs count
        // only their own targets. Other weapons count shooting targets plus wreck and building
        // targets.
        if (w.IsAreaWeapon)
        {
            enumerateCount += w.GetAreaShootingEnumerator(this.att.unit).EnumerateAsList(true).Count
                + w.GetWreckDestructionEnumerator(this.att.unit).EnumerateAsList(true).Count + w.GetBuildingDestructionEnumerator(this.att.unit).EnumerateAsList(true).Count;
        }
        else if (w.IsStickyBomb)
        {
            enumerateCount += w.GetStickyBombEnumerator(this.att.unit).EnumerateAsList(true).Count;
        }
        else if (!w.IsAreaWeapon)
        {
            enumerateCount += w.GetShootingEnumerator(this.att.unit).EnumerateAsList(true).Count
                + w.GetWreckDestructionEnumerator(this.att.unit).EnumerateAsList(true).Count + w.GetBuildingDestructionEnumerator(this.att.unit).EnumerateAsList(true).Count;
        }


        if (Settings.GAMEWORLD.GAME_Model.gameState.Phase == Phase.SUPPLY && !w.IsStickyBomb)
        {
            ws.weaponStatus = eWeaponStatus.SUPPLY_PHASE;
            ws.buttonStatus = eButtonLogicalStatus.Disabled;
        }
        else if (this.att.unit.HasFired && this.att.unit.UnitType == UnitType.INFANTRY)
        {
            ws.weaponStatus = eWeaponStatus.UNIT_ALREADY_FIRED;
            ws.buttonStatus = eButtonLogicalStatus.Disabled;
        }
        else if (w.HasFired)
        {
            ws.weaponStatus = eWeaponStatus.WEAPON_ALREADY_FIRED;
            ws.buttonStatus = eButtonLogicalStatus.Disabled;
        }
        else if (!w.HasFired && w.IsStickyBomb && enumerateCount > 0)
        {
            // A sticky bomb with targets is enabled before the movement and target checks, so
            // moving does not block it. Example: a sticky bomb on a unit that has moved, with 2
            // targets and nothing fired yet, is OK.
            ws.weaponStatus = eWeaponStatus.OK;
            ws.buttonStatus = eButtonLogicalStatus.Enabled;
        }
        else if ((w.GetFireOnMoveBy(this.att.unit) == null) && att.unit.HasMoved)
        {
            ws.weaponStatus = eWeaponStatus.HAS_MOVED;
            ws.buttonStatus = eButtonLogicalStatus.Disabled;
        }
        else if (enumerateCount < 1)
        {
            ws.weaponStatus = eWeaponStatus.NO_VALID_TARGETS;
            ws.buttonStatus = eButtonLogicalStatus.Disabled;
        }
        else if (isPrimary && this.att.unit.DamageMarkers!=null && this.att.unit.DamageMarkers[(int)DamageMarker.PRIMARY_WEAPON] == 1)
        {
            // A marker value of 1 means that damage is present; DamageMarkers is indexed by the
            // DamageMarker enum.
            ws.weaponStatus = eWeaponStatus.DM_PRIMARY;
            ws.buttonStatus = eButtonLogicalStatus.Disabled;
        }
        else if (!isPrimary && this.att.unit.DamageMarkers != null && this.att.unit.DamageMarkers[(int)DamageMarker.CREW] == 1 && crewWeapon.HasFired)
        {
            ws.weaponStatus = eWeaponStatus.DM_CREW;
            ws.buttonStatus = eButtonLogicalStatus.Disabled;
        }
        else
        {
            ws.weaponStatus = eWeaponStatus.OK;
            ws.buttonStatus = eButtonLogicalStatus.Enabled;
        }
        return ws;
    }

    /// <summary>
    /// Maps ability, status and weapon to a sprite name with att's nation prefix. Side abilities
    /// use a BW_ variant when not enabled; ammo and fire on the move have a single form. Weapons
    /// use a base per type, with _SUP for suppressive Rifles, machine guns and Cannon, and a BW_
    /// prefix when disabled. Example: a disabled suppressive MachineGunLV gives BW_MG_SUP_ plus the
    /// prefix.
    /// </summary>
    private string getButton_Texture(eAbilities a, eButtonLogicalStatus bls, UnitWeapon weapon, bool displayEnemyWeapon = false)
    {
        string texture = string.Empty;
        string basetex = string.Empty;
        if (a == eAbilities.tripod || a == eAbilities.ambush || a == eAbilities.opportunity)
        {
            if (bls == eButtonLogicalStatus.Enabled)
            {
                if (a == eAbilities.ambush)
                {
                    basetex = "AMBUSH_" + this.att.nationPrefix3char;
                }
                else if (a == eAbilities.tripod)
                {
                    basetex = "TRIPOD_" + this.att.nationPrefix3char;
                }
                else if (a == eAbilities.opportunity)
                {
                    if (att.unit.CurrentSide.OpportunityFire.HasValue && !att.unit.CurrentSide.OpportunityFire.Value)
                    {
                        basetex = "OPPFIRE_" + this.att.nationPrefix3char;
                    }
                    else
                    {
                        basetex = "UNOPPFIRE_" + this.att.nationPrefix3char;
                    }
                }
            }
            else
            {
                if (a == eAbilities.ambush)
                {
                    basetex = "BW_AMBUSH_" + this.att.nationPrefix3char;
                }
                else if (a == eAbilities.tripod)
                {
                    basetex = "BW_TRIPOD_" + this.att.nationPrefix3char;
                }
                else if (a == eAbilities.opportunity)
                {
                    if (att.unit.CurrentSide.OpportunityFire.HasValue && !att.unit.CurrentSide.OpportunityFire.Value)
                    {
                        basetex = "BW_OPPFIRE_" + this.att.nationPrefix3char;
                    }
                    else
                    {
                        basetex = "BW_UNOPPFIRE_" + this.att.nationPrefix3char;
                    }
                }
            }
        }
        else if (a  == eAbilities.ammo)
        {
            basetex = "AMMO_" + this.att.nationPrefix3char;
        }
        else if (a == eAbilities.fireonthemove2)
        {
            basetex = "FIREONTHEMOVE2_" + this.att.nationPrefix3char;
        }
        else if (a == eAbilities.fireonthemove1)
        {
            basetex = "FIREONTHEMOVE1_" + this.att.nationPrefix3char;
        }
        else if (a == eAbilities.fireonthemove0)
        {
            basetex = "FIREONTHEMOVE0_" + this.att.nationPrefix3char;
        }
        else
        {
            // A weapon type not listed here leaves the base empty, which gives an empty name or
            // just BW_.
            if (weapon.WeaponType == eWeaponType.Rifles)
            {
                if (a == eAbilities.suppressfire) { basetex = "RIFLES_SUP_"+this.att.nationPrefix3char; }
                else { basetex = "RIFLES_"+ this.att.nationPrefix3char; }
            }
            else if (weapon.WeaponType == eWeaponType.MachineGunInf)
            {
                if (a == eAbilities.suppressfire) { basetex = "MG_SUP_"+this.att.nationPrefix3char; }
                else { basetex = "MG_"+ this.att.nationPrefix3char; }
            }
            else if (weapon.WeaponType == eWeaponType.MachineGunLV)
            {
                if (a == eAbilities.suppressfire) { basetex = "MG_SUP_"+this.att.nationPrefix3char; }
                else { basetex = "MG_"+ this.att.nationPrefix3char; }
            }
            else if (weapon.WeaponType == eWeaponType.Cannon)
            {
                if (a == eAbilities.suppressfire) { basetex = "CANNON_SUP_"+this.att.nationPrefix3char; }
                else { basetex = "CANNON_"+ this.att.nationPrefix3char; }
            }
            else if (weapon.WeaponType == eWeaponType.Howitzer)
            {
                basetex = "HOWITZER_"+ this.att.nationPrefix3char;
            }

            else if (weapon.WeaponType == eWeaponType.Panzerschreck)
            {
                basetex = "PSCHRECK_"+ this.att.nationPrefix3char;
            }
            else if (weapon.WeaponType == eWeaponType.Bazooka)
            {
                basetex = "BAZOOKA_" + this.att.nationPrefix3char;
            }

            else if (weapon.WeaponType == eWeaponType.Grenade)
            {
                basetex = "GRENADE_" + this.att.nationPrefix3char;
            }
            else if (weapon.WeaponType == eWeaponType.Panzerfaust)
            {
                basetex = "PNZERFAUST_" + this.att.nationPrefix3char;
            }
            else if (weapon.WeaponType == eWeaponType.SniperRifle)
            {
                basetex = "SNIPERRIFLE_" + this.att.nationPrefix3char;
            }
            else if (weapon.WeaponType == eWeaponType.RifleGrenade)
            {
                basetex = "RIFLEGREN_"+ this.att.nationPrefix3char;
            }
            else if (weapon.WeaponType == eWeaponType.Mortar)
            {
                basetex = "MORTAR_" + this.att.nationPrefix3char;
            }
            else if (weapon.WeaponType == eWeaponType.SmokeGrenade)
            {
                basetex = "SMOKEGREN_" + this.att.nationPrefix3char;
            }
            else if (weapon.WeaponType == eWeaponType.StickyBomb)
            {
                // Sticky bombs take the prefix from att, switched to its enemy prefix for
                // displayEnemyWeapon. Without att they use def with the switch reversed, and GER
                // when neither is set.
                if (this.att != null)
                {
                    if (!displayEnemyWeapon)
                    {
                        basetex = "STICKYBOMB_" + this.att.nationPrefix3char;
                    }
                    else
                    {
                        //inverti
                        basetex = "STICKYBOMB_" + this.att.nationPrefix3charEnemy;
                    }
                }
                else if (this.def != null)
                {
                    if (displayEnemyWeapon)
                    {//inverti
                        basetex = "STICKYBOMB_" + this.def.nationPrefix3char;
                    }
                    else
                    {
                        basetex = "STICKYBOMB_" + this.def.nationPrefix3charEnemy;
                    }
                }
                else
                {
                    basetex = "STICKYBOMB_GER";
                }
            }
            if (bls == eButtonLogicalStatus.Disabled)
            {
                basetex = "BW_" + basetex;
            }
        }
        texture = basetex;
        return texture;
    }

    /// <summary>
    /// Toggles the three ammo box children, sprAmmo1 to sprAmmo3, of a modifier button.
    /// </summary>
    private void Ammo_Show(GameObject btn, bool show)
    {
        string basebox = "sprAmmo";
        for (int i = 1; i <= 3; i++)
        {
            UISprite sprite = btn.transform.FindChild(basebox + i.ToString()).GetComponent<UISprite>();
            sprite.gameObject.SetActive(show);
        }
    }
    private void Ammo_Hide(GameObject btn)
    {
        this.Ammo_Show(btn, false);
    }

    /// <summary>
    /// Draws used and free ammo. Both counts are capped at 3, and boxes 1 to tot are shown, red up
    /// to used and green after. Example: tot 2, used 1 shows box 1 red, box 2 green and box 3
    /// hidden.
    /// </summary>
    private void Ammo_Manage(GameObject btn, int tot, int used)
    {
        this.Ammo_Show(btn, false);
        if (tot > 3)
        {
            tot = 3;
        }
        if (used > 3)
        {
            used = 3;
        }
        string basebox = "sprAmmo";
        for (int i = 1; i <= tot; i++)
        {
            int numboxused = i;
            UISprite sprite = btn.transform.FindChild(basebox + i.ToString()).GetComponent<UISprite>();
            if (numboxused > used)
            {
                sprite.gameObject.SetActive(true);
                sprite.color = Color.green;
            }
            else
            {
                sprite.gameObject.SetActive(true);
                sprite.color = Color.red;
            }

        }

    }
    /// <summary>
    /// Turns a modifier button into an ammo or fire-on-the-move option. Its state goes on its
    /// scriptButtonFireType, the boxes and labels are reset, the check mark hidden, and the
    /// highlight set white until ManageButtonMod checks it.
    /// </summary>
    private void assignButton_OPTION(GameObject btn, eAbilities a,  eButtonLogicalStatus bls, UISprite spriteHighlight, BonusModifier bm, RecruitmentOption ro)
    {
        string texture = string.Empty;
        scriptButtonFireType sbft = btn.GetComponent<scriptButtonFireType>();
        sbft.FireAbility = a;
        sbft.weaponIndex = 0;//doesn't matter for recruitments
        sbft.sprHighlight = spriteHighlight;
        sbft.ButtonLogicalStatus = bls;
        sbft.weaponStatus = eWeaponStatus.THIS_BUTTON_IS_AN_OPTION;
        //NASCONDI TUTTI GLI AMMO
        this.Ammo_Show(btn, false);
        //NASCONDI TUTTI I BOX
        string lblBaseName = "lblfireMod";
        for (int i = 1; i <= 3; i++)
        {
            UILabel sprLbl = btn.transform.FindChild(lblBaseName + i.ToString()).GetComponent<UILabel>();
            sprLbl.gameObject.SetActive(false);
        }

        // Ammo: the available uses equal the recruitment option's Count, with none consumed. Label
        // 1 shows the modifier's value, and labels 2 and 3 are blank. bm and ro must be non-null
        // here.
        if (a == eAbilities.ammo)
        {
            sbft.optionChecked = false;
            sbft.optionNumberAvailable = ro.Count;
            sbft.optionNumberConsumed = 0;
            sbft.optionBonusModifier = bm;

            for (int i = 1; i <= 3; i++)
            {
                UILabel sprLbl = btn.transform.FindChild(lblBaseName + i.ToString()).GetComponent<UILabel>();
                if (i == 1)
                {
                    sprLbl.text = bm.Value.ToString();
                    sprLbl.gameObject.SetActive(true);
                }
                else
                {
                    sprLbl.text = string.Empty;
                    sprLbl.gameObject.SetActive(true);
                }
            }
            this.Ammo_Manage(btn, sbft.optionNumberAvailable, sbft.optionNumberConsumed);
        }
        // Fire on the move: one use and no modifier object. All three labels show the same
        // penalty: - for 0, then -1 and -2.
        if (a == eAbilities.fireonthemove2 || a == eAbilities.fireonthemove1 || a == eAbilities.fireonthemove0)
        {
            sbft.optionChecked = false;
            sbft.optionNumberAvailable = 1;
            sbft.optionNumberConsumed = 0;
            sbft.optionBonusModifier = null;

            for (int i = 1; i <= 3; i++)
            {
                UILabel sprLbl = btn.transform.FindChild(lblBaseName + i.ToString()).GetComponent<UILabel>();
                if (a == eAbilities.fireonthemove0)
                {
                    sprLbl.text = "-";
                }
                else if (a == eAbilities.fireonthemove1)
                {
                    sprLbl.text = "-1";
                }
                else if (a == eAbilities.fireonthemove2)
                {
                    sprLbl.text = "-2";
                }
                sprLbl.gameObject.SetActive(true);
            }
        }
        if (a == eAbilities.fireonthemove2 || a == eAbilities.ammo || a == eAbilities.fireonthemove1 || a == eAbilities.fireonthemove0)
        {
            scriptSpriteAssetType sct = btn.GetComponent<scriptSpriteAssetType>();
            sct.Setup(this.att, null, null, null, a);
        }


        UISprite spr_stato = btn.transform.FindChild("sprCheck").GetComponent<UISprite>();
        spr_stato.gameObject.SetActive(false);
        // No weapon is passed; getButton_Texture returns for these option abilities before it
        // reads the weapon.
        texture = this.getButton_Texture(a, bls, null);
        UISprite uisBtn = btn.GetComponent<UISprite>();
        uisBtn.spriteName = texture;
        UIButton uiButtonToDisable = uisBtn.gameObject.GetComponent<UIButton>();
        uiButtonToDisable.normalSprite = uisBtn.spriteName;
        spriteHighlight.gameObject.SetActive(true);
        spriteHighlight.color = Color.white;

    }

    /// <summary>
    /// Binds a fire slot to att's weapon at weaponIdx, which must be a valid index, and to an
    /// ability. Weapon buttons show the three attack values (X when missing) and icon art for the
    /// weapon. Non-weapon buttons show ability art and hide the labels. The sprite name and the
    /// UIButton normal sprite are then set together.
    /// </summary>
    private void assignButton(GameObject btn, eAbilities a, int weaponIdx, eButtonLogicalStatus bls, UISprite spriteHighlight, eWeaponStatus weaponStatus)
    {
        string texture = string.Empty;
        scriptButtonFireType sbft = btn.GetComponent<scriptButtonFireType>();
        sbft.FireAbility = a;
        sbft.weaponIndex = weaponIdx;
        sbft.sprHighlight = spriteHighlight;
        sbft.ButtonLogicalStatus = bls;
        sbft.weaponStatus = weaponStatus;
        sbft.Weapon = this.att.unit.UsableWeapons[weaponIdx];
        UnitWeapon weapon = this.att.unit.UsableWeapons[weaponIdx];
        if (weaponStatus != eWeaponStatus.THIS_BUTTON_IS_NOT_A_WEAPON)
        {
            string lblBaseName = "lblfireMod";
            for (int i = 1; i <= 3; i++)
            {
                UILabel sprLbl = btn.transform.FindChild(lblBaseName + i.ToString()).GetComponent<UILabel>();
                if (weapon.AttackValues[i - 1] != null)
                {
                    sprLbl.text = weapon.AttackValues[i - 1].Value.ToString();
                    sprLbl.gameObject.SetActive(true);
                }
                else
                {
                    sprLbl.text = "X";
                    sprLbl.gameObject.SetActive(true);
                }
            }
            //update sprite actions
            scriptSpriteAssetType sct = NGUITools.AddMissingComponent<scriptSpriteAssetType>(btn);
            // AddMissingComponent adds the sprite-asset script only when the button lacks it, so
            // rebuilding does not stack copies.
            sct.Setup(this.att, sbft.Weapon, null, null, eAbilities.NONE);
        }
        else
        {
            //update sprite actions
            scriptSpriteAssetType sct = NGUITools.AddMissingComponent<scriptSpriteAssetType>(btn);
            sct.Setup(this.att, null, null, null, a);
            string lblBaseName = "lblfireMod";
            for (int i = 1; i <= 3; i++)
            {
                UILabel sprLbl = btn.transform.FindChild(lblBaseName + i.ToString()).GetComponent<UILabel>();
                sprLbl.gameObject.SetActive(false);
            }
        }


        texture = this.getButton_Texture(a, bls, weapon);

        UISprite uisBtn = btn.GetComponent<UISprite>();
        uisBtn.spriteName = texture;
        UIButton uiButtonToDisable = uisBtn.gameObject.GetComponent<UIButton>();
        uiButtonToDisable.normalSprite = uisBtn.spriteName;
    }

    //MANAGE THE BUTTONS
    //-------------------------------------------------------
    //-------------------------------------------------------
    public override void ShowAllButtons()
    {
        base.ShowAllButtons();

    }

    /// <summary>
    /// Single click handler for the window's buttons. It takes the clicked object from
    /// UIButton.current and branches on the upper-case type name of the current state, so renaming
    /// a state class changes which branch runs. Within a branch, the button is told apart by its
    /// scriptButtonFireType or by its object name.
    /// </summary>
    public override void Button_Click()
    {
        string currentStateType = this.currentState.GetType().ToString().ToUpper();
        GameObject go = UIButton.current.gameObject;

        if (currentStateType == "BASICGAMESTATEACTIVE")
        {
            scriptButtonFireType sbft = go.GetComponent<scriptButtonFireType>();
            if (sbft != null)
            {
                // Disabled slots do nothing on click.
                if (sbft.ButtonLogicalStatus == eButtonLogicalStatus.Enabled)
                {
                    if (sbft.FireAbility == eAbilities.ambush)
                    {
                        // Side abilities act at once: the action runs, the unit flips, the state
                        // reselects it, and the window is rebuilt with the stored weapon choice.
                        AmbushAction aa = new AmbushAction(this.att.unit);
                        aa.DoAction(true);
                        this.att.Flip(false, false);
                        if (this.currentState != null)
                        {
                            BasicGameStateActive currentStateBasic = (BasicGameStateActive)this.currentState;
                            if (currentStateBasic != null)
                            {
                                currentStateBasic.SelectUnit(this.att.gameObject, true);
                            }
                        }

                        this.Setup_HUMAN(this.att,this.def, this.winFireStatus, this.shootingAction, this.SelectedWeapon, this.SeletedWeaponFireAbility);
                    }
                    else if (sbft.FireAbility == eAbilities.tripod)
                    {
                        TripodAction ta = new TripodAction(this.att.unit);
                        ta.DoAction(true);
                        this.att.Flip(false, false);
                        if (this.currentState != null)
                        {
                            BasicGameStateActive currentStateBasic = (BasicGameStateActive)this.currentState;
                            if (currentStateBasic != null)
                            {
                                currentStateBasic.SelectUnit(this.att.gameObject, true);
                            }
                        }
                        this.Setup_HUMAN(this.att,this.def, this.winFireStatus, this.shootingAction, this.SelectedWeapon, this.SeletedWeaponFireAbility);
                    }
                    else if (sbft.FireAbility == eAbilities.opportunity)
                    {
                        OpportunityFireAction ta = new OpportunityFireAction(this.att.unit);
                        ta.DoAction(true);
                        this.att.Flip(false, false);
                        this.Setup_HUMAN(this.att, this.def, this.winFireStatus, this.shootingAction, this.SelectedWeapon, this.SeletedWeaponFireAbility);
                    }
                    else
                    {
                        // A weapon slot only passes its choice to the state and moves the
                        // highlight.
                        if (sbft.Weapon != null)
                        {
                            BasicGameStateActive state = (BasicGameStateActive)this.currentState;
                            state.SelectWeapon(sbft.Weapon, sbft.FireAbility);
                            this.ShowSelectedWeapon(sbft.Weapon, sbft.FireAbility);
                        }
                    }
                }
            }
            else if (go.name == "btnUNDO")
            {
                // The stored action is cleared before undoing, so any later Setup_HUMAN finds none
                // and keeps undo hidden. Units and items are then put back, the acting unit
                // reselected, and the camera moved to it under a fade.
                PlayerAction pa = Settings.GAMEWORLD.GAME_Model.lastActionForUndo;
                if (pa != null)
                {
                    this.StartCoroutine(this.startCameraFade());
                    Settings.GAMEWORLD.GAME_Model.lastActionForUndo = null;
                    pa.UndoAction(true);
                    Settings.GAMEWORLD.GAME_Scenario.RePlaceAllUnits();
                    Settings.GAMEWORLD.GAME_Scenario.RepositionItems();
                    BasicGameStateActive currentStateBasic = (BasicGameStateActive)this.currentState;
                    Unit unit = pa.Subject;
                    cGameUnit unitU = this.game_world.GAME_Scenario.GetUnitByUnitInBothArmies(unit, false);
                    currentStateBasic.SelectUnit(unitU.gameObject, true);
                    unitU.MoveCameraHere();
                }
            }

        }
        else if (currentStateType == "BASICGAMESTATEFIREBOX")
        {
            if (go.name == "btnDice")
            {
                // The ammo boxes of both modifier buttons are hidden once the dice are clicked,
                // and only a human roll is started from here.
                this.Ammo_Show(this.btnMod[0].gameObject, false);
                this.Ammo_Show(this.btnMod[1].gameObject, false);
                if (!isAI)
                {
                    this.StartCoroutine(this.RollDice(this.currentState));
                }
            }
            else if (go.name == "btn_Cancel")
            {
                BasicGameStateFireBox state = (BasicGameStateFireBox)this.currentState;
                // Cancel passes no action and false to the fire-box state.
                state.ButtonFireActionClicked(null, false);
                Utilities.soundManager.PlaySound("VARIOUS", eSoundsVARIOUS.S033466166_moogy_cancel_01.ToString(), 0, this.audioSource);
            }
            else if (go.name.StartsWith("btnMod"))
            {
                // A modifier click cycles the option and asks the fire box to redraw with the new
                // counts.
                UISprite box = go.GetComponent<UISprite>();
                this.ManageButtonMod(box);
                this.WinFireBox.SetupWindowFire();
            }
            else if (go.name.StartsWith("btnConfirmSticky") && this.stickyBombAction != null)
            {
                this.btnConfirmSticky.gameObject.SetActive(false);
                BasicGameStateFireBox state = (BasicGameStateFireBox)this.currentState;
                state.StickyBombPlaced();
                //hide for next targeting
                this.WinFireBox.Close();
            }
        }
        else if (currentStateType == "BASICGAMESTATEFIREBOXAI")
        {
            
            if (go.name == "btnDice")
            {
                this.StartCoroutine(this.RollDice(this.currentState));
            }
            else if (go.name.StartsWith("btnConfirmSticky") && this.stickyBombAction != null)
            {
                this.btnConfirmSticky.gameObject.SetActive(false);
                BasicGameStateFireBoxAI state = (BasicGameStateFireBoxAI)this.currentState;
                state.StickyBombPlaced();
                //hide for next targeting
                this.WinFireBox.Close();
            }
        }
        else if (currentStateType == "BASICGAMESTATEASSAULT")
        {
            if (go.name == "btnDice")
            {
                this.StartCoroutine(this.RollDice(this.currentState));
            }
            else if (go.name == "btn_Cancel")
            {
                BasicGameStateAssault state = (BasicGameStateAssault)this.currentState;
                state.ButtonFireActionClicked(false);
            }
        }
        else if (currentStateType == "BASICGAMESTATEASSAULTAI")
        {
            // The AI assault state listens for a button named btnRollDice rather than btnDice.
            if (go.name == "btnRollDice")
            {
                this.StartCoroutine(this.RollDice(this.currentState));
            }
        }
        else if (currentStateType == "BASICGAMESTATEFIREBOXBLAST")
        {
            if (go.name == "btnDice")
            {
                // The blast cancel is hidden once the dice are clicked.
                this.btn_CancelBlast.gameObject.SetActive(false);
                this.StartCoroutine(this.RollDice(this.currentState));
            }
            else if (go.name == "btn_CancelBlast")
            {
                // The blast cancel recentres the camera on the attacker before the state is told.
                if (this.att != null)
                {
                    this.att.MoveCameraHereImmediately();
                }
                this.btn_CancelBlast.gameObject.SetActive(false);
                BasicGameStateFireBoxBlast state = (BasicGameStateFireBoxBlast)this.currentState;
                state.ButtonFireActionClicked(false, false);
                Utilities.soundManager.PlaySound("VARIOUS", eSoundsVARIOUS.S033466166_moogy_cancel_01.ToString(), 0, this.audioSource);
                
            }
            else if (go.name.StartsWith("btnMod"))
            {
                UISprite box = go.GetComponent<UISprite>();
                this.ManageButtonMod(box);
            }
        }
        else if (currentStateType == "BASICGAMESTATEFIREBOXBLASTAI")
        {
            if (go.name == "btnDice")
            {
                this.StartCoroutine(this.RollDice(this.currentState));
            }
        }

        // During deployment, side abilities flip without actions: the unit's current side swaps
        // between front and back, the token flips, and the window is rebuilt.
        if (currentStateType == "BASICGAMESTATEDEPLOY")
        {
            scriptButtonFireType sbft = go.GetComponent<scriptButtonFireType>();
            if (sbft != null)
            {
                if (sbft.ButtonLogicalStatus == eButtonLogicalStatus.Enabled)
                {
                    if (sbft.FireAbility == eAbilities.ambush)
                    {
                        if(this.att.unit.CurrentSide == this.att.unit.FrontSide)
                        {
                            this.att.unit.CurrentSide = this.att.unit.BackSide;
                        }
                        else
                        {
                            this.att.unit.CurrentSide = this.att.unit.FrontSide;
                        }
                        this.att.Flip(true, false);
                        this.Setup_HUMAN(this.att, this.def, this.winFireStatus, this.shootingAction, this.SelectedWeapon, this.SeletedWeaponFireAbility);
                    }
                    else if (sbft.FireAbility == eAbilities.tripod)
                    {
                        if (this.att.unit.CurrentSide == this.att.unit.FrontSide)
                        {
                            this.att.unit.CurrentSide = this.att.unit.BackSide;
                        }
                        else {
                            this.att.unit.CurrentSide = this.att.unit.FrontSide;
                        }
                        this.att.Flip(true, false);
                        this.Setup_HUMAN(this.att, this.def, this.winFireStatus, this.shootingAction, this.SelectedWeapon, this.SeletedWeaponFireAbility);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Removes any CameraFade2 left on the 3D camera, waits for the frame end, then clears the
    /// overlay and fades to opaque black over 2 s.
    /// </summary>
    private IEnumerator startCameraFade()
    {
        CameraFade2 script = camera3D.GetComponent<CameraFade2>();
        if (script != null)
        {
            DestroyImmediate(script);
        }
        yield return new WaitForEndOfFrame();
        CameraFade2.SetScreenOverlayColor(new Color(0, 0, 0, 0));
        CameraFade2.StartAlphaFade(new Color(0, 0, 0, 1), true, 2f);
    }

    /// <summary>
    /// Cycles a modifier on click: the consumed count goes up by one and wraps to 0 past the
    /// available count. Example: ammo with 2 uses cycles 1, 2, 0; fire on the move with 1 use
    /// toggles 1, 0. A count above 0 shows the check mark with a punch and a green highlight.
    /// </summary>
    private void ManageButtonMod(UISprite btn)
    {
        scriptButtonFireType sbft = btn.GetComponent<scriptButtonFireType>();
        
        sbft.optionNumberConsumed++;
        if (sbft.optionNumberConsumed > sbft.optionNumberAvailable)
        {
            sbft.optionNumberConsumed = 0;
        }

        bool show = false;
        if (sbft.optionNumberConsumed > 0)
        {
            show = true;
        }

        UISprite spr_stato = btn.transform.FindChild("sprCheck").GetComponent<UISprite>();
        if (show)
        {
            spr_stato.gameObject.SetActive(true);
            spr_stato.gameObject.transform.localScale = new Vector3(1, 1, 1);
            iTween.PunchScale(spr_stato.gameObject, new Vector3(2f, 2f, 2f), 0.6f);
            sbft.sprHighlight.color = Color.green;
        }
        else
        {
            spr_stato.gameObject.SetActive(false);
            sbft.sprHighlight.color = Color.white;
        }

        string soundToPlay = string.Empty;
        string soundNoCheck = eSoundsVARIOUS.S033466166_moogy_cancel_01.ToString();
        if (sbft.FireAbility == eAbilities.ammo)
        {
            // The ammo count is written onto the bonus modifier object held by the button.
            sbft.optionBonusModifier.Count = sbft.optionNumberConsumed;
            soundToPlay = eSoundsVARIOUS.S039572052_gun_cocking_01.ToString();
            this.Ammo_Manage(btn.gameObject, sbft.optionNumberAvailable, sbft.optionNumberConsumed);

        }
        else if (sbft.FireAbility == eAbilities.fireonthemove2 || sbft.FireAbility == eAbilities.fireonthemove1 || sbft.FireAbility == eAbilities.fireonthemove0)
        {
            // Fire on the move writes its count onto the action's own modifier, so shootingAction
            // must be set.
            this.shootingAction.FireOnTheMoveModifier.Count = sbft.optionNumberConsumed;
            soundToPlay = eSoundsVARIOUS.popup_open_56.ToString();
            this.Ammo_Hide(btn.gameObject);
        }
        if (show)
        {
            Utilities.soundManager.PlaySound("VARIOUS", soundToPlay, 0, this.audioSource);
        }
        else
        {
            Utilities.soundManager.PlaySound("VARIOUS", soundNoCheck, 0, this.audioSource);
        }
        if (show)
        {
            //ex highlight - spark
            for (int i = 0; i < btn.transform.childCount; i++)
            {
                // The spark child restarts by being switched off and on again.
                GameObject ch = btn.transform.GetChild(i).gameObject;
                if (ch.name == "FX_NGUI_Psys_sparks_FAST")
                {
                    ch.gameObject.SetActive(false);
                    ch.gameObject.SetActive(true);
                    break;
                }
            }
        }
        //anyway update total faults
        this.UpdateResult_Dice(false);
    }
    /// <summary>
    /// Waits the delay, hides the dice and cancel, punches the dice button, and waits 0.25 s. It
    /// then calls ButtonFireActionClicked on the state passed in, picked by combatType and the
    /// state's type name. A state of any other type gets no call.
    /// </summary>
    private IEnumerator RollDice(FSMState currentState, float delay = 0)
    {
        yield return new WaitForSeconds(delay);
        //disable buttons
        this.EnableDice(false);
        this.btn_Cancel.gameObject.SetActive(false);
        iTween.PunchScale(this.btnDice.gameObject, new Vector3(1.4f, 1.4f, 1.4f), 0.5f);
        yield return new WaitForSeconds(0.25f);
        string stateName = null;
        // Destruction rolls go through the fire-box states with shootingAction, which
        // SetupDestruction_DICE leaves null.
        if (this.combatType == eCombatType.FIRE || this.combatType == eCombatType.DESTRUCTION)
        {
            stateName = currentState.GetType().ToString().ToUpper();
            if (stateName == "BASICGAMESTATEFIREBOX")
            {
                BasicGameStateFireBox state = (BasicGameStateFireBox)currentState;
                state.ButtonFireActionClicked(this.shootingAction, true);
            }
            else if (stateName == "BASICGAMESTATEFIREBOXAI")
            {
                BasicGameStateFireBoxAI state = (BasicGameStateFireBoxAI)currentState;
                state.ButtonFireActionClicked(this.shootingAction, true);
            }
        }
        else if (this.combatType == eCombatType.ASSAULT)
        {
            stateName = currentState.GetType().ToString().ToUpper();
            if (stateName == "BASICGAMESTATEASSAULT")
            {
                BasicGameStateAssault state = (BasicGameStateAssault)currentState;
                state.ButtonFireActionClicked(true);
            }
            else if (stateName == "BASICGAMESTATEASSAULTAI")
            {
                BasicGameStateAssaultAI state = (BasicGameStateAssaultAI)currentState;
                state.ButtonFireActionClicked(true);
            }
        }
        else if (this.combatType == eCombatType.BLAST)
        {
            stateName = currentState.GetType().ToString().ToUpper();
            if (stateName == "BASICGAMESTATEFIREBOXBLAST")
            {
                BasicGameStateFireBoxBlast state = (BasicGameStateFireBoxBlast)currentState;
                // Blast states are also told whether this roll is the scatter roll.
                state.ButtonFireActionClicked(true, this.currentBlastIsScatter);
            }
            else if (stateName == "BASICGAMESTATEFIREBOXBLASTAI")
            {
                BasicGameStateFireBoxBlastAI state = (BasicGameStateFireBoxBlastAI)currentState;
                state.ButtonFireActionClicked(true, this.currentBlastIsScatter);
            }
        }
    }

    /// <summary>
    /// Only normal, suppressive and spread fire, and only in the active state, ask the state to
    /// draw the aiming arrow for that weapon index.
    /// </summary>
    public void MirinoStartAction(eAbilities fireAbility, int weaponIdx)
    {
        if (fireAbility == eAbilities.normalfire || fireAbility == eAbilities.suppressfire || fireAbility == eAbilities.spreadfire)
        {
            FSMState currentState = this.game_world.CIM.GameStateBasic.CurrentState;
            string currentStateType = currentState.GetType().ToString().ToUpper();
            if (currentStateType == "BASICGAMESTATEACTIVE")
            {
                BasicGameStateActive state = (BasicGameStateActive)this.game_world.CIM.GameStateBasic.CurrentState;
                state.ShowFireArrow(weaponIdx, fireAbility);
            }
        }
    }

    /// <summary>
    /// Launches with att's weapon at the index; the target used is the stored def.
    /// </summary>
    public void MirinoLaunchesFire(eAbilities fireAbility, int weaponIdx, cGameUnit target)
    {
        if (fireAbility == eAbilities.normalfire || fireAbility == eAbilities.suppressfire || fireAbility == eAbilities.spreadfire)
        {
            Debug.Log("MirinoLaunchesFire WEAPON INDEX " + weaponIdx);
            UnitWeapon weapon = this.att.unit.UsableWeapons[weaponIdx];
            this.LaunchFire(this.game_world.CIM.GameStateBasic.CurrentState, fireAbility, weapon);
        }

    }

    /// <summary>
    /// Finds, among att's shooting actions, the one with this weapon, def as target and att as
    /// shooter; if several match, the last wins. Its suppressive flag is set from the ability, and
    /// an exception is thrown when none matches. The window closes before the state launches the
    /// fire.
    /// </summary>
    private void LaunchFire(FSMState currentState, eAbilities fireAbility, UnitWeapon weapon)
    {
        List<ShootingAction> shootingActions = this.att.GetShootingActions();
        ShootingAction selectedAction = null;
        bool isSuppressive = false;
        if (fireAbility == eAbilities.suppressfire)
        {
            isSuppressive = true;
        }
        foreach (ShootingAction sa in shootingActions)
        {
            if (sa.Weapon == weapon && sa.target == this.def.unit && sa.Shooter == this.att.unit)
            {
                selectedAction = sa;
                selectedAction.IsSuppressiveFire = isSuppressive;
                Debug.Log("OOOOOOOOOOOOOOOOOOOOO");
                Debug.Log("IsSupp " + isSuppressive);
            }
        }
        if (selectedAction == null)
        {
            // The message carries the weapon's IsPrimary flag and the target's description.
            throw new Exception("Weapon null"+weapon.IsPrimary+" "+this.def.unit.Descr);
        }
        else
        {
            Debug.Log(selectedAction.Shooter.Name);
            Debug.Log(selectedAction.target.Name);
            Debug.Log("ACTION min roll " + selectedAction.MinRollRequired);
            Debug.Log("WEAPON " + selectedAction.Weapon.Id + " ** " + weapon.IsPrimary);
            Debug.Log("TARGET " + selectedAction.target.Id + " " + this.def.unit.Id);
            Debug.Log("SUPPRE " + selectedAction.IsSuppressiveFire);
        }
        this.Close();

        cWinFireButtonsParameter pars = new cWinFireButtonsParameter(this.att, this.def, selectedAction, false);
        BasicGameStateActive state = (BasicGameStateActive)currentState;
        state.LaunchFire(pars);
    }

    //CR: COMBAT RESULT
    public void CombatResult_ShowDamageTarget(cGameUnit target)
    {
        //show infantry or tank
        this.sprArrow_CR.gameObject.SetActive(true);
        // Shows the target's picture on the result panel: infantry uses the infantry frame,
        // everything else the tank frame. The picture is the main texture of the unit's renderer
        // material, the name is coloured by nation, and a turret texture is overlaid when the unit
        // has one.
        this.Background_CR.gameObject.SetActive(true);

        if (target.unit.UnitType == UnitType.INFANTRY)
        {
            this.TextureUnit_INF.transform.FindChild("lblUnitName").GetComponent<UILabel>().text = target.unit.Descr;
            this.TextureUnit_INF.transform.FindChild("lblUnitName").GetComponent<UILabel>().color = target.GetNationColor();
            this.TextureUnit_INF.mainTexture = target.gameObject.renderer.material.mainTexture;
            this.TextureUnit_INF.gameObject.SetActive(true);
            this.TextureUnit_TANK.gameObject.SetActive(false);
        }
        else
        {
            this.TextureUnit_TANK.transform.FindChild("lblUnitName").GetComponent<UILabel>().text = target.unit.Descr;
            this.TextureUnit_TANK.transform.FindChild("lblUnitName").GetComponent<UILabel>().color = target.GetNationColor();
            this.TextureUnit_TANK.mainTexture = target.gameObject.renderer.material.mainTexture;
            if (target.Tank_Turret != null)
            {
                this.TextureUnit_TANK.transform.FindChild("TEX_TURRET").GetComponent<UITexture>().gameObject.SetActive(true);
                this.TextureUnit_TANK.transform.FindChild("TEX_TURRET").GetComponent<UITexture>().mainTexture = (Texture)target.Tank_Turret.GetComponent<SpriteRenderer>().sprite.texture;
            }
            else
            {
                this.TextureUnit_TANK.transform.FindChild("TEX_TURRET").GetComponent<UITexture>().gameObject.SetActive(false);
            }
            this.TextureUnit_TANK.gameObject.SetActive(true);
            this.TextureUnit_INF.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Lights each of the five tank overlays whose DamageMarkers entry is 1; with no markers, all
    /// are off.
    /// </summary>
    public void CombatResult_UpdateTankShapes(cGameUnit target)
    {
        if(target.unit.DamageMarkers!=null){
            for (int i = 0; i < 5; i++)
            {
                if (target.unit.DamageMarkers[i] == 1)
                {
                    this.sprTankShape[i].gameObject.SetActive(true);
                }
                else {
                    this.sprTankShape[i].gameObject.SetActive(false);
                }
            }
        }
        else
        {
            for (int i = 0; i < 5; i++)
            {                
                this.sprTankShape[i].gameObject.SetActive(false);                
            }
        }
    }

    //DM: DAMAGE MARKER
    public void CombatResult_ShowDamageMarkers(bool show, cGameUnit target)
    {
        // Slides the damage-marker panel in or out. Showing hides the ability badges, prints the
        // hit text, punches the damage icon, hides the die face and lights the existing markers of
        // target, which must be set. Hiding reverses the slide and clears text, dice, die face and
        // overlays.
        if (show)
        {
            this.ShowPanel(true, this.Panel_DamageMarkers);
            //nasconde i damage abilities overlay
            for (int i = 0; i < this.sprDamageAbilities.Length; i++)
            {
                this.sprDamageAbilities[i].gameObject.SetActive(false);
            }
            TweenPosition tw = this.Panel_DamageMarkers.GetComponent<TweenPosition>();
            // The tweener is enabled again before rewinding, since NGUI tweeners switch themselves
            // off when they finish.
            tw.enabled = true;
            tw.ResetToBeginning();
            tw.PlayForward();

            
            string resultText = "Tank has been [FF0000]HIT![-]\\nAutomatic roll of the die to apply damage";
            this.lblResult_CR.text = resultText.Replace("\\n", "\n");
            this.lblResult_CR.gameObject.SetActive(true);
            this.sprDamageDM.gameObject.SetActive(true);
            this.sprDamageDM.spriteName = "Hearthstone_128";
            iTween.PunchScale(this.sprDamageDM.gameObject, new Vector3(2f, 2f, 2f), 1f);

            this.sprResult.gameObject.SetActive(false);

            this.lblResult.text = "Roll for Damage";
            this.lblResult.gameObject.SetActive(true);
            CombatResult_UpdateTankShapes(target);

        }
        else
        {

            TweenPosition tw = this.Panel_DamageMarkers.GetComponent<TweenPosition>();
            tw.enabled = true;
            tw.ResetToBeginning();
            tw.PlayReverse();
            this.lblResult_CR.text = string.Empty;
            this.lblResult_CR.gameObject.SetActive(false);            
            this.sprDamageDM.gameObject.SetActive(false);
            this.EnableDice(false);
            this.sprResult.gameObject.SetActive(false);
            this.lblResult.gameObject.SetActive(false);
            //resetta illuminatori sprTankShape
            for (int i = 0; i < 5; i++)
            {
                this.sprTankShape[i].gameObject.SetActive(false);
            }
        }

    }

    /// <summary>
    /// Slides the sniper panel in with its background and result buttons, or reverses the slide and
    /// hides them.
    /// </summary>
    public void CombatResult_ShowSniperResult(bool show)
    {
        if (show)
        {
            this.ShowPanel(true, this.Panel_Sniper);
            TweenPosition tw = this.Panel_Sniper.GetComponent<TweenPosition>();
            tw.enabled = true;
            tw.ResetToBeginning();
            tw.PlayForward();

            //sfondo white
            this.sprSfondoSN.gameObject.SetActive(true);
            //risultati
            foreach (UISprite uis in this.btnSN)
            {
                uis.gameObject.SetActive(true);
            }
        }
        else
        {

            TweenPosition tw = this.Panel_Sniper.GetComponent<TweenPosition>();
            tw.enabled = true;
            tw.ResetToBeginning();
            tw.PlayReverse();
            this.sprSfondoSN.gameObject.SetActive(false);
            //risultati
            foreach (UISprite uis in this.btnSN)
            {
                uis.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Lights one marker overlay with a punch; idx follows the DamageMarkers order.
    /// </summary>
    public void TankShapeShow(int idx)
    {
        this.sprTankShape[idx].gameObject.SetActive(true);
        iTween.PunchScale(this.sprTankShape[idx].gameObject, new Vector3(3f, 3f, 3f), 1.5f);
    }

    public void TerrifyingAbilityShow(cGameUnit att, cGameUnit def)
    {
        this.StartCoroutine(this.routine_ShowTerrifyingAbility(att, def));
    }
    /// <summary>
    /// The waits run one after the other: with both sides terrifying, the attacker badge appears
    /// after 1 s and the defender badge after 2 s.
    /// </summary>
    private IEnumerator routine_ShowTerrifyingAbility(cGameUnit att, cGameUnit def)
    {
        if (att.unit.CurrentSide.Terrifying)
        {
            yield return new WaitForSeconds(1f);
            this.sprAbility[1].gameObject.SetActive(true);
            iTween.PunchScale(this.sprAbility[1].gameObject, new Vector3(2f, 1f, 1f), 1f);
        }
        if (def.unit.CurrentSide.Terrifying)
        {
            yield return new WaitForSeconds(1f);
            this.sprAbility[0].gameObject.SetActive(true);
            iTween.PunchScale(this.sprAbility[0].gameObject, new Vector3(2f, 1f, 1f), 1f);
        }
    }

    public void TankDamageAbilityShow(eAbilities a)
    {
        this.StartCoroutine(this.routine_ShowTankDamageAbility(a));
    }
    /// <summary>
    /// Only perforante and positivewaves have a badge; other abilities show nothing.
    /// </summary>
    private IEnumerator routine_ShowTankDamageAbility(eAbilities a)
    {
        UISprite spr = null;
        if (a == eAbilities.perforante) {
            spr = this.sprDamageAbilities[0];
        } else if (a == eAbilities.positivewaves) {
            spr = this.sprDamageAbilities[1];
        }
        if (spr != null)
        {
            yield return new WaitForSeconds(1f);
            spr.gameObject.SetActive(true);
            iTween.PunchScale(spr.gameObject, new Vector3(2f, 1f, 1f), 1f);
        }
    }

    public void CombatResult_ShowDamageMarkers_PartII()
    {
        //nasconde la bocca che parla
        this.sprDamageDM.gameObject.SetActive(false);
    }

    //DESTRUCTION
    public void DestructionResult_ShowDamageTarget(cGameUnit targetWreck, cGameBuilding targetBuilding)
    {
        //show infantry or tank
        this.sprArrow_CR.gameObject.SetActive(true);
        // Shows the destruction target. A building uses the infantry frame, a white Building label
        // and a texture loaded by the building's name. Otherwise targetWreck must be set, and it
        // is shown in the tank frame with its turret hidden.
        this.Background_CR.gameObject.SetActive(true);

        if (targetBuilding != null)
        {
            this.TextureUnit_INF.transform.FindChild("lblUnitName").GetComponent<UILabel>().text = "Building";
            this.TextureUnit_INF.transform.FindChild("lblUnitName").GetComponent<UILabel>().color = Color.white;
            this.TextureUnit_INF.mainTexture = (Texture2D)Resources.Load("GAME_TEXTURES/BUILDINGS/" + targetBuilding.building.Name);
            this.TextureUnit_INF.gameObject.SetActive(true);
            this.TextureUnit_TANK.gameObject.SetActive(false);
        }
        else
        {
            this.TextureUnit_TANK.transform.FindChild("lblUnitName").GetComponent<UILabel>().text = targetWreck.unit.Descr;
            this.TextureUnit_TANK.transform.FindChild("lblUnitName").GetComponent<UILabel>().color = targetWreck.GetNationColor();
            this.TextureUnit_TANK.mainTexture = targetWreck.gameObject.renderer.material.mainTexture;
            this.TextureUnit_TANK.transform.FindChild("TEX_TURRET").gameObject.SetActive(false);
            this.TextureUnit_TANK.gameObject.SetActive(true);
            this.TextureUnit_INF.gameObject.SetActive(false);
        }
    }

    //RESULT
    public void CombatResult_ShowResult(cGameUnit target, eCombatResult result, DamageMarker? damageMarker)
    {
        // Draws the outcome icon, outline and text. Kill and fail keep a 50-pixel icon with a
        // black or white outline; other results use 70 pixels and no outline. Every result but
        // FAIL plays the hit effect. Example: DAMAGEMARKERS with marker TRACK shows
        // DAMAGE_MARKER_TRACK and the track text.
        this.Container_CR.gameObject.SetActive(true);
        UISprite outDamage = this.Container_CR.transform.FindChild("sprDamage").GetComponent<UISprite>();
        UISprite out2 = this.Container_CR.transform.FindChild("sprDamageHigh").GetComponent<UISprite>();
        outDamage.gameObject.SetActive(true);
        outDamage.width = 50;
        outDamage.height = 50;
        out2.gameObject.SetActive(true);
        if (result == eCombatResult.DAMAGE)
        {
            outDamage.spriteName = "DAMAGE_REDUCED";
        }
        else if (result == eCombatResult.KILL)
        {
            outDamage.spriteName = "DAMAGE_HIT";
        }
        else if (result == eCombatResult.FAIL)
        {
            // A miss on a known target uses the target's own damage sprite name.
            if (target != null)
            {
                outDamage.spriteName = target.sprDamageName;
            }
            else
            {
                outDamage.spriteName = "DAMAGE_MISS";
            }
        }

        else if (result == eCombatResult.DAMAGEMARKERS)
        {
            string spriteId = "DAMAGE_MARKER_" + damageMarker.Value.ToString();
            outDamage.spriteName = spriteId;
        }
        else if (result == eCombatResult.SUPPRESSIONMARKERS)
        {
            outDamage.spriteName = "DAMAGE_SUPPRESSED";
        }

        if (result == eCombatResult.KILL)
        {
            out2.spriteName = "Highlight - Shadowed";
            out2.color = Color.black;
        }
        else if (result == eCombatResult.FAIL)
        {
            out2.spriteName = "Highlight - Thin";
            out2.color = Color.white;
        }
        else {
            outDamage.width = 70;
            outDamage.height = 70;
            
            out2.spriteName = "Highlight - Thin";
            out2.color = Color.red;
            out2.gameObject.SetActive(false);
            
        }
        if (result != eCombatResult.FAIL)
        {
            this.hitimpact_flesh_NGUI_CR.gameObject.SetActive(true);
        }

        if (result == eCombatResult.DAMAGE)
        {
            this.lblResult_CR.text = "Target unit [FF2200]hit[-]! \\nreduced to weaker side";
        }
        else if (result == eCombatResult.KILL)
        {
            this.lblResult_CR.text = "Target unit [FF2200]eliminated[-]!";
        }
        else if (result == eCombatResult.FAIL)  
        {
            this.lblResult_CR.text = "[BBBBBB]No hit![-]";
        }
        else if (result == eCombatResult.DAMAGEMARKERS)
        {
            int tankDamage = (int)damageMarker;
            if (tankDamage == (int)DamageMarker.CREW)
            {
                this.lblResult_CR.text = LabelTranslator.Translate("DAMAGE_MARKER_CREW", null, null, null);
            }
            else if (tankDamage == (int)DamageMarker.TRACK)
            {
                this.lblResult_CR.text = LabelTranslator.Translate("DAMAGE_MARKER_TRACK", null, null, null);
            }
            else if (tankDamage == (int)DamageMarker.HULL)
            {
                this.lblResult_CR.text = LabelTranslator.Translate("DAMAGE_MARKER_HULL", null, null, null);
            }
            else if (tankDamage == (int)DamageMarker.PRIMARY_WEAPON)
            {
                this.lblResult_CR.text = LabelTranslator.Translate("DAMAGE_MARKER_PW", null, null, null);
            }
            else if (tankDamage == (int)DamageMarker.DESTRUCTION)
            {
                this.lblResult_CR.text = LabelTranslator.Translate("DAMAGE_MARKER_DESTROY", null, null, null);
            }
        }
        else if (result == eCombatResult.SUPPRESSIONMARKERS)
        {
            //SUPPRESS MARKER
            this.lblResult_CR.text = LabelTranslator.Translate("UNIT_SUPPRESSED", null, null, null);
        }

        // For results other than suppression, damage markers and kill, the suppression line is
        // appended when the action suppressed the target; shootingAction must be set here.
        if (result != eCombatResult.SUPPRESSIONMARKERS && result != eCombatResult.DAMAGEMARKERS && result != eCombatResult.KILL)
        {
            if (this.shootingAction.Consequence_TargetSuppressedCount > 0)
            {
                this.lblResult_CR.text += LabelTranslator.Translate("UNIT_SUPPRESSED2", null, null, null);
            }
        }

        // Literal backslash-n sequences become real newlines before the label is shown.
        this.lblResult_CR.text = this.lblResult_CR.text.Replace("\\n", "\n");
        this.lblResult_CR.gameObject.SetActive(true);
    }

    //RESULT
    public void CombatResult_ShowResult_Destruction(eCombatResult result, int damage, cGameUnit target)
    {
        // Destruction variant. Damage shows DESTRUCT_ plus the damage (3 gives DESTRUCT_3) with a
        // red outline. A kill shows the target's damage sprite, or the miss icon with no target,
        // also in red. Anything else shows the miss icon with a white outline. The hit effect
        // plays for every result but FAIL.
        this.Container_CR.gameObject.SetActive(true);
        UISprite outDamage = this.Container_CR.transform.FindChild("sprDamage").GetComponent<UISprite>();
        UISprite out2 = this.Container_CR.transform.FindChild("sprDamageHigh").GetComponent<UISprite>();
        outDamage.gameObject.SetActive(true);
        out2.gameObject.SetActive(true);
        if (result == eCombatResult.DESTRUCTION_DAMAGE)
        {
            string num = "DESTRUCT_" + damage.ToString();
            outDamage.spriteName = num;
        }
        else if (result == eCombatResult.DESTRUCTION_KILL)
        {
            if (target != null)
            {
                outDamage.spriteName = target.sprDamageName;
            }
            else
            {
                outDamage.spriteName = "DAMAGE_MISS";
            }
        }
        else
        {
            outDamage.spriteName = "DAMAGE_MISS";
        }

        if (result == eCombatResult.DESTRUCTION_DAMAGE)
        {
            out2.spriteName = "Flat";
            out2.color = Color.red;
        }
        else if (result == eCombatResult.DESTRUCTION_KILL)
        {
            out2.spriteName = "Flat";
            out2.color = Color.red;
        }
        else
        {
            out2.spriteName = "Flat";
            out2.color = Color.white;
        }

        if (result != eCombatResult.FAIL)
        {
            this.hitimpact_flesh_NGUI_CR.gameObject.SetActive(true);
        }

        if (result == eCombatResult.DESTRUCTION_DAMAGE)
        {
            string message = "TARGET_HIT";
            // The damage number is passed as the message's first argument.
            message = LabelTranslator.Translate(message, damage.ToString(), null, null);
            this.lblResult_CR.text = message;
        }
        else if (result == eCombatResult.DESTRUCTION_KILL)
        {
            this.lblResult_CR.text = LabelTranslator.Translate("TARGET_MSG_DESTROYED", null, null, null);
        }
        else
        {
            this.lblResult_CR.text = LabelTranslator.Translate("TARGET_MSG_NOHIT", null, null, null);
        }
        this.lblResult_CR.text = this.lblResult_CR.text.Replace("\\n", "\n");
        this.lblResult_CR.gameObject.SetActive(true);
    }

    public void CombatResult_HideAll()
    {
        this.ShowPanel(false, this.Panel_CombatResult);
    }

    /// <summary>
    /// Shows the AI's blast shot: the window comes up for the attacker, its weapon goes on the bar,
    /// the chosen area's targets are listed without dice, and the blast areas are highlighted for
    /// the action.
    /// </summary>
    public void ManageBlastFireAI(AreaShootingAction asa, BlastArea blastareatouse, cGameUnit attacker)
    {
        this.BringUpWindow(attacker.unit.PlayerSide);
        this.att = attacker;
        this.ShowFireRuntimeButton(asa.Weapon, false);

        this.ShowBlastInfo(blastareatouse, false);

        //controlla le blastarea
        Settings.GAMEWORLD.CIM.EffectsManager.Highlight_BlastAreas(asa);
    }

    //MANAGE BLAST FIRE
    public void ShowBlastInfo(BlastArea blastarea, bool isAI = false)
    {
        // Lists a blast area's targets. The thumbnails are cleared first; then each shooting
        // action fills the next one in order with the target picture, the name in nation colour
        // and the die face for its required roll. There must be no more targets than thumbnails.
        this.HideBlastInfo();
        int idx = 0;
        foreach (ShootingAction sa in blastarea.ShootingActions)
        {
            Unit unit = sa.target;
            cGameUnit target = this.game_world.GAME_Scenario.GetUnitByUnitInBothArmies(unit, false);

            //GERARCHIA DELLA TEXTURE NELLA GRID UI
            //sfondo
            //blast_inf_xx
            //  text
            //  sprOdds
            this.TextureUnit[idx].mainTexture = target.transform.renderer.material.mainTexture;
            this.TextureUnit[idx].gameObject.SetActive(true);
            string textureDieName = this.GetDieResultSpriteName(sa.MinRollRequired, this.att,false);
            this.TextureUnit[idx].transform.FindChild("Label").GetComponent<UILabel>().text = unit.Descr;
            this.TextureUnit[idx].transform.FindChild("Label").GetComponent<UILabel>().color = target.GetNationColor();
            this.TextureUnit[idx].transform.FindChild("Label").gameObject.SetActive(true);
            this.TextureUnit[idx].transform.FindChild("sprOdds").GetComponent<UISprite>().spriteName = textureDieName;
            this.TextureUnit[idx].gameObject.SetActive(true);
            this.TextureUnit[idx].transform.FindChild("texHigh").gameObject.SetActive(true);


            // The action is stored on the thumbnail so the Blast_ methods can find it again by
            // comparing its target.
            this.TextureUnit[idx].transform.GetComponent<scriptBlastShootInfo>().shoot = sa;
            idx++;
        }

        this.Background_Blast.gameObject.SetActive(true);
        this.lblResult.text = blastarea.ShootingActions.Count.ToString() + " " + LabelTranslator.Translate("Targets", null, null, null);
        this.lblResult.gameObject.SetActive(true);
        this.sprArrow.gameObject.SetActive(true);
        // An empty area shows a count of 0 and a no-targets message.
        if (blastarea.ShootingActions.Count < 1)
        {
            this.lblMessage_Blast.gameObject.SetActive(true);
            this.lblMessage_Blast.text = "No targets in this blast area.";
        }
        else
        {
            this.lblMessage_Blast.gameObject.SetActive(false);
        }
        this.HelmetMoveAway(true);
        // The dice are shown for the player and hidden again for the AI.
        this.btnDice.gameObject.SetActive(true); this.ManageDiceLabel(true);
        if (isAI)
        {
            this.btnDice.gameObject.SetActive(false); this.ManageDiceLabel(false);
        }

        this.Background.gameObject.SetActive(true);
    }

    /// <summary>
    /// Resets every thumbnail, including its stored action and result icons. It then hides the
    /// blast background, count and arrow, brings the helmet back, and hides the dice and the main
    /// background.
    /// </summary>
    public void HideBlastInfo()
    {
        for (int i = 0; i < this.TextureUnit.Length; i++)
        {
            this.TextureUnit[i].gameObject.SetActive(false);
            UILabel lbl = this.TextureUnit[i].transform.FindChild("Label").GetComponent<UILabel>();
            lbl.gameObject.SetActive(false);
            //texture
            this.TextureUnit[i].gameObject.SetActive(false);
            this.TextureUnit[i].transform.FindChild("texHigh").gameObject.SetActive(false);

            this.TextureUnit[i].transform.GetComponent<scriptBlastShootInfo>().shoot = null;

            this.TextureUnit[i].transform.FindChild("sprDamage").gameObject.SetActive(false);
            this.TextureUnit[i].transform.FindChild("sprDamageHigh").gameObject.SetActive(false);
            this.TextureUnit[i].transform.FindChild("hitimpact_flesh_NGUI").gameObject.SetActive(false);
        }
        this.Background_Blast.gameObject.SetActive(false);
        this.lblResult.gameObject.SetActive(false);
        this.sprArrow.gameObject.SetActive(false);
        this.HelmetMoveAway(false);
        this.btnDice.gameObject.SetActive(false); this.ManageDiceLabel(false);
        this.Background.gameObject.SetActive(false);
    }

    /// <summary>
    /// For each target of the actual blast area, finds the thumbnail holding that target and draws
    /// its result, which the effects manager computes from the action. A miss shows the target's
    /// damage sprite, markers show DAMAGE_MARKER_ plus the marker, and any result but FAIL plays
    /// the thumbnail's hit effect.
    /// </summary>
    public void Blast_ShowDamageAllTargets(AreaShootingAction asa)
    {
        cGameUnit target = null;
        foreach (ShootingAction sa in asa.ActualBlastArea.ShootingActions)
        {

            target = Settings.GAMEWORLD.GAME_Scenario.GetUnitByUnitInBothArmies(sa.target, false);
            for (int i = 0; i < this.TextureUnit.Length; i++)
            {
                UITexture texture = this.TextureUnit[i];
                scriptBlastShootInfo sbsi = texture.GetComponent<scriptBlastShootInfo>();
                if (sbsi.shoot != null && sbsi.target == target.unit)
                {
                    UISprite outDamage = texture.transform.FindChild("sprDamage").GetComponent<UISprite>();
                    UISprite out2 = texture.transform.FindChild("sprDamage").GetComponent<UISprite>();
                    outDamage.gameObject.SetActive(true);
                    out2.gameObject.SetActive(true);
                    eCombatResult result = Settings.GAMEWORLD.CIM.EffectsManager.EffectsFire.CheckCombatResult(sa);
                    if (result == eCombatResult.DAMAGE)
                    {
                        outDamage.spriteName = "DAMAGE_REDUCED";
                    }
                    else if (result == eCombatResult.KILL)
                    {
                        outDamage.spriteName = "DAMAGE_HIT";
                    }
                    else if (result == eCombatResult.FAIL)
                    {
                        if (target != null)
                        {
                            outDamage.spriteName = target.sprDamageName;
                        }
                        else
                        {
                            outDamage.spriteName = "DAMAGE_MISS";
                        }
                    }
                    else if (result == eCombatResult.DAMAGEMARKERS)
                    {
                        string spriteId = "DAMAGE_MARKER_" + sa.Consequence_DamageMarker.Value.ToString();
                        outDamage.spriteName = spriteId;
                    }

                    if (result != eCombatResult.FAIL)
                    {
                        GameObject hit_effect = texture.transform.FindChild("hitimpact_flesh_NGUI").gameObject;
                        hit_effect.SetActive(true);
                    }
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Same drawing for one target with the result supplied; the first thumbnail holding that
    /// target is used.
    /// </summary>
    public void Blast_ShowDamageCurrentTarget(cGameUnit target, ShootingAction sa, eCombatResult result)
    {
        for (int i = 0; i < this.TextureUnit.Length; i++)
        {
            UITexture texture = this.TextureUnit[i];
            scriptBlastShootInfo sbsi = texture.GetComponent<scriptBlastShootInfo>();
            if (sbsi.shoot != null && sbsi.target == target.unit)
            {
                UISprite outDamage = texture.transform.FindChild("sprDamage").GetComponent<UISprite>();
                UISprite out2 = texture.transform.FindChild("sprDamage").GetComponent<UISprite>();
                outDamage.gameObject.SetActive(true);
                out2.gameObject.SetActive(true);
                if (result == eCombatResult.DAMAGE)
                {
                    outDamage.spriteName = "DAMAGE_REDUCED";
                }
                else if (result == eCombatResult.KILL)
                {
                    outDamage.spriteName = "DAMAGE_HIT";
                }
                else if (result == eCombatResult.FAIL)
                {
                    if (target != null)
                    {
                        outDamage.spriteName = target.sprDamageName;
                    }
                    else
                    {
                        outDamage.spriteName = "DAMAGE_MISS";
                    }
                }
                else if (result == eCombatResult.DAMAGEMARKERS)
                {
                    string spriteId = "DAMAGE_MARKER_" + sa.Consequence_DamageMarker.Value.ToString();
                    outDamage.spriteName = spriteId;
                }

                if (result != eCombatResult.FAIL)
                {
                    GameObject hit_effect = texture.transform.FindChild("hitimpact_flesh_NGUI").gameObject;
                    hit_effect.SetActive(true);
                }
                break;
            }
        }
    }

    /// <summary>
    /// Colours every thumbnail highlight black, and the one holding target red.
    /// </summary>
    public void Blast_HighlightCurrentTarget(cGameUnit target, int _currentShootIndex)
    {
        if (this.currentButtonIndex > 0)
        {
            this.btn_CancelBlast.gameObject.SetActive(false);
        }
        for (int i = 0; i < this.TextureUnit.Length; i++)
        {
            UITexture texture = this.TextureUnit[i];
            UISprite sprOnTop = texture.transform.FindChild("texHigh").GetComponent<UISprite>();
            sprOnTop.color = Color.black;
            scriptBlastShootInfo sbsi = texture.GetComponent<scriptBlastShootInfo>();
            if (sbsi.shoot != null && sbsi.target == target.unit)
            {
                sprOnTop.color = Color.red;
            }
        }
    }

    /// <summary>
    /// Prepares a blast roll, either the scatter roll or the hit roll. For the player, the blast
    /// cancel shows for the scatter roll of a scattering weapon and for any weapon that does not
    /// scatter, and is hidden for the hit roll after scatter. The AI gets no cancel or dice.
    /// </summary>
    public void SetupFireBlast_DICE(cGameUnit _attacker, AreaShootingAction shoot, int _currentShootIdx, bool scatter, bool _isAI)
    {
        this.btnUndo.gameObject.SetActive(false);
        this.isAI = _isAI;
        this.combatType = eCombatType.BLAST;

        this.att = _attacker;
        this.def = null;
        this.areaShootingAction = shoot;
        this.btn_Cancel.gameObject.SetActive(true);
        this.lblFireMessage[0].gameObject.SetActive(false);
        this.lblFireMessage[1].gameObject.SetActive(false);
        this.HelmetMoveAway(true);
        this.EnableDice(true);
        this.sprResult.gameObject.SetActive(false);
        this.sfondo.gameObject.SetActive(true);
        this.currentBlastIsScatter = scatter;
        this.sprDiceScatter.gameObject.SetActive(scatter);
        if (!this.isAI)
        {
            if (shoot.DoesScatter && scatter)
            {
                this.btn_CancelBlast.gameObject.SetActive(true);
            }
            else if (shoot.DoesScatter && !scatter)
            {
                this.btn_CancelBlast.gameObject.SetActive(false);
            }
            else
            {
                this.btn_CancelBlast.gameObject.SetActive(true);
            }
        }
        else
        {
            this.btn_CancelBlast.gameObject.SetActive(false);
            this.EnableDice(false);
        }
        if (scatter)
        {
            this.lblResult.text = "Roll for Scatter";
        }
        else
        {
            // The hit-roll text is asked for with the number of shooting actions in the actual
            // blast area, one die per target.
            this.lblResult.text = LabelTranslator.Translate("Roll {0} dice", this.areaShootingAction.ActualBlastArea.ShootingActions.Count.ToString(), null, null);
        }
        Utilities.soundManager.PlaySound("BASIC", eSoundsBASIC.slide_09.ToString(), 0, this.audioSource);

        if (isAI)
        {
            // The AI's blast roll waits 3 s, longer than the 1 s used by the other AI setups.
            this.StartCoroutine(this.RollDice(this.currentState, 3f));
        }
    }

    /// <summary>
    /// With show, the help label is shown and its fade replayed; otherwise it is hidden.
    /// </summary>
    private void ManageDiceLabel(bool show)
    {
        if (show)
        {
            bool showLabel = false;
            //TO MAKE THIS APPEAR ALWAYS
            showLabel = true;
            this.lblDiceHelp.gameObject.SetActive(showLabel);
            if (showLabel)
            {
                TweenAlpha twa = this.lblDiceHelp.gameObject.GetComponent<TweenAlpha>();
                twa.ResetToBeginning();
                twa.PlayForward();
            }
        }
        else
        {
            this.lblDiceHelp.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Hides the buttons and plays the panel's slide tween in reverse.
    /// </summary>
    public void Close()
    {
        this.HideAllButtons();

        TweenPosition tw = this.Panel.GetComponent<TweenPosition>();
        tw.PlayReverse();
    }
    /// <summary>
    /// Returns the same text as the static Name.
    /// </summary>
    public override string GetType()
    {
        return "vWinFireButtons";
    }

    private void SetupButtonsPosition()
    {
        Vector3 unitScreenPosition = camera3D.WorldToScreenPoint(this.def.transform.position);
        Vector3 unitUIposition = camera2D.ScreenToWorldPoint(unitScreenPosition);
        unitUIposition.z = 0;
        this.pivot.transform.position = unitUIposition;
    }

}
