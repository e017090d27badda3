/*
 * Plays back the computer opponent's queued actions as one state of the game's state machine, then
 * hands control to the player's agent state. CheckNextGroupOfActions scans the game state's action
 * queue for records of the side that is not the own side. With CanAddThisOne and AddAction and an
 * oppActionsQueue summary, it gathers a batch that stops at the first record refused.
 * ExecuteNextMove plays that batch one record at a time through the IteratorExecuteNextMove
 * coroutine, which animates each action or hands it to a pushed sub-state and then pushes the
 * spotted-event state; each pop back lands in OnEnterFromPop, which plays the next record. An
 * empty batch either pauses for a key press, continues at once depending on a setting, or calls
 * Proceed, which saves a backup and switches state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// The cached references gs, ai, em and WinMessages are refreshed on each OnEnter, so they hold
/// only while the state is entered; lstActions and oppQueue are rebuilt by every call to
/// CheckNextGroupOfActions.
/// </summary>
[System.Serializable]
public class BasicGameStateOpponentMoves : FSMState
{
	private GameState gs;
	private AIPlayer ai;
	private bool stillExecuting;
	/// <summary>
	/// Reset to 0 on entry and raised once per played opponent record; it is read only by the log
	/// line in ExecuteNextMove2.
	/// </summary>
	private int currentAiActionIdx;
	private bool isAnimatingMove = false;
	private vEffectsManager em;
	/// <summary>
	/// Current batch of opponent records still to play; IteratorExecuteNextMove removes the record
	/// it plays, and ExecuteNextMove treats an empty list as the end of the batch.
	/// </summary>
	private List<ActionRecord> lstActions;
	/// <summary>
	/// Summary of what the current batch already holds, written by AddAction and read by
	/// CanAddThisOne to decide where the batch stops.
	/// </summary>
	private oppActionsQueue oppQueue;
	
	private ActionRecord lastAR = null;
	/// <summary>
	/// Two-stage pause: bWaitForClick asks OnUpdate to show the continue label and start the
	/// 0.2-second delay, and bShowWaitForClick, set when that delay ends, lets a key press resume
	/// through GoOn.
	/// </summary>
	private bool bWaitForClick = false;
	private bool bShowWaitForClick = false;
	/// <summary>
	/// Counts resumes since OnEnter; while it is 0 an empty batch pauses through
	/// ProcessEndOfCurrentMove, and after the first resume an empty batch calls Proceed instead.
	/// </summary>
	private int numberOfTimesStopped = 0;
	
	/// <summary>
	/// Last action played by the coroutine; an EndTurnAction here makes an exhausted batch end the
	/// phase instead of pausing. OnEnter does not reset it.
	/// </summary>
	private PlayerAction lastActionExecuted;
	private vWinMessages WinMessages;
	
	public BasicGameStateOpponentMoves() : base()
	{
	}
	
	/// <summary>
	/// True when the machine's current state has the same type name as this class, compared without
	/// case; OnUpdate and CheckSpottedEvents do nothing while a state of another type is current.
	/// </summary>
	private bool thisStateIsActive
	{
		get
		{
			if (Parent.CurrentState.GetType().ToString().ToUpper() == this.GetType().ToString().ToUpper())
				return true;
			
			return false;
		}
	}
	
	/// <summary>
	/// Each entry resets the playback flags and the resume counter before the first scan; the scan
	/// comes last because it may call Proceed at once and leave this state.
	/// </summary>
	public override void OnEnter()
	{
		Debug.Log(string.Format("{0}: Entering", this));

		CameraCanDrag = true;
		
		WinMessages 	= Parent.CIM.NguiWindowsManager.WinMessages;
		em 				= Parent.CIM.EffectsManager;
		
		gs 				= Parent.CIM.game_world.GAME_Model.gameState;
		ai 				= Parent.CIM.game_world.GAME_Model.ComputerPlayer;
		
		stillExecuting 	= true;
		isAnimatingMove = false;
		currentAiActionIdx = 0;
		
		// The phase title is shown, and the continue label and the player's main buttons are
		// hidden, for the whole playback.
		Settings.GAMEWORLD.CIM.NguiWindowsManager.WinPhase.ShowTitle();
		Parent.CIM.NguiWindowsManager.WinPhase.ShowLabelContinue(false);
		
		Settings.GAMEWORLD.CIM.NguiWindowsManager.WinBoxRight.ShowMainButtons(false);
		
		numberOfTimesStopped = 0;
	
		CheckNextGroupOfActions();
	}
	
	/// <summary>
	/// The pause spans several frames: the frame that sees bWaitForClick shows the label and starts
	/// the delay coroutine, clearing the flag so the coroutine starts once; after the delay, the
	/// first frame with any key held calls GoOn.
	/// </summary>
	public override void OnUpdate()
	{
		if (thisStateIsActive)
		{
			if (bWaitForClick)
			{
				Parent.CIM.NguiWindowsManager.WinPhase.ShowLabelContinue(true);
				StartCoroutine(JustWaitAMinuteToActivateNextMove());
				bWaitForClick = false;
			}
			else if (bShowWaitForClick)
			{
				if (Input.anyKey)
				{
					// Resetting input clears the key and axis state for a frame, so the press that
					// resumed playback is not read again as input.
					Input.ResetInputAxes();
					GoOn();
				}
			}
		}		
	}
	
	/// <summary>
	/// Resumes after a pause, or runs at once from ProcessEndOfCurrentMove when the setting is on;
	/// raising numberOfTimesStopped makes the following scan call Proceed rather than pause again
	/// if it finds no batch.
	/// </summary>
	public void GoOn()
	{
		bShowWaitForClick = false;
		Parent.CIM.NguiWindowsManager.WinPhase.ShowLabelContinue(false);
		numberOfTimesStopped += 1;

		CheckNextGroupOfActions();
	}
	
	/// <summary>
	/// Gives a 0.2-second gap after the continue label appears before any key press is accepted.
	/// </summary>
	IEnumerator JustWaitAMinuteToActivateNextMove()
	{
		yield return new WaitForSeconds(0.2f); // Just waiting
		
		bShowWaitForClick = true;
	}	

	public override void OnExit()
	{
		Parent.CIM.NguiWindowsManager.WinPhase.ShowLabelContinue(false);
		Debug.Log(string.Format("{0}: Exiting", this));
	}
	
	/// <summary>
	/// Runs when a state pushed on top of this one (fire box, blast, assault or spotted event)
	/// pops; ExecuteNextMove then plays the next batch record or, with the batch empty, handles the
	/// end of the batch.
	/// </summary>
	public override void OnEnterFromPop(FSMState state_pushed)
	{   
		Debug.Log(string.Format("{0}: Entering From Pop", this));
		
		WinMessages = Parent.CIM.NguiWindowsManager.WinMessages;
		
		CameraCanDrag = true;
		ExecuteNextMove();
	}		
	
	
	// Controlla le azioni del computer fino alla prima del computer
	private void CheckNextGroupOfActions()
	{
		// The batch and its summary start empty on every scan, so only the queue as it stands now
		// decides the batch.
		oppQueue = new oppActionsQueue();
		
		isAnimatingMove = true;
			
		lstActions = new List<ActionRecord>();
		lstActions.Clear();
		
		// An empty queue holds nothing for either side, so the phase ends at once.
		if (gs.ActionsQueue.Actions.Count == 0)
			Proceed();
		else
		{
			int aiActionCount = 0;
			// Own-side records are passed over without ending the scan; the first opponent record
			// refused by CanAddThisOne ends it. Example: opponent records Move A, Move A, Shoot A,
			// Move B, EndTurn give the batch Move A, Move A, Shoot A, because Move B comes after a
			// fire action.
			foreach (ActionRecord ar in gs.ActionsQueue.Actions)
			{
				if (ar.PlayerSide != gs.OwnSide)
				{
					aiActionCount ++;
					if (CanAddThisOne(ar))
					{
                        AddAction(ar);
					}
					else
					{
                        break;
					}
				}
			}

			// A count above 0 with an empty batch happens only when the first opponent record has
			// a type CanAddThisOne does not list; that case, like a queue with no opponent
			// records, pauses before any resume and calls Proceed after one.
			if (aiActionCount > 0 && lstActions.Count > 0)
				ExecuteNextMove();
			else if (numberOfTimesStopped == 0)
                ProcessEndOfCurrentMove();
			else
                Proceed();
		}
	}

    // handling flow after each ward of AI action executions
    private void ProcessEndOfCurrentMove()
    {
        // if enabled, continue AI action query
        if (Settings.GAME_SETTINGS_STOP_AT_AISUPPLYMOVE)
        {
            // GoOn runs in this same call, counts as a resume and rescans the queue for the next
            // batch.
            GoOn();
        }

        // else, stop and wait for player to continue, and then proceed action query
        else
        {
            // OnUpdate picks this flag up on its next frame; no further record plays until a key
            // press reaches GoOn.
            bWaitForClick = true;
        }
    }

	
	/// <summary>
	/// The save backup is taken only when no opponent record is left in the queue; a campaign
	/// battle is then saved from it, so it can be continued from the campaign screen.
	/// </summary>
	private void Proceed()
	{
		isAnimatingMove = false;

		Debug.Log("END OPPONENT MOVES");
		
		if (gs.ActionsQueue.Actions.FindAll(x => x.PlayerSide != gs.OwnSide).Count <= 0) {
			gs.DoBackup();
			// The campaign save runs only when the game is not over and the model's scenario
			// equals the campaign's playing scenario.
			if (!gs.IsGameOver && Parent.CIM.game_world.GAME_Model.scenario == CampaignManager.Instance.PlayingScenario)
				CampaignManager.Instance.SaveProgress();
		}
		
		// Go to PlayerMoves
		Parent.GoToState(Parent.S_BasicGameStateAgent);
	}

	/// <summary>
	/// Called after a scan builds a batch and again each time a pushed state pops back; it starts
	/// at most one coroutine per call, so records play one after another.
	/// </summary>
	private void ExecuteNextMove()
	{
        if (lstActions.Count == 0)
		{
			// An exhausted batch whose last action ended the opponent's turn ends the phase; any
			// other exhausted batch goes through the pause handling, which may rescan the queue
			// for a new batch.
			if (lastActionExecuted is EndTurnAction)
            {
                Proceed();
            }
            else
            {
                ProcessEndOfCurrentMove(); // if no further queued action is available, stop and end-of-move handling
            }
		}
		else
        {
			if (lstActions.Count > 0)
				StartCoroutine(IteratorExecuteNextMove(lstActions[0]));
        }
	}

	
	/// <summary>
	/// Plays one record: waits for spotted-event effects, removes the record from the batch, builds
	/// its PlayerAction, handles it by type and then pushes the spotted-event state. Shooting, area
	/// shooting, sticky bomb and assault actions are not run with DoAction here but passed to a
	/// pushed state; destruction actions are run here and then passed on.
	/// </summary>
	private IEnumerator IteratorExecuteNextMove(ActionRecord ar)
	{
		Debug.Log("iterator");
		
		bool loop = true;
		float timeLoop = 0;
		// Waits while the effects manager reports spotted events running, but for no more than
		// about 2 seconds of frame time, then plays the record anyway.
		while (Settings.GAMEWORLD.CIM.EffectsManager.ExecutingSpottedEvents && loop)
		{
			if (!Settings.GAMEWORLD.CIM.EffectsManager.ExecutingSpottedEvents)
				loop = false;
			
			timeLoop += Time.deltaTime;
			if (timeLoop > 2)
				loop = false;
			
			yield return null;
		}
			
		if (ar != null)
		{
			// The record leaves the batch before its action runs, so the next call of
			// ExecuteNextMove takes the following record.
			currentAiActionIdx ++;
			lstActions.Remove(ar);
			
			// The owning GameState is looked up before the record is detached; the end-turn branch
			// uses it to compare sides.
			GameState gameState = ar.FindAncestor<GameState>();
			PlayerAction pa = ar.GetAction(null);
			
			// Every played action is added to the model's executed-actions list, whatever its
			// type.
			Parent.CIM.game_world.GAME_Model.arrExecutedActions.Add(pa);
			ar.Detach(false);
			
            // message handling
			if (pa.Subject != null)
			    WinMessages.DisplayEnemyActionMsg(pa.Subject, pa);
			
			// Area fire goes to the blast state; the message is cleared when the shooter's unit is
			// on the own side.
			if (pa is AreaShootingAction)  // blast attack of flamethrowers
			{
				AreaShootingAction asa = (AreaShootingAction)pa;
				cGameUnit att 		= Parent.CIM.game_world.GAME_Scenario.GetUnitByUnitInBothArmies(asa.Shooter, false);
				
				Parent.CIM.NguiWindowsManager.WinBoxRight.DisplayUnitInfo(att);
				
				cFireBlastParameter parameters = new cFireBlastParameter(att, asa);
				Parent.PushState(Parent.S_BasicGameStateFireBoxBlastAI, parameters);

				if (att.unit.PlayerSide == att.unit.GameState.OwnSide)
					Settings.GAMEWORLD.CIM.NguiWindowsManager.WinMessages.DisplayOppFire(false);
			}			
			else if (pa is OrderAction)   // setting and displaying new colored fire suppression orders
			{
				// waittime sets the pacing: 0.125 s after each camera move, 0.25 s while each
				// label drops, and 0.25 s at the end before all labels are hidden.
				float waittime = .25f;
				
				// The action is applied to game logic before the animation; the loop below then
				// shows and assigns each unit's current Order.
				pa.DoAction(false);
				
				// Mostra una casella all'altezza dell'unit√† che sta sparando con scritto della SUPPRESSION FIRE
				int unitCount 			= Parent.CIM.game_world.EnemyArmy.Units.Count;
				// One label object is fetched per enemy unit; each pass uses at most one, so
				// orderAssignedCount stays below unitCount as an index.
				GameObject[] texts_order 	= Settings.GAMEWORLD.CIM.EffectsManager.GetEffects(unitCount, eEffectTypes.GO_TEXT_ORDER);
				
				float minX = 9999f;
				Hashtable ht = new Hashtable();
				
				int orderAssignedCount = 0;
				
				cGameUnit currentUnit = null;
				// Each pass picks the leftmost (smallest x) enemy unit in play that has an order
				// and has not been shown yet, tracked in ht by its string form. Example: orders on
				// units at x = 5, -2 and 10 are stamped in the order -2, 5, 10, and any later
				// passes find no unit.
				for (int i = 0; i < unitCount; i++)
				{
					minX = 9999f;
					
					foreach (cGameUnit unit in Parent.CIM.game_world.EnemyArmy.Units)
					{
						if ((unit != null) && (unit.isInPlay))
						{
							if (unit.unit.Order != null)
							{
								if (unit.DraggableObject.transform.position.x < minX && !ht.ContainsKey(unit.unit.ToString()))
								{
									minX = unit.DraggableObject.transform.position.x;
									currentUnit = unit;
								}
							}
						}
					}
					
					if (currentUnit != null)
					{
						ht.Add(currentUnit.unit.ToString(), null);
						currentUnit.MoveCameraHere();
						yield return new WaitForSeconds(waittime / 2);
						
						texts_order[orderAssignedCount].SetActive(true);
						
						// The label falls from height 80 to height 3 at the unit's position with a
						// bouncing ease over 0.5 seconds.
						Vector3 pos = currentUnit.DraggableObject.transform.position;
						pos.y = 3;
						Vector3 posStart = pos;
						posStart.y = 80;
						
						texts_order[orderAssignedCount].transform.position = posStart;
						iTween.MoveTo(texts_order[orderAssignedCount].gameObject, 
							iTween.Hash("position", 	pos,
							            "time",    		0.5f,
							            "easetype",      	iTween.EaseType.easeOutBounce));
						
						yield return new WaitForSeconds(waittime);
						
						// AssignOrder is called with true here, after the label has landed;
						// AssignEnemyOrders passes false.
						currentUnit.AssignOrder(currentUnit.unit.Order.Value, true);
						
						Utilities.soundManager.PlaySound("VARIOUS", eSoundsVARIOUS.S008886686_stamp_rubber.ToString(), 0f);

						orderAssignedCount ++;
						currentUnit = null;
					}
				}
				yield return new WaitForSeconds(waittime);
				
				Settings.GAMEWORLD.CIM.EffectsManager.HideAll(eEffectTypes.GO_TEXT_ORDER);
			}
			else if (pa is MovementAction && !(pa is AssaultAction))
			{
				MovementAction ma = (MovementAction)pa;
				
				cGameUnit unit = Parent.CIM.game_world.GAME_Scenario.GetUnitByUnitInBothArmies(ma.MovingUnit, true);
				unit.MoveCameraHere();
                Parent.CIM.NguiWindowsManager.WinBoxRight.DisplayUnitInfo(unit);
			
				// Each move holds 1 second on the unit before its animation and 1 second after it.
				yield return new WaitForSeconds(1f);

                if (unit.isItem)  // mines and sticky bombs
                {
					float time = Parent.CIM.EffectsManager.scriptInfantrySimulatorAI.AddUnit(unit, ma);  // instantiate item and let it move linearly over a given time 
					// The game logic is updated only after the returned animation time plus 0.3
					// seconds, and the unit is placed in its square after that; the same order
					// holds in the two branches below.
					yield return new WaitForSeconds(time + 0.3f);
					
					ma.DoAction(false);  // set destination in game logic
					
					unit.MoveCameraHere();
					unit.PlaceInSquare(false);
                }
				else if (unit.unit.UnitType == UnitType.INFANTRY)   // single infantry units
				{
					float time = Parent.CIM.EffectsManager.scriptInfantrySimulatorAI.AddUnit(unit, ma);  // instantiate the infantry and let it move linearly over a given time 
					yield return new WaitForSeconds(time + 0.3f);
					
					ma.DoAction(false);  // set destination in game logic
					
					unit.MoveCameraHere();
					unit.PlaceInSquare(false);

                    unit.DrawDynamicArmor(false);
				}
				else    // vehicles
				{
					float time = Parent.CIM.EffectsManager.scriptTankSimulatorAI.AddUnit(unit, ma);
					yield return new WaitForSeconds(time + 0.3f);
					
					ma.DoAction(false);
					
					unit.MoveCameraHere();
					unit.PlaceInSquare(false);
				}
				
				yield return new WaitForSeconds(1f);
			}
			else if (pa is AssaultAction)    // assaults
			{
				// Only the camera move and a 0.5-second wait happen here; the assault is passed to
				// the pushed assault state.
				AssaultAction aa = (AssaultAction)pa;
				cGameUnit att 		= Parent.CIM.game_world.GAME_Scenario.GetUnitByUnitInBothArmies(aa.Attacker, false);
				cGameUnit def 		= Parent.CIM.game_world.GAME_Scenario.GetUnitByUnitInBothArmies(aa.Defender, false);
				
				Parent.CIM.NguiWindowsManager.WinBoxRight.DisplayUnitInfo(att);

				att.MoveCameraHere();
				yield return new WaitForSeconds(0.5f);
				
				cAssaultParameter pars = new cAssaultParameter(att, def, aa);
				Parent.PushState(Parent.S_BasicGameStateAssaultAI, pars);
			}
			else if(pa is ShootingAction)    // fire attacks
			{
			    // The fire box state receives the action; unless the weapon is a sticky bomb, the
			    // message is cleared when the shooter's unit is on the own side.
			    ShootingAction sa = (ShootingAction) pa;
				if (sa.Weapon.IsStickyBomb)
					sa = (ShootingAction)pa;
				
				eCombatResult cr 	= BasicGameStateOpponentMoves.CheckCombatResult(sa);
				cGameUnit att 		= Parent.CIM.game_world.GAME_Scenario.GetUnitByUnitInBothArmies(sa.Shooter, false);
				cGameUnit def 		= Parent.CIM.game_world.GAME_Scenario.GetUnitByUnitInBothArmies(sa.target, false);
				
				Parent.CIM.NguiWindowsManager.WinBoxRight.DisplayUnitInfo(att);
				
				cWinFireButtonsParameter pars = new cWinFireButtonsParameter(att, def, sa, true);
				Parent.PushState(Parent.S_BasicGameStateFireBoxAI, pars);
				
				if (sa.Weapon.WeaponType != eWeaponType.StickyBomb)
				{
					if (att.unit.PlayerSide == att.unit.GameState.OwnSide)
						Settings.GAMEWORLD.CIM.NguiWindowsManager.WinMessages.DisplayOppFire(false);
				}
			}
			else if (pa is TripodAction)    // Tripod setup
			{
				// Tripod and ambush setups flip the unit, apply the action and hold 1 second; no
				// sub-state is pushed.
				TripodAction ta = (TripodAction)pa;
				cGameUnit unit = Parent.CIM.game_world.GAME_Scenario.GetUnitByUnitInBothArmies(ta.Unit, false);
				
				Parent.CIM.NguiWindowsManager.WinBoxRight.DisplayUnitInfo(unit);
				
				unit.MoveCameraHere();
				
				unit.Flip(false, false);
				ta.DoAction(false);
				
				yield return new WaitForSeconds(1f);
			}
			else if (pa is AmbushAction)   // ambush setup
			{
				AmbushAction ta = (AmbushAction)pa;
				cGameUnit unit = Parent.CIM.game_world.GAME_Scenario.GetUnitByUnitInBothArmies(ta.Unit, false);
				
				Parent.CIM.NguiWindowsManager.WinBoxRight.DisplayUnitInfo(unit);
				
				unit.MoveCameraHere();
				
				unit.Flip(false, false);
				ta.DoAction(false);
			
				yield return new WaitForSeconds(1f);
			}
			else if (pa is StickyBombAction) // Sticky bomb
			{
				StickyBombAction sba = (StickyBombAction)pa;
				cGameUnit att 		= Parent.CIM.game_world.GAME_Scenario.GetUnitByUnitInBothArmies(sba.Bomber, false);
				cGameUnit def 		= Parent.CIM.game_world.GAME_Scenario.GetUnitByUnitInBothArmies(sba.Target, false);
				
				Parent.CIM.NguiWindowsManager.WinBoxRight.DisplayUnitInfo(att);
				
				// The last argument is false here, where shooting and destruction pass true.
				cWinFireButtonsParameter pars = new cWinFireButtonsParameter(att, def, sba, false);
				Parent.PushState(Parent.S_BasicGameStateFireBoxAI, pars);
			}
			else if (pa is DeploymentAction)   // deployment of units
			{
				// After DoAction the enemy army's units are walked in game logic; each unit that
				// now has a square is placed in it and gets its textures set for the current side,
				// while units without a square are only logged.
				pa.DoAction(false);
				
				foreach (Unit u in gs.EnemyArmy.Units)
				{
					Debug.Log("DPLOYING " + u.Name + " SQUARE " + (u.Square != null ? u.Square.Position.ToString() : "none"));
					cGameUnit unit = Parent.CIM.game_world.GAME_Scenario.GetUnitByUnitInBothArmies(u, false);
					
					if (unit.unit.Square != null)
					{
						unit.PlaceInSquare(true);
                        unit.ManageTexturesForCurrentSide();
					}
				}
			}
			else if (pa is EndTurnAction) // end of turn
			{
				string side = pa.PlayerSide.ToString();
				pa.DoAction(false);

				// The chat window is hidden only for an end-turn of a side other than the game
				// state's own side that carries a chat message; a record with no ancestor
				// GameState skips the check.
				if (gameState != null && pa.PlayerSide != gameState.OwnSide.Value && !string.IsNullOrEmpty(pa.ChatMessageOwner))
				{
					vChatWindow.Window.Show(false);
				}
			}
			else if (pa is WreckDestructionAction)
			{
				WreckDestructionAction wda = (WreckDestructionAction)pa;
				cGameUnit att 		= Parent.CIM.game_world.GAME_Scenario.GetUnitByUnitInBothArmies(wda.Shooter, false);
				
				Parent.CIM.NguiWindowsManager.WinBoxRight.DisplayUnitInfo(att);
				
				// Destruction actions are applied with DoAction before the fire box state is
				// pushed; the cast null selects the constructor overload for the other destruction
				// type.
				cWinFireButtonsParameter parameters = new cWinFireButtonsParameter(att, (BuildingDestructionAction)null, wda, true);
				
				pa.DoAction(false);
				
				Parent.PushState(Parent.S_BasicGameStateFireBoxAI, parameters);
				
			}
			else if (pa is BuildingDestructionAction)
			{
				BuildingDestructionAction bda = (BuildingDestructionAction)pa;
				cGameUnit att 		= Parent.CIM.game_world.GAME_Scenario.GetUnitByUnitInBothArmies(bda.Shooter, false);
				
				Parent.CIM.NguiWindowsManager.WinBoxRight.DisplayUnitInfo(att);
				
				cWinFireButtonsParameter parameters = new cWinFireButtonsParameter(att, bda, (WreckDestructionAction)null, true);
				
				pa.DoAction(false);
				
				Parent.PushState(Parent.S_BasicGameStateFireBoxAI, parameters);
				
			}
			else
			{
				pa.DoAction(false);
			}
			
			// Read by ExecuteNextMove when the batch runs out.
			lastActionExecuted = pa;
			
			ar.Detach(false);
		}
		else
			throw new UnityException("PA IS NULL!!!!!");

		// The spotted-event push comes after one fixed-update wait; when that state pops,
		// OnEnterFromPop continues with the next record.
		yield return new WaitForFixedUpdate();
		
		// Spotted events
		CheckSpottedEvents();
	}
	
	/// <summary>
	/// Pushes only while this state is current; if a fire, blast or assault state pushed above is
	/// current, nothing is pushed and that state's pop resumes playback.
	/// </summary>
	private void CheckSpottedEvents()
	{
		if (thisStateIsActive)
			Parent.PushState(Parent.S_BasicGameStateSpottedEvent, null);
	}

	/// <summary>
	/// Deactivates every enemy unit, then reapplies each stored order with false as the second
	/// argument.
	/// </summary>
	private void AssignEnemyOrders()
	{
		Parent.CIM.game_world.EnemyArmy.DeactivateAllUnits();
		
		foreach (cGameUnit unit in Parent.CIM.game_world.EnemyArmy.Units)
		{
			if (unit != null)
				if (unit.unit.Order != null)
					unit.AssignOrder(unit.unit.Order.Value, false);
		}
	}

	/// <summary>
	/// Decides from the oppQueue summary and the batch size whether a record may join the batch.
	/// Unit actions (sticky bomb, movement, tripod, ambush, shooting, area shooting, destruction,
	/// assault) are refused once the batch holds a fire/assault or end-turn action, or when
	/// LastUnit is set and the subject differs; orders and consumables face only the first test;
	/// deployment is always accepted; end-turn only as the first record; any other type is refused.
	/// </summary>
	private bool CanAddThisOne(ActionRecord ar)
	{
		if (ar.ActionType == PlayerActionType.STICKYBOMB)
		{
			if (oppQueue.hasAssaultOrFireAction || oppQueue.hasEndOfTurnAction)
				return false;
			
			if (ar.Subject != oppQueue.LastUnit && oppQueue.LastUnit != null)
				return false;
			
			return true;
		}
		else if (ar.ActionType == PlayerActionType.MOVEMENT)
		{
			if (oppQueue.hasAssaultOrFireAction || oppQueue.hasEndOfTurnAction)
				return false;
			
			if (ar.Subject != oppQueue.LastUnit && oppQueue.LastUnit != null)
				return false;
			
			return true;
		}
		else if (ar.ActionType == PlayerActionType.TRIPOD)
		{
			if (oppQueue.hasAssaultOrFireAction || oppQueue.hasEndOfTurnAction)
				return false;
			
			if (ar.Subject != oppQueue.LastUnit && oppQueue.LastUnit != null)
				return false;
			
			return true;
		}
		else if (ar.ActionType == PlayerActionType.AMBUSH)
		{
			if (oppQueue.hasAssaultOrFireAction || oppQueue.hasEndOfTurnAction)
				return false;
			
			if (ar.Subject != oppQueue.LastUnit && oppQueue.LastUnit != null)
				return false;
			
			return true;
		}
		else if (ar.ActionType == PlayerActionType.SHOOTING || ar.ActionType == PlayerActionType.AREASHOOTING)
		{
			if (oppQueue.hasAssaultOrFireAction || oppQueue.hasEndOfTurnAction)
				return false;
			
			if (ar.Subject != oppQueue.LastUnit && oppQueue.LastUnit != null)
				return false;
			
			return true;
		}
		else if (ar.ActionType == PlayerActionType.DESTRUCTION)
		{
			if (oppQueue.hasAssaultOrFireAction || oppQueue.hasEndOfTurnAction)
				return false;
			
			if (ar.Subject != oppQueue.LastUnit && oppQueue.LastUnit != null)
				return false;
			
			return true;
		}
        else if (ar.ActionType == PlayerActionType.ASSAULT)
		{
			if (oppQueue.hasAssaultOrFireAction || oppQueue.hasEndOfTurnAction)
				return false;
			
			if (ar.Subject != oppQueue.LastUnit && oppQueue.LastUnit != null)
				return false;
			
			return true;
		}
        else if (ar.ActionType == PlayerActionType.ORDER)
		{
			if (oppQueue.hasAssaultOrFireAction || oppQueue.hasEndOfTurnAction)
				return false;
			
			return true;
		}
        else if (ar.ActionType == PlayerActionType.DEPLOYMENT)
		{
			return true;
		}
        else if (ar.ActionType == PlayerActionType.ENDTURN)
		{
			if (lstActions.Count > 0)
				return false;
			
			return true;
		}
        else if (ar.ActionType == PlayerActionType.CONSUMABLE)
		{
			if (oppQueue.hasAssaultOrFireAction || oppQueue.hasEndOfTurnAction)
				return false;
			
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Appends the record and updates the summary: movement, tripod, ambush, shooting and assault
	/// set LastUnit and their flag; order, end-turn and consumable set only their flag; deployment
	/// clears the consumable and fire/assault flags, so unit actions may join again after it. Area
	/// shooting, sticky bomb and destruction records change no summary field.
	/// </summary>
	private void AddAction(ActionRecord ar)
	{
			lstActions.Add(ar);
			
			if (ar.ActionType == PlayerActionType.MOVEMENT)
			{
				oppQueue.LastUnit 					= ar.Subject;
				oppQueue.hasMovementAction 	= true;
			}
			else if (ar.ActionType == PlayerActionType.TRIPOD)
			{
				oppQueue.LastUnit 					= ar.Subject;
				oppQueue.hasTripodOrAmbushAction 	= true;
			}
			else if (ar.ActionType == PlayerActionType.AMBUSH)
			{
				oppQueue.LastUnit 					= ar.Subject;
				oppQueue.hasTripodOrAmbushAction 	= true;
			}
			else if (ar.ActionType == PlayerActionType.SHOOTING)
			{
				oppQueue.LastUnit 					= ar.Subject;
				oppQueue.hasAssaultOrFireAction 	= true;
			}
			else if (ar.ActionType == PlayerActionType.ASSAULT)
			{
				oppQueue.LastUnit 					= ar.Subject;
				oppQueue.hasAssaultOrFireAction 	= true;
			}
			else if (ar.ActionType == PlayerActionType.ORDER)
			{
				oppQueue.hasOrderAction				= true;
			}
			else if (ar.ActionType == PlayerActionType.ENDTURN)
			{
				oppQueue.hasEndOfTurnAction	= true;
			}
			else if (ar.ActionType == PlayerActionType.CONSUMABLE)
			{
				oppQueue.hasConsummableAction	= true;
			}
			else if (ar.ActionType == PlayerActionType.DEPLOYMENT)
			{
				oppQueue.hasConsummableAction	= false;
				oppQueue.hasAssaultOrFireAction	= false;
			}
				
	}
	
	
	/// <summary>
	/// Plays the first opponent record found in the game state's queue, without using the batch.
	/// Order, movement, tripod, ambush and other types detach their record here, while assault and
	/// shooting pass the action to a pushed state and leave the record attached; the spotted-event
	/// state is then pushed without checking thisStateIsActive, after only a fixed-update wait when
	/// no record is found.
	/// </summary>
	private IEnumerator ExecuteNextMove2()
	{
		// Get the first AI move
        ActionRecord ar = null;
        foreach (ActionRecord ar2 in gs.ActionsQueue.Actions)
		{
			if (ar2.PlayerSide != gs.OwnSide)
			{
				ar = ar2;
				break;
			}
		}
		
		if (ar != null)
		{
			currentAiActionIdx ++;
			
			lastAR = ar;
			PlayerAction pa = ar.GetAction(null);
			Debug.Log("EXEC AI ACTION " + currentAiActionIdx);
			if(pa is OrderAction)
			{
				Debug.Log("EXEC AI ORDER ACTION ");
				pa.DoAction(false);
				ar.Detach(false);
			}
			else if (pa is MovementAction  && !(pa is AssaultAction))
			{
				Debug.Log("EXEC AI MOVEMENT ACTION ");
				MovementAction ma = (MovementAction)pa;
				cGameUnit unit = Parent.CIM.game_world.GAME_Scenario.GetUnitByUnitInBothArmies(ma.MovingUnit, false);
				
				unit.MoveCameraHere();

				yield return new WaitForSeconds(1f);
				
				// Here DoAction runs right after the returned animation time, with no 0.3-second
				// margin and no separate branch for items.
				if (unit.unit.UnitType == UnitType.INFANTRY)
				{
					float time = Parent.CIM.EffectsManager.scriptInfantrySimulatorAI.AddUnit(unit, ma);
					
					yield return new WaitForSeconds(time);
					
					unit.MoveCameraHere();
					ma.DoAction(false);

					unit.PlaceInSquare(false);
				}
				else
				{					
					float time = Parent.CIM.EffectsManager.scriptTankSimulatorAI.AddUnit(unit, ma);
					
					yield return new WaitForSeconds(time);
					
					unit.MoveCameraHere();
					ma.DoAction(false);

					unit.PlaceInSquare(false);
				}
				ar.Detach(false);
			}
			else if (pa is AssaultAction)
			{
				AssaultAction aa = (AssaultAction)pa;
				cGameUnit att 		= Parent.CIM.game_world.GAME_Scenario.GetUnitByUnitInBothArmies(aa.Attacker, false);
				cGameUnit def 		= Parent.CIM.game_world.GAME_Scenario.GetUnitByUnitInBothArmies(aa.Defender, false);

				att.MoveCameraHere();
				yield return new WaitForSeconds(0.5f);
				
				cAssaultParameter pars = new cAssaultParameter(att, def, aa);
				Parent.PushState(Parent.S_BasicGameStateAssaultAI, pars);
			}
			else if(pa is ShootingAction)
			{
				ShootingAction sa = (ShootingAction) pa;

				eCombatResult cr = CheckCombatResult(sa);
				
				cGameUnit att 		= Parent.CIM.game_world.GAME_Scenario.GetUnitByUnitInBothArmies(sa.Shooter, false);
				cGameUnit def 		= Parent.CIM.game_world.GAME_Scenario.GetUnitByUnitInBothArmies(sa.target, false);
				
				cWinFireButtonsParameter pars = new cWinFireButtonsParameter(att, def, sa, true);
				Parent.PushState(Parent.S_BasicGameStateFireBoxAI, pars);
			}
			else if (pa is TripodAction)
			{
				TripodAction ta = (TripodAction)pa;
				cGameUnit unit = Parent.CIM.game_world.GAME_Scenario.GetUnitByUnitInBothArmies(ta.Unit, false);
				
				unit.MoveCameraHere();
				unit.Flip(false, false);
				pa.DoAction(false);
				
				ar.Detach(false);
			}
			else if (pa is AmbushAction)
			{
				AmbushAction ta = (AmbushAction)pa;
				cGameUnit unit = Parent.CIM.game_world.GAME_Scenario.GetUnitByUnitInBothArmies(ta.Unit, false);
				
				unit.MoveCameraHere();
				unit.Flip(false, false);
				pa.DoAction(false);

				ar.Detach(false);
			}
			else
			{
				Debug.Log("EXEC AI GENERIC ACTION ");
				pa.DoAction(false);
				ar.Detach(false);				
			}
				
			
			Parent.CIM.game_world.GAME_Model.arrExecutedActions.Add(pa);

			isAnimatingMove = false;
		}
		else
			yield return new WaitForFixedUpdate();
		
		Parent.PushState(Parent.S_BasicGameStateSpottedEvent, null);
		isAnimatingMove = false;
	}
	
		
	/// <summary>
	/// Maps a shooting action's stored consequence to a combat result. Suppressive fire gives
	/// SUPPRESSIONMARKERS when Consequence_Outcome is above 0, else FAIL. A hit on infantry gives
	/// KILL when Consequence_TargetSquare is null and DAMAGE otherwise; on a vehicle, KILL; on any
	/// other target type, KILL when the target side is a wreck and DAMAGEMARKERS otherwise. A miss
	/// gives FAIL. Example: a non-suppressive hit on infantry with a target square left gives
	/// DAMAGE.
	/// </summary>
	public static eCombatResult CheckCombatResult(ShootingAction shootingAction)
	{
		ShootingAction sa = (ShootingAction) shootingAction;
		
		
		eCombatResult cr = eCombatResult.FAIL;
		
		if (sa.IsSuppressiveFire)
		{
			if (sa.Consequence_Outcome > 0)
				cr = eCombatResult.SUPPRESSIONMARKERS;
		}
		else
		{
			if (sa.Consequence_Hit == true)
			{
                if (shootingAction.target.UnitType == UnitType.INFANTRY)
				{
					if (sa.Consequence_TargetSquare == null)
						cr = eCombatResult.KILL;
					else
						cr = eCombatResult.DAMAGE;
				}
				else if (shootingAction.target.UnitType == UnitType.VEHICLE)
				{
					cr = eCombatResult.KILL;
				}
				else
				{
					Debug.Log ("AAAA");
					Debug.Log (sa.Consequence_TargetSide.IsWreck.ToString ());
					
					// se con le macerie il consequence Target è WRECK allora kill
					if (sa.Consequence_TargetSide.IsWreck) {
						cr = eCombatResult.KILL;
					} else {
						cr = eCombatResult.DAMAGEMARKERS;
					}
				}
				
			}
			else
				cr = eCombatResult.FAIL;
		}

		Debug.Log("***********************************");			
		Debug.Log(cr.ToString());
		Debug.Log("***********************************");
		return cr;
	}
	
	/// <summary>
	/// Two-finger swipes drag the camera only while CameraCanDrag is set; OnEnter and
	/// OnEnterFromPop set it to true.
	/// </summary>
	public override void Event_Swipe2Fingers(Hashtable obj3D, Hashtable obj2D, Gesture g)
    {
        if (CameraCanDrag)
        {
            Parent.CIM.DragCamera(g);
        }
	}
	
	public override void Event_SwipeEnd2Fingers(Hashtable obj3D, Hashtable obj2D, Gesture g)
	{
		if (CameraCanDrag)
            Parent.CIM.CheckCameraPosition();
	}

	public override void Event_Cancel2Fingers(Hashtable obj3D, Hashtable obj2D, Gesture g)
	{
		if (CameraCanDrag)
            Parent.CIM.CheckCameraPosition();
	}
	
}

/// <summary>
/// Record of what the current batch already contains; CheckNextGroupOfActions replaces it for each
/// scan, and CanAddThisOne reads LastUnit, hasAssaultOrFireAction and hasEndOfTurnAction.
/// </summary>
public class oppActionsQueue
{
    /// <summary>
    /// Subject of the last unit action added; while it is null, a unit action of any unit may join
    /// the batch.
    /// </summary>
    public Unit LastUnit;
	public bool hasMovementAction		= false;
	public bool hasAssaultOrFireAction	= false;
	public bool hasTripodOrAmbushAction = false;
	public bool hasEndOfTurnAction 		= false;
	public bool hasOrderAction			= false;
	public bool hasConsummableAction	= false;
}
