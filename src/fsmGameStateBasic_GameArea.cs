/*
 * Runs the battle's flow one state at a time. Awake attaches or reuses every state component and
 * points it back at this machine. Update waits until the game model has a game state, then ticks
 * CurrentState every frame. Each transition sets NextState and calls OnExit on the outgoing state
 * before CurrentState changes, and only then enters the new one, so OnEnter runs with its state
 * already current. GoToState while states are pushed replaces only the top, and leaves the stack
 * and _previousStateForPop unchanged.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The battle's state machine. It sits on the GAME_INTERFACE object (which sets CIM), keeps one
/// component per state, and runs the current one. GoToState replaces the current state; PushState
/// keeps it on a stack so PopState can resume it through OnEnterFromPop.
/// </summary>
public class fsmGameStateBasic_GameArea : MonoBehaviour {

	[HideInInspector] public GAME_INTERFACE CIM;

	[HideInInspector] public FSMState CurrentState;
	/// <summary>
	/// Set before the outgoing state's OnExit, so that state can read where the machine is heading.
	/// </summary>
	[HideInInspector] public FSMState NextState;
	/// <summary>The state PopState would return to, null when nothing is pushed.</summary>
	[HideInInspector] public FSMState _previousStateForPop;

	/// <summary>
	/// Holds the states under the current one, never the current one itself; its top always matches
	/// _previousStateForPop.
	/// </summary>
	private Stack<FSMState> stack = new Stack<FSMState>();

	[HideInInspector] public BasicGameStateAgent S_BasicGameStateAgent;
	[HideInInspector] public BasicGameStateStartMission S_BasicGameStateStartMission;
	[HideInInspector] public BasicGameStateSpottedEvent S_BasicGameStateSpottedEvent;
	[HideInInspector] public BasicGameStateDeploy S_BasicGameStateDeploy;
	[HideInInspector] public BasicGameStateOrders S_BasicGameStateOrders;
	[HideInInspector] public BasicGameStateActive S_BasicGameStateActive;
	[HideInInspector] public BasicGameStateWait S_BasicGameStateWait;
	[HideInInspector] public BasicGameStateDragUnit S_BasicGameStateDragUnit;
	[HideInInspector] public BasicGameStateDragUnitDeploy S_BasicGameStateDragUnitDeploy;
	[HideInInspector] public BasicGameStateDragMirino S_BasicGameStateDragMirino;
	[HideInInspector] public BasicGameStateDragMirinoBlast S_BasicGameStateDragMirinoBlast;
	[HideInInspector] public BasicGameStateFireBox S_BasicGameStateFireBox;
	[HideInInspector] public BasicGameStateFireBoxAI S_BasicGameStateFireBoxAI;
	[HideInInspector] public BasicGameStateFireBoxBlast S_BasicGameStateFireBoxBlast;
	[HideInInspector] public BasicGameStateFireBoxBlastAI S_BasicGameStateFireBoxBlastAI;
	[HideInInspector] public BasicGameStateAssault S_BasicGameStateAssault;
	[HideInInspector] public BasicGameStateAssaultAI S_BasicGameStateAssaultAI;
	[HideInInspector] public BasicGameStateCombatAnimation S_BasicGameStateCombatAnimation;
	[HideInInspector] public BasicGameStateOpponentMoves S_BasicGameStateOpponentMoves;
	[HideInInspector] public BasicGameStateMenuOptions S_BasicGameStateMenuOptions;
	[HideInInspector] public BasicGameStateEndScenario S_BasicGameStateEndScenario;

	void Awake() {
		S_BasicGameStateAgent = Add<BasicGameStateAgent>();
		S_BasicGameStateStartMission = Add<BasicGameStateStartMission>();
		S_BasicGameStateSpottedEvent = Add<BasicGameStateSpottedEvent>();
		S_BasicGameStateDeploy = Add<BasicGameStateDeploy>();
		S_BasicGameStateOrders = Add<BasicGameStateOrders>();
		S_BasicGameStateActive = Add<BasicGameStateActive>();
		S_BasicGameStateWait = Add<BasicGameStateWait>();
		S_BasicGameStateDragUnit = Add<BasicGameStateDragUnit>();
		S_BasicGameStateDragUnitDeploy = Add<BasicGameStateDragUnitDeploy>();
		S_BasicGameStateDragMirino = Add<BasicGameStateDragMirino>();
		S_BasicGameStateDragMirinoBlast = Add<BasicGameStateDragMirinoBlast>();
		S_BasicGameStateFireBox = Add<BasicGameStateFireBox>();
		S_BasicGameStateFireBoxAI = Add<BasicGameStateFireBoxAI>();
		S_BasicGameStateFireBoxBlast = Add<BasicGameStateFireBoxBlast>();
		S_BasicGameStateFireBoxBlastAI = Add<BasicGameStateFireBoxBlastAI>();
		S_BasicGameStateAssault = Add<BasicGameStateAssault>();
		S_BasicGameStateAssaultAI = Add<BasicGameStateAssaultAI>();
		S_BasicGameStateCombatAnimation = Add<BasicGameStateCombatAnimation>();
		S_BasicGameStateOpponentMoves = Add<BasicGameStateOpponentMoves>();
		S_BasicGameStateMenuOptions = Add<BasicGameStateMenuOptions>();
		S_BasicGameStateEndScenario = Add<BasicGameStateEndScenario>();
	}

	/// <summary>
	/// Reuses a component already on the object rather than adding a duplicate. Parent is set here,
	/// before any OnEnter can run.
	/// </summary>
	private T Add<T>() where T : FSMState {
		T state = gameObject.GetComponent<T>();
		if (state == null)
			state = gameObject.AddComponent<T>();
		state.Parent = this;
		return state;
	}

	/// <summary>
	/// The machine starts once the scenario is loaded (GAME_WORLD.Start), with the mission briefing.
	/// </summary>
	void Update() {
		// A null CurrentState means the machine has not started. Every link of the chain is
		// checked, so a frame before the scenario's game state exists just returns.
		if (CurrentState == null) {
			if (Settings.GAMEWORLD != null && Settings.GAMEWORLD.GAME_Model != null && Settings.GAMEWORLD.GAME_Model.gameState != null)
				GoToState(S_BasicGameStateStartMission);
			return;
		}
		CurrentState.OnUpdate();
	}

	public void GoToState(FSMState state) {
		if (Leave(state))
			state.OnEnter();
	}

	public void GoToState(FSMState state, object userData) {
		if (Leave(state))
			state.OnEnter(userData);
	}

	public void PushState(FSMState state) {
		if (Push(state))
			state.OnEnter();
	}

	public void PushState(FSMState state, object userData) {
		if (Push(state))
			state.OnEnter(userData);
	}

	/// <summary>
	/// Leaves the current state and resumes the one under it. The reason only tags the log.
	/// </summary>
	public void PopState(string reason) {
		// Popping with nothing pushed only logs, and the current state keeps running.
		if (stack.Count == 0) {
			Debug.Log("FSM: PopState(" + reason + ") with nothing pushed, current " + CurrentState);
			return;
		}
		FSMState popped = CurrentState;
		FSMState resumed = stack.Pop();
		NextState = resumed;
		// The popped state exits before CurrentState moves, matching the order Leave uses.
		if (popped != null)
			popped.OnExit();
		CurrentState = resumed;
		// Recomputed from the new top. Example: go to A, push B, push C gives stack [A, B] and
		// previous B; a pop makes B current with previous A; a second pop makes A current with
		// previous null.
		_previousStateForPop = stack.Count > 0 ? stack.Peek() : null;
		Debug.Log("FSM: pop (" + reason + ") " + popped + " -> " + resumed);
		// The resumed state gets OnEnterFromPop instead of OnEnter, and receives the state that
		// just ended.
		resumed.OnEnterFromPop(popped);
	}

	private bool Leave(FSMState state) {
		// A null target is ignored, so the current state neither exits nor changes.
		if (state == null)
			return false;
		NextState = state;
		if (CurrentState != null)
			CurrentState.OnExit();
		CurrentState = state;
		Debug.Log("FSM: go to " + state);
		return true;
	}

	private bool Push(FSMState state) {
		if (state == null)
			return false;
		NextState = state;
		// On a first push with no current state nothing is stacked, so a later PopState has
		// nothing to resume and only logs.
		if (CurrentState != null)
			stack.Push(CurrentState);
		_previousStateForPop = CurrentState;
		CurrentState = state;
		Debug.Log("FSM: push " + state + " over " + _previousStateForPop);
		return true;
	}
}
