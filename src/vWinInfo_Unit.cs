/*
 * Fills an NGUI info window with the details of one game unit: title bar colour and flag, side
 * pictures, main weapons, up to three shared assets, side abilities, damage and suppression icons,
 * and the map squares the unit stands on. Start caches every widget reference by name once, so it
 * must run before either Show method is called. ShowUnit and ShowUnit_INFOUNITS each call
 * HideAllButtons first and then switch on and fill only the widgets they use. ShowUnit_INFOUNITS
 * is the shorter path: it shows only primary weapons and abilities, with no sound and no panel
 * switching. The close button restores the other unit-info panels that ShowUnit hid, then plays a
 * sound and calls HideAllButtons.
 */
using System;
using UnityEngine;
using Extensions;

/// <summary>
/// Unit info window built on vNguiWindow. All widget fields stay null until Start has run.
/// </summary>
public class vWinInfo_Unit : vNguiWindow
{
	/// <summary>
	/// Identifier string; it matches the value that GetType returns.
	/// </summary>
	public static string Name = "vWinInfo_Unit";

    // GAME OBJECT REFERENCES
	private Camera camera2D;
	private Camera camera3D;
	private cGameUnit selUnit;

    private UISprite sprMainBack;
    private UISprite sprBackAbilities;
    private UISprite sprBackWeapons;
    /// <summary>
    /// Infantry side pictures: index 0 holds the front side and index 1 the back side. Tanks use
    /// tex_SideTank instead.
    /// </summary>
    private UISprite[] tex_Side;
    private UISprite tex_SideTank;
    /// <summary>
    /// Five ability slots, matching the MaxAbilities cap of 5 in both Show methods.
    /// </summary>
    private UISprite[] SprAbility;

    private UILabel lblType;
    private UILabel lblName;
    private UILabel lblSideFront;
    private UILabel lblSideBack;
    private UILabel lblDescr;
    private UILabel lblTitleAbilities;
    private UILabel lblTitleSharedAssets;
    private UILabel lblTitleDamages;

    /// <summary>
    /// Two main-weapon slots. The display loops clamp the slot index to 1, so a third main weapon
    /// overwrites the second slot.
    /// </summary>
    private UISprite[] sprWeapon;
    /// <summary>
    /// Three shared slots. Consumable weapons and recruitment options are packed into them in that
    /// order.
    /// </summary>
    private UISprite[] sprWeaponShared;    // consumables and extra weapons shared among main weapons
    /// <summary>
    /// Weapon trait icons, three per main-weapon slot: slot 0 uses indices 0 to 2 and slot 1 uses
    /// indices 3 to 5.
    /// </summary>
    private UISprite[] sprWTrait;

    private UISprite sprBackSharedAssets;
    private UISprite sprBackDamages;

    private UISprite btnClose;
    /// <summary>
    /// Four damage marker icons, filled left to right by SetupDamages.
    /// </summary>
    private UISprite[] sprDamage;
    private UISprite[] sprSuppressed;
    private UILabel lblNoDamage;

    private UISprite sprBackTitle;
    private UISprite sprBackTitleFlag;

    /// <summary>
    /// Terrain widgets: index 0 shows the unit's front square and index 1 its rear square, used
    /// only by units longer than one square.
    /// </summary>
    private UIWidget[] widTerrain;

    /// <summary>
    /// Unity calls this once before the first frame. The arrays returned by getSprites must be at
    /// least as long as the display code indexes them; for example, sprWTrait needs six entries
    /// because weapon slot 1 writes indices 3 to 5.
    /// </summary>
    private void Start()
    {
        Panel = transform.GetComponent<UIPanel>();
        // Needs an object tagged CAMERA2D in the scene; FindGameObjectWithTag returns null
        // otherwise, and the chained GetComponent call would then throw.
        camera2D = GameObject.FindGameObjectWithTag("CAMERA2D").GetComponent<Camera>();

        camera3D = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();

        sprMainBack = getSprite("sprMainBack");
        sprBackAbilities = getSprite("sprBackAbilities");
        sprBackWeapons = getSprite("sprBackWeapons");
        tex_Side = getSprites(2, 1, 2, "tex_Side");
        tex_SideTank = getSprite("tex_SideTank");
        SprAbility = getSprites(5, 1, 5, "SprAbility");

        sprWeapon = getSprites(2, 1, 2, "sprWeapon");
        sprWeaponShared = getSprites(3, 1, 3, "sprWeaponShared");
        sprWTrait = getSprites(6, 1, 6, "sprWTrait");

        lblType = getLabel("lblType");
        lblName = getLabel("lblName");
        lblSideFront = getLabel("lblSideFront");
        lblSideBack = getLabel("lblSideBack");
        lblDescr = getLabel("lblDescr");
        lblTitleAbilities = getLabel("lblTitleAbilities");
        lblTitleSharedAssets = getLabel("lblTitleSharedAssets");
        lblTitleDamages = getLabel("lblTitleDamages");

        sprBackSharedAssets = getSprite("sprBackSharedAssets");
        sprBackDamages = getSprite("sprBackDamages");

        btnClose = getSprite("btnClose");

        sprDamage = getSprites(4,1,4, "sprDamage");
        sprSuppressed = getSprites(4,1,4, "sprSuppressed");
        lblNoDamage = getLabel("lblNoDamage");

        sprBackTitle = getSprite("sprBackTitle");
        sprBackTitleFlag = getSprite("sprBackTitleFlag");

        widTerrain = getWidgets(2,1,2, "widTerrain");

        // Runs the base-class reset only after every widget is cached, before any Show call.
        HideAllButtons();
    }

