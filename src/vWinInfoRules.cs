/*
 * Shows a rules help window for one rules topic. ShowTopic fills the title from a Topic, counts
 * how many numbered description keys exist for that topic, and shows one info widget per key, up
 * to four. SetupActiveWidget loads the active widget's screenshot from Resources and highlights
 * that widget. While Animating is set, Update advances the active widget every timeSwitch seconds
 * and wraps back to the first. A click on a widget or an arrow sets the widget directly and stops
 * that cycling. Start must run before ShowTopic, since it looks up the sprites, texture and
 * widgets that the later calls use.
 */
using UnityEngine;
using System;

public class vWinInfoRules : vNguiWindow
{
    public static string Name = "vWinInfoRules";

    private Camera camera2D = null;
    private Camera camera3D = null;

    private UISprite Background = null;
    private UITexture ScreenShot = null;

    private UIWidget[] widInfo = null;

    private UISprite sprArrowRight = null;
    private UISprite sprArrowLeft = null;

    /// <summary>
    /// True while the active widget advances on its own. Start clears it, ShowTopic sets it, and
    /// clicks or Close clear it again.
    /// </summary>
    private bool Animating = true;
    /// <summary>
    /// Seconds each widget stays active during automatic cycling.
    /// </summary>
    private float timeSwitch = 2.0f;

    private Topic topic;
    private int widgetIdx;
    /// <summary>
    /// Number of description keys found for the topic, from 0 to 4. It is the upper bound that
    /// activeWidget wraps at.
    /// </summary>
    private int totWidgets;
    /// <summary>
    /// One-based index of the highlighted widget, so widInfo[activeWidget - 1] is its widget.
    /// </summary>
    private int activeWidget;

    /// <summary>
    /// Time gathered since the last automatic switch. It is set back to 0 after each switch.
    /// </summary>
    private float timePassed = 0.0f;

	// Use this for initialization
	void Start () 
    {
        Panel = transform.GetComponent<UIPanel>();
        camera2D = GameObject.FindGameObjectWithTag("CAMERA2D").GetComponent<Camera>();
        
        Background = getSprite("Background");
        ScreenShot = getTexture("ScreenShot");
        // Holds four info widgets. The code below maps widget number n to widInfo[n - 1].
        widInfo = base.getWidgets(4, 1, 4, "widInfo");

        sprArrowRight = getSprite("sprArrowRight");
        sprArrowLeft = getSprite("sprArrowLeft");

        HideAllButtons();

        // Keeps Update from cycling before any topic has been shown.
        Animating = false;
	}

    public void ShowTopic(eRulesTopic _topic)
    {
        topic = new Topic(_topic);
        widgetIdx = 1;

        Animating = true;

        Background.gameObject.SetActive(true);

        sprArrowRight.gameObject.SetActive(true);
        sprArrowLeft.gameObject.SetActive(true);

        UISprite sprite = Background.transform.FindChild("Title/Sprite").GetComponent<UISprite>();
        UILabel descr = Background.transform.FindChild("Title/Descr").GetComponent<UILabel>();
        UILabel type = Background.transform.FindChild("Title/Type").GetComponent<UILabel>();

        sprite.spriteName = topic.spriteName;
        descr.text = topic.Name;
        type.text = topic.Tipo;

        // Example: topic Ambush gives the prefix TOPIC_Ambush_, and the keys TOPIC_AMBUSH_1 to
        // TOPIC_AMBUSH_4 are looked up in upper case.
        string baseString = "TOPIC_" + topic.TopicType.ToString() + "_";

        totWidgets = 0;
        // Each of the four numbers is checked on its own. The resulting count alone decides how
        // many widgets appear below.
        for (int i = 1; i <= 4; i++)
        {
            string translation = baseString + i.ToString();

            if (LabelTranslator.Translations.ContainsKey(translation.ToUpper()) == true)
            {
                totWidgets++;
            }
        }

        // hide all widgets
        for (int i = 0; i < 4; i++)
        {
            widInfo[i].gameObject.SetActive(false);
        }

        // Shows widgets 1 to totWidgets in order. Each one gets its number and the key string
        // itself as its info text.
        for (int i = 0; i < 4; i++)
        {
            int index = i + 1;

            if (index <= totWidgets)
            {
                widInfo[i].gameObject.SetActive(true);

                UILabel lblIndex = widInfo[i].transform.FindChild("lblIndex").GetComponent<UILabel>();
                UILabel lblInfo = widInfo[i].transform.FindChild("lblInfo").GetComponent<UILabel>();

                lblIndex.text = index.ToString();
                lblInfo.text = baseString + index.ToString();
            }
        }

        // Each newly shown topic starts by highlighting widget 1.
        activeWidget = 1;
        SetupActiveWidget();

        // Replays the window's scale tween from its beginning each time a topic is shown.
        TweenScale tween = base.GetComponent<TweenScale>();
        tween.ResetToBeginning();
        tween.PlayForward();
    }

