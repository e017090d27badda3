/*
 * Shows a popup describing one map square: its terrain sprite and name, a description, and up to
 * four trait icons for defence, crossing limits, forced stop, blocked line of sight and
 * opportunity fire. ShowSquare stores the square, opens the building window as well when the
 * square has a building with a defence bonus, and calls SetupSquare. SetupSquare gets its data
 * from the static GetSquareInfo, which turns the square's numbers and flags into enum values.
 * SquareInfo finds the terrain sprite and description through the info type manager. Start must
 * run first to find the widgets.
 */
using System;
using UnityEngine;

public class vWinInfo_Unit_Square : vNguiWindow
{
    public static string Name = "vWinInfo_Unit_Square";
    
    private Camera camera2D;
    private Camera camera3D;
    
    private UISprite sprBackArea;
    private UISprite sprSquare;
    private UISprite lblSquare;
    private UILabel lblDescr;
    private UILabel lblDescr2;
    
    
    /// <summary>
    /// Trait slots filled from index 0 in the fixed order SetupSquare checks.
    /// </summary>
    private UISprite[] sprWTrait = null; //area's traits
    private UISprite btnClose;

    private MapSquare Square = null;

    /// <summary>
    /// Finds the panel, the cameras and the widgets by name, then hides everything until
    /// ShowSquare.
    /// </summary>
    private void Start()
    {
        Panel = transform.GetComponent<UIPanel>();

        camera2D = GameObject.FindGameObjectWithTag("CAMERA2D").GetComponent<Camera>();
        camera3D = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();

        sprBackArea = getSprite("sprBackArea");
        sprSquare = getSprite("sprSquare");
        sprWTrait = getSprites(4, 1, 4, "sprWTrait");
        btnClose = getSprite("btnClose");

        lblDescr = getLabel("lblDescr");
        lblDescr2 = getLabel("lblDescr2");

        //preparation of the info shows
        HideAllButtons();
    }

    /// <summary>
    /// A null square is ignored. A building window is opened alongside this one only when the
    /// building's defence bonus is above zero.
    /// </summary>
    public void ShowSquare(MapSquare s)
    {
        if (s != null)
        {
            Square = s;

            if (Square.Building != null && Square.Building.DefenseBonus > 0)
            {
                vWinInfo_Building w = (vWinInfo_Building)Settings.GAMEWORLD.CIM.NguiWindowsManager.GetWindow(vWinInfo_Building.Name);
                w.ShowBuilding(Square.Building);
            }

            Panel.enabled = true;
            ShowPanel(true, Panel);
            sprBackArea.gameObject.SetActive(true);

            SetupSquare(s);

            // Rewinding first makes the scale-in animation replay on every call.
            TweenScale ts = GetComponent<TweenScale>();
            ts.ResetToBeginning();
            ts.PlayForward();
        }
    }

    /// <summary>
    /// Clears only the stored square; the widgets stay as they are.
    /// </summary>
    public void Reset()
    {
        Square = null;
    }

