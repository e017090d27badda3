/*
 * Shows a popup that describes one ability of a unit. ShowAbility stores the ability and the unit,
 * opens the panel and calls UpdateAbility. UpdateAbility builds an AbilityInfo and copies its text
 * keys, sprite names and on/off state into the widgets. AbilityInfo turns the ability and unit,
 * plus the clicked button for ammo and fire on the move, into that state. The close button hides
 * the window and restores the other panels. Start must have run first, because it looks up every
 * widget the other methods write to.
 */
using UnityEngine;

public class vWinInfo_Unit_Ability : vNguiWindow
{
    /// <summary>
    /// Same string that GetType returns for this window.
    /// </summary>
    public static string Name = "vWinInfo_Unit_Ability";
    
    private Camera camera2D;
    private Camera camera3D;
                        
    private UISprite sprBackWeapon;
    private UISprite sprAbility;
    private UISprite btnClose;
    private UILabel lblType;
    private UISprite sprAvailable;
    private UILabel lblInfo;
    private UILabel lblMessageBottom;
    private UILabel lblMainDescr;

    /// <summary>
    /// Ability and unit currently on display; they go back to NONE and null on Reset.
    /// </summary>
    private eAbilities ability = eAbilities.NONE;

    private cGameUnit unit = null;

    /// <summary>
    /// Finds the panel, the cameras and the widgets under goBase. lblType is the first label under
    /// sprBackWeapon, and lblInfo is a child of sprAvailable. Everything ends hidden, so nothing
    /// shows until ShowAbility.
    /// </summary>
    private void Start()
    {
        Panel = transform.GetComponent<UIPanel>();

        camera2D = GameObject.FindGameObjectWithTag("CAMERA2D").GetComponent<Camera>();
        camera3D = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();

        GameObject goBase = Panel.transform.FindChild("goBase").gameObject;
        sprBackWeapon = getSprite("sprBackWeapon", goBase);
        sprAbility = getSprite("sprAbility", goBase);
        sprAvailable = getSprite("sprAvailable", goBase);
        btnClose = getSprite("btnClose", goBase);

        lblType = sprBackWeapon.GetComponentInChildren<UILabel>();
        lblMessageBottom = getLabel("lblMessageBottom", goBase);
        lblInfo = sprAvailable.transform.FindChild("lblInfo").GetComponent<UILabel>();
        lblMainDescr = getLabel("lblMainDescr", goBase);

        //preparation of the info shows
        HideAllButtons();
    }

    /// <summary>
    /// The optional button is passed on to AbilityInfo, which reads it only for ammo and the fire
    /// on the move abilities.
    /// </summary>
    public void ShowAbility(eAbilities a, cGameUnit u, GameObject button = null)
    {
        // A NONE ability is ignored: no sound plays, the stored state is kept and the window stays
        // as it was.
        if (a != eAbilities.NONE)
        {
            Utilities.soundManager.PlaySound("VARIOUS", eSoundsVARIOUS.select_11.ToString(), 0f, audioSource);
            ability = a;
            unit = u;

            Panel.enabled = true;
            ShowPanel(true, Panel);
            sprBackWeapon.gameObject.SetActive(true);
            btnClose.gameObject.SetActive(true);

            UpdateAbility(button);

            // Rewinding the tween before playing it makes the scale-in animation replay every
            // time, even when the window is already open.
            TweenScale ts = GetComponent<TweenScale>();
            ts.ResetToBeginning();
            ts.PlayForward();
        }
    }

    /// <summary>
    /// Clears the stored ability and unit only; it does not hide any widgets.
    /// </summary>
    public void Reset()
    {
        ability = eAbilities.NONE;
        unit = null;
    }

