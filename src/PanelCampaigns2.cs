/*
 * Builds the campaign selection screen. It caches its child widgets, takes the player side from
 * the campaign manager's nationality, and fills a grid with one cell per matching campaign,
 * flagging cells whose scenarios include a tutorial. Clicks and the default first pick both go
 * through SelectCampaign, which fills the detail widgets and per-side background textures and
 * shows the Play, Tutorial or Buy bar buttons of the parent root panel. The currentCampaign field
 * is shared: SelectCampaign skips work when it already holds the requested name, Init clears it to
 * force a redraw, and Play passes it to the root before the detail panel opens.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class PanelCampaigns2 : UISmartPanel
{
    public string Nationality = "GER";
    public GameObject PrefabCampaignCell;

    private UIGrid gridScrCampaigns;
    private UILabel lblScenarioTitle;
    private UISprite sprDifficulty;
    private UISprite sprMaxDifficulty;
    private UILabel lblRanking;
    private UILabel lblPoints;
    private UITexture texCampaignImage;
    private UILabel lblScenarioDescr;
    private UISprite sprCampaignsBackUp;
    private UISprite sprCampaignsBack;
    private UISprite sprCampaignBackAndIcon;
    private UISprite sprScenarioDescrBack;
    private UISprite frameDifficulty;
    private UISprite framePoints;
    private UISprite frameRanking;
    private UILabel lblTitleCampaign;

    Campaign currentCampaign = null;
    List<Campaign> campaigns = null;
    PlayerSide side;

    // Use this for initialization
    void Start()
    {
        // Each field is bound once by child name; UpdateCampaignList and SelectCampaign use them
        // without checks, so these names must exist under this panel.
        gridScrCampaigns = FindChild<UIGrid>("gridScrCampaigns");
        lblScenarioTitle = FindChild<UILabel>("lblScenarioTitle");
        sprDifficulty = FindChild<UISprite>("sprDifficulty");
        sprMaxDifficulty = FindChild<UISprite>("sprMaxDifficulty");
        lblRanking = FindChild<UILabel>("lblRanking");
        lblPoints = FindChild<UILabel>("lblPoints");
        lblScenarioDescr = FindChild<UILabel>("lblScenarioDescr");
        texCampaignImage = FindChild<UITexture>("texCampaignImage");
        sprCampaignsBackUp = FindChild<UISprite>("sprCampaignsBackUp");
        sprCampaignsBack = FindChild<UISprite>("sprCampaignsBack");
        sprCampaignBackAndIcon = FindChild<UISprite>("sprCampaignBackAndIcon");
        sprScenarioDescrBack = FindChild<UISprite>("sprScenarioDescrBack");
        frameDifficulty = FindChild<UISprite>("frameDifficulty");
        framePoints = FindChild<UISprite>("framePoints");
        frameRanking = FindChild<UISprite>("frameRanking");
        lblTitleCampaign = FindChild<UILabel>("lblTitleCampaign");

        // Only the exact string GER selects the German side; any other nationality, including
        // null, is treated as allied for colours, textures and titles.
        side = (CampaignManager.Instance.Nationality == "GER") ? PlayerSide.GERMAN : PlayerSide.ALLIES;

        // The list must exist before selecting the playing campaign, since SelectCampaign looks
        // the name up in the campaigns list built here.
        UpdateCampaignList();
        if (CampaignManager.Instance.PlayingCampaign != null)
        {
            SelectCampaign(CampaignManager.Instance.PlayingCampaign.Name);
            Root.currentCampaign = currentCampaign;
            Root.ActivatePanel("PanelCampaignsDetail");
        }

        // GameObject.Find sees only active objects, so the bar panel must be active at Start for
        // its per-side background to be applied.
        GameObject back = GameObject.Find("PanelCampaignBar");
        UIPanel backPanel = back.GetComponent<UIPanel>();
        if (backPanel != null)
        {
            UITexture sprBarBack = backPanel.transform.FindChild("sprBar").GetComponent<UITexture>();
            if (side == PlayerSide.GERMAN)
                sprBarBack.mainTexture = (Texture)Resources.Load("GAME_TEXTURES/GUI/firebar_new_ger");
            else
                sprBarBack.mainTexture = (Texture)Resources.Load("GAME_TEXTURES/GUI/firebar_new_us");
        }

        if (side == PlayerSide.GERMAN)
            lblTitleCampaign.text = "German campaigns";
        else
        {
            // On the allied side, USA gives the US title and any other nationality gives the
            // Commonwealth title.
            if (CampaignManager.Instance.Nationality == "USA")
                lblTitleCampaign.text = "US campaigns";
            else
                lblTitleCampaign.text = "Commonwealth campaigns";
        }
    }

    // Update is called once per frame
    void Update()
    {
    }

    public override void Init()
    {
        // A null selection forces the guard in SelectCampaign open, so the rebuilt list redraws
        // the details of its first campaign.
        currentCampaign = null;
        // Every bar button except back is hidden; SelectCampaign re-enables the ones matching the
        // chosen campaign's status.
        foreach (UIButton btn in Root.barButtons)
            btn.gameObject.SetActive(btn == Root.sprBtnBack);

        // gridScrCampaigns is set only in Start, so an Init that runs before Start leaves the
        // rebuild to Start.
        if (gridScrCampaigns != null)
        {
            UpdateCampaignList();
        }
    }

    public void OnShowLeaderboard()
    {
        // Opens the leaderboard window found by name and points it at the selected campaign, with
        // All as the second argument.
        WinLeaderboard win = GameObject.Find("winLeaderboard").GetComponent<WinLeaderboard>();
        win.Show();
        Debug.Log("Selecting Campaign " + currentCampaign.Name);
        win.SelectCampaign(currentCampaign.Name, "All");
    }

    private void UpdateCampaignList()
    {
        // When the manager has no nationality, the value set on the component filters the
        // campaigns.
        if (CampaignManager.Instance.Nationality != null)
            Nationality = CampaignManager.Instance.Nationality;

        sprCampaignsBack.color = GetColor1(side);
        sprCampaignBackAndIcon.color = GetColor2(side);

        // clear current list
        List<GameObject> toBeDestroyed = new List<GameObject>();
        // Children are copied out before destroying, so the transform is not changed while it is
        // being enumerated; Unity removes them at end of frame.
        foreach (Transform child in gridScrCampaigns.transform)
            toBeDestroyed.Add(child.gameObject);

        toBeDestroyed.ForEach(delegate(GameObject child)
        {
            Destroy(child);
        });

        // create campaigns
        campaigns = (from x in XmlGameEntity.GetAllFromRepository<Campaign>(true)
                     where x.Nationality == Nationality && x.Mode == Campaign.CampaignMode.NORMAL
                     orderby x.Order
                     select x).ToList<Campaign>();

        // index numbers the listed campaigns from 1 in Order order, and first picks the one cell
        // whose toggle starts on.
        bool first = true;
        int index = 0;

        foreach (Campaign campaign in campaigns)
        {
            GameObject obj = NGUITools.AddChild(gridScrCampaigns.gameObject, PrefabCampaignCell);
            UIWidget uiWidget = obj.GetComponent<UIWidget>();

            // The campaign name becomes the cell's object name, which is how clicks and
            // SelectCampaign map a cell back to its campaign.
            uiWidget.name = campaign.Name; // save off name in case it's needed
            index++;

            UILabel lblTitle = uiWidget.transform.Find("lblTitle").GetComponent<UILabel>();
            UILabel lblTitleUnder = uiWidget.transform.Find("lblTitleUnder").GetComponent<UILabel>();
            UILabel lblTutorial = uiWidget.transform.Find("lblTutorial").GetComponent<UILabel>();
            UISprite sprBuy = uiWidget.transform.Find("sprBuy").GetComponent<UISprite>();
            UISprite sprIcon = uiWidget.transform.Find("sprIcon").GetComponent<UISprite>();
            UISprite spriteSel = uiWidget.transform.FindChild("SpriteSel").GetComponent<UISprite>();
            spriteSel.color = GetColorCell(side);

            lblTitle.text = campaign.Title;

            string finalTitle = string.Empty;
            // The number reflects list position: the second listed cell reads German Campaign #2
            // for Germans, and UK Campaign #2 or US Campaign #2 for allies depending on whether
            // the campaign's nationality is ENG.
            if (side == PlayerSide.GERMAN)
                finalTitle = ("German Campaign #" + index.ToString());
            else
            {
                if (campaign.Nationality == "ENG")
                    finalTitle = ("UK Campaign #" + index.ToString());
                else
                    finalTitle = ("US Campaign #" + index.ToString());
            }

            lblTitleUnder.text = finalTitle;

            // The Tutorial label shows when at least one of the campaign's shallow scenarios is a
            // tutorial; an empty scenario list hides it.
            lblTutorial.gameObject.SetActive(campaign.ShallowScenarios.Any(x => x.IsTutorial));

            // The badge shows Preorder both! or Buy both! with the price on a second line, and is
            // visible only for an isFirst campaign that is buy-to-unlock or coming soon.
            sprBuy.transform.Find("Label").GetComponent<UILabel>().text = ((campaign.Status == Campaign.CampaignState.COMING_SOON) ? "Preorder" : "Buy") + " both!\n(" + campaign.Price + ")";

            sprBuy.gameObject.SetActive((campaign.Status == Campaign.CampaignState.BUY_TO_UNLOCK || campaign.Status == Campaign.CampaignState.COMING_SOON) && campaign.isFirst);

            // The click handler is bound by method name through NGUI, so OnSelectedCampaign must
            // keep this exact name.
            EventDelegate onClick = new EventDelegate(this, "OnSelectedCampaign");
            uiWidget.GetComponent<UIButton>().onClick.Add(onClick);
            sprIcon.spriteName = campaign.miniRibbonName;

            if (first == true)
            {
                first = false;
                uiWidget.GetComponent<UIToggle>().value = true;
            }

        }

        //first cmapaign by default
        if (campaigns.Count() > 0)
        {
            // An empty list selects nothing, leaving currentCampaign unchanged, which is null
            // after Init.
            SelectCampaign(campaigns.First().Name);
        }

        StartCoroutine(routine_ResetScrollView());
    }

    IEnumerator routine_ResetScrollView()
    {
        // Waiting 0.1 seconds lets the destroyed cells leave the hierarchy before Reposition lays
        // out the grid.
        yield return new WaitForSeconds(0.1f);
        gridScrCampaigns.GetComponent<UIGrid>().Reposition();

    }

    private void OnSelectedCampaign()
    {
        // UIButton.current is the clicked cell, whose name is its campaign's name.
        SelectCampaign(UIButton.current.name);
    }

    private int GetPointsForCurrentCampaign()
    {
        return CampaignManager.Instance.GetCampaignPoints(currentCampaign);
    }

    private void SelectCampaign(string campaignName)
    {
        // A request for the campaign already shown is ignored, so textures and labels are reloaded
        // only when the selection changes.
        if (null == currentCampaign || campaignName != currentCampaign.Name)
        {
            // The name is searched in the list from the last rebuild, so only listed campaigns can
            // be selected.
            currentCampaign = campaigns.Find(x => (campaignName == x.Name));

            GameObject obj = GameObject.Find(campaignName); //even in coop campaign name is the same.
            if (obj != null)
            {
                // Forcing the cell's toggle on keeps the grid highlight matching a selection made
                // from code.
                obj.GetComponent<UIToggle>().value = true;
            }

            // The bar grows by one fifth of the full width per difficulty point, using integer
            // division: a full width of 150 gives 30 per point, so difficulty 4 puts the right
            // edge 120 units past the left anchor.
            sprDifficulty.rightAnchor.absolute = sprDifficulty.leftAnchor.absolute + (sprMaxDifficulty.width / 5) * currentCampaign.Difficulty;

            lblScenarioTitle.text = currentCampaign.Title;
            lblScenarioDescr.text = currentCampaign.Description;
            texCampaignImage.mainTexture = Resources.Load<Texture>(currentCampaign.Image);

            // The ribbon icon is found as a direct child of this panel on every selection change.
            UISprite spriteIcon = transform.FindChild("sprIcon").GetComponent<UISprite>();
            spriteIcon.spriteName = currentCampaign.miniRibbonName;

            sprScenarioDescrBack.color = GetColor1(side);
            frameDifficulty.color = GetColor1(side);
            framePoints.color = GetColor1(side);
            frameRanking.color = GetColor1(side);

            // Both background textures are looked up by child name and reloaded from Resources on
            // each selection change.
            UITexture texBack = transform.FindChild("Texture_mainback").GetComponent<UITexture>();
            UITexture texBack2 = transform.FindChild("Texture_bottomback").GetComponent<UITexture>();

            // Only the German branch sets a tint; the allied branch changes the textures and
            // leaves the colours as they are.
            if (side == PlayerSide.GERMAN)
            {
                texBack.mainTexture = (Texture)Resources.Load("GAME_TEXTURES/GUI/backgui_ger");
                texBack2.mainTexture = (Texture)Resources.Load("GAME_TEXTURES/GUI/backgui_ger2");
                texBack.color = new Color(0.77254903f, 0.85882354f, 1f, 0.8235294f);
                texBack2.color = new Color(0.77254903f, 0.85882354f, 1f, 0.8235294f);
            }
            else
            {
                texBack.mainTexture = (Texture)Resources.Load("GAME_TEXTURES/GUI/backgui_us");
                texBack2.mainTexture = (Texture)Resources.Load("GAME_TEXTURES/GUI/backgui_us2");
            }

            lblPoints.text = GetPointsForCurrentCampaign().ToString();
            // The rank name is passed through LabelTranslator; both rank and name are the player's
            // overall ranking, not per campaign.
            lblRanking.text = CampaignManager.Instance.PlayerRanking.Rank.ToString() + " " + LabelTranslator.Translate(CampaignManager.Instance.PlayerRanking.Name);

            // role back button buy
            Root.sprBtnPlay.gameObject.SetActive(currentCampaign.Status == Campaign.CampaignState.UNLOCKED);
            // Tutorial shows only for WAITING_FOR_TUTORIAL, Play only for UNLOCKED, and Buy for
            // BUY_TO_UNLOCK or COMING_SOON with a Preorder or Buy label and the price. Other
            // statuses show none of these.
            Root.sprBtnTutorial.gameObject.SetActive(currentCampaign.Status == Campaign.CampaignState.WAITING_FOR_TUTORIAL);
            Root.sprBtnBuy.transform.FindChild("Label").GetComponent<UILabel>().text = ((currentCampaign.Status == Campaign.CampaignState.COMING_SOON) ? "Preorder" : "Buy") + "! (" + currentCampaign.Price + ")";
            Root.sprBtnBuy.gameObject.SetActive(currentCampaign.Status == Campaign.CampaignState.BUY_TO_UNLOCK || currentCampaign.Status == Campaign.CampaignState.COMING_SOON);
        }
    }

    private PanelCampaignsRoot Root
    {
        get
        {
            // Looked up from the parent on each access; the root holds the bar buttons and the
            // campaign handed to the detail panel.
            return transform.parent.gameObject.GetComponent<PanelCampaignsRoot>();
        }
    }

    public override void Button_Click()
    {
        if (IsOpening) // ignore buttons while transitioning
            return;


        // The clicked button is identified by its object name, and unmatched names are ignored.
        GameObject btn = UIButton.current.gameObject;

        if (btn.name == "sprBtnBack") // deactivate modal and go to main menu
        {
            SMSceneManager sceneManager = GameEnvironment.Instance.SceneManager;
            // Back leaves this screen by loading the main menu scene with the blinds transition.
            sceneManager.LoadLevel("MainMenu", "Transitions/SMBlindsTransition");
        }

        if (btn.name == "sprBtnPlay") // activate campaign detail
        {
            // The campaign is set on the root before the detail panel is activated, the same order
            // Start uses.
            Root.currentCampaign = currentCampaign;
            Root.ActivatePanel("PanelCampaignsDetail");
        }

    }

    /// <summary>
    /// Fixed colour chosen by side, German versus any other; used for the list back, the
    /// description back and the detail frames.
    /// </summary>
    public Color GetColor1(PlayerSide side)
    {
        if (side == PlayerSide.GERMAN)
        {
            return new Color(0.36078432f, 0.46666667f, 0.5529412f, 0.8235294f);
        }
        else
        {
            return new Color(0.3137255f, 0.36078432f, 0.23529412f, 0.88235295f);
        }
    }

    /// <summary>
    /// Per-side colour for the back behind the campaign icon.
    /// </summary>
    public Color GetColor2(PlayerSide side)
    {
        if (side == PlayerSide.GERMAN)
        {
            return new Color(0.45882353f, 0.5803922f, 0.69803923f, 0.7529412f);
        }
        else
        {
            return new Color(0.38431373f, 0.49411765f, 0.38431373f, 0.9411765f);
        }
    }

    public Color GetColor3(PlayerSide side)
    {
        if (side == PlayerSide.GERMAN)
        {
            return new Color(0.5294118f, 0.6901961f, 0.9490196f, 0.9411765f);
        }
        else
        {
            return new Color(0f, 0f, 0f, 0.9411765f);
        }
    }

    public Color GetColor4(PlayerSide side)
    {
        if (side == PlayerSide.GERMAN)
        {
            return new Color(0.36078432f, 0.46666667f, 0.5529412f, 0.8235294f);
        }
        else
        {
            return new Color(0.27450982f, 0.3529412f, 0.25490198f, 0.7254902f);
        }
    }

    /// <summary>
    /// Per-side tint for each cell's selection sprite.
    /// </summary>
    public Color GetColorCell(PlayerSide side)
    {
        if (side == PlayerSide.GERMAN)
        {
            return new Color(0.5294118f, 0.6901961f, 0.9490196f, 1f);
        }
        else
        {
            return new Color(0.5921569f, 0.7294118f, 0.56078434f, 0.9411765f);
        }
    }

    
}
