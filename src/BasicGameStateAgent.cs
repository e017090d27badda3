using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Dispatcher between turns. It ends the player's turn when asked (IsDoingEndTurn), then sends
/// play to the state the game state calls for: end of scenario, the player's phase state, the
/// computer's moves (after the AI has thought on its copy of the game) or the wait for an online
/// opponent.
/// </summary>
[Serializable]
public class BasicGameStateAgent : FSMState {

	/// <summary>Set by the end-turn button; the next entry ends the player's turn first.</summary>
	[HideInInspector] public bool IsDoingEndTurn;
	/// <summary>The player's actions of the turn being ended, copied before the queue is cleared.</summary>
	public List<ActionRecord> EndTurnConsequences = new List<ActionRecord>();

	private GameState gs;
	private AIPlayer ai;
	private bool waitingForAI;

	public override void OnEnter() {
		Debug.Log(string.Format("{0}: Entering", this));
		CameraCanDrag = true;
		gs = Parent.CIM.game_world.GAME_Model.gameState;
		ai = Parent.CIM.game_world.GAME_Model.ComputerPlayer;
		waitingForAI = false;

		if (IsDoingEndTurn) {
			IsDoingEndTurn = false;
			Debug.Log("AGENT: ending turn after " + (EndTurnConsequences == null ? 0 : EndTurnConsequences.Count) + " actions");
			if (!gs.IsGameOver && gs.TurnSide == gs.OwnSide) {
				EndTurnAction endTurn = new EndTurnAction(gs);
				endTurn.DoAction(true);
			}
		}

		Dispatch();
	}

	public override void OnEnter(object userData) {
		OnEnter();
	}

	public override void OnEnterFromPop(FSMState state_pushed) {
		Dispatch();
	}

	private void Dispatch() {
		if (gs.IsGameOver) {
			Parent.GoToState(Parent.S_BasicGameStateEndScenario);
			return;
		}

		if (gs.TurnSide == gs.OwnSide) {
			if (gs.Phase == Phase.DEPLOY)
				Parent.GoToState(Parent.S_BasicGameStateDeploy);
			else if (gs.Phase == Phase.ORDER)
				Parent.GoToState(Parent.S_BasicGameStateOrders);
			else
				Parent.GoToState(Parent.S_BasicGameStateActive);
			return;
		}

		// Opponent records already queued are played before thinking again.
		if (gs.ActionsQueue.Actions.FindAll(x => x.PlayerSide != gs.OwnSide).Count > 0) {
			Parent.GoToState(Parent.S_BasicGameStateOpponentMoves);
			return;
		}

		if (Settings.PlayAgaistAI) {
			Parent.CIM.NguiWindowsManager.WinBoxRight.ShowMainButtons(false);
			waitingForAI = true;
			ai.HandleOnTurnChanged(gs.ActionsQueue);
		} else {
			Parent.GoToState(Parent.S_BasicGameStateWait);
		}
	}

	/// <summary>
	/// The AI thinks on its own copy; once done, its records are copied into the player's queue
	/// and played by the opponent-moves state.
	/// </summary>
	public override void OnUpdate() {
		if (!waitingForAI || ai.IsThinking)
			return;
		waitingForAI = false;
		// The tutorial steps the AI played are marked on its copy; the player's game state marks them too.
		List<TutorialItem> played = ai.GameState.FindAll<TutorialItem>(), own = gs.FindAll<TutorialItem>();
		for (int i = 0; i < own.Count && i < played.Count; i++) own[i].IsReached |= played[i].IsReached;

		int copied = 0;
		if (ai.ActionQueue != null) {
			foreach (ActionRecord ar in ai.ActionQueue.Actions) {
				if (ar.PlayerSide == gs.OwnSide)
					continue;
				ActionRecord copy = new ActionRecord {
					XmlString = ar.XmlString,
					ActionId = ar.ActionId,
					PlayerSide = ar.PlayerSide,
					ActionType = ar.ActionType
				};
				gs.ActionsQueue.AddChild(copy, false);
				copy.Subject = copy.GetAction(gs).Subject;
				copied++;
			}
		}
		Debug.Log("AGENT: AI produced " + copied + " actions");

		if (copied == 0) {
			// Nothing to play: the AI could not act, so its turn is ended here.
			new EndTurnAction(gs).DoAction(true);
			gs.DoBackup();
			Dispatch();
			return;
		}
		Parent.GoToState(Parent.S_BasicGameStateOpponentMoves);
	}

	public override void OnExit() {
		Settings.DebugLog(string.Format("{0}: Exiting for {1}", this, Parent.NextState));
	}

	public override void Event_RMB(Hashtable obj3D, Hashtable obj2D) {
		ShowContextInfo(Parent, obj3D, obj2D, null);
	}
}
