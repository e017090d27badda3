/*
 * Root of the campaign screens: its direct children are sub-panels, at most one visible at a time.
 * A shared bar of buttons forwards clicks to the active one. Start gathers the children, finds the
 * bar buttons by scene-wide name, hides the other nationality's background and opens the first
 * child. ActivatePanel therefore only works after Start has run.
 */
using UnityEngine;

public class PanelCampaignsRoot : UISmartPanel {

    public Campaign currentCampaign;

    GameObject[] panels;

    public UIButton sprBtnPlay, sprBtnPlayScenario, sprBtnBuy, sprBtnTutorial, sprBtnBack, sprBtnSkip, sprBtnResignScenario, sprBtnHelp, sprBtnPrize;
    public UIButton[] barButtons;

    private UISmartPanel activePanel;

	// Use this for initialization
	void Start () {

		panels = new GameObject[this.transform.childCount];
		for (int i=0; i<panels.Length; i++)
		{
			panels[i] = this.transform.GetChild(i).gameObject;
			// Every sub-panel is moved to the world origin, so they all share one position.
			panels[i].transform.position = Vector3.zero;
		}

		sprBtnPlay = GameObject.Find ("sprBtnPlay").GetComponent<UIButton> ();
        sprBtnPlayScenario = GameObject.Find("sprBtnPlayScenario").GetComponent<UIButton>();
		sprBtnBuy = GameObject.Find ("sprBtnBuy").GetComponent<UIButton> ();
		sprBtnTutorial = GameObject.Find ("sprBtnTutorial").GetComponent<UIButton> ();
		sprBtnBack = GameObject.Find ("sprBtnBack").GetComponent<UIButton> ();
		sprBtnSkip = GameObject.Find ("sprBtnSkip").GetComponent<UIButton> ();
        sprBtnHelp = GameObject.Find("sprBtnHelp").GetComponent<UIButton>();
        sprBtnResignScenario = GameObject.Find("sprBtnResignScenario").GetComponent<UIButton>();
		sprBtnPrize = GameObject.Find ("sprBtnPrize").GetComponent<UIButton>();

		barButtons = new UIButton[] {sprBtnPlay, sprBtnBuy, sprBtnTutorial, sprBtnBack, sprBtnPlayScenario, sprBtnResignScenario, sprBtnSkip, sprBtnHelp, sprBtnPrize};
        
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
	void Update () {
	}

	public void ActivatePanel(string panelName)
	{
		foreach (var gameObj in panels)
		{
			// Names match exactly; if several children share the name, the last becomes
			// activePanel, and if none match, all are hidden while the previous activePanel keeps
			// receiving clicks.
			bool active = gameObj.name == panelName;
			gameObj.SetActive (active);

			//Buttons
			if (active)
			{
				activePanel = gameObj.GetComponent<UISmartPanel>();
			}
		}

		foreach (UIButton btn in barButtons)
		{
			// Help and prize keep their own handlers; each other bar button is cleared and pointed
			// at Button_Click of the active panel.
			if (btn != sprBtnHelp && btn != sprBtnPrize)
			{
				btn.onClick.Clear();
				btn.onClick.Add (new EventDelegate(this.activePanel, "Button_Click"));
			}
		}

	}

}