    /// <summary>
    /// Takes the sprite from AbilityInfo first, then overrides it for ammo and the three fire on
    /// the move levels. Ammo picks the sprite by the player's own side, so an allied player sees
    /// AMMO_US and the other side sees AMMO_GER.
    /// </summary>
    private void UpdateAbility(GameObject button)
    {
        AbilityInfo data = new AbilityInfo(ability, unit, button);

        //sprites
        sprAbility.gameObject.SetActive(true);
        sprAbility.spriteName = data.spriteName;
        if (ability == eAbilities.ammo)
        {
            if (Settings.GAMEWORLD.GAME_Model.scenario.GameState.OwnSide == PlayerSide.ALLIES)
            {
                sprAbility.spriteName = "AMMO_US";
            }
            else
            {
                sprAbility.spriteName = "AMMO_GER";
            }
        }
        else if (ability == eAbilities.fireonthemove2)
        {
            sprAbility.spriteName = "FireOnTheMove2";
        }
        else if (ability == eAbilities.fireonthemove1)
        {
            sprAbility.spriteName = "FireOnTheMove1";
        }
        else if (ability == eAbilities.fireonthemove0)
        {
            sprAbility.spriteName = "FireOnTheMove0";
        }

        // The ability's title goes on the lblDescr child of the ability sprite.
        sprAbility.transform.FindChild("lblDescr").GetComponent<UILabel>().text = data.Name;
        GameObject sprBack = sprAbility.transform.FindChild("sprBack").gameObject;
        if (sprBack != null)
        {
            sprBack.SetActive(true);
        }

        //lblMainDescr
        lblMainDescr.text = data.MainDescr;
        lblMainDescr.gameObject.SetActive(true);

        //gui bottom
        lblMessageBottom.gameObject.SetActive(true);
        lblMessageBottom.text = data.StatusDescr;

        //groups and number
        sprAvailable.spriteName = data.spriteAbailableName;
        sprAvailable.gameObject.SetActive(true);

        UILabel lblInfo = sprAvailable.transform.FindChild("lblInfo").GetComponent<UILabel>();
        // The label shows the literal ON or OFF, matching the green or plain icon chosen in
        // AbilityInfo.
        lblInfo.text = (data.isON == true) ? "ON" : "OFF";
        lblInfo.gameObject.SetActive(true);
    }

    /// <summary>
    /// Left empty because ShowAbility and UpdateAbility switch on each widget themselves.
    /// </summary>
    public override void ShowAllButtons()
    {

    }

    /// <summary>
    /// Only a click on the object named btnClose has any effect; other buttons are ignored.
    /// </summary>
    public override void Button_Click()
    {
        GameObject btnClicked = UIButton.current.gameObject;

        if (btnClicked.name == "btnClose")
        {
            // The other panels are restored through the windows manager before this one hides
            // itself.
            Settings.GAMEWORLD.CIM.NguiWindowsManager.ShowAllPanels();
            Close();
        }
    }

    /// <summary>
    /// Plays the close sound and hides the widgets but keeps the stored ability and unit; Reset
    /// clears those.
    /// </summary>
    public void Close()
    {
        Utilities.soundManager.PlaySound("VARIOUS", eSoundsVARIOUS.putdown_woodlarge_01.ToString(), 0f, audioSource);
        HideAllButtons();
    }

    /// <summary>
    /// Returns the window's identifying string, the same value as Name.
    /// </summary>
    public override string GetType()
    {
        return "vWinInfo_Unit_Ability";
    }
}


/// <summary>
/// Display data for one ability: text keys, sprite names and whether the ability counts as on.
/// </summary>
public class AbilityInfo
{
    public string spriteName = string.Empty;
    public string Name = string.Empty;
    public string MainDescr = string.Empty;
    public string StatusDescr = string.Empty;
    public string spriteAbailableName = string.Empty;

    /// <summary>
    /// Stays false for any ability the constructor does not handle, so the window then shows OFF.
    /// </summary>
    public bool isON = false;
    public cGameUnit unit;

