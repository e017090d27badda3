/*
 * Runs the in-game options window. Start caches the cameras and named sprites and hides the
 * buttons; ShowWindow opens the panel and decides whether Restart is offered. Button_Click routes
 * each press by the clicked GameObject's name, and what it does depends on the game mode, checked
 * in this order: campaign scenario, multiplayer, skirmish quick-menu scenario, then anything else.
 * Close hides the buttons and, when the state machine is in the options-menu state, exits that
 * state.
 */
using System.Collections;
using UnityEngine;

public class vWinOptions : vNguiWindow
{
    GameObject pivot = null;

    /// <summary>
    /// Set once in Start from the objects tagged MainCamera and CAMERA2D; if either tagged object
    /// is missing, Start throws before the buttons are set up.
    /// </summary>
    Camera camera3D = null;
    Camera camera2D = null;

    /// <summary>
    /// Resolved by name in SetupButtons through the inherited getSprite; the names must match the
    /// child sprites and the names Button_Click compares.
    /// </summary>
    UISprite btnRestart = null;
    UISprite btnAbandon = null;
    UISprite btnReturnMainMenu = null;
    UISprite btnClose = null;

    UISprite back01 = null;
    UISprite back02 = null;
    UISprite backShadow = null;

    GameState gs = null;

    /// <summary>
    /// Same text that GetType returns for this window.
    /// </summary>
    public static string Name = "vWinOptions";

    void Start()
    {
        camera3D = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
        camera2D = GameObject.FindGameObjectWithTag("CAMERA2D").GetComponent<Camera>();

        // The button table and panel are created before SetupButtons and HideAllButtons run, so
        // the window starts with its buttons hidden until ShowWindow.
        htButtons = new Hashtable();
        Panel = GetComponent<UIPanel>();

        SetupButtons();
        HideAllButtons();
    }

    void SetupButtons()
    {
        btnRestart = getSprite("btnRestart");
        btnAbandon = getSprite("btnAbandon");
        btnReturnMainMenu = getSprite("btnReturnMainMenu");
        btnClose = getSprite("btnClose");

        back01 = getSprite("back01");
        back02 = getSprite("back02");
        backShadow = getSprite("backShadow");
    }

