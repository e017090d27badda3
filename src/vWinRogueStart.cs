/*
 * Lets the player pick which side starts a campaign. Start resolves the sprites under the child
 * winRogueStart and hides the buttons. When USA or GER is clicked, a new Campaign with the USA_S
 * or GER_S source is set as the playing campaign. The CampaignStory scene then loads with a fade
 * transition. Cancel only hides the buttons.
 */
using UnityEngine;

public class vWinRogueStart : vNguiWindow
{
    
    public static string Name = "vWinRogueStart";

    private Camera camera2D;
    private Camera camera3D;
    
    private UISprite sprBackground;
    private UISprite btnUSA;
    private UISprite btnGER;
    private UISprite btnCancel;
    private UISprite sfondo;
	private UISprite sfondoTitle;
    
    void Start()
    {
        Panel = transform.GetComponent<UIPanel>();

        // All widgets of this window are looked up under the winRogueStart child rather than the
        // root.
        GameObject ParentWin = transform.FindChild("winRogueStart").gameObject;
        
        sprBackground = getSprite("sprBackground", ParentWin);

        btnUSA = getSprite("btnUSA", ParentWin);
        btnGER = getSprite("btnGER", ParentWin);
        btnCancel = getSprite("btnCancel", ParentWin);
        sfondo = getSprite("sfondo", ParentWin);
        sfondoTitle = getSprite("sfondoTitle", ParentWin);

        HideAllButtons();
    }

    public override void ShowAllButtons()
    {
        base.ShowAllButtons();
    }
    
    public override void Button_Click()
    {
        GameObject go = UIButton.current.gameObject;
        SMSceneManager levelManager = GameEnvironment.Instance.SceneManager;

        // Compares the clicked button's name against each option in turn; each name leads to
        // exactly one action.
        if (go.name == "btnCancel")
        {
            Close();
        }
        // The playing campaign must be set before LoadLevel, so the CampaignStory scene finds the
        // chosen source when it loads.
        if (go.name == "btnUSA")
        {
            CampaignManager.Instance.PlayingCampaign = new Campaign()
            {
                Src = "USA_S"
            };
            levelManager.LoadLevel("CampaignStory", "Transitions/SMFadeTransitionNormal");
        }
        if (go.name == "btnGER")
        {
            CampaignManager.Instance.PlayingCampaign = new Campaign()
            {
                Src = "GER_S"
            };
            levelManager.LoadLevel("CampaignStory", "Transitions/SMFadeTransitionNormal");
        }
    }

    /*
     * Nasconde tutti i bottoni
     * */
    public void Close()
    {
        HideAllButtons();
    }

    public override string GetType()
    {
        return "vWinRogueStart";
    }
}