    /// <summary>
    /// Every trait slot is hidden first, and each modifier that applies fills the next free slot.
    /// Each icon's sprite name is also the key for its description in the info type manager.
    /// </summary>
    private void SetupSquare(MapSquare s)
    {
        if (s == null)
            return;

        Utilities.soundManager.PlaySound("VARIOUS", eSoundsVARIOUS.select_11.ToString(), 0f, audioSource);

        SquareInfo si = GetSquareInfo(s);
        sprSquare.gameObject.SetActive(true);
        sprSquare.spriteName = si.SpriteName;
        lblDescr.text = si.TerrainType.ToString();
        lblDescr2.text = LabelTranslator.Translate(si.Descr);

        foreach (UISprite sp in sprWTrait)
        {
            sp.gameObject.SetActive(false);
        }
        int n = 0;
        SpriteInfoTypeData info = null;
        //the following sorting of the ifs is important
        if (si.Modifiers.DefValue != eSquareDefensiveValue.NONE)
        {
            info = Settings.GAMEWORLD.CIM.InfoTypeManager.GetInfo(si.Modifiers.DefValue.ToString().ToUpper());

            sprWTrait[n].gameObject.SetActive(true);
            sprWTrait[n].spriteName = si.Modifiers.DefValue.ToString().ToUpper();
            sprWTrait[n].GetComponentInChildren<UILabel>().text = info.DESCR;
            n++;
        }
        if (si.Modifiers.SquareCrossableBy != eSquareCrossableBy.ALL)
        {
            info = Settings.GAMEWORLD.CIM.InfoTypeManager.GetInfo(si.Modifiers.SquareCrossableBy.ToString().ToUpper());

            sprWTrait[n].gameObject.SetActive(true);
            sprWTrait[n].spriteName = si.Modifiers.SquareCrossableBy.ToString().ToUpper();
            sprWTrait[n].GetComponentInChildren<UILabel>().text = info.DESCR;
            n++;
        }
        if (si.Modifiers.StopMovement)
        {
            info = Settings.GAMEWORLD.CIM.InfoTypeManager.GetInfo("AREA_MUSTSTOP");

            sprWTrait[n].gameObject.SetActive(true);
            sprWTrait[n].spriteName = "AREA_MUSTSTOP";
            sprWTrait[n].GetComponentInChildren<UILabel>().text = info.DESCR;
            n++;
        }
        if (si.Modifiers.SquareBlocksLos != eSquareBlocksLos.NONE)
        {
            info = Settings.GAMEWORLD.CIM.InfoTypeManager.GetInfo(si.Modifiers.SquareBlocksLos.ToString().ToUpper());

            sprWTrait[n].gameObject.SetActive(true);
            sprWTrait[n].spriteName = si.Modifiers.SquareBlocksLos.ToString().ToUpper();
            sprWTrait[n].GetComponentInChildren<UILabel>().text = info.DESCR;
            n++;
        }
        // Opportunity fire shows only if fewer than three traits came before it. For example, a
        // square with AREA_DEF2, limited crossing and a forced stop already has n = 3, so its
        // opportunity fire icon is left out.
        if (n < 3 && si.Modifiers.OpportunityFire != false)
        {
            info = Settings.GAMEWORLD.CIM.InfoTypeManager.GetInfo("AREA_MODS_OPP");

            sprWTrait[n].gameObject.SetActive(true);
            sprWTrait[n].spriteName = "AREA_MODS_OPP";
            sprWTrait[n].GetComponentInChildren<UILabel>().text = info.DESCR;
            n++;
        }
    }

    /// <summary>
    /// Builds the display data for a square without touching any widget.
    /// </summary>
    public static SquareInfo GetSquareInfo(MapSquare s)
    {
        SquareInfo info = new SquareInfo(s.TerrainType);
        SquareModifiersInfo modifiers = new SquareModifiersInfo();

        // Defence bonuses 1 to 4 map to AREA_DEF1 to AREA_DEF4; 0, negative values and values
        // above 4 all give NONE.
        if (s.DefenseBonus == 0)
        {
            modifiers.DefValue = eSquareDefensiveValue.NONE;
        }
        else if (s.DefenseBonus == 1)
        {
            modifiers.DefValue = eSquareDefensiveValue.AREA_DEF1;
        }
        else if (s.DefenseBonus == 2)
        {
            modifiers.DefValue = eSquareDefensiveValue.AREA_DEF2;
        }
        else if (s.DefenseBonus == 3)
        {
            modifiers.DefValue = eSquareDefensiveValue.AREA_DEF3;
        }
        else if (s.DefenseBonus == 4)
        {
            modifiers.DefValue = eSquareDefensiveValue.AREA_DEF4;
        }
        else
        {
            modifiers.DefValue = eSquareDefensiveValue.NONE;
        }

        modifiers.StopMovement = s.MustStop;
        modifiers.OpportunityFire = s.OpportunityFire;

        // Bocage always blocks all line of sight, whatever its LOSPenalty. Otherwise a penalty of
        // 1 or 2 maps to a block level, and any other value gives NONE.
        if (s.TerrainType == MapTerrainType.BOCAGE)
        {
            modifiers.SquareBlocksLos = eSquareBlocksLos.AREA_BLOCKALL;
        }
        else if (s.LOSPenalty == 1)
        {
            modifiers.SquareBlocksLos = eSquareBlocksLos.AREA_BLOCK1;
        }
        else if (s.LOSPenalty == 2)
        {
            modifiers.SquareBlocksLos = eSquareBlocksLos.AREA_BLOCK2;
        }
        else
        {
            modifiers.SquareBlocksLos = eSquareBlocksLos.NONE;
        }

        bool infCross = s.CanBeCrossedBy2(UnitType.INFANTRY);
        bool vehCross = s.CanBeCrossedBy2(UnitType.VEHICLE);
        bool tankCross = s.CanBeCrossedBy2(UnitType.TANK);
        // Only three crossing patterns get their own icon: no type can cross (000), infantry only
        // (100), or infantry and tanks but not vehicles (101). Every other combination, including
        // all three types crossing, counts as ALL, and ALL is not shown as a trait.
        if (infCross == false && vehCross == false && tankCross == false)
        {
            modifiers.SquareCrossableBy = eSquareCrossableBy.AREA_CROSSBY_000;
        }
        else if (infCross == true && vehCross == false && tankCross == false)
        {
            modifiers.SquareCrossableBy = eSquareCrossableBy.AREA_CROSSBY_100;
        }
        else if (infCross == true && vehCross == false && tankCross == true)
        {
            modifiers.SquareCrossableBy = eSquareCrossableBy.AREA_CROSSBY_101;
        }
        else if (infCross == true && vehCross == true && tankCross == true)
        {
            modifiers.SquareCrossableBy = eSquareCrossableBy.ALL;
        }
        else
        {
            modifiers.SquareCrossableBy = eSquareCrossableBy.ALL;
        }

        info.Modifiers = modifiers;

        return info;
    }