    private void SetupActiveWidget()
    {
        // Example: topic Firing with activeWidget 2 loads RULES/Firing_2. When that resource does
        // not load, RULES/noimage is used instead.
        string textureName = "RULES/" + topic.spriteName.ToString() + "_" + activeWidget.ToString();
        string backUpString = "RULES/noimage";

        Texture texture = (Texture)Resources.Load(textureName);

        if (texture == null)
        {
            texture = (Texture)Resources.Load(backUpString);
        }

        ScreenShot.mainTexture = texture;
        ScreenShot.gameObject.SetActive(true);

        // Restarts the screenshot's alpha tween, so every change of widget fades the image in
        // again.
        TweenAlpha tw = ScreenShot.GetComponent<TweenAlpha>();
        tw.ResetToBeginning();
        tw.PlayForward();

        UISprite backSprite = null;
        UISprite iconSprite = null;
        UISprite backActiveSprite = null;

        // Clears the icon and the active background on all four widgets first, so only the active
        // widget stays highlighted after the lines below.
        foreach(UIWidget w in widInfo)
        {
            backSprite = w.transform.FindChild("sprInfoBack2").GetComponent<UISprite>();
            iconSprite = w.transform.FindChild("sprIcon").GetComponent<UISprite>();
            iconSprite.gameObject.SetActive(false);

            backActiveSprite = w.transform.FindChild("sprInfoBackActive").GetComponent<UISprite>();
            backActiveSprite.gameObject.SetActive(false);
        }

        // activeWidget is one-based, so it must lie between 1 and 4 here.
        backSprite = widInfo[activeWidget - 1].transform.FindChild("sprInfoBack2").GetComponent<UISprite>();
        iconSprite = widInfo[activeWidget - 1].transform.FindChild("sprIcon").GetComponent<UISprite>();
        iconSprite.gameObject.SetActive(true);

        backActiveSprite = widInfo[activeWidget - 1].transform.FindChild("sprInfoBackActive").GetComponent<UISprite>();
        backActiveSprite.gameObject.SetActive(true);
    }

    void Update()
    {
        if (Animating == true)
        {
            timePassed += Time.deltaTime;

            // Example with totWidgets 3: after widget 3 the index becomes 4, which wraps back to
            // 1.
            if (timePassed > timeSwitch)
            {
                activeWidget += 1;

                if (activeWidget > totWidgets)
                {
                    activeWidget = 1;
                }

                SetupActiveWidget();

                timePassed = 0;
            }
        }
    }

    public override void ShowAllButtons()
    {

    }

    public override void Button_Click()
    {
        GameObject go = UIButton.current.gameObject;

        if (go.gameObject.name.StartsWith("widInfo"))
        {
            // Widget names carry their number as the single character after the seven letters of
            // widInfo, so widInfo3 gives 3.
            int index = Convert.ToInt32(go.gameObject.name.Substring(7, 1));

            activeWidget = index;
            SetupActiveWidget();

            // A manual choice stops automatic cycling until ShowTopic is called again.
            Animating = false;
        }
        else if (go.gameObject.name == "sprArrowRight")
        {

            activeWidget += 1;

            if (activeWidget > totWidgets)
            {
                activeWidget = 1;
            }

            SetupActiveWidget();
            Animating = false;
        }
        else if (go.gameObject.name == "sprArrowLeft")
        {

            // Stepping left from widget 1 wraps to the last widget, totWidgets.
            activeWidget -= 1;

            if (activeWidget < 1)
            {
                activeWidget = totWidgets;
            }

            SetupActiveWidget();
            Animating = false;
        }
    }

    public void Close()
    {
        Animating = false;
        HideAllButtons();
    }

    /// <summary>
    /// Returns the same string as Name.
    /// </summary>
    public override string GetType()
    {
        return "vWinInfoRules";
    }
}

/// <summary>
/// Wraps an eRulesTopic and derives from it the title sprite name, the display name and the
/// category label.
/// </summary>
public class Topic
{
    public eRulesTopic TopicType;

    public Topic(eRulesTopic topic)
    {
        TopicType = topic;
    }

    public string spriteName
    {
        // The enum member name serves both as the title sprite name and as part of the screenshot
        // resource paths.
        get { return TopicType.ToString(); }
    }

    public string Name
    {
        get
        {
            if (TopicType == eRulesTopic.Ambush)
            {
                return "Ambush";
            }
            else if (TopicType == eRulesTopic.Assault)
            {
                return "Assault";
            }
            else if (TopicType == eRulesTopic.Firing)
            {
                return "Firing";
            }
            else if (TopicType == eRulesTopic.Suppressive)
            {
                return "Suppressive Fire";
            }
            else if (TopicType == eRulesTopic.Zoc)
            {
                return "Zoc";
            }
            else if (TopicType == eRulesTopic.Buildings)
            {
                return "Buildings";
            }
            else if (TopicType == eRulesTopic.Los)
            {
                return "Line of Sight";
            }
            else if (TopicType == eRulesTopic.Phases)
            {
                return "Turn Phases";
            }
            // Any topic not listed above gets an empty title.
            return string.Empty;
        }
    }

    public string Tipo
    {
        get
        {
            if (TopicType == eRulesTopic.Ambush)
            {
                return "Unit Ability";
            }
            else if (TopicType == eRulesTopic.Assault)
            {
                return "Unit Ability";
            }
            else if (TopicType == eRulesTopic.Firing)
            {
                return "Game Rule";
            }
            else if (TopicType == eRulesTopic.Suppressive)
            {
                return "Game Rule";
            }
            else if (TopicType == eRulesTopic.Zoc)
            {
                return "Game Rule";
            }
            else if (TopicType == eRulesTopic.Buildings)
            {
                return "Game Rule";
            }
            else if (TopicType == eRulesTopic.Los)
            {
                return "Game Rule";
            }
            else if (TopicType == eRulesTopic.Phases)
            {
                return "Game Rule";
            }
            // Any topic not listed above gets an empty category label.
            return string.Empty;
        }
    }

}
