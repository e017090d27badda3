/*
 * Drives a game overlay of short-lived NGUI messages: assault hints placed over the 3D map,
 * fire-target status lines, tooltips, enemy-action captions, opportunity-fire banners, event and
 * objective popups, a timed message box and a roster of active units. Start caches every child
 * widget by name under the window's panel and its four sub-panels, plus the cameras tagged
 * CAMERA2D and MainCamera and the game state, so every other method assumes Start has already run.
 * Timed displays run as coroutines that show a widget, wait, then hide it, and two bool flags stop
 * the message box and the enemy-action animation from running twice at once. Continue,
 * Button_Click and ContinueWithoutMessage return control to the game's state machine by matching
 * the upper-cased type name of its current state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class vWinMessages : vNguiWindow
{
    public static string Name = "vWinMessages";
    /// <summary>
    /// Three result labels used by DisplayResultMessages_ASSAULT: index 0 is the headline when the
    /// assault had an effect, index 2 the headline when it did not, and index 1 the follow-up line
    /// shown two seconds later.
    /// </summary>
    private UILabel[] lblMessage;
    /// <summary>
    /// Label positioned on screen above the defender square during assault targeting; selSquare
    /// remembers which square it currently describes.
    /// </summary>
    private UILabel lbl3DMessage;
    private Camera camera2D;
    private Camera camera3D;

    private UIWidget textureInfo;
    private UISprite spriteInfo;
    private UILabel labelInfo;

    /// <summary>
    /// Shared by the fire-status, blast-hint, target-result and click-to-continue methods, so each
    /// call overwrites the text and colour left by the previous one.
    /// </summary>
    private UILabel lblMessageFireTarget;

    /// <summary>
    /// Scratch vector reused for the world-to-screen conversion in Display3DMessage_Assault.
    /// </summary>
    private Vector3 temp1 = Vector3.zero;
    private Vector3 temp2 = Vector3.zero;

    /// <summary>
    /// Two spotting-event labels, always shown and hidden together.
    /// </summary>
    private UILabel[] lblMessageSpot;

    private UIPanel Panel_Events;
        private UISprite sprShadowEvent;
        private UITexture texMainEvent;
        private UILabel lblTitleEvent;
        private UILabel lblBodyEvent;
        private UISprite texTargetEvent;
        private UISprite btn_OK_EVENT;
        private UILabel lblList;

    private UIPanel Panel_Mission;
        private UITexture texMainMission;
        private UITexture texLeaderMission;
        private UILabel lblTitleMission;
        private UILabel lblTypeMission;
        private UILabel lblBodyMission;
        private UISprite[] texStarMission;
        private UILabel lblMsgEnemyAction1;
        /// <summary>
        /// True while routineAnimateEnemyActionMsg runs; DisplayEnemyActionMsg still updates the
        /// text and anchor but does not start a second animation.
        /// </summary>
        private bool semaforoLblMessageEnemy;
        private UISprite sprReward;
        private UISprite sprStar;
        private UILabel lblConsequence;

        private UISprite texCheckMission;

    private UIPanel Panel_MessageBox;
        private UISprite sprMBBack;
        private UISprite sprMBBack2;
        private UILabel lblMBMessage;
        private UILabel lblMBMessage2;
        private UISprite sprMBIcon;
        private UIWidget ContainerMB;
        /// <summary>
        /// True for the two seconds a message box is visible; DisplayMessageBox ignores calls while
        /// it is set.
        /// </summary>
        private bool MessageBoxOpen = false;

    private UILabel lblMsgOpportunityFireFriend;
    private UILabel lblMsgOpportunityFireEnemy;

    private UIWidget Container_Autonomous;
    private UIWidget wdgStart;
    private UIWidget wdgEnd;

    private UIPanel Panel_ActiveUnits;
    /// <summary>
    /// Six roster slots filled by ShowActiveUnits; living units beyond the sixth are not shown.
    /// </summary>
    private UIWidget[] containerActiveUnit;
    private UISprite sprActiveUnitsTitle;


    private cGameUnit selUnit = null;
    private MapSquare selSquare = null;
    /// <summary>
    /// Last tooltip data displayed, compared by ENUMCODE so hovering the same item does not refill
    /// the tooltip; HideTooltip resets it to null.
    /// </summary>
    private SpriteInfoTypeData data = null;

    /// <summary>
    /// Game state captured once in Start and used for OwnSide comparisons.
    /// </summary>
    private GameState gs;

	// Use this for initialization
	void Start ()
	{
        // Panel must be assigned first because the four sub-panel lookups below search under its
        // transform.
        Panel = transform.GetComponent<UIPanel>();

        // Transform.FindChild returns null when no child has that name, so a renamed prefab object
        // surfaces here as a NullReferenceException on GetComponent.
        Panel_Events = Panel.transform.FindChild("Panel_Event").GetComponent<UIPanel>();
        Panel_Mission = Panel.transform.FindChild("Panel_Mission").GetComponent<UIPanel>();
        Panel_MessageBox = Panel.transform.FindChild("Panel_MessageBox").GetComponent<UIPanel>();
        Panel_ActiveUnits = Panel.transform.FindChild("Panel_ActiveUnits").GetComponent<UIPanel>();

        // Both cameras are needed to map 3D map points to positions on the 2D UI in
        // Display3DMessage_Assault and showResult.
        camera2D = GameObject.FindGameObjectWithTag("CAMERA2D").GetComponent<Camera>();
        camera3D = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();

        lblMessage = getLabels(3, 1, 3, "lblMessage");
        lbl3DMessage = getLabel("lbl3DMessage");

        lblMessageFireTarget = getLabel("lblMessageFireTarget");

        textureInfo = getWidget("textureInfo", Panel);
        // spriteInfo and labelInfo live under textureInfo, so textureInfo must be found before
        // them; tooltips toggle the whole group through textureInfo.
        spriteInfo = textureInfo.transform.FindChild("spriteInfo").gameObject.gameObject.GetComponent<UISprite>();
        labelInfo = textureInfo.transform.FindChild("labelInfo").gameObject.GetComponent<UILabel>();

        lblMessageSpot = getLabels(2, 1, 2, "lblMessageSpot");

        lblMsgEnemyAction1 = getLabel("lblMsgEnemyAction1");
        sprShadowEvent= getSprite("sprShadowEvent", Panel_Events);
        texMainEvent = getTexture("texMainEvent", Panel_Events, true);
        lblTitleEvent = getLabel("lblTitleEvent", Panel_Events);
        lblBodyEvent = getLabel("lblBodyEvent", Panel_Events);
        texTargetEvent = getSprite("texTargetEvent", Panel_Events);
        btn_OK_EVENT = getSprite("btn_OK_EVENT", Panel_Events);
        lblList = getLabel("lblList", Panel_Events);

        texMainMission = getTexture("texMainMission", Panel_Mission, true);
        texLeaderMission = getTexture("texLeaderMission", Panel_Mission, true);
        lblTitleMission = getLabel("lblTitleMission", Panel_Mission);
        lblTypeMission = getLabel("lblTypeMission", Panel_Mission);
        lblBodyMission = getLabel("lblBodyMission", Panel_Mission);
        texStarMission = getSprites(2, 1, 2, "texStarMission", Panel_Mission);
        sprReward = getSprite("sprReward", Panel_Mission);
        sprStar = getSprite("sprStar", Panel_Mission);
        lblConsequence = getLabel("lblConsequence", Panel_Mission);

        texCheckMission= getSprite("texCheckMission", Panel_Mission);

        ContainerMB = getWidget("ContainerMB", Panel_MessageBox);
        // Message box parts are looked up under ContainerMB, the widget that also carries the
        // TweenAlpha played when a box opens.
        sprMBBack = ContainerMB.transform.FindChild("sprMBBack").GetComponent<UISprite>();
        sprMBBack2 = ContainerMB.transform.FindChild("sprMBBack2").GetComponent<UISprite>();
        lblMBMessage = ContainerMB.transform.FindChild("lblMBMessage").GetComponent<UILabel>();
        lblMBMessage2 = ContainerMB.transform.FindChild("lblMBMessage2").GetComponent<UILabel>();
        sprMBIcon = ContainerMB.transform.FindChild("sprMBIcon").GetComponent<UISprite>();

        lblMsgOpportunityFireFriend = getLabel("lblMsgOpportunityFireFriend");
        lblMsgOpportunityFireEnemy = getLabel("lblMsgOpportunityFireEnemy");

        containerActiveUnit = getWidgets(6, 1, 6, "containerActiveUnit", Panel_ActiveUnits);
        sprActiveUnitsTitle = getSprite("sprTitle", Panel_ActiveUnits);

        HideAllButtons();

        // Cached here, while Autonomous_Click reads the game state again on each click.
        gs = Settings.GAMEWORLD.GAME_Model.gameState;
	}


    public void Hide3DMessage_Assault()
    {
        // Clearing selSquare means the next Display3DMessage_Assault call plays the punch
        // animation even for the same square.
        lbl3DMessage.gameObject.SetActive(false);
        selSquare = null;
    }

    
    /// <summary>
    /// Calls made while a box is already open are dropped, not queued: a second message sent one
    /// second after the first never appears.
    /// </summary>
    public void DisplayMessageBox(string msg, string title)
    {
        if (!MessageBoxOpen)
            StartCoroutine(routine_DisplayMessageBox(msg, title));
    }
    private IEnumerator routine_DisplayMessageBox(string msg, string title)
    {
        // Set before anything is shown so DisplayMessageBox rejects new calls from this point
        // until the wait below ends.
        MessageBoxOpen = true;

        ShowPanel(true, Panel_MessageBox);
        sprMBBack.gameObject.SetActive(true);
        sprMBBack2.gameObject.SetActive(true);
        sprMBIcon.gameObject.SetActive(true);
        lblMBMessage.gameObject.SetActive(true);
        lblMBMessage2.gameObject.SetActive(true);

        // The fade restarts from its first frame each time, so a box reopened right after closing
        // fades in again instead of appearing at full alpha.
        TweenAlpha ta = ContainerMB.GetComponent<TweenAlpha>();
        ta.ResetToBeginning();
        ta.PlayForward();
        // Turns the two-character sequence backslash-n in the source text into a real line break;
        // the same replacement is used for every data-driven text in this class.
        lblMBMessage.text = msg.Replace(@"\n", "\n");
        lblMBMessage2.text = title;

        // The box stays two seconds whatever the tween length, then the panel is hidden and the
        // flag released.
        yield return new WaitForSeconds(2f);

        ShowPanel(false, Panel_MessageBox);
        MessageBoxOpen = false;
    }
   
    /// <summary>
    /// Every slot is hidden first so units from an earlier call do not remain; with show false only
    /// the hiding and the title switch take effect.
    /// </summary>
    public void ShowActiveUnits(List<cGameUnit> units, bool show = true)
    {
        foreach (UIWidget w in containerActiveUnit)
            w.gameObject.SetActive(false);

        sprActiveUnitsTitle.gameObject.SetActive(show);

        if (!show)
            return;

        // i counts filled slots, so destroyed units leave no gaps: with seven units of which the
        // second is destroyed, units 1 and 3 to 7 fill slots 0 to 5.
        int i = 0;
        foreach (cGameUnit u in units)
            if (!u.unit.IsDestroyed && i < containerActiveUnit.Length)
            {
                containerActiveUnit[i].gameObject.SetActive(true);
                UISprite sp1 = containerActiveUnit[i].transform.FindChild("sprUnit1").GetComponent<UISprite>();
                UISprite sp2 = containerActiveUnit[i].transform.FindChild("sprUnit2").GetComponent<UISprite>();

                UISprite sp3 = containerActiveUnit[i].transform.FindChild("sprStatus").GetComponent<UISprite>();

                UISprite sp4 = containerActiveUnit[i].transform.FindChild("sprAutonomous").GetComponent<UISprite>();

                // Units with Length below 2 are drawn in sprUnit1 and longer ones in sprUnit2,
                // with the other sprite hidden; the unit's current side picks the front or back
                // art.
                if (u.unit.Length < 2)
                {
                    if (u.unit.CurrentSide.IsFront)
                    {
                        sp1.atlas = u.GetEditorAtlas(eUnitSideAtlas.front);
                        sp1.spriteName = u.GetEditorSpriteName(eUnitSideAtlas.front);
                    }
                    else
                    {
                        sp1.atlas = u.GetEditorAtlas(eUnitSideAtlas.back);
                        sp1.spriteName = u.GetEditorSpriteName(eUnitSideAtlas.back);
                    }

                    sp1.gameObject.SetActive(true);
                    sp2.gameObject.SetActive(false);
                }
                else
                {
                    if (u.unit.CurrentSide.IsFront)
                    {
                        sp2.atlas = u.GetEditorAtlas(eUnitSideAtlas.front);
                        sp2.spriteName = u.GetEditorSpriteName(eUnitSideAtlas.front);
                    }
                    else
                    {
                        sp2.atlas = u.GetEditorAtlas(eUnitSideAtlas.back);
                        sp2.spriteName = u.GetEditorSpriteName(eUnitSideAtlas.back);
                    }

                    sp2.gameObject.SetActive(true);
                    sp1.gameObject.SetActive(false);
                }

                // Activated units get APP_NOTIFICATION_ICON and the rest its green variant.
                if (u.unit.IsActivated)
                    sp3.spriteName = "APP_NOTIFICATION_ICON";
                else
                    sp3.spriteName = "APP_NOTIFICATION_ICON_GREEN";
                
                // Each slot's scriptActiveUnitInfo is pointed at the unit it now shows, so it
                // follows the slot reuse above.
                containerActiveUnit[i].GetComponent<scriptActiveUnitInfo>().unit = u;

                sp4.gameObject.SetActive(u.unit.CurrentSide.Autonomous);

                // Stops any iTween still running on the slot and resets its scale so an earlier
                // animation cannot leave it enlarged.
                iTween.Stop(containerActiveUnit[i].gameObject);
                containerActiveUnit[i].transform.localScale = new Vector3(1, 1, 1);

                i++;
            }

        // Places the title 50 units above the last filled slot at the same x: a last slot at (120,
        // -40) puts the title at (120, 10).
        if (units != null && units.Count > 0 && i > 0)
        {
            Vector3 p = containerActiveUnit[i - 1].transform.localPosition;
            Vector3 p_title = sprActiveUnitsTitle.transform.localPosition;
            p_title.y = p.y + 50;
            p_title.x = p.x;

            sprActiveUnitsTitle.transform.localPosition = p_title;
        }
    }

    public void ShowAutonomous(bool show)
    {
    }
    private IEnumerator routine_ShowAutonomous(bool show)
    {
        yield return new WaitForSeconds(0.5f);

        if (show)
        {
            wdgStart.gameObject.SetActive(true);
            wdgEnd.gameObject.SetActive(true);

            Vector3 start = wdgStart.transform.localPosition;
            Vector3 end = wdgEnd.transform.localPosition;

            Container_Autonomous.transform.localPosition = start;
            Container_Autonomous.gameObject.SetActive(true);

            iTween.MoveTo(Container_Autonomous.gameObject, iTween.Hash("position", end, "time", 0.75f, "easetype", iTween.EaseType.easeOutElastic, "islocal", true));

            wdgStart.gameObject.SetActive(false);
            wdgEnd.gameObject.SetActive(false);
        }
        else
        {
            Container_Autonomous.gameObject.SetActive(false);
        }
    }

    public void Autonomous_Click()
    {
        // Reads the game state fresh rather than using gs.
        GameState gameState = Settings.GAMEWORLD.GAME_Model.gameState;
        Unit autonomousUnit = null;

        // The loop does not break, so when several own units are autonomous the last one in
        // gameState.Units is chosen; with none, the click does nothing.
        foreach (Unit u in gameState.Units)
        {
            if (u.PlayerSide == gameState.OwnSide && u.CurrentSide.Autonomous && !u.IsDestroyed)
            {
                autonomousUnit = u;
            }
        }

        if (autonomousUnit != null)
        {
            cGameUnit cu = Settings.GAMEWORLD.GAME_Scenario.GetUnitByUnitInBothArmies(autonomousUnit, false);
            // Centres the camera on the chosen unit, then plays its raise-and-shake animation to
            // point it out.
            cu.MoveCameraHere();
            cu.AnimateRaiseAndShake();
        }
    }
    public void DisplayEnemyActionMsg(Unit u, PlayerAction pa)
    {
        // Null or destroyed units produce no caption.
        if (u == null || u.IsDestroyed)
            return;

        string msg =string.Empty;
        string weaponDescr = string.Empty;

        // Branch order matters: the MovementAction test excludes AssaultAction so assaults reach
        // their own branch, and OrderAction, or an AmbushAction whose resulting side is not the
        // back, return without showing anything.
        if (pa is AreaShootingAction)
        {
            AreaShootingAction asa = (AreaShootingAction)pa;
            bool direct = asa.IsDirectShot;

            // Weapon name comes from WeaponDescr, and direct or indirect area fire picks
            // translation key UNIT_ACTION_1 or UNIT_ACTION_2.
            weaponDescr = WeaponDescr(asa.Weapon.WeaponType);

            if (direct)
                msg = LabelTranslator.Translate("UNIT_ACTION_1") + " " + weaponDescr;
            else
                msg = LabelTranslator.Translate("UNIT_ACTION_2") + " " + weaponDescr;
        }
        else if (pa is OrderAction)
        {
            return;
        }
        else if ((pa is MovementAction) && !(pa is AssaultAction))
        {
            msg = LabelTranslator.Translate("UNIT_ACTION_3");
        }
        else if (pa is AssaultAction)
        {
            msg = LabelTranslator.Translate("UNIT_ACTION_4");
        }
        else if (pa is ShootingAction)
        {
            ShootingAction sa = (ShootingAction)pa;
            weaponDescr = WeaponDescr(sa.Weapon.WeaponType);

            // Sticky-bomb weapons use the form ": weapon text" ahead of the translated phrase
            // instead of the suppressive or normal fire keys.
            if (sa.Weapon.IsStickyBomb)
                msg = ": " + weaponDescr + " " + LabelTranslator.Translate("UNIT_ACTION_9");
            else
            {
                bool sf = sa.IsSuppressiveFire;

                if (sf)
                    msg = LabelTranslator.Translate("UNIT_ACTION_10") + " " + weaponDescr;
                else
                    msg = LabelTranslator.Translate("UNIT_ACTION_11") + " " + weaponDescr;
            }
            
        }
        else if (pa is TripodAction)
        {
            TripodAction ta = (TripodAction)pa;
            // The side the tripod action leaves the unit on picks UNIT_ACTION_5 for front and
            // UNIT_ACTION_6 otherwise.
            if (ta.Consequence_UnitSide.IsFront)
                msg = LabelTranslator.Translate("UNIT_ACTION_5");
            else
                msg = LabelTranslator.Translate("UNIT_ACTION_6");
        }
        else if (pa is AmbushAction)
        {
            AmbushAction aa = (AmbushAction)pa;
            if (aa.Consequence_UnitSide.IsBack)
                msg = LabelTranslator.Translate("UNIT_ACTION_7");
            else
                return;
        }
        else if (pa is StickyBombAction)
        {
            msg = LabelTranslator.Translate("UNIT_ACTION_8");
        }

        // An action type matched by none of the branches leaves msg empty, so the caption shows
        // the unit name alone.
        cGameUnit unit = Settings.GAMEWORLD.GAME_Scenario.GetUnitByUnitInBothArmies(u, true);
        // Capitalises the first character and lower-cases the rest: a description "SHERMAN TANK"
        // becomes "Sherman tank".
        string dec = char.ToUpper(unit.unit.Descr[0]) + unit.unit.Descr.Substring(1).ToLowerInvariant();

        setupEnemyMessageFont(unit);

        lblMsgEnemyAction1.text = dec + " " + msg;
        lblMsgEnemyAction1.gameObject.SetActive(true);

        UIFollowTarget uift = lblMsgEnemyAction1.transform.GetComponent<UIFollowTarget>();
        // The label follows a shared marker object moved to the acting unit's current position, so
        // the caption stays where the unit was when the message was issued.
        GameObject gObj = Settings.GAMEWORLD.CIM.cube_for_enemylabel;
        gObj.transform.position = unit.transform.position;

        uift.target = gObj.transform;


        // If an animation is already running, only the text, font and anchor change here, and the
        // running coroutine decides when the label hides.
        if (!semaforoLblMessageEnemy)
            StartCoroutine(routineAnimateEnemyActionMsg());
    }

    private void setupEnemyMessageFont(cGameUnit unitActing)
    {
        PlayerSide side = unitActing.unit.PlayerSide;
        string name = string.Empty;
        // German units get the KAISER font and every other side gets Army Thin.
        if (side == PlayerSide.GERMAN)
            name = "KAISER";
        else
            name = "Army Thin";

        // Fonts are loaded from Resources/FONTS only when the label's current font name differs,
        // compared case-insensitively, so repeated captions for the same side skip the load.
        if (lblMsgEnemyAction1.trueTypeFont.name.ToUpper() != name.ToUpper())
            lblMsgEnemyAction1.trueTypeFont = Resources.Load("FONTS/" + name) as Font;
    }

    public void DisplayOppFire(bool enemy)
    {
        // Each call starts its own coroutine; a second call within 2.5 seconds restarts the punch,
        // and the earlier coroutine still hides the label when its wait ends.
        StartCoroutine(routine_DisplayOppFire(enemy));
    }
    private IEnumerator routine_DisplayOppFire(bool enemy)
    {
        UILabel lbl = null;
        if (enemy)
            lbl = lblMsgOpportunityFireEnemy;
        else
            lbl = lblMsgOpportunityFireFriend;

        // Scale is reset to 1 before the punch so repeated punches always start from normal size.
        lbl.transform.localScale = new Vector3(1f, 1f, 1f);
        lbl.gameObject.SetActive(true);

        iTween.PunchScale(lbl.gameObject, new Vector3(1.4f, 1.4f, 1.4f), 0.75f);
        yield return new WaitForSeconds(2.5f);

        lbl.gameObject.SetActive(false);
    }

    private string WeaponDescr(eWeaponType wt)
    {
        // Maps the weapon type to fixed English text; both machine-gun types give "MG", and any
        // type not listed gives an empty string.
        if (wt == eWeaponType.Bazooka)
            return "Bazooka";
        else if (wt == eWeaponType.Cannon)
            return "Cannon";
        else if (wt == eWeaponType.Grenade)
            return "Greande";
        else if (wt == eWeaponType.MachineGunInf)
            return "MG";
        else if (wt == eWeaponType.MachineGunLV)
            return "MG";
        else if (wt == eWeaponType.Mortar)
            return "Mortar";
        else if (wt == eWeaponType.Panzerfaust)
            return "Panzerfaust";
        else if (wt == eWeaponType.Panzerschreck)
            return "Panzerschreck";
        else if (wt == eWeaponType.RifleGrenade)
            return "Riflegrenade";
        else if (wt == eWeaponType.Rifles)
            return "Rifles";
        else if (wt == eWeaponType.SniperRifle)
            return "Sniper rifle";
        else if (wt == eWeaponType.StickyBomb)
            return "Sticky bomb";
        else
            return string.Empty;
    }

    /// <summary>
    /// Timeline: 0.15 s pause, fade in, 2 s hold, fade out, 1 s wait, hide, about 3.15 s in total,
    /// after which the flag allows a new run.
    /// </summary>
    private System.Collections.IEnumerator routineAnimateEnemyActionMsg()
    {
        semaforoLblMessageEnemy = true;

        yield return new WaitForSeconds(0.15f);
        TweenAlpha ta = lblMsgEnemyAction1.GetComponent<TweenAlpha>();
        ta.ResetToBeginning();
        ta.PlayForward();

        
        yield return new WaitForSeconds(2f);
        // PlayReverse on the same TweenAlpha fades the label back out along the tween used to fade
        // it in.
        ta.PlayReverse();
        yield return new WaitForSeconds(1f);
        lblMsgEnemyAction1.gameObject.SetActive(false);

        semaforoLblMessageEnemy = false;
    }

    /// <summary>
    /// With show false the event panel is only hidden; with show true every reached condition's
    /// consequences are scanned and each matching one fills the same panel, so the last match is
    /// what stays on screen.
    /// </summary>
    public void DisplayEventMessage(bool show, PlayerAction pa)
    {
        if (!show)
            ShowPanel(false, Panel_Events);
        else
        {
            bool atLeastOneConsequence = false;

            // Only consequences of reached conditions count, and only the three actions handled
            // below show anything.
            foreach (Condition c in pa.Consequence_ReachedConditions)
            {
                if (c.IsReached)
                {
                    foreach (Consequence co in c.Consequences)
                    {
                        if (co.Action == ConsequenceAction.OPTIONS_UNLOCK)
                        {
                            ShowPanel(true, Panel_Events);

                            // OPTIONS_UNLOCK refills the panel once per actor, so with several
                            // actors the last one's event info remains visible.
                            foreach (RecruitmentOption ro in co.Actors)
                            {
                                cGameUnit cu = Settings.GAMEWORLD.GAME_Scenario.GetUnitByUnitInBothArmies(pa.Subject, false);
                                // The panel background is chosen by the acting unit's
                                // three-character nation prefix, loaded from
                                // Resources/GAME_TEXTURES/EVENTS.
                                string atlas = "GeneralMessageBox_" + cu.nationPrefix3char;
                                texMainEvent.mainTexture = Resources.Load("GAME_TEXTURES/EVENTS/" + atlas) as Texture;

                                string txt = ro.Src;
                                // The actor's Src, upper-cased, must exactly name an eEventName
                                // member; otherwise Enum.Parse throws ArgumentException.
                                eEventName en = (eEventName)(int)System.Enum.Parse(typeof(eEventName), txt.ToUpper());

                                EventInfoData ceid = game_world.CIM.EventsInfoManager.GetInfo(en);

                                lblTitleEvent.text = ceid.TITLE;
                                // When the condition belongs to the other side, a fixed enemy text
                                // replaces the event description, while the title and icon still
                                // come from the event info.
                                if (c.PlayerSide != gs.OwnSide)
                                    lblBodyEvent.text = "Enemy found a supply Box!";
                                else
                                    lblBodyEvent.text = ceid.DESCR.Replace(@"\n", "\n");
                                texTargetEvent.atlas = ceid.ATLAS;
                                texTargetEvent.spriteName = ceid.TEXTURENAME;

                                texTargetEvent.gameObject.SetActive(true);
                                lblList.gameObject.SetActive(false);

                                TweenScale ts = Panel_Events.GetComponent<TweenScale>();
                                ts.ResetToBeginning();
                                ts.PlayForward();

                                // Recording a match stops the automatic Continue at the end, so
                                // the state machine waits for the OK button.
                                atLeastOneConsequence = true;

                                Utilities.soundManager.PlaySound("VARIOUS", eSoundsVARIOUS.S033781376_shiny_achievement_unlocked.ToString(), 0, audioSource);
                            }
                        }

                        else if (co.Action == ConsequenceAction.AWARD_OPTIONS)
                        {
                            ShowPanel(true, Panel_Events);

                            // AWARD_OPTIONS shows only the first actor, cast to RecruitmentOption.
                            RecruitmentOption ro = co.Actors[0] as RecruitmentOption;

                            cGameUnit cu = Settings.GAMEWORLD.GAME_Scenario.GetUnitByUnitInBothArmies(pa.Subject, false);
                            string atlas = "GeneralMessageBox_" + cu.nationPrefix3char;
                            texMainEvent.mainTexture = Resources.Load("GAME_TEXTURES/EVENTS/" + atlas) as Texture;

                            string txt = ro.Src;
                            eEventName en = (eEventName)(int)System.Enum.Parse(typeof(eEventName), txt.ToUpper());

                            EventInfoData ceid = game_world.CIM.EventsInfoManager.GetInfo(en);

                            lblTitleEvent.text = ceid.TITLE;
                            if (c.PlayerSide != gs.OwnSide)
                                lblBodyEvent.text = "Enemy found a supply Box!";
                            else
                                lblBodyEvent.text = ceid.DESCR.Replace(@"\n", "\n");

                            texTargetEvent.atlas = ceid.ATLAS;
                            texTargetEvent.spriteName = ceid.TEXTURENAME;

                            texTargetEvent.gameObject.SetActive(true);
                            lblList.gameObject.SetActive(false);

                            TweenScale ts = Panel_Events.GetComponent<TweenScale>();
                            ts.ResetToBeginning();
                            ts.PlayForward();

                            atLeastOneConsequence = true;

                            Utilities.soundManager.PlaySound("VARIOUS", eSoundsVARIOUS.S033781376_shiny_achievement_unlocked.ToString(), 0, audioSource);
                        }
                        else if (co.Action == ConsequenceAction.UNITS_UNFREEZE)
                        {
                            ShowPanel(true, Panel_Events);

                            cGameUnit cu = Settings.GAMEWORLD.GAME_Scenario.GetUnitByUnitInBothArmies(pa.Subject, false);
                            string atlas = "GeneralMessageBox_" + cu.nationPrefix3char;
                            texMainEvent.mainTexture = Resources.Load("GAME_TEXTURES/EVENTS/" + atlas) as Texture;

                            // Unfreezing always uses the fixed event name UNFREEZE instead of an
                            // actor's Src, and shows a unit list in place of the target icon.
                            string txt = "UNFREEZE";
                            eEventName en = (eEventName)(int)System.Enum.Parse(typeof(eEventName), txt);

                            EventInfoData ceid = game_world.CIM.EventsInfoManager.GetInfo(en);

                            lblTitleEvent.text = ceid.TITLE;
                            lblBodyEvent.text = ceid.DESCR.Replace(@"\n", "\n");

                            texTargetEvent.gameObject.SetActive(false);

                            string unitList = string.Empty;
                            // Builds one "- prefix description" line per unfrozen unit; cu is
                            // reassigned each pass, so the raise-and-shake below plays on the last
                            // listed unit, or on the acting unit when the list is empty.
                            foreach (Unit u in co.Actors)
                            {
                                cu = Settings.GAMEWORLD.GAME_Scenario.GetUnitByUnitInBothArmies(u, false);
                                unitList += "- " + cu.nationPrefix3char + " " + cu.unit.Descr + @"\n";
                            }
                            lblList.text = unitList.Replace(@"\n", "\n");
                            lblList.gameObject.SetActive(true);


                            TweenScale ts = Panel_Events.GetComponent<TweenScale>();
                            ts.ResetToBeginning();
                            ts.PlayForward();

                            cu.AnimateRaiseAndShake();
                            // Refreshes the scenario's frozen-unit information after the unfreeze
                            // is shown.
                            game_world.GAME_Scenario.SetupFrozenUnitsInfo();

                            Utilities.soundManager.PlaySound("VARIOUS", eSoundsVARIOUS.S046059823_success_12_small_luck.ToString(), 0, audioSource);
                            atLeastOneConsequence = true;
                        }
                    }
                }
            }

            // With no displayable consequence the game advances at once through Continue instead
            // of waiting for a click.
            if (!atLeastOneConsequence)
                Continue();
        }
    }



    public void DisplayObjectiveCompletedMessage(cMissionInfo mi, bool isPrimary)
    {
        // A primary objective first hides every other panel through the window manager, so the
        // mission popup stands alone.
        if (isPrimary)
        {
            Settings.GAMEWORLD.CIM.NguiWindowsManager.HideAllPanels(Panel);
            Panel_Mission.enabled = true;
        }

        // For a primary objective the winner is the side of the last VICTORY consequence of the
        // first condition, falling back to GERMAN when there is none or its side is null; a
        // secondary objective counts the own side as winner.
        PlayerSide winner = PlayerSide.GERMAN;
        if (isPrimary)
        {
            foreach (Consequence con in mi.conditions[0].Consequences)
                if (con.Action == ConsequenceAction.VICTORY)
                    winner = con.PlayerSide != null ? con.PlayerSide.Value : PlayerSide.GERMAN;
        }
        else
            winner = gs.OwnSide != null ? gs.OwnSide.Value : PlayerSide.GERMAN;

        ShowPanel(true, Panel_Mission);
        sprReward.gameObject.SetActive(false);
        sprStar.gameObject.SetActive(false);
        lblConsequence.gameObject.SetActive(false);

        // Primary objectives read index 0 of the title and subtitle arrays and secondary ones
        // index 1; a primary title says Completed or Failed depending on whether the winner is the
        // own side.
        if (isPrimary)
        {
            if (winner == gs.OwnSide)
            {
                lblTitleMission.text = "Primary Objective Completed";
                lblTypeMission.text = mi.TitleText[0];
                lblBodyMission.text = mi.SubtitleText[0];
            }
            else
            {
                lblTitleMission.text = "Primary Objective Failed";
                lblTypeMission.text = mi.TitleText[0];
                lblBodyMission.text = mi.SubtitleText[0];
            }
        }
        else
        {
            lblTitleMission.text = "Secondary Objective Completed";
            lblTypeMission.text = mi.TitleText[1];
            lblBodyMission.text = mi.SubtitleText[1]; 

            if (mi.secondaryReward != null)
            {
                string atlas = string.Empty;
                // The reward sprite's atlas follows the side acting on the secondary objective,
                // and its sprite name is the reward's Name.
                if (mi.sideActor[1] == PlayerSide.ALLIES)
                    atlas = "CounterUSAAtlas";
                else
                    atlas = "CounterGERAtlas";

                sprReward.atlas = game_world.CIM.getAtlas(atlas);
                sprReward.spriteName = mi.secondaryReward.Name;
            }

            // The reward sprite is shown even when secondaryReward is null, keeping whatever
            // sprite it last had.
            sprReward.gameObject.SetActive(true);
        }

        // Flags, leader portrait and background art follow the winner: GERMAN uses the GER set and
        // every other side the US set.
        if (winner == PlayerSide.GERMAN)
        {
            texStarMission[0].spriteName = "FLAG_SMALL_GER";
            texStarMission[1].spriteName = "FLAG_SMALL_GER";
            texLeaderMission.mainTexture = Resources.Load("GAME_TEXTURES/EVENTS/Leader_GER") as Texture;
            texMainMission.mainTexture = Resources.Load("GAME_TEXTURES/EVENTS/MissionMessageBOX_GER") as Texture;
        }
        else
        {
            texStarMission[0].spriteName = "FLAG_SMALL_US";
            texStarMission[1].spriteName = "FLAG_SMALL_US";
            texLeaderMission.mainTexture = Resources.Load("GAME_TEXTURES/EVENTS/Leader_US") as Texture;
            texMainMission.mainTexture = Resources.Load("GAME_TEXTURES/EVENTS/MissionMessageBOX_US") as Texture;
        }

        StartCoroutine(Animate_ObjectiveCompletedMessage(isPrimary, mi));
    }
    private IEnumerator Animate_ObjectiveCompletedMessage(bool isPrimary, cMissionInfo mi)
    {

        TweenScale ts = Panel_Mission.GetComponent<TweenScale>();
        ts.ResetToBeginning();
        ts.PlayForward();

        // idx picks the same objective slot as the texts above: 0 for primary, 1 for secondary.
        int idx = 0;
        if (!isPrimary)
            idx = 1;

        bool itsawin = false;

        // Win or loss here is decided by comparing the objective's acting side with the own side,
        // and it chooses the sound and, for primary objectives, the final caption.
        if (mi.sideActor[idx] == gs.OwnSide)
        {
            itsawin = true;
            Utilities.soundManager.PlaySound("VARIOUS", eSoundsVARIOUS.S010559483_game_win_ident_1.ToString(), 0, audioSource);
        }
        else
        {
            itsawin = false;
            Utilities.soundManager.PlaySound("BASIC", eSoundsBASIC.S042757049_total_defeat.ToString(), 0, audioSource);
        }

        // After a 1.5 s pause the star (primary) or reward (secondary) is punched; its scale is
        // reset and running tweens stopped first so repeated popups start from normal size.
        yield return new WaitForSeconds(1.5f);
        if (isPrimary)
        {
            sprStar.gameObject.SetActive(true);

            sprStar.transform.localScale = new Vector3(1f, 1f, 1f); 
            iTween.Stop(sprStar.gameObject);
            iTween.PunchScale(sprStar.gameObject, new Vector3(2f, 2f, 2f), 1f);

            lblConsequence.gameObject.SetActive(true);
            if (itsawin)
                lblConsequence.text = "MISSION COMPLETE!";
            else
                lblConsequence.text = "DEFEAT!";
        }
        else
        {
            sprReward.gameObject.SetActive(true);

            sprReward.transform.localScale = new Vector3(1f, 1f, 1f);
            iTween.Stop(sprReward.gameObject);
            iTween.PunchScale(sprReward.gameObject, new Vector3(2f, 2f, 2f), 1f);

            lblConsequence.gameObject.SetActive(true);
            lblConsequence.text = "Asset unlocked for next mission!";
        }

        // The caption slides in through its TweenPosition, then the panel stays up five more
        // seconds: about 6.5 s from start to hide.
        TweenPosition tp = lblConsequence.GetComponent<TweenPosition>();
        tp.ResetToBeginning();
        tp.PlayForward();

        yield return new WaitForSeconds(5f);

        ShowPanel(false, Panel_Mission);
    }



    public void Display3DMessage_Assault(MapSquare defenderSquare, bool isPossible, Phase currentPhase, bool unitCanBeActivatedAtThisTime, int pctchance)
    {
        // A null square hides the label and forgets the selection.
        if (defenderSquare != null)
        {
            // Squares are compared by the text of their positions, so the punch plays only when
            // the pointer moves to a different defender square.
            if (selSquare == null || selSquare.Position.ToString() != defenderSquare.Position.ToString())
            {
                iTween.Stop(lbl3DMessage.gameObject);
                lbl3DMessage.gameObject.transform.localScale = new Vector3(1, 1, 1);
                iTween.PunchScale(lbl3DMessage.gameObject, new Vector3(1.2f, 1.2f, 1.2f), 0.5f);
            }

            lbl3DMessage.gameObject.SetActive(true);
            // A possible assault shows its chance, for example 65 gives "ASSAULT! (65 %)";
            // otherwise the text depends on whether the phase is ACTIVATION.
            if (isPossible)
                lbl3DMessage.text = "ASSAULT! (" + pctchance + " %)";
            else
            {
                string msg = string.Empty;

                if (currentPhase != Phase.ACTIVATION)
                    msg = "Assault not possibile during SUPPLY phase";
                else
                    msg = "Your unit cannot be activated now";

                lbl3DMessage.text = msg;
            }
            
            
            selSquare = defenderSquare;

            // Takes the infantry world position on the defender square, converts it to screen
            // pixels with the 3D camera, lifts it 50 pixels and clears z, then converts back
            // through the 2D camera to place the label above the square.
            Vector3 p = game_world.GAME_Scenario.MapManager.GetWorldPosition_Units(defenderSquare.Position.Micro_y, defenderSquare.Position.Micro_x, UnitType.INFANTRY);
            temp1 = camera3D.WorldToScreenPoint(p);
            temp1.y = temp1.y + 50;
            temp1.z = 0;

            lbl3DMessage.transform.position = camera2D.ScreenToWorldPoint(temp1);
        }
        else
        {
            lbl3DMessage.gameObject.SetActive(false);
            selSquare = null;
        }
    }

    public void DisplayTooltip(SpriteInfoTypeData _data)
    {
        // The tooltip is refilled only for a new ENUMCODE; hovering the same item again keeps the
        // current contents.
        if (data == null || data.ENUMCODE != _data.ENUMCODE)
        {
            Panel.enabled = true;

            data = _data;
            textureInfo.gameObject.SetActive(true);
            spriteInfo.gameObject.SetActive(true);
            spriteInfo.atlas = data.Atlas;
            spriteInfo.spriteName = data.SPRITENAME;

            labelInfo.text = data.DESCR.Replace(@"\n", "\n");
        }
    }

    public void DisplayTooltip(UISprite spr, string descr)
    {
        // Unlike the data overload, this one refills the tooltip on every call, copying the atlas
        // and sprite name from the given sprite.
        Panel.enabled = true;

        textureInfo.gameObject.SetActive(true);
        spriteInfo.gameObject.SetActive(true);
        spriteInfo.atlas = spr.atlas;
        spriteInfo.spriteName = spr.spriteName;

        labelInfo.text = descr.Replace(@"\n", "\n");
    }

    public void DisplayLabelMessageFireTarget(eWeaponStatus status, float len)
    {
        string msg = string.Empty;

        // Statuses not listed leave the text empty, but the label is still shown and the cancel
        // sound played.
        if (status == eWeaponStatus.SUPPLY_PHASE)
            msg = "You cannot fire in the SUPPLY phase";
        else if (status == eWeaponStatus.UNIT_ALREADY_FIRED)
            msg = "This unit has already fired";
        else if (status == eWeaponStatus.WEAPON_ALREADY_FIRED)
            msg = "This weapon already fired";
        else if (status == eWeaponStatus.DM_CREW)
            msg = "This tank has CREW damage, it can only fire one weapon per turn";
        else if (status == eWeaponStatus.DM_PRIMARY)
            msg = "This tank has PRIMARY WEAPON damage";
        else if (status == eWeaponStatus.NO_VALID_TARGETS)
            msg = "This weapon now has no valid targets";
        else if (status == eWeaponStatus.HAS_MOVED)
            msg = "This unit has moved";
        else if (status == eWeaponStatus.UNIT_NO_ORDER)
            msg = "This unit is not activated now"; 

        lblMessageFireTarget.text = msg;
        lblMessageFireTarget.gameObject.SetActive(true);
        lblMessageFireTarget.color = Color.white;

        Utilities.soundManager.PlaySound("VARIOUS", eSoundsVARIOUS.cancel_08.ToString(), 0, audioSource);

        // The label hides after len seconds; each call starts its own timer, so whichever timer
        // ends first hides the shared label.
        StartCoroutine(ManageMessageFireTarget(len));        
    }
    private IEnumerator ManageMessageFireTarget(float len)
    {
        yield return new WaitForSeconds(len);
        lblMessageFireTarget.gameObject.SetActive(false);
    }

    public void DisplayLabelMessageFireBlastTarget(bool show, bool isDirect)
    {
        string str = string.Empty;
        Color col = Color.white;
        // Text and colour are picked before show is checked: direct fire shows blue text, indirect
        // fire yellow.
        if (isDirect)
        {
            str = "DIRECT FIRE! Clear LOS to target";
            col = Color.blue;
        }
        else
        {
            str = "INDIRECT FIRE! Actual hit area can scatter";
            col = Color.yellow;
        }

        if (show)
        { 
            lblMessageFireTarget.text = str;
            lblMessageFireTarget.gameObject.SetActive(true);
            lblMessageFireTarget.color = col;
        }
        else
        {
            lblMessageFireTarget.gameObject.SetActive(false);
        }
    }

    public void DisplayLabelMessageFireTarget(eFireTargetResult res)
    {
        string msg = string.Empty;
        Color col = Color.white;
        
        // Yellow marks friend targets and targets another weapon can fire, red blocked or
        // out-of-range or unsuitable targets, green a valid target; results not listed show empty
        // white text.
        if (res == eFireTargetResult.FRIEND)
        {
            msg = "This is a friend unit";
            col = Color.yellow;
        }
        else if (res == eFireTargetResult.NO_LOS)
        {
            msg = "Line of sight is blocked";
            col = Color.red;
        }
        else if (res == eFireTargetResult.VALID_NORANGE)
        {
            msg = "Target out of range";
            col = Color.red;
        }
        else if (res == eFireTargetResult.NO_TARGET_NORANGE)
        {
            msg = "Out of range";
            col = Color.red;
        }
        else if (res == eFireTargetResult.VALID_NOWEAPON)
        {
            msg = "This weapon cannot fire this target";
            col = Color.red;
        }
        else if (res == eFireTargetResult.VALID_OTHERWEAPON)
        {
            msg = "Your other weapon can fire this target";
            col = Color.yellow;
        }
        else if (res == eFireTargetResult.VALID)
        {
            msg = "Valid target";
            col = Color.green;
        }

        // No timer is started here, so the message stays until another call hides or replaces it.
        lblMessageFireTarget.text = msg;
        lblMessageFireTarget.gameObject.SetActive(true);

        lblMessageFireTarget.color = col;
    }

    public void DisplayClickToContinue(bool show, string msg = "")
    {
        // Hiding also overwrites the shared label's text, since msg defaults to an empty string.
        lblMessageFireTarget.text = msg;
        lblMessageFireTarget.gameObject.SetActive(show);
    }

    public void DisplayLabelSpottingEvent(string msg1, string msg2)
    {
        // Both spotting labels are activated before their texts are set, and
        // HideLabelSpottingEvent hides both.
        lblMessageSpot[0].gameObject.SetActive(true);
        lblMessageSpot[1].gameObject.SetActive(true);

        lblMessageSpot[0].text = msg1;
        lblMessageSpot[1].text = msg2;
    }
    public void HideLabelSpottingEvent()
    {
        lblMessageSpot[0].gameObject.SetActive(false);
        lblMessageSpot[1].gameObject.SetActive(false);
    }
    public void HideLabelMessageFireTarget()
    {
        lblMessageFireTarget.gameObject.SetActive(false);
    }

    public void HideTooltip()
    {
        // Clearing data lets DisplayTooltip show the same item again after a hide.
        data = null;
        textureInfo.gameObject.SetActive(false);
    }

    public override void Button_Click()
    {
        FSMState fsmState = game_world.CIM.GameStateBasic.CurrentState;
        // States are matched by the upper-cased type name of the current state object.
        string gameState = fsmState.GetType().ToString().ToUpper();            
        
        // Only the OK button of the matching popup continues: btn_OK_EVENT in the spotted-event
        // state and btn_OK_MISSION in the start-mission state; other buttons and states do
        // nothing.
        if (gameState == "BASICGAMESTATESPOTTEDEVENT")
        {
            GameObject obj = UIButton.current.gameObject;
            if (obj.name == "btn_OK_EVENT")
            {
                Continue();
                return;
            }
        }
        else if (gameState == "BASICGAMESTATESTARTMISSION")
        {
            GameObject obj = UIButton.current.gameObject;
            if (obj.name == "btn_OK_MISSION")
            {
                Continue();
                return;
            }
        }
    }

    public void Continue()
    {
        // Continue hands control back by calling EventWindow_Proceed on whichever of the two popup
        // states is current, and does nothing in any other state.
        FSMState fsmState = game_world.CIM.GameStateBasic.CurrentState;
        string gameState = fsmState.GetType().ToString().ToUpper();

        if (gameState == "BASICGAMESTATESPOTTEDEVENT")
        {
            BasicGameStateSpottedEvent sm = (BasicGameStateSpottedEvent)fsmState;
            sm.EventWindow_Proceed();
        }
        else if (gameState == "BASICGAMESTATESTARTMISSION")
        {
            BasicGameStateStartMission sm = (BasicGameStateStartMission)fsmState;
            sm.EventWindow_Proceed();
        }
    }
    public void ContinueWithoutMessage()
    {
        FSMState fsmState = game_world.CIM.GameStateBasic.CurrentState;
        string gameState = fsmState.GetType().ToString().ToUpper();

        // Unlike Continue, this calls Exit on the start-mission state directly and ignores every
        // other state.
        if (gameState == "BASICGAMESTATESTARTMISSION")
        {
            BasicGameStateStartMission sm = (BasicGameStateStartMission)fsmState;
            sm.Exit();
        }
    }

    public void DisplayResultMessages_ASSAULT(eCombatResult result, float delay, AssaultAction action)
    {
        // Hides whatever is still visible before the new result is set up.
        HideAllButtons();

        bool destroyed = false;

        // KILL, DAMAGE, DAMAGEMARKERS and SUPPRESSIONMARKERS mark the assault as having an effect
        // and use lblMessage[0] as headline with a detail line in lblMessage[1]; any other result
        // uses lblMessage[2] with an empty detail.
        if (result == eCombatResult.KILL)
        {
            lblMessage[0].text = string.Empty;
            lblMessage[1].text = "Unit eliminated from battle";
            lblMessage[0].gameObject.SetActive(true);

            destroyed = true;
        }
        else if (result == eCombatResult.DAMAGE)
        {
            lblMessage[0].text = string.Empty;
            lblMessage[1].text = "Unit reduced to weaker side";
            lblMessage[0].gameObject.SetActive(true);

            destroyed = true;
        }
        else if (result == eCombatResult.DAMAGEMARKERS)
        {
            lblMessage[0].text = string.Empty;
            // The damage detail joins the translated "Tank damaged" text with the damage marker
            // value taken from the action.
            lblMessage[1].text = LabelTranslator.Translate("Tank damaged") + ": " + action.Consequence_DamageMarker.Value.ToString();
            lblMessage[0].gameObject.SetActive(true);

            destroyed = true;
        }
        else if (result == eCombatResult.SUPPRESSIONMARKERS)
        {
            lblMessage[0].text = string.Empty;
            lblMessage[1].text = "Target suppressed";
            lblMessage[0].gameObject.SetActive(true);

            destroyed = true;
        }
        else
        {
            lblMessage[2].text = "Attack inconclusive";
            lblMessage[1].text = string.Empty;
            lblMessage[2].gameObject.SetActive(true);

            destroyed = false;
        }

        UILabel l1 = null;
        UILabel l2 = lblMessage[1];

        if (destroyed)
            l1 = lblMessage[0];
        else
            l1 = lblMessage[2];

        // The chosen headline and the shared detail label are animated after the given delay.
        StartCoroutine(showResult(delay, l1, l2));

    }

    public void DisplayResultMessages_FIRE(eCombatResult result, ShootingAction shootingAction, cGameUnit Defender, float delay)
    {
    }

    private IEnumerator showResult(float delay, UILabel l1, UILabel l2)
    {
        yield return new WaitForSeconds(delay);

        // The headline appears first and the detail label is held back until two seconds later.
        l1.gameObject.SetActive(true);
        l2.gameObject.SetActive(false);

        /* Creazione dinamica Tween */
        TweenPosition tween = NGUITools.AddMissingComponent<TweenPosition>(l1.gameObject);
        tween.from = new Vector3(0, 600, 0);
        tween.method = UITweener.Method.BounceOut;
        tween.duration = 1;
        tween.delay = 0;
        Vector3 pos = camera2D.WorldToScreenPoint(new Vector3(0, 266, 0));
        tween.to = camera2D.ScreenToWorldPoint(pos);
        tween.PlayForward();

        // Alpha is forced back to 1 because an earlier run's fade leaves the label transparent;
        // the new fade waits 3 s, then takes 0.5 s to reach 0.
        Color c = l1.color;
        c.a = 1;
        l1.color = c;
        TweenAlpha tweenS = NGUITools.AddMissingComponent<TweenAlpha>(l1.gameObject);
        tweenS.duration = 0.5f;
        tweenS.delay = 3;
        tweenS.from = 1;
        tweenS.to = 0;
        tweenS.PlayForward();

        yield return new WaitForSeconds(2f);

        l2.gameObject.SetActive(true);

        yield return new WaitForSeconds(1.6f);

        // After about 3.6 s the headline is moved back to the world origin, and 2.5 s later
        // everything is hidden: delay plus 6.1 s in total.
        l1.gameObject.transform.position = Vector3.zero;

        yield return new WaitForSeconds(2.5f);
        HideAllButtons();
    }

    /// <summary>
    /// Replaces the base window's GetType and returns this window's Name, "vWinMessages", rather
    /// than the runtime type.
    /// </summary>
    public override string GetType()
    {
        return Name;
    }
}
