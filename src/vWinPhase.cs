/*
 * Shows the banner that announces whose turn it is and which phase is running, plus a help panel
 * for the turn sequence and short chat messages. ShowTitle must run first, because it loads the
 * game state that the title properties, ShowInfo and ShowPanel_TurnSequence all read. ShowInfo
 * compares the current side and phase with the ones it saw last time. When either has changed, it
 * slides the panel with its TweenPosition, waits half a second, fills in the content through
 * SetInfo and SetTitles, then slides the panel back. When nothing has changed, it refreshes the
 * content at once. It also tracks the enemy's rage state between calls, so the rage announcement
 * appears only once per outbreak.
 */
using System.Collections;
using Act;
using UnityEngine;

public class vWinPhase : vNguiWindow
{
    private Camera camera3D;
    private Camera camera2D;
    private GameState gs;
    private UILabel lblTitle_GER;
    private UILabel lblTitle_US;
    private UILabel lblSubTitle;
    private UISprite sprLeader;
    private UILabel lblContinue;
    private UISprite sprBackMessage;
    private UILabel lblLabelMsgChat;
    private UISprite sprTimeOfDay;
    private UISprite sprSpecialSpeech;
    private UILabel lblRage;
    /// <summary>
    /// Remembers whether the enemy was already berserk at the last ShowInfo on its turn. The
    /// tutorial announcement fires only when this flips from false to true.
    /// </summary>
    private bool EnemyIsInRage;
    
    /// <summary>
    /// Side and phase seen by the previous ShowInfo. Because they start as ALLIES and SUPPLY, a
    /// first call in exactly that state does not play the slide animation.
    /// </summary>
    PlayerSide lastSide = PlayerSide.ALLIES;
    Phase lastPhase = Phase.SUPPLY;
    bool firstVisualization = true;

    private UIPanel Panel_TurnSequence;

    public static string Name = "vWinPhase";

    /// <summary>
    /// Picks the title label that matches the side whose turn it is, from the game state stored by
    /// ShowTitle. OtherLblTitle returns the opposite one, so SetInfo can show one and hide the
    /// other.
    /// </summary>
    private UILabel CurrentLblTitle
    {
        get
        {
            if (gs.TurnSide == PlayerSide.ALLIES)
            {
                return lblTitle_US;
            }
            else
            {
                return lblTitle_GER;
            }
        }
    }

    private UILabel OtherLblTitle
    {
        get
        {
            if (gs.TurnSide == PlayerSide.ALLIES)
            {
                return lblTitle_GER;
            }
            else
            {
                return lblTitle_US;
            }
        }
    }

    /// <summary>
    /// Finds both cameras by tag and resolves the panels before SetupButtons. The window then
    /// starts with all buttons hidden.
    /// </summary>
    void Start()
    {
        camera3D = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
        camera2D = GameObject.FindGameObjectWithTag("CAMERA2D").GetComponent<Camera>();

        htButtons = new Hashtable();
        Panel = transform.GetComponent<UIPanel>();
        Panel_TurnSequence = transform.FindChild("Panel_TurnSequence").GetComponent<UIPanel>();
        SetupButtons();
        HideAllButtons();
    }


    private void SetupButtons()
    {
        
        lblTitle_GER = getLabel("lblTitle_GER");
        lblTitle_US = getLabel("lblTitle_US");
        lblSubTitle = getLabel("lblSubTitle");
        sprLeader = getSprite("sprLeader");
        lblContinue = getLabel("lblContinue");
        sprBackMessage = getSprite("sprBackMessage");

        // The chat text is the label under the message backdrop sprite, so that sprite must be
        // resolved on the line above first.
        lblLabelMsgChat = sprBackMessage.GetComponentInChildren<UILabel>();

        sprSpecialSpeech = transform.FindChild("sprSpecialSpeech").gameObject.GetComponent<UISprite>();
        lblRage = transform.FindChild("lblRage").gameObject.GetComponent<UILabel>();
        sprTimeOfDay = getSprite("sprTimeOfDay");
        sprSpecialSpeech.gameObject.SetActive(false);
        lblRage.gameObject.SetActive(false);

        // The turn-sequence help panel stays hidden until btnHelp or ShowPanel_TurnSequence opens
        // it.
        ShowPanel(false, Panel_TurnSequence);
    }