    /// <summary>
    /// Chooses captions for the two side labels. The checks run in priority order (mortar, then
    /// front side hit, then ambush, then tripod), and the first match wins. If none matches, both
    /// labels keep their previous text. For example, an infantry unit with a mortar on its other
    /// side and a hit front side shows "Deployed Side".
    /// </summary>
    private void DisplayUnitSideInfo(cGameUnit unit)
    {
        bool IsMortarBarrage = false;
        // Only infantry is checked for mortars; other unit types go straight to the hit, ambush
        // and tripod checks.
        if (unit.unit.UnitType == UnitType.INFANTRY)
        {
            foreach (UnitWeapon w in unit.unit.CurrentSide.Weapons)
            {
                if (w.WeaponType == eWeaponType.Mortar)
                {
                    IsMortarBarrage = true;
                }
            }

            // Both the current side and the other side are scanned, so a mortar on either side
            // selects the "Deployed Side" caption.
            foreach (UnitWeapon w in unit.unit.OtherSide.Weapons)
            {
                if (w.WeaponType == eWeaponType.Mortar)
                {
                    IsMortarBarrage = true;
                }
            }
        }

        if (IsMortarBarrage)
        {
            lblSideFront.text = "Front Side";
            lblSideBack.text = "Deployed Side";
            return;
        }

        // FrontSide is read whatever the current side is, so these captions describe the unit, not
        // the side now on top.
        if (unit.unit.FrontSide.Hit)
        {
            lblSideFront.text = "Front Side";
            lblSideBack.text = "Wounded Side";
            return;
        }

        if (unit.unit.FrontSide.Ambush.HasValue)
        {
            lblSideFront.text = "Front Side";
            lblSideBack.text = "Ambushed Side";
            return;
        }

        if (unit.unit.FrontSide.Tripod.HasValue)
        {
            lblSideFront.text = "Front Side";
            lblSideBack.text = "Tripod Side";
            return;
        }
    }

    /// <summary>
    /// Makes the four section backgrounds visible and tints them. Weapons and abilities get the
    /// lighter nation shade; damages and shared assets get the light shade.
    /// </summary>
    private void SetupBackgrounds(cGameUnit unit)
    {
        sprBackAbilities.gameObject.SetActive(true);
        sprBackDamages.gameObject.SetActive(true);
        sprBackSharedAssets.gameObject.SetActive(true);
        sprBackWeapons.gameObject.SetActive(true);

        sprBackWeapons.color = unit.GetNationColorEditor_Lighter();
        sprBackAbilities.color = unit.GetNationColorEditor_Lighter();
        sprBackDamages.color = unit.GetNationColorEditor_Light();
        sprBackSharedAssets.color = unit.GetNationColorEditor_Light();
    }

