/*
 * Owns the current scenario, its game state and the AI opponent. Three loaders start a game: a new
 * one, one saved in PlayerPrefs, or an undo snapshot from Settings. Each loader enables caching on
 * the game state, subscribes to its done-action event and builds a non-threaded AI player for the
 * side opposite the own side. Every action executed afterwards is appended to the history and then
 * checked for undo eligibility.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class GAME_MODEL
{
    public Scenario scenario;
    public GameState gameState;
    public Map map;
    public AIPlayer ComputerPlayer;
    public List<PlayerAction> arrExecutedActions = new List<PlayerAction>();
    
    /// <summary>
    /// Null whenever the last done action cannot be undone. SaveActionForUndo rewrites it after
    /// every action.
    /// </summary>
    public PlayerAction lastActionForUndo = null;
    
    public GAME_MODEL()
    {
    }

    public Scenario CreateScenario(string scenarioName)
    {
        scenario = null;
        // The first non-null source wins: multiplayer, then quick menu, then campaign. Only if all
        // are null is a new scenario built from the given name.
        scenario = MultiplayerManager.Instance.PlayingScenario ?? PanelQuickMenu.Scenario ?? CampaignManager.Instance.PlayingScenario ?? new Scenario { Src = scenarioName };
        Debug.Log("****** START SCENARIO: " + scenario.ToXmlString());

        this.gameState = scenario.GameState;
        this.gameState.IsCachingEnabled = true;
        this.gameState.OnDoneAction += new GameState.DoneActionEvent(ManageExecutedActions);
        ComputerPlayer = new AIPlayer();
        ComputerPlayer.PlayerSide = gameState.OwnSide.Value.Enemy();
        ComputerPlayer.GameState = gameState;
        ComputerPlayer.MustDebugThoughts = true;
        ComputerPlayer.IsThreaded = false;

        return scenario;
    }

    public Scenario LoadSavedScenario(string name)
    {
        scenario = null;
        string scenarioXml = PlayerPrefs.GetString(name);
        Debug.Log("****** LOAD SCENARIO: " + scenarioXml);
        scenario = new Scenario();
        scenario.LoadFromXml(scenarioXml);

        this.gameState = scenario.GameState;
        this.gameState.IsCachingEnabled = true;
        this.gameState.OnDoneAction += new GameState.DoneActionEvent(ManageExecutedActions);
        ComputerPlayer = new AIPlayer();
        ComputerPlayer.PlayerSide = gameState.OwnSide.Value.Enemy();
        ComputerPlayer.GameState = gameState;
        ComputerPlayer.MustDebugThoughts = true;
        ComputerPlayer.IsThreaded = false;

        return scenario;
    }

    public Scenario LoadScenarioFromUndo()
    {
        scenario = null;
        scenario = Settings.SCENARIO_FROMUNDO;

        this.gameState = scenario.GameState;
        this.gameState.IsCachingEnabled = true;
        this.gameState.OnDoneAction += new GameState.DoneActionEvent(ManageExecutedActions);
        ComputerPlayer = new AIPlayer();
        ComputerPlayer.PlayerSide = gameState.OwnSide.Value.Enemy();
        ComputerPlayer.GameState = gameState;
        ComputerPlayer.MustDebugThoughts = true;
        ComputerPlayer.IsThreaded = false;

        // Clears the snapshot and flag so the undo state is consumed once.
        Settings.SCENARIO_FROMUNDO = null;
        Settings.SCENARIO_LOADFROMUNDO = false;

        return scenario;
    }
    
    private void SaveActionForUndo(PlayerAction action)
    {
        // Eligible actions are the own side's movement that is not an assault, or a tripod or
        // ambush action. Any other action clears the undo slot.
        if (action.PlayerSide == this.gameState.OwnSide &&
            ((action is MovementAction && !(action is AssaultAction)) || (action is TripodAction || action is AmbushAction)))
        {
            // Any follow-up the action triggered (countdown conditions, item events, opportunity
            // fire) also makes it non-undoable.
            if (action.Consequence_ReachedConditions != null) // reached countdown should be launched
            {
                lastActionForUndo = null;
            }
            else if (action.Consequence_PickedItemEvents != null) // items in reach conditions should be launched
            {
                lastActionForUndo = null;
            }
            else if (action.GetNextOpportunityAction() != null || action.BaseOpportunityAction != null) // opportunity fire should be launched, or was
            {
                lastActionForUndo = null;
            }
            else
            {
                lastActionForUndo = action;
            }
        }
        else
        {
            lastActionForUndo = null;
        }
    }

    private void ManageExecutedActions(PlayerAction action)
    {
        // Recorded first, then evaluated for undo.
        this.arrExecutedActions.Add(action);
        this.SaveActionForUndo(action);
    }
}