    public override void ShowAllButtons()
    {
        base.ShowAllButtons();
    }

    public override void Button_Click()
    {
    }

    public void ShowRageSpeech(bool show)
    {
        if (show)
        {
            sprSpecialSpeech.gameObject.SetActive(true);
            // Punch-scales the bubble, twice as strong on the Y axis, over one second each time it
            // is shown. Hiding it plays no animation.
            iTween.PunchScale(sprSpecialSpeech.gameObject, new Vector3(1.0f, 2.0f, 1.0f), 1.0f);
        }
        else
        {
            sprSpecialSpeech.gameObject.SetActive(false);
        }
    }

    public void ShowRageLabel(bool show)
    {
        lblRage.gameObject.SetActive(show);  
    }

    public void ShowMessage(string msg)
    {
        StartCoroutine(routineShowMessage(msg));
    }

    /// <summary>
    /// Shows the message on its backdrop with a tap sound, then clears and hides it after three
    /// seconds. If a second message starts during that time, the first routine's timer can still
    /// blank the newer text.
    /// </summary>
    IEnumerator routineShowMessage(string msg)
    {
        sprBackMessage.gameObject.SetActive(true);
        lblLabelMsgChat.gameObject.SetActive(true);
        lblLabelMsgChat.text = msg;
        Utilities.soundManager.PlaySound(
            "BASIC",
            eSoundsBASIC.taptest.ToString(),
            0,
            audioSource
        );
        yield return new WaitForSeconds(3.0f);
        sprBackMessage.gameObject.SetActive(false);
        lblLabelMsgChat.gameObject.SetActive(false);
        lblLabelMsgChat.text = string.Empty;
    }

	IEnumerator ShowInfo()
    {
        bool bInit = false;
        if (lastSide != gs.TurnSide)
        {
            bInit = true;    
        }
        if (lastPhase != gs.Phase)
        {
            bInit = true;
        }

        // Stores the current side and phase only after comparing them, so the next call detects
        // the change relative to this one.
        lastPhase = gs.Phase;
        lastSide = gs.TurnSide;

        // Rage is only checked on the enemy's turn and outside the ORDER phase. For example, if
        // the enemy goes berserk during ACTIVATION, the announcement and the rage label appear.
        // When the enemy is no longer berserk, the flag clears so a later outbreak announces
        // again.
        if (gs.TurnSide == gs.EnemyArmy.PlayerSide && gs.Phase != Phase.ORDER)
        {
            if (!EnemyIsInRage && gs.EnemyArmy.HasGoneBerserk)
            {
                EnemyIsInRage = true;
                vWinTutorialMessage win = (vWinTutorialMessage)Settings.GAMEWORLD.CIM.NguiWindowsManager.GetWindow(vWinTutorialMessage.Name);
                win.Show2(true, gs.EnemyArmy.PlayerSide, "Soldiers, ATTACK!");
            }
            else if (!gs.EnemyArmy.HasGoneBerserk)
            {
                EnemyIsInRage = false;
            }
            ShowRageLabel(EnemyIsInRage);
        }

        // On the player's own turn the rage label is always hidden, whatever the flag says.
        if (gs.TurnSide == gs.OwnArmy.PlayerSide)
        {
            ShowRageLabel(false);
        }

        if (bInit)
        {
            // Resets the tween and plays it forward, so the panel moves out. The content is
            // swapped after 0.5 seconds, while it is out of view, and then PlayReverse brings the
            // panel back.
            TweenPosition tp = this.Panel.gameObject.GetComponent<TweenPosition>();
            tp.ResetToBeginning();
            tp.PlayForward();
            yield return new WaitForSeconds(0.5f);
            SetInfo();
            tp.PlayReverse();
        }
        else
        {
            SetInfo();
        }
    }