    /// <summary>
    /// Each handled ability sets Name, MainDescr, StatusDescr, sprite names and isON. The status
    /// key and the available icon always follow isON: on gives the _ON key with the green icon, off
    /// gives the _OFF key with the plain icon. An unhandled ability leaves every string empty.
    /// </summary>
    public AbilityInfo(eAbilities a, cGameUnit u, GameObject button)
    {
        if (a == eAbilities.ambush)
        {
            Name = "AMBUSH";

            // The side's setting is a nullable bool, and an unset value counts as on; only an
            // explicit false turns ambush off.
            isON = u.unit.CurrentSide.Ambush.HasValue ? (bool)u.unit.CurrentSide.Ambush : true;

            MainDescr = "AMBUSH_INFO";

            if (isON)
            {
                StatusDescr = "AMBUSH_INFO_ON";
                spriteAbailableName = "APP_NOTIFICATION_ICON_GREEN";
            }
            else
            {
                StatusDescr = "AMBUSH_INFO_OFF";
                spriteAbailableName = "APP_NOTIFICATION_ICON";
            }

            spriteName = "Ambush";
        }
        else if (a == eAbilities.opportunity)
        {
            Name = "OPPORTUNITY FIRE";

            //opp fire on or off
            isON = u.unit.CurrentSide.OpportunityFire.HasValue ? (bool)u.unit.CurrentSide.OpportunityFire : true;

            MainDescr = "OPPFIRE_INFO";

            if (isON)
            {
                StatusDescr = "OPPFIRE_INFO_ON";
                spriteAbailableName = "APP_NOTIFICATION_ICON_GREEN";
            }
            else
            {
                StatusDescr = "OPPFIRE_INFO_OFF";
                spriteAbailableName = "APP_NOTIFICATION_ICON";
            }

            spriteName = "oppfire1";
        }
        else if (a == eAbilities.tripod)
        {
            Name = "TRIPOD";

            // Same rule as ambush: an unset tripod value is treated as on.
            isON = u.unit.CurrentSide.Tripod.HasValue ? (bool)u.unit.CurrentSide.Tripod : true;

            MainDescr = "TRIPOD_INFO";

            if (isON)
            {
                StatusDescr = "TRIPOD_INFO_ON";
                spriteAbailableName = "APP_NOTIFICATION_ICON_GREEN";
            }
            else
            {
                StatusDescr = "TRIPOD_INFO_OFF";
                spriteAbailableName = "APP_NOTIFICATION_ICON";
            }

            spriteName = "Tripod";
        }
        else if (a == eAbilities.ammo)
        {
            Name = "AMMO";

            // As for fire on the move, the option is ON while this shot uses some of it.
            isON = true;
            // With no button, or a button without scriptButtonFireType, ammo stays on.
            if (button != null)
            {
                scriptButtonFireType bti = button.GetComponent<scriptButtonFireType>();
                if (bti != null)
                {
                    // For example, optionNumberConsumed 2 gives on, and 0 gives off.
                    isON = bti.optionNumberConsumed > 0;
                }
            }

            MainDescr = "AMMO_INFO";

            if (isON)
            {
                StatusDescr = "AMMO_INFO_ON";
                spriteAbailableName = "APP_NOTIFICATION_ICON_GREEN";
            }
            else
            {
                StatusDescr = "AMMO_INFO_OFF";
                spriteAbailableName = "APP_NOTIFICATION_ICON";
            }

            spriteName = "Tripod";
        }
        else if (a == eAbilities.fireonthemove2 || a == eAbilities.fireonthemove1 || a == eAbilities.fireonthemove0)
        {
            //fire on the move
            int minusValue = -2;
            // The level becomes the number passed to the description: fireonthemove2 gives -2,
            // fireonthemove1 gives -1 and fireonthemove0 gives 0. The -2 start value is
            // overwritten in each branch.
            if (a == eAbilities.fireonthemove2)
            {
                minusValue = -2;
            }
            else if (a == eAbilities.fireonthemove1)
            {
                minusValue = -1;
            }
            else if (a == eAbilities.fireonthemove0)
            {
                minusValue = 0;
            }

            Name = "FIRE ON THE MOVE";

            //checks if button can will be activated
            isON = true;
            // Same button rule as ammo: on unless the button's scriptButtonFireType reports zero
            // or fewer consumed options.
            if (button != null)
            {
                scriptButtonFireType bti = button.GetComponent<scriptButtonFireType>();
                if (bti != null)
                {
                    isON = bti.optionNumberConsumed > 0;
                }
            }

            // Unlike the other abilities, this description is translated here with the level
            // filled in, not stored as a bare key.
            MainDescr = LabelTranslator.Translate("FIREONTHEMOVE_INFO", minusValue);

            if (isON)
            {
                StatusDescr = "FIREONTHEMOVE_INFO_ON";
                spriteAbailableName = "APP_NOTIFICATION_ICON_GREEN";
            }
            else
            {
                StatusDescr = "FIREONTHEMOVE_INFO_OFF";
                spriteAbailableName = "APP_NOTIFICATION_ICON";
            }

            spriteName = "Tripod";
        }
    }
}
