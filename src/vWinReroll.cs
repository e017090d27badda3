/*
 * Asks the player whether to spend a veteran on a reroll, and reports the answer to the FSM state
 * that opened the window. Show must run before any button is clicked. It stores the recruitment
 * option and the calling state, fills in the message, picks the veteran's sprite and scales the
 * panel in. Button_Click passes either the stored option or null to that state's Event_Reroll and
 * then hides the window.
 */
using UnityEngine;

public class vWinReroll : vNguiWindow {
    public static string Name = "vWinReroll";

    private Camera camera2D;
    private Camera camera3D;
    private UILabel lblTitle;
    private UISprite sprBack1;
    private UILabel lblMessage;
    private UISprite sprVeteran;
    private UISprite btn_REROLL;
    private UISprite btn_CANCEL;
    private RecruitmentOption roVeteran;

    /// <summary>
    /// The state that opened the window. It stays null until Show runs.
    /// </summary>
    private FSMState callingState;

    void Start() {
        Panel = transform.GetComponent<UIPanel>();
        camera2D = GameObject.FindGameObjectWithTag("CAMERA2D").GetComponent<Camera>();
        camera3D = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();

        lblTitle = getLabel("lblTitle");
        lblMessage = getLabel("lblMessage");
        sprBack1 = getSprite("sprBack1");
        sprVeteran = getSprite("sprVeteran");
        btn_REROLL = getSprite("btn_REROLL");
        btn_CANCEL = getSprite("btn_CANCEL");
        HideAllButtons();
    }

    public void Show(RecruitmentOption ro, FSMState state, int numOfVeteranAvailable)
    {
        roVeteran = ro;
        callingState = state;

        // The translated message takes the number of veterans available, and literal backslash-n
        // sequences in it become real line breaks.
        string msgReroll = LabelTranslator.Translate("MSG_REROLL", numOfVeteranAvailable.ToString());
        lblMessage.text = msgReroll.Replace("\\n", "\n");

        // The option's Name must match an eInfoSpriteType member exactly, because Enum.Parse
        // throws for any other string.
        SpriteInfoTypeData INFO = game_world.CIM.InfoTypeManager.GetInfo(
            (eInfoSpriteType)System.Enum.Parse(typeof(eInfoSpriteType), ro.Name));

        sprVeteran.atlas = INFO.Atlas;
        sprVeteran.spriteName = INFO.SPRITENAME;

        ShowPanel(true, Panel);

        // Re-enables the scale tween and restarts it from the beginning, so every Show plays the
        // full pop-in.
        TweenScale k = GetComponent<TweenScale>();
        k.enabled = true;
        k.ResetToBeginning();
        k.PlayForward();
    }

    public void Hide()
    {
        ShowPanel(false, Panel);
    }

    /// <summary>
    /// Reroll passes the stored option and cancel passes null, so the calling state can tell the
    /// two answers apart. Either way, the window hides afterwards.
    /// </summary>
    public override void Button_Click() {
        GameObject go = UIButton.current.gameObject;
        if (go.name == "btn_REROLL")
        {
            // APPLICO IL REROLL
            callingState.Event_Reroll(roVeteran);
            Hide();
        }
        else if (go.name == "btn_CANCEL")
        {
            // NON APPLICO IL REROLL
            callingState.Event_Reroll(null);
            Hide();
        }
    }

    public override string GetType()
    {
        return "vWinReroll";
    }
}
