/*
 * Drives a reusable modal message window built with Unity and NGUI widgets. Show and the other
 * static methods call FindWindow, which finds the window by its global object name or instantiates
 * it from a prefab, then calls Init to bind the named child widgets. ShowMessage sets text and
 * chooses which labels, buttons, input box and spinner are visible, and stores the close and ok
 * callbacks. Button_Click hides the window and invokes the stored callback for the button pressed.
 */
using UnityEngine;

public class WinMessage : MonoBehaviour
{
    /// <summary>
    /// Bound by Init from named children of this object; btnYes and btnNo may stay null.
    /// </summary>
    private UIButton btnCloseMsg;
    private UIButton btnOk;
    private UISprite sprSpinningIndicator;
    private UILabel lblMessage;
    private UILabel lblMessageWithBtn;
    private UIInput txtInput;
    private UILabel lblTitle;
    private UIButton btnYes;
    private UIButton btnNo;

    public string InputValue
    {
        get
        {
            return txtInput.value;
        }
    }

	public static WinMessage FindWindow ()
	{
        // The window is found by its global name, which is assigned once it is created, so later
        // calls reuse the same object.
        GameObject messageWindow = GameObject.Find("_PanelWinMessage");
        if (messageWindow == null)
        {
            GameObject prefab = (GameObject)Resources.Load<GameObject>("PanelWinMessage");
            GameObject cameraBase = GameObject.FindGameObjectWithTag("CAMERA2D");
            // Try to attach to the suggested base GameObject
            // (to avoid having YAWG center the window during resolution change)
            if (cameraBase != null)
            {
                messageWindow = NGUITools.AddChild(cameraBase, prefab);
                // Inverting the camera node's scale keeps the window at unit world scale, e.g. a
                // camera scale of 0.5 gives a local scale of 2.
                messageWindow.transform.localScale = new Vector3(1f / cameraBase.transform.localScale.x, 1f / cameraBase.transform.localScale.y, 1f / cameraBase.transform.localScale.z);
                messageWindow.transform.localPosition = Vector3.zero;
                messageWindow.transform.GetChild(0).transform.localPosition = Vector3.zero;
            }
            // Otherwise, attach to the root
            else messageWindow = (GameObject)Instantiate(prefab);
            messageWindow.name = "_PanelWinMessage";
        }
        // The component sits on the child named "winMessage", not on the window root.
        WinMessage winMessage = messageWindow.transform.Find("winMessage").GetComponent<WinMessage>();
        // Initialize the new WinMessage window
        winMessage.Init();
        return winMessage;
	}

	private void Start () {
        Init();
	}

    private void Init()
    {
        lblMessage = transform.Find("lblMessage").GetComponent<UILabel>();
        lblMessageWithBtn = transform.Find("lblMessageWithBtn").GetComponent<UILabel>();
        lblTitle = transform.Find("lblTitle").GetComponent<UILabel>();
        btnCloseMsg = transform.Find("sprMsgBtnClose").GetComponent<UIButton>();
        btnOk = transform.Find("sprBtnOk").GetComponent<UIButton>();
        sprSpinningIndicator = transform.Find("sprSpinningIndicator").GetComponent<UISprite>();
        txtInput = transform.Find("txtInput").GetComponent<UIInput>();
        // The yes/no buttons are optional; ShowMessage checks them for null.
        btnYes = transform.Find("sprBtnYes") == null ? null : transform.Find("sprBtnYes").GetComponent<UIButton>();
        btnNo = transform.Find("sprBtnNo") == null ? null : transform.Find("sprBtnNo").GetComponent<UIButton>();
    }

    void Update()
    {

    }

    private System.Action onCloseMsg;
    private System.Action onOkMsg;
    public void Button_Click()
    {
        // UIButton.current is the button raising the click; the handler dispatches on its object
        // name.
        GameObject go = UIButton.current.gameObject;

        if (go.name == "sprMsgBtnClose" || go.name == "sprBtnNo")
        {
            gameObject.SetActive(false);
            if (onCloseMsg != null)
                onCloseMsg();
        }
        if (go.name == "sprBtnOk" || go.name == "sprBtnYes")
        {
            gameObject.SetActive(false);
            // Trim value (all kind of weird things may be entered in input box)
            txtInput.value = (txtInput.value ?? string.Empty).Trim();

            if (onOkMsg != null)
                onOkMsg();
        }
    }

    /// <summary>
    /// The input box appears only when inputDefaultText is given, and the Ok button only when onOk
    /// is given.
    /// </summary>
    public static void Show(string text, bool hasCloseButton, bool hasSpinningIndicator, System.Action onClose = null, string inputDefaultText = null, System.Action onOk = null, string title = "Heroes of Normandie", bool showYesNo = false)
    {
        WinMessage WinMessage = FindWindow();
        WinMessage.ShowMessage(text, hasCloseButton, hasSpinningIndicator, onClose, inputDefaultText, onOk, title, showYesNo);
    }
    public static void Show(string text, bool forClose, string titleTag)
    {
        // The title is a label tag translated through LabelTranslator; no spinner is shown.
        Show(text, forClose, false, title: LabelTranslator.Translate(titleTag));
    }
    private void ShowMessage(string text, bool hasCloseButton, bool hasSpinningIndicator, System.Action onClose = null, string inputDefaultText = null, System.Action onOk = null, string title = "Heroes of Normandie", bool showYesNo = false)
    {
        transform.localPosition = Vector3.zero;

        lblTitle.text = title;
        // Both labels receive the text, and only one is shown: the variant with room for a button
        // when an Ok button is present.
        lblMessage.text = lblMessageWithBtn.text = text;
        btnCloseMsg.gameObject.SetActive(hasCloseButton);
        sprSpinningIndicator.gameObject.SetActive(hasSpinningIndicator);
        txtInput.gameObject.SetActive(inputDefaultText != null);

        // Ok button and dual labels
        btnOk.gameObject.SetActive(onOk != null);
        lblMessage.gameObject.SetActive(onOk == null);
        lblMessageWithBtn.gameObject.SetActive(onOk != null);

        if (inputDefaultText != null)
        {
            // The previous entry is cleared and the default text is shown as the placeholder.
            txtInput.value = string.Empty;
            txtInput.defaultText = inputDefaultText;
        }

        if (btnYes != null)
        {
            btnYes.gameObject.SetActive(showYesNo);
        }
        if (btnNo != null)
        {
            btnNo.gameObject.SetActive(showYesNo);
        }
        if (btnOk != null)
        {
            // This runs after the earlier Ok visibility step, so Ok stays visible only when onOk
            // was given and yes/no was not requested.
            btnOk.gameObject.SetActive(btnOk.gameObject.activeSelf && !showYesNo);
        }

        // Each call replaces both callbacks, so callbacks from an earlier message are dropped.
        onCloseMsg = onClose;
        onOkMsg = onOk;
        gameObject.SetActive(true);
    }
    public static void Hide()
    {
        WinMessage WinMessage = FindWindow();
        WinMessage.HideMessage();
    }
    public static bool IsShown()
    {
        // Since FindWindow creates the window when it is absent, IsShown and Hide can instantiate
        // it.
        return FindWindow().gameObject.activeSelf;
    }
    private void HideMessage()
    {
        gameObject.SetActive(false);
    }
}