    /// <summary>
    /// Handles the help panel's buttons by the name of the clicked button: btnClose hides the panel
    /// with a sound, and btnHelp opens it.
    /// </summary>
    public void ButtonClick()
    {
        if (UIButton.current.name == "btnClose")
        {
            Utilities.soundManager.PlaySound(
                "VARIOUS",
                eSoundsVARIOUS.putdown_woodlarge_01.ToString(),
                0,
                audioSource);
            ShowPanel(false, Panel_TurnSequence);
        }
        else if (UIButton.current.name == "btnHelp")
        {
            ShowPanel_TurnSequence();
        }
    }


    /// <summary>
    /// Opens the turn-sequence panel with a scale-in tween and a sound, then highlights the step
    /// that matches the current phase.
    /// </summary>
    public void ShowPanel_TurnSequence()
    {
        ShowPanel(true, Panel_TurnSequence);

        TweenScale PanelScaleTween = Panel_TurnSequence.GetComponent<TweenScale>();
        PanelScaleTween.ResetToBeginning();
        PanelScaleTween.PlayForward();
        Utilities.soundManager.PlaySound(
            "VARIOUS",
            eSoundsVARIOUS.select_11.ToString(),
            0,
            audioSource);

        UISprite sprBack1 = Panel_TurnSequence.transform.FindChild("sprBack1").GetComponent<UISprite>();
        UISprite sprBack2 = Panel_TurnSequence.transform.FindChild("sprBack2").GetComponent<UISprite>();
        UISprite sprBack3 = Panel_TurnSequence.transform.FindChild("sprBack3").GetComponent<UISprite>();

        Color currentColor = new Color(
            (103f / 255f),
            (103f / 255f),
            (103f / 255f),
            (198f / 255f)
        );
        Color ourActivationColor = new Color(
            (22 / 255f),
            (131 / 255f),
            (14 / 255f),
            (181 / 255f)
        );

        UISprite sprArrow1 = Panel_TurnSequence.transform.FindChild("sprArrow1").GetComponent<UISprite>();
        UISprite sprArrow2 = Panel_TurnSequence.transform.FindChild("sprArrow2").GetComponent<UISprite>();
        UISprite sprArrow3 = Panel_TurnSequence.transform.FindChild("sprArrow3").GetComponent<UISprite>();
        
        sprArrow1.gameObject.SetActive(false);
        sprArrow2.gameObject.SetActive(false);
        sprArrow3.gameObject.SetActive(false);

        // Every backdrop is first set to the neutral colour and every arrow is hidden, so only the
        // step chosen below ends up highlighted. Phases not listed, such as DEPLOY, leave nothing
        // highlighted. SUPPLY highlights the same second step as ACTIVATION.
        sprBack1.color = currentColor; 
        sprBack2.color = currentColor; 
        sprBack3.color = currentColor; 
        
        if (gs.Phase == Phase.ORDER)
        {
            sprArrow1.gameObject.SetActive(true);  
            sprBack1.color = ourActivationColor; 
        }
        else if (gs.Phase == Phase.ACTIVATION)
        {
            sprArrow2.gameObject.SetActive(true);
            sprBack2.color = ourActivationColor; 
        }
        else if (gs.Phase == Phase.SUPPLY)
        {
            sprArrow2.gameObject.SetActive(true);
            sprBack2.color = ourActivationColor; 
        }
    }


    public void ShowTitle()
    {
        // Loads the game state fresh on each call before starting the ShowInfo coroutine.
        gs = Settings.GAMEWORLD.GAME_Scenario.scenario.GameState;
        StartCoroutine(ShowInfo());
    }

    private void SetInfo()
    {
        CurrentLblTitle.gameObject.SetActive(true);
        OtherLblTitle.gameObject.SetActive(false);        
        lblSubTitle.gameObject.SetActive(true);
        sprLeader.gameObject.SetActive(true);
        
        SetTitles();
        // Maps the scenario time of day onto four sprites in bands of three: 0–2, 3–5, 6–8 and
        // 9–11. For example, 7 selects TIMEOFDAY_3. A value of 12 or more keeps whatever sprite
        // was set before.
        var timeOfDay = Settings.GAMEWORLD.GAME_Model.gameState.ScenarioTimeOfDay;
        if (timeOfDay < 3)
        {
            sprTimeOfDay.spriteName = "TIMEOFDAY_1";
        }
        else if (timeOfDay < 6)
        {
            sprTimeOfDay.spriteName = "TIMEOFDAY_2";
        }
        else if (timeOfDay < 9)
        {
            sprTimeOfDay.spriteName = "TIMEOFDAY_3";
        }
        else if (timeOfDay < 12)
        {
            sprTimeOfDay.spriteName = "TIME_NIGHT";
        }
        sprTimeOfDay.gameObject.SetActive(true);
    }

