/*
 * Collects the game's NGUI windows at start-up and handles scene-wide panel visibility plus the
 * end-turn, menu and chat buttons. Awake takes GAME_WORLD from the first child and gathers the
 * UIPanels under the camera tagged CAMERA2D. It gives game_world to every panel that carries a
 * vNguiWindow and stores known window types in typed fields. The POINTS panel is found through
 * fixed child names and slid in or out by ShowPoints, which every show/hide method calls.
 * EndTurn_Click hands the queued actions to the basic game-state agent and, against the AI, moves
 * the state machine on.
 */
using System;
using Parse;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class vNguiWindowsManager : MonoBehaviour {
    private GAME_WORLD game_world;
    private Camera NguiCamera;

    

    /// <summary>
    /// Filled once in Awake. Every show/hide method walks this array, so panels created later are
    /// never affected.
    /// </summary>
    UIPanel[] panels;

    private List<vNguiWindow> lstWindows = new List<vNguiWindow>(); //llista de tot els windows que esten disponibles
    public vWinPhase WinPhase;
    public vWinTutorialMessage WinTutorialMessage;   
    public vWinFireBox WinFireBox;
    public vBoxRight WinBoxRight;
    public vWinFireButtons WinFireButtons;
    public vWinMessages WinMessages;
    public vWinOptions WinOptions;
    public vWinEndGame WinEndGame;
    public vWinInfo_Unit WinInfo_Unit;

    public UIPanel POINTS_Panel;
    public CounterExample POINTS_scriptCounterExample;
    public UITexture POINTS_TexturePoints;
    public Vector3 POINTS_TexturePosition = Vector3.zero;

    void Awake () {

        // The first child of this object must carry GAME_WORLD.
        game_world = transform.GetChild(0).transform.GetComponent <GAME_WORLD>();

        NguiCamera = GameObject.FindGameObjectWithTag("CAMERA2D").GetComponent<Camera>();
        // GetComponentsInChildren searches the camera object and all its descendants but skips
        // inactive GameObjects by default. A panel that is inactive at Awake is therefore never
        // registered, and the later show/hide methods never touch it.
        panels = NguiCamera.GetComponentsInChildren<UIPanel>();
        Debug.Log("Panels found: " + panels.Length);

        foreach(UIPanel p in panels)
        {
            Debug.Log("PANEL " + p.name);
            vNguiWindow vwin = p.GetComponent<vNguiWindow>();
            if (vwin != null)
            {
                Debug.Log("WIN ADDED: " + vwin.GetType());
                vwin.game_world = game_world;
                lstWindows.Add(vwin);
                // Compares the string returned by vNguiWindow.GetType, not the runtime type name,
                // so a window fills its field only if its GetType returns that name. Windows that
                // match no name are kept only in lstWindows.
                if (vwin.GetType().ToString().ToUpper() == "VWINPHASE") WinPhase = (vWinPhase)vwin;
                else if (vwin.GetType().ToString().ToUpper() == "VWINTUTORIALMESSAGE") WinTutorialMessage = (vWinTutorialMessage)vwin;
                else if (vwin.GetType().ToString().ToUpper() == "VWINFIREBOX") WinFireBox = (vWinFireBox)vwin;
                else if (vwin.GetType().ToString().ToUpper() == "VBOXRIGHT") WinBoxRight = (vBoxRight)vwin;
                else if (vwin.GetType().ToString().ToUpper() == "VWINFIREBUTTONS") WinFireButtons = (vWinFireButtons)vwin;
                else if (vwin.GetType().ToString().ToUpper() == "VWINMESSAGES") WinMessages = (vWinMessages)vwin;
                else if (vwin.GetType().ToString().ToUpper() == "VWINOPTIONS") WinOptions = (vWinOptions)vwin;
                else if (vwin.GetType().ToString().ToUpper() == "VWINENDGAME") WinEndGame = (vWinEndGame)vwin;
                else if (vwin.GetType().ToString().ToUpper() == "VWININFO_UNIT") WinInfo_Unit = (vWinInfo_Unit)vwin;


            }
        }

        // Needs the hierarchy camera > POINTS > TexturePoints > sprGold, because FindChild with a
        // plain name looks only at direct children.
        POINTS_Panel = NguiCamera.transform.FindChild("POINTS").gameObject.GetComponent<UIPanel>();        
        POINTS_TexturePoints = POINTS_Panel.transform.FindChild("TexturePoints").gameObject.GetComponent<UITexture>();
        UISprite gold = POINTS_TexturePoints.transform.FindChild("sprGold").gameObject.GetComponent<UISprite>();

        // The gold sprite is shown only when a scenario is playing in story mode. A non-story
        // scenario, or no scenario at all, hides it.
        if (CampaignManager.Instance.PlayingScenario != null && !CampaignManager.Instance.PlayingScenario.IsStoryMode)
        {
            gold.gameObject.SetActive(false);
        }
        else
        if (CampaignManager.Instance.PlayingScenario != null && CampaignManager.Instance.PlayingScenario.IsStoryMode)
        {
            gold.gameObject.SetActive(true);
        }
        else
        {
            gold.gameObject.SetActive(false);
        }        
        
        POINTS_scriptCounterExample = POINTS_TexturePoints.gameObject.GetComponent<CounterExample>();
        // Stored so that ShowPoints(true) can slide the points back to where they were placed in
        // the scene.
        POINTS_TexturePosition = POINTS_TexturePoints.transform.localPosition; //localposition of the points
    }

    /// <summary>
    /// Tweens the points texture over 0.2 s in local space: to its stored position when showing,
    /// and to a fixed offset when hiding.
    /// </summary>
    public void ShowPoints(bool show)
    {
        if (show)
        {
            iTween.MoveTo(POINTS_TexturePoints.gameObject, iTween.Hash("position", POINTS_TexturePosition, "time", 0.2f, "islocal", true));
        }
        else
        {
            iTween.MoveTo(POINTS_TexturePoints.gameObject, iTween.Hash("position", new Vector3(442f, 360f, 0f), "time", 0.2f, "islocal", true));
        }
    }
    public ArrayList tempActivePanels = new ArrayList();
    /// <summary>
    /// Disables the UIPanel component of every collected panel except exceptThis. With the default
    /// null, all of them are disabled, POINTS included. The GameObjects themselves stay active.
    /// </summary>
    public void HideAllPanels(UIPanel exceptThis=null)
    {
        
        

        foreach (UIPanel p in panels)
        {
            if (p != exceptThis)
                p.enabled = false;
               
        }

        ShowPoints(false);
    }
    /// <summary>
    /// Re-enables every collected panel, not only the ones HideAllPanels disabled.
    /// </summary>
    public void ShowAllPanels()
    {
        foreach (UIPanel p in panels)
        {            
                p.enabled = true;

        }
        ShowPoints(true);
    }

    //use this code if you just want to ShowAll and HideAll changing the alpha but not the components.enabled =false
    public void HideAllPanels2()
    {

        // Remembers and deactivates only the panels that are active now, other than POINTS, so
        // ShowAllPanels2 restores exactly that set. The list is cleared first. If this runs twice
        // before ShowAllPanels2, the second pass finds those panels already inactive, leaves the
        // list empty, and nothing is restored.
        tempActivePanels.Clear();
        foreach (UIPanel p in panels)
        {
            if (p.gameObject .activeSelf && p.name!="POINTS")
            {
                tempActivePanels.Add(p);
                p.gameObject.SetActive(false);
            }
        }

        ShowPoints(false);
    }
    public void ShowAllPanels2()
    {
        foreach (UIPanel p in tempActivePanels )
        {
            if (p.name != "POINTS")
            {
                p.gameObject.SetActive(true);
            }

        }
        ShowPoints(true);
    }


    /// <summary>
    /// Like HideAllPanels, but leaves Panel_winEndGameRob and POINTS enabled.
    /// </summary>
    public void HideAllPanels_UNITINFO()
    {
        foreach (UIPanel p in panels)
        {
            if (p.gameObject.name != "Panel_winEndGameRob" && p.name!="POINTS")
                p.enabled = false;
        }
        ShowPoints(false);
    }
    /// <summary>
    /// Mirror of HideAllPanels_UNITINFO that skips the same two panels.
    /// </summary>
    public void ShowAllPanels_UNITINFO()
    {
        foreach (UIPanel p in panels)
        {
            if (p.gameObject.name != "Panel_winEndGameRob" && p.name != "POINTS")
                p.enabled = true;

        }
        ShowPoints(true);
    }


    /// <summary>
    /// Devuelve un vNguiWindow de la lista 
    /// </summary>
    public vNguiWindow GetWindow(string strType)
    {
        // Returns the first window whose GetType string matches, ignoring case, or null when none
        // does.
        foreach (vNguiWindow win in lstWindows)
        {
            if (win.GetType().ToUpper() == strType.ToUpper())
                return win;
        }
        return null;

    }
    
    public void EndTurn_Click()
    {

        // In the deploy phase, the own army's deployment is committed before the turn ends.
        if (Settings.GAMEWORLD.GAME_Model.gameState.Phase == Phase.DEPLOY)
        {
            DeploymentAction deployAction = new DeploymentAction(Settings.GAMEWORLD.GAME_Model.gameState.OwnArmy);
            deployAction.DoAction(true);
        }
        

        WinBoxRight.DisplayJobDone(false);
        GameState gs = Settings.GAMEWORLD.GAME_Model.gameState;


        // The queued actions are copied into a fresh EndTurnConsequences list before RemoveAll
        // empties the queue. With the steps swapped, the agent would get an empty list.
        BasicGameStateAgent agent = Settings.GAMEWORLD.CIM.GameStateBasic.S_BasicGameStateAgent;
        agent.IsDoingEndTurn = true;
        agent.EndTurnConsequences = new List<ActionRecord>();
        foreach (ActionRecord a in gs.ActionsQueue.Actions)
            agent.EndTurnConsequences.Add(a);
        
        gs.ActionsQueue.RemoveAll();


        game_world.CIM.EffectsManager.HIDE_SHOOT_AREAS();
        game_world.CIM.EffectsManager.HIDE_MOVE_AREAS();
        game_world.CIM.EffectsManager.HIDE_SHOOT_GRENADE_AREAS();
        game_world.CIM.NguiWindowsManager.WinFireButtons.Close();
        game_world.CIM.NguiWindowsManager.WinBoxRight.ShowMainButtons(false);

        // An active tutorial item controls the end turn. An ENDTURN item moves the tutorial to its
        // second message. Any other item returns here, after the queue has been moved and the fire
        // controls closed, so the smoke-target cleanup, the state change and the message updates
        // are skipped.
        if (gs.CurrentTutorialItem != null)
        {
            if (gs.CurrentTutorialItem.Type == TutorialItemType.ENDTURN)
            {
                gs.CurrentTutorialItem.CurrentMessageIndex = 1;
                vWinTutorialMessage win = (vWinTutorialMessage)Settings.GAMEWORLD.CIM.NguiWindowsManager.GetWindow(vWinTutorialMessage.Name);
                win.HandleNextMessage();
            }
            else
                return;
        }
        game_world.CIM.EffectsManager.DeleteEffects(eEffectTypes.MAP_AREAINSIDE_SMOKETARGET);

        // Against the AI, the state machine goes to the spotted-event state and receives the agent
        // flagged above.
        if (Settings.PlayAgaistAI)
        {
            Settings.GAMEWORLD.CIM.GameStateBasic.GoToState(Settings.GAMEWORLD.CIM.GameStateBasic.S_BasicGameStateSpottedEvent, Settings.GAMEWORLD.CIM.GameStateBasic.S_BasicGameStateAgent);
        }
        WinMessages.ShowAutonomous(false);
        WinMessages.ShowActiveUnits(null,false);

    }
   
    /// <summary>
    /// Plays an EndTurnAction and hides the areas. Against the AI it moves to the spotted-event
    /// state. Otherwise, while the enemy has active units and the current state is
    /// BasicGameStateActive, it deselects the unit, changes the turn and clears the current input.
    /// </summary>
    public void EndTurn_Click_premodmelvalio()
    {
        
        EndTurnAction endTurn_Action = new EndTurnAction(game_world.GAME_Model.gameState);
        endTurn_Action.DoAction(true);
        game_world.CIM.EffectsManager.HIDE_SHOOT_AREAS();
        game_world.CIM.EffectsManager.HIDE_MOVE_AREAS();
        game_world.CIM.NguiWindowsManager.WinFireButtons.Close();
        game_world.CIM.NguiWindowsManager.WinBoxRight.ShowMainButtons(false);
        
        if (Settings.PlayAgaistAI)
        {
            Settings.GAMEWORLD.CIM.GameStateBasic.GoToState(Settings.GAMEWORLD.CIM.GameStateBasic.S_BasicGameStateSpottedEvent, Settings.GAMEWORLD.CIM.GameStateBasic.S_BasicGameStateAgent);
        }
            else if (game_world.GAME_Scenario.EnemyArmy.numberOfActiveUnits > 0)
        {
            FSMState currentState = game_world.CIM.GameStateBasic.CurrentState;
            string stateType = currentState.GetType().ToString().ToUpper();
            if (stateType == "BASICGAMESTATEACTIVE")
            {
                BasicGameStateActive s = (BasicGameStateActive)currentState;
                s.DeselectUnit();
                game_world.GAME_Scenario.ChangeTurn();
                Input.ResetInputAxes();
                
            }
        }
    }

    public void GenericButtonClick()
    {

    }

    

    public void Menu_Click()
    {
        // Pushes the options menu on top of the current state only while the enemy still has
        // active units and the state is Active, Wait or Deploy, matched by runtime type name. In
        // any other state the click does nothing.
        if (game_world.GAME_Scenario.EnemyArmy.numberOfActiveUnits > 0)
        {
            FSMState currentState = game_world.CIM.GameStateBasic.CurrentState;
            string stateType = currentState.GetType().ToString().ToUpper();
            if (stateType == "BASICGAMESTATEACTIVE")
            {
                BasicGameStateActive s = (BasicGameStateActive)currentState;
                s.Parent.PushState(s.Parent.S_BasicGameStateMenuOptions);
            }
            if (stateType == "BASICGAMESTATEWAIT")
            {
                BasicGameStateWait s = (BasicGameStateWait)currentState;
                s.Parent.PushState(s.Parent.S_BasicGameStateMenuOptions);
            }
            if (stateType == "BASICGAMESTATEDEPLOY")
            {
                BasicGameStateDeploy s = (BasicGameStateDeploy)currentState;
                s.Parent.PushState(s.Parent.S_BasicGameStateMenuOptions);
            }
        }
    }

    public void ViewChat_Click()
    {
        // Opens the chat only during a multiplayer scenario and only when it is not already shown.
        if (MultiplayerManager.Instance.PlayingScenario != null && !vChatWindow.IsShown)
        { 
            vChatWindow.Window.Show(false);
        }

    }
}