    /// <summary>
    /// Hides all eight damage and suppression icons, then shows only the ones the unit has now, so
    /// icons from a previously shown unit do not remain.
    /// </summary>
    private void SetupDamages(cGameUnit unit)
    {
        foreach (UISprite spr in sprDamage)
        {
            spr.gameObject.SetActive(false);
        }

        foreach (UISprite spr in sprSuppressed)
        {
            spr.gameObject.SetActive(false);
        }

        bool IsAnyDamage = false;
        // SuppressedCount is used directly as a slot count, so it is expected to be at most the
        // four sprSuppressed slots.
        if (unit.unit.SuppressedCount > 0)
        {
            IsAnyDamage = true;
            for (int i = 0; i < unit.unit.SuppressedCount; i++)
            {
                assignInfoSprite_SpriteUpdate(sprSuppressed[i], eInfoSpriteType.SUPPRESSED);
            }     
        }

        // Any non-null DamageMarkers collection sets IsAnyDamage, even when all four marker values
        // below are zero. In that case the "no damage" label stays hidden.
        if (unit.unit.DamageMarkers != null)
        {
            IsAnyDamage = true;

            // Icons are packed to the left. For example, if only TRACK and PRIMARY_WEAPON are
            // above zero, slot 0 gets DAMAGE_MARKER2 and slot 1 gets DAMAGE_MARKER4. With four
            // markers checked, the index never goes past 3.
            int intDamGraphics = 0;
            if (unit.unit.GetDamageMarker(DamageMarker.CREW) > 0)
            {
                assignInfoSprite_SpriteUpdate(sprDamage[intDamGraphics], eInfoSpriteType.DAMAGE_MARKER1);
                intDamGraphics++;
            }
            if (unit.unit.GetDamageMarker(DamageMarker.TRACK) > 0)
            {
                assignInfoSprite_SpriteUpdate(sprDamage[intDamGraphics], eInfoSpriteType.DAMAGE_MARKER2);
                intDamGraphics++;
            }
            if (unit.unit.GetDamageMarker(DamageMarker.HULL) > 0)
            {
                assignInfoSprite_SpriteUpdate(sprDamage[intDamGraphics], eInfoSpriteType.DAMAGE_MARKER3);
                intDamGraphics++;
            }
            if (unit.unit.GetDamageMarker(DamageMarker.PRIMARY_WEAPON) > 0)
            {
                assignInfoSprite_SpriteUpdate(sprDamage[intDamGraphics], eInfoSpriteType.DAMAGE_MARKER4);
                intDamGraphics++;
            }
        }

        if (!IsAnyDamage)
        {
            lblNoDamage.gameObject.SetActive(true);
            lblNoDamage.text = "(no damage at the moment)";
        }
        else
        {
            lblNoDamage.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Full display path used during play. A null unit returns before any sound or panel change.
    /// </summary>
    public void ShowUnit(cGameUnit unit)
    {
        if (unit == null) return;

        Utilities.soundManager.PlaySound(eAudioSourcesVARIOUS.VARIOUS.ToString(),
                                         eSoundsVARIOUS.select_11.ToString(), 0.0f, audioSource);

        // Hides the other unit-info panels while this window is open. Button_Click calls
        // ShowAllPanels_UNITINFO to bring them back.
        Settings.GAMEWORLD.CIM.NguiWindowsManager.HideAllPanels_UNITINFO();
        Panel.gameObject.SetActive(true);
        Panel.enabled = true;
        HideAllButtons();

        lblType.gameObject.SetActive(true);
        lblName.gameObject.SetActive(true);

        btnClose.gameObject.SetActive(true);
        lblDescr.gameObject.SetActive(true);
        lblTitleAbilities.gameObject.SetActive(true);
        lblTitleDamages.gameObject.SetActive(true);
        lblTitleSharedAssets.gameObject.SetActive(true);

        sprBackTitle.gameObject.SetActive(true);
        sprBackTitleFlag.gameObject.SetActive(true);

        // Any side other than ALLIES gets the GER flag. The title colour is the same in both
        // branches.
        if (unit.unit.PlayerSide == PlayerSide.ALLIES)
        {
            sprBackTitle.color = unit.GetNationColorEditor_Light();
            sprBackTitleFlag.spriteName = eFlags.FLAG_SMALL_US.ToString();
        }
        else
        {
            sprBackTitle.color = unit.GetNationColorEditor_Light();
            sprBackTitleFlag.spriteName = eFlags.FLAG_SMALL_GER.ToString();
        }

        sprMainBack.gameObject.SetActive(true);

        SetupBackgrounds(unit);

        // Infantry shows two side pictures with captions. Every other unit type falls into the
        // tank branch with a single picture.
        if (unit.unit.UnitType == UnitType.INFANTRY)
        {
            lblSideFront.gameObject.SetActive(true);
            lblSideBack.gameObject.SetActive(true);
            tex_Side[0].gameObject.SetActive(true);
            tex_Side[1].gameObject.SetActive(true);

            // A child named "Sprite" under each caption marks which side is current.
            // CurrentSide.IsFront and CurrentSide.IsBack decide which marker is visible.
            UISprite spr = lblSideFront.transform.FindChild("Sprite").GetComponent<UISprite>();
            if (spr != null)
            {
                spr.gameObject.SetActive(unit.unit.CurrentSide.IsFront);
            }
            
            spr = lblSideBack.transform.FindChild("Sprite").GetComponent<UISprite>();
            if (spr != null)
            {
                spr.gameObject.SetActive(unit.unit.CurrentSide.IsBack);
            }

            tex_Side[0].atlas = unit.GetEditorAtlas(eUnitSideAtlas.front);
            tex_Side[0].spriteName = unit.GetEditorSpriteName(eUnitSideAtlas.front);

            tex_Side[1].atlas = unit.GetEditorAtlas(eUnitSideAtlas.back);
            tex_Side[1].spriteName = unit.GetEditorSpriteName(eUnitSideAtlas.back);

            tex_SideTank.gameObject.SetActive(false);
        }
        else    // TANKS
        {      
            lblSideFront.gameObject.SetActive(false);
            lblSideBack.gameObject.SetActive(false);
            tex_Side[0].gameObject.SetActive(false);
            tex_Side[1].gameObject.SetActive(false);

            tex_SideTank.atlas = unit.GetEditorAtlas(eUnitSideAtlas.front);
            tex_SideTank.spriteName = unit.GetEditorSpriteName(eUnitSideAtlas.front);

            tex_SideTank.gameObject.SetActive(true);

            // Units with DIMENSION_Z below 1 get a vertically squashed picture; for example, 0.5
            // halves the height and keeps the x and z scale. Larger units are reset to scale 1,
            // which also undoes a squash left over from an earlier unit.
            if (unit.DIMENSION_Z < 1.0f)
            {
                Vector3 sc = tex_SideTank.gameObject.transform.localScale;
                sc.y = unit.DIMENSION_Z;
                tex_SideTank.gameObject.transform.localScale = sc;
            }
            else
            {
                tex_SideTank.gameObject.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            }
            
        }

        lblType.text = unit.unit.UnitType.ToString();
        lblName.text = unit.unit.Descr;

        // Runs for tanks too, so side label text is written even while those labels are hidden.
        DisplayUnitSideInfo(unit);

        lblDescr.text = unit.unit.FullDescription;

        // WEAPONS
        int intWeapon = 0;
        // Main weapons are the non-consumable ones plus permanent consumables. The index clamp
        // sends the first weapon to slot 0 and every later one to slot 1. For example, with
        // weapons A, B and C, slot 1 ends up showing C.
        foreach (UnitWeapon weapon in unit.unit.UsableWeapons)
        {
            if (weapon.IsConsumable == false || weapon.IsPermanentWeapon == true)
            {
                UpdateMainWeapon(unit, weapon, intWeapon);
                intWeapon++;
                if (intWeapon > 1) intWeapon = 1;
            }
        }
        
        // Caps the total of consumable weapons plus recruitment options. Only the recruitment loop
        // checks the cap, while the weapon loop is limited by clamping its index to 2.
        const int MaxSharedAssets = 3;
        int intAssets = 0;
        // The index is reset because shared assets use their own sprWeaponShared array. For
        // example, two consumable weapons fill slots 0 and 1 and set intAssets to 2; the first
        // visible recruitment option then takes slot 2, and the loop stops at 3.
        intWeapon = 0;
        foreach (UnitWeapon weapon in unit.unit.UsableWeapons)
        {
            if (weapon.IsConsumable == true && weapon.IsPermanentWeapon == false)
            {
                UpdateExtraWeapon(unit, weapon, intWeapon);
                intWeapon++;
                intAssets++;
                if (intWeapon > 2) intWeapon = 2;
            }
        }

        var recruitment = unit.unit.GetUsableRecruitmentOptions(true, true, false);

        foreach (RecruitmentOption ro in recruitment)
        {
            if(intAssets>=MaxSharedAssets)
            {
                break;
            }

            // Options flagged HideInUnitWindow are skipped and do not count toward the cap.
            if (ro.HideInUnitWindow == false)
            {
                UpdateExtraConsumable(unit, ro, intWeapon);
                intWeapon++;
                if (intWeapon > 2) intWeapon = 2;
                intAssets++;
            }
        }

        // SIDE ABILITIES
        int intAbility = 0;
        const int MaxAbilities = 5;
        // Only the current side's abilities are listed, and the loop stops after the fifth.
        foreach(Ability ab in unit.unit.CurrentSide.Abilities)
        {
            SprAbility[intAbility].gameObject.SetActive(true);

        SprAbility[intAbility].spriteName = ab.Sprite;
            SprAbility[intAbility].GetComponentInChildren<UILabel>().text = ab.Description;
            SprAbility[intAbility].GetComponentInChildren<UISprite>().gameObject.SetActive(true);
            intAbility++;

            if (intAbility >= MaxAbilities) break;
        }

        SetupDamages(unit);

        // Resetting the tween before playing it forward makes the window animate in on every call,
        // even when it is already open.
        TweenScale ts = GetComponent<TweenScale>();
        ts.ResetToBeginning();
        ts.PlayForward();

        // A unit longer than one square also occupies a Rear square, which is shown in the second
        // terrain widget.
        bool IsLong = (unit.unit.Length > 1);
        
        MapSquare square = unit.unit.Front;
        // With no front square, the first terrain widget is left in whatever state it had before.
        if (square != null)
        {
            widTerrain[0].gameObject.SetActive(true);
            SquareInfo sq = vWinInfo_Unit_Square.GetSquareInfo(square);

            UISprite sprSquare = widTerrain[0].transform.FindChild("sprSquare").GetComponent<UISprite>();
            UILabel lblDescr = widTerrain[0].transform.FindChild("lblDescr").GetComponent<UILabel>();

            // A building with a positive DefenseBonus replaces the terrain picture with the room
            // sprite and the caption "Building". A building with zero bonus falls back to the
            // terrain info.
            if (square.Building != null && square.Building.DefenseBonus > 0)
            {
                sprSquare.spriteName = eInfoSpriteType.SQUARE_ROOM.ToString();
                lblDescr.text = "Building";
            }
            else
            {
                sprSquare.spriteName = sq.SpriteName;
                lblDescr.text = sq.TerrainType.ToString();
            }

            sprSquare.gameObject.SetActive(true);

            UILabel lblFrontBack = widTerrain[0].transform.FindChild("lblFrontBack").GetComponent<UILabel>();
            // The front/back caption only matters when the unit covers two squares.
            lblFrontBack.gameObject.SetActive(IsLong);

            ShowSquareTraits(square, sprSquare);
        }

        if (IsLong)
        {
            square = unit.unit.Rear;
            if (square != null)
            {
                // If the rear square is in a building with a bonus, the rear widget is hidden
                // rather than showing "Building" a second time.
                if (square.Building != null && square.Building.DefenseBonus > 0)
                {
                    widTerrain[1].gameObject.SetActive(false);
                }
                else
                {
                    widTerrain[1].gameObject.SetActive(true);
                    SquareInfo sq = vWinInfo_Unit_Square.GetSquareInfo(square);

                    UISprite sprSquare = widTerrain[1].transform.FindChild("sprSquare").GetComponent<UISprite>();
                    UILabel lblDescr = widTerrain[1].transform.FindChild("lblDescr").GetComponent<UILabel>();

                    sprSquare.gameObject.SetActive(true);
                    sprSquare.spriteName = sq.SpriteName;
                    lblDescr.text = sq.TerrainType.ToString();

                    UILabel lblFrontBack = widTerrain[1].transform.FindChild("lblFrontBack").GetComponent<UILabel>();
                    lblFrontBack.gameObject.SetActive(IsLong);

                    ShowSquareTraits(square, sprSquare);
                }
            }
        }
        else
        {
            widTerrain[1].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Shows up to four trait icons (child sprites sprTrait1 to sprTrait4 under the square
    /// picture). All four are hidden first, then filled in this order: defensive value,
    /// crossability, must-stop, line-of-sight block, opportunity fire. Each icon's sprite name is
    /// the upper-cased enum name or a fixed NGUI area or trait name.
    /// </summary>
    private void ShowSquareTraits(MapSquare square, UISprite sprSquare)
    {
        if (square == null || sprSquare == null) return;

        SquareInfo sq = vWinInfo_Unit_Square.GetSquareInfo(square);

        SpriteInfoTypeData sprData = null;
        UISprite[] sprTrait = new UISprite[4];
        for (int i = 0; i <= 3; i++)
        {
            int intIdx = i + 1;
            string strSprTrait = "sprTrait" + intIdx.ToString();
            sprTrait[i] = sprSquare.transform.FindChild(strSprTrait).GetComponent<UISprite>();
            sprTrait[i].gameObject.SetActive(false);
        }

        int intTrait = 0;
        if (sq.Modifiers.DefValue != eSquareDefensiveValue.NONE)
        {
            sprData = Settings.GAMEWORLD.CIM.InfoTypeManager.GetInfo(sq.Modifiers.DefValue.ToString().ToUpper());
            sprTrait[intTrait].gameObject.SetActive(true);
            sprTrait[intTrait].spriteName = sq.Modifiers.DefValue.ToString().ToUpper();
            intTrait++;
        }

        if (sq.Modifiers.SquareCrossableBy != eSquareCrossableBy.ALL)
        {
            sprData = Settings.GAMEWORLD.CIM.InfoTypeManager.GetInfo(sq.Modifiers.SquareCrossableBy.ToString().ToUpper());
            sprTrait[intTrait].gameObject.SetActive(true);
            sprTrait[intTrait].spriteName = sq.Modifiers.SquareCrossableBy.ToString().ToUpper();
            intTrait++;
        }

        if (sq.Modifiers.StopMovement==true)
        {
            sprData = Settings.GAMEWORLD.CIM.InfoTypeManager.GetInfo(eNguiAREA.AREA_MUSTSTOP.ToString());
            sprTrait[intTrait].gameObject.SetActive(true);
            sprTrait[intTrait].spriteName = eNguiAREA.AREA_MUSTSTOP.ToString();
            intTrait++;
        }

        if (sq.Modifiers.SquareBlocksLos != eSquareBlocksLos.NONE)
        {
            sprData = Settings.GAMEWORLD.CIM.InfoTypeManager.GetInfo(sq.Modifiers.SquareBlocksLos.ToString().ToUpper());
            sprTrait[intTrait].gameObject.SetActive(true);
            sprTrait[intTrait].spriteName = sq.Modifiers.SquareBlocksLos.ToString().ToUpper();
            intTrait++;
        }

        // Opportunity fire is added only while fewer than three slots are used. For example, with
        // defensive value, crossability and must-stop all set, it is skipped even when there is no
        // line-of-sight trait. With only the first two set, it goes into slot 2.
        if (intTrait < 3 && sq.Modifiers.OpportunityFire == true)
        {
            sprData = Settings.GAMEWORLD.CIM.InfoTypeManager.GetInfo(eNguiTRAIT.AREA_MODS_OPP.ToString());
            sprTrait[intTrait].gameObject.SetActive(true);
            sprTrait[intTrait].spriteName = eNguiTRAIT.AREA_MODS_OPP.ToString();
            intTrait++;
        }
    }

    /// <summary>
    /// Shorter display path. It plays no sound, leaves other panels alone and lists only primary
    /// weapons and abilities. Shared assets, damages and terrain widgets keep whatever state
    /// HideAllButtons leaves them in.
    /// </summary>
    public void ShowUnit_INFOUNITS(cGameUnit unit)
    {
        if (unit == null) return;

        Panel.gameObject.SetActive(true);
        Panel.enabled = true;
        HideAllButtons();

        lblType.gameObject.SetActive(true);
        lblName.gameObject.SetActive(true);

        btnClose.gameObject.SetActive(true);
        lblDescr.gameObject.SetActive(true);
        lblTitleAbilities.gameObject.SetActive(true);
        lblTitleDamages.gameObject.SetActive(true);
        lblTitleSharedAssets.gameObject.SetActive(true);

        sprBackTitle.gameObject.SetActive(true);
        sprBackTitleFlag.gameObject.SetActive(true);

        if (unit.unit.PlayerSide == PlayerSide.ALLIES)
        {
            sprBackTitle.color = unit.GetNationColorEditor_Light();
            sprBackTitleFlag.spriteName = eFlags.FLAG_SMALL_US.ToString();
        }
        else
        {
            sprBackTitle.color = unit.GetNationColorEditor_Light();
            sprBackTitleFlag.spriteName = eFlags.FLAG_SMALL_GER.ToString();
        }

        sprMainBack.gameObject.SetActive(true);
      
        SetupBackgrounds(unit);

        if (unit.unit.UnitType == UnitType.INFANTRY)
        {
            lblSideFront.gameObject.SetActive(true);
            lblSideBack.gameObject.SetActive(true);
            
            UISprite spr = lblSideFront.transform.FindChild("Sprite").GetComponent<UISprite>();
            if (spr != null)
            {
                spr.gameObject.SetActive(unit.unit.CurrentSide.IsFront);
            }

            spr = lblSideBack.transform.FindChild("Sprite").GetComponent<UISprite>();
            if (spr != null)
            {
                spr.gameObject.SetActive(unit.unit.CurrentSide.IsBack);
            }

            tex_Side[0].gameObject.SetActive(true);
            tex_Side[1].gameObject.SetActive(true);

            tex_Side[0].atlas = unit.GetEditorAtlas(eUnitSideAtlas.front);
            tex_Side[0].spriteName = unit.GetEditorSpriteName(eUnitSideAtlas.front);

            tex_Side[1].atlas = unit.GetEditorAtlas(eUnitSideAtlas.back);
            tex_Side[1].spriteName = unit.GetEditorSpriteName(eUnitSideAtlas.back);

            tex_SideTank.gameObject.SetActive(false);
        }
        else    // TANKS
        {
            lblSideFront.gameObject.SetActive(false);
            lblSideBack.gameObject.SetActive(false);
            tex_Side[0].gameObject.SetActive(false);
            tex_Side[1].gameObject.SetActive(false);

            tex_SideTank.atlas = unit.GetEditorAtlas(eUnitSideAtlas.front);
            tex_SideTank.spriteName = unit.GetEditorSpriteName(eUnitSideAtlas.front);

            tex_SideTank.gameObject.SetActive(true);

            if (unit.DIMENSION_Z < 1.0f)
            {
                Vector3 sc = tex_SideTank.gameObject.transform.localScale;
                sc.y = unit.DIMENSION_Z;
                tex_SideTank.gameObject.transform.localScale = sc;
            }
            else
            {
                tex_SideTank.gameObject.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            }

        }

        lblType.text = unit.unit.UnitType.ToString();
        lblName.text = unit.unit.Descr;

        DisplayUnitSideInfo(unit);

        lblDescr.text = unit.unit.FullDescription;

        // WEAPONS
        int intWeapon = 0;
        // Uses UsableWeapons_OnlyPrimary with the same filter and the same clamp to slot 1 as
        // ShowUnit.
        foreach (UnitWeapon weapon in unit.unit.UsableWeapons_OnlyPrimary)
        {
            if (weapon.IsConsumable == false || weapon.IsPermanentWeapon == true)
            {
                UpdateMainWeapon(unit, weapon, intWeapon);
                intWeapon++;
                if (intWeapon > 1) intWeapon = 1;
            }
        }

        // SIDE ABILITIES
        int intAbility = 0;
        const int MaxAbilities = 5;
        foreach (Ability ab in unit.unit.CurrentSide.Abilities)
        {
            SprAbility[intAbility].gameObject.SetActive(true);
            SprAbility[intAbility].spriteName = ab.Sprite;
            SprAbility[intAbility].GetComponentInChildren<UILabel>().text = ab.Description;
            SprAbility[intAbility].GetComponentInChildren<UISprite>().gameObject.SetActive(true);
            intAbility++;

            if (intAbility >= MaxAbilities) break;
        }

        TweenScale ts = GetComponent<TweenScale>();
        ts.ResetToBeginning();
        ts.PlayForward();
    }

    /// <summary>
    /// Copies the WeaponInfo built by vWinInfo_Unit_Weapon into the slot's child labels: lblDescr
    /// gets the name, and lblA1 to lblA3 get A1 to A3. The weapon's abilities then go into the
    /// slot's block of trait icons.
    /// </summary>
    private void UpdateMainWeapon(cGameUnit unit, UnitWeapon w, int weaponIdx)
    {
        WeaponInfo wi = vWinInfo_Unit_Weapon.GetWeaponSpriteInfo(w, unit);

        sprWeapon[weaponIdx].gameObject.SetActive(true);
        
        sprWeapon[weaponIdx].spriteName = wi.SpriteName;
        sprWeapon[weaponIdx].transform.FindChild("lblDescr").GetComponent<UILabel>().text = wi.Name;
        sprWeapon[weaponIdx].transform.FindChild("lblA1").GetComponent<UILabel>().text = wi.A1;
        sprWeapon[weaponIdx].transform.FindChild("lblA2").GetComponent<UILabel>().text = wi.A2;
        sprWeapon[weaponIdx].transform.FindChild("lblA3").GetComponent<UILabel>().text = wi.A3;

        var tr = sprWeapon[weaponIdx].GetComponentInChildren<UISprite>();
        if (tr != null)
        {
            tr.gameObject.SetActive(true);
        }

        // Each slot owns three trait icons starting at weaponIdx * 3, so a weapon is expected to
        // have at most three abilities; otherwise it writes into the next slot's icons or past the
        // end of the array.
        int intAbility = 0 + weaponIdx * 3;
        foreach (Ability ab in w.Abilities)
        {
            sprWTrait[intAbility].gameObject.SetActive(true);
            sprWTrait[intAbility].spriteName = ab.Sprite;

            string descr = ab.Description;
            // Turns the two-character sequence backslash-n stored in the description into a real
            // line break. For example, "Range\nbonus" written with a literal backslash renders on
            // two lines.
            string descr1 = descr.Replace("\\n", "\n");
            sprWTrait[intAbility].GetComponentInChildren<UILabel>().text = descr1; 
            intAbility++;
        }
    }

    /// <summary>
    /// Fills a shared slot for a consumable weapon. It always uses the ATLAS_FIRE1 atlas, a 90 by
    /// 90 icon on a 116 by 116 back, and visible lblA1 to lblA3. These settings are reapplied each
    /// time because UpdateExtraConsumable changes them on the same slots.
    /// </summary>
    private void UpdateExtraWeapon(cGameUnit unit, UnitWeapon w, int weaponIdx)
    {
        WeaponInfo wi = vWinInfo_Unit_Weapon.GetWeaponSpriteInfo(w, unit);

        sprWeaponShared[weaponIdx].gameObject.SetActive(true);

        sprWeaponShared[weaponIdx].atlas = Settings.GAMEWORLD.CIM.getAtlas(eAtlases.ATLAS_FIRE1.ToString());
        sprWeaponShared[weaponIdx].spriteName = wi.SpriteName;
        sprWeaponShared[weaponIdx].transform.FindChild("lblDescr").GetComponent<UILabel>().text = wi.Name;
        sprWeaponShared[weaponIdx].transform.FindChild("lblA1").GetComponent<UILabel>().text = wi.A1;
        sprWeaponShared[weaponIdx].transform.FindChild("lblA2").GetComponent<UILabel>().text = wi.A2;
        sprWeaponShared[weaponIdx].transform.FindChild("lblA3").GetComponent<UILabel>().text = wi.A3;

        sprWeaponShared[weaponIdx].transform.FindChild("lblA1").GetComponent<UILabel>().gameObject.SetActive(true);
        sprWeaponShared[weaponIdx].transform.FindChild("lblA2").GetComponent<UILabel>().gameObject.SetActive(true);
        sprWeaponShared[weaponIdx].transform.FindChild("lblA3").GetComponent<UILabel>().gameObject.SetActive(true);

        sprWeaponShared[weaponIdx].width = 90;
        sprWeaponShared[weaponIdx].height = 90;

        UISprite sprBack = sprWeaponShared[weaponIdx].transform.FindChild("sprBack").gameObject.GetComponent<UISprite>();
        sprBack.gameObject.SetActive(true);
        sprBack.width = 116;
        sprBack.height = 116;

        // SPR AVAILABLE
        UISprite sprAv = sprWeaponShared[weaponIdx].transform.FindChild("sprAvailable").GetComponent<UISprite>();
        UILabel lblAv = sprAv.GetComponentInChildren<UILabel>();
        // The available-count badge shows the linked recruitment option's Count, or stays blank
        // when the weapon has none.
        if (w.RecruitmentOption != null)
        {
            lblAv.text = w.RecruitmentOption.Count.ToString();
        }
        else
        {
            lblAv.text = string.Empty;
        }

        // AddMissingComponent adds the component only if it is absent, so repeated calls reuse it.
        // Setup receives the weapon and a null consumable.
        scriptSpriteAssetType sat = NGUITools.AddMissingComponent<scriptSpriteAssetType>(sprWeaponShared[weaponIdx].gameObject);
        sat.Setup(unit, w, null, null, eAbilities.NONE);
    }

    /// <summary>
    /// Fills a shared slot from a recruitment option. The atlas comes from
    /// ConsumableInfo.AtlasName, the icon is a narrower 70 by 90 on a 100 by 116 back, and the
    /// three attribute labels are hidden.
    /// </summary>
    private void UpdateExtraConsumable(cGameUnit unit, RecruitmentOption ro, int weaponIdx)
    {
        ConsumableInfo ci = vWinInfo_Unit_Weapon.GetConsumabeInfo(ro);

        sprWeaponShared[weaponIdx].gameObject.SetActive(true);

        sprWeaponShared[weaponIdx].atlas = Settings.GAMEWORLD.CIM.getAtlas(ci.AtlasName);
        sprWeaponShared[weaponIdx].spriteName = ci.SpriteName;
        sprWeaponShared[weaponIdx].transform.FindChild("lblDescr").GetComponent<UILabel>().text = ci.Name;

        var tr = sprWeaponShared[weaponIdx].GetComponentInChildren<UISprite>();
        if (tr != null)
        {
            tr.gameObject.SetActive(true);
        }

        sprWeaponShared[weaponIdx].width = 70;
        sprWeaponShared[weaponIdx].height = 90;

        UISprite sprBack = sprWeaponShared[weaponIdx].transform.FindChild("sprBack").GetComponent<UISprite>();
        sprBack.gameObject.SetActive(true);
        sprBack.width = 100;
        sprBack.height = 116;

        sprWeaponShared[weaponIdx].transform.FindChild("lblA1").GetComponent<UILabel>().gameObject.SetActive(false);
        sprWeaponShared[weaponIdx].transform.FindChild("lblA2").GetComponent<UILabel>().gameObject.SetActive(false);
        sprWeaponShared[weaponIdx].transform.FindChild("lblA3").GetComponent<UILabel>().gameObject.SetActive(false);

        // SPR AVAILABLE
        UISprite sprAv = sprWeaponShared[weaponIdx].transform.FindChild("sprAvailable").GetComponent<UISprite>();
        UILabel lblAv = sprAv.GetComponentInChildren<UILabel>();
        if (ro != null)
        {
            lblAv.text = ro.Count.ToString();
        }
        else
        {
            lblAv.text = string.Empty;
        }

        scriptSpriteAssetType sat = NGUITools.AddMissingComponent<scriptSpriteAssetType>(sprWeaponShared[weaponIdx].gameObject);
        // Here Setup receives the consumable info and a null weapon, the reverse of
        // UpdateExtraWeapon.
        sat.Setup(unit, null, null, ci, eAbilities.NONE);
    }

    /// <summary>
    /// This window has nothing to reveal, so the override is empty.
    /// </summary>
    public override void ShowAllButtons()
	{
    }

    /// <summary>
    /// UIButton.current is the NGUI button whose click is being handled. Only btnClose is acted on;
    /// other buttons are ignored.
    /// </summary>
    public override void Button_Click()
	{
		GameObject go = UIButton.current.gameObject;
		
        if (go.name == "btnClose")
		{
            // Panels must be restored before Close, undoing the HideAllPanels_UNITINFO call made
            // in ShowUnit.
            Settings.GAMEWORLD.CIM.NguiWindowsManager.ShowAllPanels_UNITINFO();
			Close ();
			return;
		}
    }

    public void Close()
	{
        Utilities.soundManager.PlaySound(eAudioSourcesVARIOUS.VARIOUS.ToString(),
                                        eSoundsVARIOUS.putdown_woodlarge_01.ToString(), 0.0f, audioSource);

        HideAllButtons();
    }

    /// <summary>
    /// Returns the same string as the static Name field.
    /// </summary>
    public override string GetType()
    {
        return "vWinInfo_Unit";
    }
}

/// <summary>
/// Text for one weapon slot, filled by vWinInfo_Unit_Weapon.GetWeaponSpriteInfo. Fields default to
/// empty strings, so any left unset show as blank labels.
/// </summary>
public class WeaponInfo
{
    public string Name = string.Empty;
    public string SpriteName = string.Empty;
    public string A1 = string.Empty;
    public string A2 = string.Empty;
    public string A3 = string.Empty;
}

/// <summary>
/// Text and atlas for one shared consumable slot. AtlasName is passed to getAtlas, and RO is not
/// read in this window.
/// </summary>
public class ConsumableInfo
{
    public RecruitmentOption RO;
    public string Name = string.Empty;
    public string SpriteName = string.Empty;
    public string AtlasName = string.Empty;
}
