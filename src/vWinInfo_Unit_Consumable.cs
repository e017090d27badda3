/*
 * Shows a popup for a shared consumable of a unit: its sprite from a named atlas, one trait slot
 * per ability and the count left. ShowConsumable decides whether a redraw is needed, stores the
 * ConsumableInfo and the unit, and calls UpdateConsumable to fill the widgets. GetConsumabeInfo is
 * a static helper that maps a recruitment option's name to a display name, atlas and sprite. Start
 * must run before anything is shown, because it finds the widgets.
 */
using UnityEngine;

public class vWinInfo_Unit_Consumable : vNguiWindow
{
    public static string Name = "vWinInfo_Unit_Consumable";
    
    private Camera camera2D;
    private Camera camera3D;
    
    private UISprite sprBackWeapon;
    private UISprite sprWeapon; //primary weapon
    /// <summary>
    /// Trait slots filled in order by UpdateConsumable, one for each ability of the recruitment
    /// option.
    /// </summary>
    private UISprite[] sprWTrait = null; //weapon's traits
    private UISprite btnClose;
    private UILabel lblType;
    private UISprite sprAvailable;
    private UILabel lblNumber;
    private UILabel lblInfo;
    private UILabel lblMessageBottom;

    private ConsumableInfo ci = null;

    private cGameUnit unit = null;

    /// <summary>
    /// Finds the panel, the cameras and the widgets by name; lblNumber and lblInfo are children of
    /// sprAvailable. Everything ends hidden until ShowConsumable.
    /// </summary>
    private void Start()
    {
        Panel = transform.GetComponent<UIPanel>();

        camera2D = GameObject.FindGameObjectWithTag("CAMERA2D").GetComponent<Camera>();
        camera3D = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();

        sprBackWeapon = getSprite("sprBackWeapon");
        sprWeapon = getSprite("sprWeapon1");
        sprWTrait = getSprites(3, 1, 3, "sprWTrait");
        sprAvailable = getSprite("sprAvailable");
        btnClose = getSprite("btnClose");

        lblType = sprBackWeapon.GetComponentInChildren<UILabel>();
        lblMessageBottom = getLabel("lblMessageBottom");
        lblNumber = sprAvailable.transform.FindChild("lblNumber").GetComponent<UILabel>();
        lblInfo = sprAvailable.transform.FindChild("lblInfo").GetComponent<UILabel>();

        //preparation of the info shows
        HideAllButtons();
    }

    public void ShowConsumable(ConsumableInfo _ci, cGameUnit u)
    {
        // The window redraws when no unit has been shown yet, when no info is passed, when the
        // recruitment option differs or when the underlying unit differs. A repeat call for the
        // same option and unit does nothing, so the sound and the animation do not replay.
        if (unit == null || _ci == null || _ci.RO != this.ci.RO || u.unit != unit.unit)
        {
            Utilities.soundManager.PlaySound("VARIOUS", eSoundsVARIOUS.select_11.ToString(), 0f, audioSource);
            unit = u;
            ci = _ci;

            Panel.enabled = true;
            ShowPanel(true, Panel);
            sprBackWeapon.gameObject.SetActive(true);

            UpdateConsumable();

            // Rewinding first makes the scale-in animation start again from its beginning.
            TweenScale ts = GetComponent<TweenScale>();
            ts.ResetToBeginning();
            ts.PlayForward();
        }
    }

    /// <summary>
    /// Clearing the unit makes the next ShowConsumable call redraw, whatever it is passed.
    /// </summary>
    public void Reset()
    {
        ci = null;
        unit = null;

    }

    /// <summary>
    /// The atlas must be set before the sprite name, because the name is looked up in that atlas.
    /// </summary>
    private void UpdateConsumable()
    {
        sprWeapon.gameObject.SetActive(true);
        sprWeapon.atlas = Settings.GAMEWORLD.CIM.getAtlas(ci.AtlasName);
        sprWeapon.spriteName = ci.SpriteName;
        sprWeapon.transform.FindChild("lblDescr").GetComponent<UILabel>().text = ci.Name;
        GameObject sprBack = sprWeapon.transform.FindChild("sprBack").gameObject;
        if (sprBack != null)
        {
            sprBack.SetActive(true);
        }

        // All trait slots are hidden first, so slots left over from an earlier consumable do not
        // stay visible.
        foreach (UISprite sp in sprWTrait)
        {
            sp.gameObject.SetActive(false);
        }
        int n = 0;
        // Each ability takes the next slot, so there must be no more abilities than trait slots.
        foreach (Ability ab in ci.RO.Abilities)
        {
            sprWTrait[n].gameObject.SetActive(true);
            sprWTrait[n].spriteName = ab.Sprite;

            sprWTrait[n].GetComponentInChildren<UILabel>().text = ab.Description;
            n++;
        }

        //gui bottom
        lblMessageBottom.gameObject.SetActive(true);
        lblMessageBottom.text = "This asset is shared with other friendly units";

        //groups and number
        sprAvailable.gameObject.SetActive(true);
        lblNumber.gameObject.SetActive(true);
        lblInfo.gameObject.SetActive(true);

        // Both labels come from the same count: a count of 3 gives 3 on the number and the
        // translated round(s) left text after it.
        lblNumber.text = ci.RO.Count.ToString();
        lblInfo.text = ci.RO.Count.ToString() + " " + LabelTranslator.Translate("round(s) left");
    }

    //data initializer method for the static windows: weapon, ammo, trait...
    public static ConsumableInfo GetConsumabeInfo(RecruitmentOption ro)
    {
        // Only the four listed option names set fields, and for each one the sprite name is the
        // option name itself. Any other name returns the info with ConsumableInfo's defaults. RO
        // is not assigned here, though UpdateConsumable reads ci.RO.
        ConsumableInfo info = new ConsumableInfo();

        if (ro.Name == "US_RECRUT_VETERAN")
        {
            info.Name = "Veteran";
            info.AtlasName = "CounterUSAAtlas";
            info.SpriteName = ro.Name;
        }
        else if (ro.Name == "US_RECRUT_MAT_AMMO")
        {
            info.Name = "Ammo";
            info.AtlasName = "CounterUSAAtlas";
            info.SpriteName = ro.Name;
        }
        else if (ro.Name == "GE_RECRUT_ITEM_VETERAN")
        {
            info.Name = "Veteran";
            info.AtlasName = "CounterGERAtlas";
            info.SpriteName = ro.Name;
        }
        else if (ro.Name == "GE_RECRUT_MAT_AMMO1")
        {
            info.Name = "Ammo";
            info.AtlasName = "CounterGERAtlas";
            info.SpriteName = ro.Name;
        }

        return info;
    }

    /// <summary>
    /// Left empty because ShowConsumable and UpdateConsumable switch on each widget themselves.
    /// </summary>
    public override void ShowAllButtons()
    {

    }

    public override void Button_Click()
    {
        GameObject btnClicked = UIButton.current.gameObject;

        if (btnClicked.name == "btnClose")
        {
            // Restores the other panels, then hides this one without the close sound and without
            // clearing the stored state.
            Settings.GAMEWORLD.CIM.NguiWindowsManager.ShowAllPanels();
            HideAllButtons();
        }
    }

    /// <summary>
    /// Returns the same string as Name.
    /// </summary>
    public override string GetType()
    {
        return "vWinInfo_Unit_Consumable";
    }
}