    /// <summary>
    /// Activates the label only when it is not already active itself, and deactivates it on every
    /// false call.
    /// </summary>
    public void ShowLabelContinue(bool show)
    {
        if (show && !lblContinue.gameObject.activeSelf)
        {
            lblContinue.gameObject.SetActive(show);
        }
        else if (!show)
        {

            lblContinue.gameObject.SetActive(show);
        }
    }

    private void SetTitles()
    {
        string subTitle = null;
        // The subtitle number is one-based, so an ActivationCount of 0 shows as 1.
        int subTitleNum = gs.ActivationCount + 1;
        string title;
        // On the player's own turn, the title is just the translated phase name. On the opponent's
        // turn, it is prefixed with OpponentName, for example "AI - " followed by the translated
        // phase. Phases missing from a switch leave the subtitle null.
        if (gs.TurnSide == gs.OwnSide)
        {
            title = gs.Phase.ToString().ToUpper() + " PHASE";
            CurrentLblTitle.text = LabelTranslator.Translate(title);

            switch (gs.Phase)
            {
                case Phase.ACTIVATION:
                    subTitle = LabelTranslator.Translate("__PHASE_1_", subTitleNum.ToString());
                    break;
                case Phase.ORDER:
                    subTitle = LabelTranslator.Translate("__PHASE_2_", subTitleNum.ToString());
                    break;
                case Phase.SUPPLY:
                    subTitle = LabelTranslator.Translate("__PHASE_3_");
                    break;
                case Phase.DEPLOY:
                    subTitle = LabelTranslator.Translate("__PHASE_4_");
                    break;
            }
        }
        else
        {
            string enemyName = OpponentName();
            string phaseName = gs.Phase.ToString().ToUpper() + " PHASE";
            string phaseTranslatedName = LabelTranslator.Translate(phaseName);
            CurrentLblTitle.text = enemyName + phaseTranslatedName;

            switch (gs.Phase)
            {
                case Phase.ACTIVATION:
                    subTitle = LabelTranslator.Translate("__PHASE_5_", subTitleNum.ToString());
                    break;
                case Phase.DEPLOY:
                    subTitle = LabelTranslator.Translate("__PHASE_6_");
                    break;
                case Phase.ORDER:
                    subTitle = LabelTranslator.Translate("__PHASE_7_");
                    break;
                case Phase.SUPPLY:
                    subTitle = LabelTranslator.Translate("__PHASE_8_");
                    break;
            }
        }
        lblSubTitle.text = subTitle;
        // The leader portrait follows the side whose turn it is. Any other side keeps the previous
        // sprite.
        if (gs.TurnSide == PlayerSide.GERMAN)
        {
            sprLeader.spriteName = "phase_leader_ger";
        }
        if (gs.TurnSide == PlayerSide.ALLIES)
        {
            sprLeader.spriteName = "phase_leader_us";
        }
    }

    /// <summary>
    /// In a multiplayer scenario, returns the first player in the game list whose name differs from
    /// the local login. Otherwise it returns "AI". A separator " - " is appended either way.
    /// </summary>
    private string OpponentName()
    {
        string name = string.Empty;
        if (MultiplayerManager.Instance.PlayingScenario != null)
        {
            name = MultiplayerManager.Instance.PlayingGamesList.Players.Find(x => x.Name != MultiplayerManager.Instance.MainParams.login).Name;
        } else
        {
            name = "AI";
        }
        name += " - ";
        return name;
    }

    public void Close()
    {
        HideAllButtons();
    }

    public override string GetType()
    {
        return "vWinPhase";
    }
}
