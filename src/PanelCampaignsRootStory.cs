/*
 * Story-mode campaign root: Start records the playing campaign, gathers the child sub-panels and
 * bar buttons, hides the other nationality's background and opens the first child. ActivatePanel
 * shows one child by name and routes bar button clicks to that child's Button_Click, so it needs
 * Start to have run first.
 */
using UnityEngine;

public class PanelCampaignsRootStory : UISmartPanel {

    public Campaign currentCampaign;

    GameObject[] panels;

    public UIButton sprBtnPlay, sprBtnBack, sprBtnSkip, sprBtnResign, sprBtnPrize;
    public UIButton[] barButtons;

    private UISmartPanel activePanel;

    // Use this for initialization
    void Start()
    {
        currentCampaign = CampaignManager.Instance.PlayingCampaign;

        panels = new GameObject[this.transform.childCount];
        for (int i = 0; i < panels.Length; i++)
        {
            panels[i] = this.transform.GetChild(i).gameObject;
            panels[i].transform.position = Vector3.zero;
        }

        sprBtnPlay = GameObject.Find("sprBtnPlay").GetComponent<UIButton>();
        sprBtnBack = GameObject.Find("sprBtnBack").GetComponent<UIButton>();
        sprBtnSkip = GameObject.Find("sprBtnSkip").GetComponent<UIButton>();
        sprBtnResign = GameObject.Find ("sprBtnResign").GetComponent<UIButton> ();
		sprBtnPrize = GameObject.Find ("sprBtnPrize").GetComponent<UIButton> ();
        
        // sprBtnPlay is listed twice, but each pass clears before adding, so it still ends with a
        // single handler.
        barButtons = new UIButton[] { sprBtnPlay, sprBtnBack, sprBtnPlay, sprBtnResign, sprBtnSkip, sprBtnPrize };

        if (CampaignManager.Instance.Nationality == NationalityEnum.USA.ToString())
        {
            GameObject.Find("sprBackgroundGER").SetActive(false);
        }
        else
        {
            GameObject.Find("sprBackgroundUSA").SetActive(false);
        }
        
        ActivatePanel(panels[0].name);

    }

    // Update is called once per frame
    void Update()
    {
    }

    public void ActivatePanel(string panelName)
    {
        foreach (var gameObj in panels)
        {
            // If no child has panelName, all are hidden and the previous activePanel still
            // receives clicks.
            bool active = gameObj.name == panelName;
            gameObj.SetActive(active);

            //Buttons
            if (active)
            {
                activePanel = gameObj.GetComponent<UISmartPanel>();
            }
        }

        foreach (UIButton btn in barButtons)
        {
			// Only the prize button keeps its own handlers; every other bar button is rebound to
			// the newly active panel on each switch.
			if (btn != sprBtnPrize)
			{
	            btn.onClick.Clear();
	            btn.onClick.Add(new EventDelegate(this.activePanel, "Button_Click"));
			}
        }

    }

}