    /// <summary>
    /// Only btnClose reacts, and it closes this window without calling ShowAllPanels.
    /// </summary>
    public override void Button_Click()
    {
        GameObject btnClicked = UIButton.current.gameObject;

        if (btnClicked.name == "btnClose")
        {
            Close();
        }
    }

    /// <summary>
    /// Plays the close sound and hides the widgets; the stored square is kept until Reset.
    /// </summary>
    public void Close()
    {
        Utilities.soundManager.PlaySound("VARIOUS", eSoundsVARIOUS.putdown_woodlarge_01.ToString(), 0f, audioSource);
        HideAllButtons();
    }

    /// <summary>
    /// Returns the same string as Name.
    /// </summary>
    public override string GetType()
    {
        return "vWinInfo_Unit_Square";
    }
}


/// <summary>
/// Display data for one square, filled by GetSquareInfo.
/// </summary>
public class SquareInfo
{
    public MapTerrainType TerrainType;
    public SquareModifiersInfo Modifiers;
    public string Descr = string.Empty;
    public string SpriteName = string.Empty;


    /// <summary>
    /// Builds a key from the terrain name, for example BOCAGE gives SQUARE_BOCAGE, and parses it
    /// into eInfoSpriteType ignoring case. Enum.Parse throws if no member matches, so every terrain
    /// type needs a matching member. The sprite name and description come from the info manager
    /// entry for that member.
    /// </summary>
    public SquareInfo(MapTerrainType tt)
    {
        string s = "SQUARE_" + tt.ToString().ToUpper();
        eInfoSpriteType spritetype = (eInfoSpriteType)System.Enum.Parse(typeof(eInfoSpriteType), s.ToString(), true);
        SpriteInfoTypeData info = Settings.GAMEWORLD.CIM.InfoTypeManager.GetInfo(spritetype);
        this.SpriteName = info.SPRITENAME;
        this.Descr = info.DESCR;
        this.TerrainType = tt;
    }
}

/// <summary>
/// The defaults describe a square with no modifiers: no icons at all, since ALL crossing and NONE
/// values are skipped by SetupSquare.
/// </summary>
public class SquareModifiersInfo
{
    public eSquareDefensiveValue DefValue = eSquareDefensiveValue.NONE;
    public bool StopMovement = false;
    public bool OpportunityFire = false;
    public eSquareBlocksLos SquareBlocksLos = eSquareBlocksLos.NONE;
    public eSquareCrossableBy SquareCrossableBy = eSquareCrossableBy.ALL;
}