    public void ShowWindow()
    {
        ShowPanel();

        // Only Restart's visibility changes here. Multiplayer hides it, a campaign scenario shows
        // it unless it is story mode, and a quick-menu scenario hides it; if no branch matches, it
        // keeps its last state. For example, a single-player non-story campaign scenario reaches
        // the second branch and shows Restart.
        if (Settings.GAMEWORLD.GAME_Model.gameState.IsMultiplayer)
        {
            btnRestart.gameObject.SetActive(false);
        }
        else if (CampaignManager.Instance.PlayingScenario != null && !CampaignManager.Instance.PlayingScenario.IsStoryMode)
        {
            btnRestart.gameObject.SetActive(true);
        }
        else if (CampaignManager.Instance.PlayingScenario != null && CampaignManager.Instance.PlayingScenario.IsStoryMode)
        {
            btnRestart.gameObject.SetActive(false);
        }
        else if (PanelQuickMenu.Scenario != null)
        {
            btnRestart.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Marks a fire-type button enabled, shows its highlight, picks the sprite from its fire
    /// ability and copies that name to the UIButton's normal sprite, then punches its scale by 0.5
    /// over 0.75 seconds. The status is set to Enabled first, so the suffix test always yields an
    /// empty string, e.g. BTN_SPREAD; any other ability leaves the sprite name unchanged.
    /// </summary>
    void enableButton(GameObject button)
    {
        scriptButtonFireType scriptButton = button.GetComponent<scriptButtonFireType>();
        scriptButton.ButtonLogicalStatus = eButtonLogicalStatus.Enabled;
        scriptButton.sprHighlight.gameObject.SetActive(true);
        UISprite sprButton = button.GetComponent<UISprite>();
        if (scriptButton.FireAbility == eAbilities.normalfire)
        {
            sprButton.spriteName = "BTN_FIRE_NORMAL" + ((scriptButton.ButtonLogicalStatus == eButtonLogicalStatus.Disabled) ? "_DISABLED" : string.Empty);
        }
        else if (scriptButton.FireAbility == eAbilities.suppressfire)
        {
            sprButton.spriteName = "BTN_SUPPRESSIVE" + ((scriptButton.ButtonLogicalStatus == eButtonLogicalStatus.Disabled) ? "_DISABLED" : string.Empty);
        }
        else if (scriptButton.FireAbility == eAbilities.spreadfire)
        {
            sprButton.spriteName = "BTN_SPREAD" + ((scriptButton.ButtonLogicalStatus == eButtonLogicalStatus.Disabled) ? "_DISABLED" : string.Empty);
        }
        UIButton normalColliderToDisable = button.gameObject.GetComponent<UIButton>();
        normalColliderToDisable.normalSprite = sprButton.spriteName;

        iTween.PunchScale(button, new Vector3(0.5f, 0.5f, 0.5f), 0.75f);
    }

    /// <summary>
    /// Works like enableButton but without the scale punch. The status is set to Disabled first, so
    /// each sprite name gets the _DISABLED suffix, e.g. BTN_FIRE_NORMAL_DISABLED, and the highlight
    /// is hidden.
    /// </summary>
    void disableButton(GameObject button)
    {
        scriptButtonFireType scriptButton = button.GetComponent<scriptButtonFireType>();
        scriptButton.ButtonLogicalStatus = eButtonLogicalStatus.Disabled;
        scriptButton.sprHighlight.gameObject.SetActive(false);
        UISprite sprButton = button.GetComponent<UISprite>();
        if (scriptButton.FireAbility == eAbilities.normalfire)
        {
            sprButton.spriteName = "BTN_FIRE_NORMAL" + ((scriptButton.ButtonLogicalStatus == eButtonLogicalStatus.Disabled) ? "_DISABLED" : string.Empty);
        }
        else if (scriptButton.FireAbility == eAbilities.suppressfire)
        {
            sprButton.spriteName = "BTN_SUPPRESSIVE" + ((scriptButton.ButtonLogicalStatus == eButtonLogicalStatus.Disabled) ? "_DISABLED" : string.Empty);
        }
        else if (scriptButton.FireAbility == eAbilities.spreadfire)
        {
            sprButton.spriteName = "BTN_SPREAD" + ((scriptButton.ButtonLogicalStatus == eButtonLogicalStatus.Disabled) ? "_DISABLED" : string.Empty);
        }
        UIButton normalColliderToDisable = button.gameObject.GetComponent<UIButton>();
        normalColliderToDisable.normalSprite = sprButton.spriteName;
    }

    public override void ShowAllButtons()
    {
        base.ShowAllButtons();
    }

    public override void Button_Click()
    {
        // UIButton.current is the NGUI button whose click is being dispatched, so this must run
        // inside a button callback.
        GameObject go = UIButton.current.gameObject;

        if (go.name == "btnReturnMainMenu")
        {
            // A pushed previous state other than the wait state is treated as a running script.
            bool isPlayingScript = false;
            if (Settings.GAMEWORLD.CIM.GameStateBasic._previousStateForPop != null &&
                !(Settings.GAMEWORLD.CIM.GameStateBasic._previousStateForPop is BasicGameStateWait))
            {
                isPlayingScript = true;
            }

            // In multiplayer with a script running, the instance is uploaded first and the main
            // menu loads only in the upload callback; the return skips the later branches.
            // Otherwise the load starts at once and the method carries on, but no later name check
            // matches btnReturnMainMenu.
            if (isPlayingScript && Settings.GAMEWORLD.GAME_Model.scenario.GameState.IsMultiplayer)
            {
                GameSwitcherManager.Manager.SwitcherWindow.UploadInstance(() =>
                {
                    GameEnvironment.Instance.SceneManager.LoadLevel("MainMenu", "Transitions/SMFadeTransitionNormal");
                });
                return;
            }
            else
            {
                SMSceneManager smm = GameEnvironment.Instance.SceneManager;
                smm.LoadLevel("MainMenu", "Transitions/SMFadeTransitionNormal");
            }
        }

        // Because a campaign scenario is checked first, it takes precedence over the multiplayer
        // flag.
        if (CampaignManager.Instance.PlayingScenario != null)
        {
            if (go.name == "btnAbandon")
            {
                // fail the scenario ... count it as a loss...
                CampaignManager.Instance.AbandonScenario((Scenario)null);
                
                // back to main campaign menu
                SMSceneManager smm = GameEnvironment.Instance.SceneManager;
                // Story-mode scenarios return to the CampaignStory scene, all others to Campaign.
                if (!CampaignManager.Instance.PlayingScenario.IsStoryMode) {
                    smm.LoadLevel("Campaign", "Transitions/SMFadeTransitionNormal");
                }
                else{
                    smm.LoadLevel("CampaignStory", "Transitions/SMFadeTransitionNormal");
                }
            }
            else if (go.name == "btnRestart")
            {
                // StartNewScenario is called with nulls before the field map scene is reloaded.
                CampaignManager.Instance.StartNewScenario(null, null);

                // reload the map
                SMSceneManager smm = GameEnvironment.Instance.SceneManager;
                smm.LoadLevel("FieldMain", "Transitions/SMFadeTransition");
            }
            else if (go.name == "btnClose")
            {
                // go to "close" --> play
                Close();
            }
        }
        else if (Settings.GAMEWORLD.GAME_Model.scenario.GameState.IsMultiplayer)
        {
            // The resignation is requested before switching to the online menu scene.
            if (go.name == "btnAbandon")
            {
                // fail the scenario ... count it as a loss...
                MultiplayerManager.Instance.ResignScenario(null, null);

                // back to the online menu
                SMSceneManager smm = GameEnvironment.Instance.SceneManager;
                smm.LoadLevel("PlayOnline", "Transitions/SMFadeTransition");
            }
            else if (go.name == "btnClose")
            {
                // go to "close" --> play
                Close();
            }
        }
        else if (PanelQuickMenu.Scenario != null)
        {
            // Abandoning a skirmish only loads the Skirmish scene; no loss is recorded here.
            if (go.name == "btnAbandon")
            {
                // back the menu //
                SMSceneManager smm = GameEnvironment.Instance.SceneManager;
                smm.LoadLevel("Skirmish", "Transitions/SMFadeTransition");
            }
            else if (go.name == "btnClose")
            {
                // go to "close" --> play
                Close();
            }
        }
        else
        {
            // When no scenario mode matches, only btnClose responds.
            if (go.name == "btnClose")
            {
                // go to "close" --> play
                Close();
            }
        }
    }

    public void Close()
    {
        HideAllButtons();

        FSMState fsmState = game_world.CIM.GameStateBasic.CurrentState;
        // The cast to object makes this call Object.GetType, which returns the runtime Type.
        // Type.ToString gives the namespace-qualified name, so the comparison matches only while
        // the state class is in the global namespace.
        string strClassName = ((object)fsmState).GetType().ToString().ToUpper();
        if (strClassName == "BASICGAMESTATEMENUOPTIONS")
        {
            BasicGameStateMenuOptions exit = (BasicGameStateMenuOptions)fsmState;
            // In any other state, Close only hides the buttons.
            exit.Exit();
        }
    }

    /// <summary>
    /// Returns the window name as a string, the same value as Name.
    /// </summary>
    public override string GetType()
    {
        return "vWinOptions";
    }
}
