/*
 * Animates a ghost clone of a unit square by square along a movement action's path, then removes
 * it. AddGhost waits for the unit's own animation to end, clones it and registers a
 * vInfantrySimulatorData in htGhosts. Each frame Update advances every started entry using
 * positions, durations and spotted events precomputed by vMovementPathInfo, and a short pause
 * after each step lets that step's spotting events run before Next moves on. When the path is
 * exhausted, the END coroutine fades the sound, destroys the ghost, advances any tutorial and
 * drops the entry.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using talsaVioStrykerEngine.Persistence;


/// <summary>
/// This script is used to simulate the movement of a ghost unit along its path on the ground
/// </summary>
///
public class vInfantrySimulator : MonoBehaviour
{
    private int counter;
    private GAME_WORLD game_world; 
	/// <summary>
	/// Ghost entries keyed by their integer ID; an entry stays here until its END coroutine
	/// finishes, even after the ghost object is destroyed.
	/// </summary>
	private Hashtable htGhosts = new Hashtable();

    /// <summary>
    /// For infantry, vMovementPathInfo uses moveDurationStart as the waitTime of step 0 and
    /// moveDuration as the waitTime of every later step.
    /// </summary>
    public static float moveDurationStart = 0.3f;
    public static float moveDuration = 0.35f;
    public static float moveDurationLast = 0.45f;

    /// <summary>
    /// Extra pause after each step's interpolation before the step counts as done; with
    /// moveDuration 0.35, a step ends once measuredTime passes 0.45 s.
    /// </summary>
    public static float moveWaitAfterSingleMove = 0.1f;

    // Start is called before the first frame update
    void Start()
    {
        game_world = GetComponent<GAME_WORLD>();
    }

    bool ExecutingSpottingEvents;
    float duration;
    void Update()
    {
        // While the effects manager is playing spotted events, no ghost advances and measuredTime
        // freezes for every entry.
        if (!Settings.GAMEWORLD.CIM.EffectsManager.ExecutingSpottedEvents)
        {
            // process moves
            if(htGhosts.Count>0)
			{
				foreach(System.Collections.DictionaryEntry htGhostsEntry in htGhosts)
				{

					vInfantrySimulatorData sd = (vInfantrySimulatorData)htGhostsEntry.Value;
                // Ended entries stay in the table until teardown finishes; this check skips them.
                if (sd.TankMovementSimulationStarted)
                    {

                            sd.measuredTime += Time.deltaTime;
                        // update position interpolation
                        if (sd.currentMoveIndex == 0)
                        {
                            // Step 0 is the starting square: the ghost is only placed there and
                            // the movement sound starts once. For infantry its waitTime is 0.3 s,
                            // so step 0 ends after 0.4 s.
                            sd.Ghost.PlaceInSquare(false);
                            if(!sd.unitSoundStarted)
                            {
                                sd.Ghost.gameUnitSound.PlaySound_Movement();
                                sd.unitSoundStarted = true;
                            }
                        }
                          else
                        {
                            /* classic position */
                            Vector3 v3 = Vector3.Lerp(sd.movementPathInfo.currentPosition[sd.currentMoveIndex], sd.movementPathInfo.targetPosition[sd.currentMoveIndex], sd.measuredTime / sd.movementPathInfo.waitTime[sd.currentMoveIndex]);

                            /* bezier orientation*/
                            float t = sd.measuredTime / sd.movementPathInfo.waitTime[sd.currentMoveIndex];

                            // x and z come from a straight lerp, and Vector3.Lerp clamps t, so
                            // during the post-step pause they rest on the target. Height comes
                            // from a curve whose inner control points lie 35% and 70% along the
                            // segment at y 20, giving a hop between squares.
                            Vector3 v3NewPos = Vector3.Lerp(sd.movementPathInfo.currentPosition[sd.currentMoveIndex], sd.movementPathInfo.targetPosition[sd.currentMoveIndex], 0.35f);
                            v3NewPos.y = 20;

                            Vector3 v3NewPos2 = Vector3.Lerp(sd.movementPathInfo.currentPosition[sd.currentMoveIndex], sd.movementPathInfo.targetPosition[sd.currentMoveIndex], 0.70f);
                            v3NewPos2.y = 20;

                            Vector3 newPoint = BezierCurveCalc.CalculateBezierPoint(t, sd.movementPathInfo.currentPosition[sd.currentMoveIndex], v3NewPos, v3NewPos2, sd.movementPathInfo.targetPosition[sd.currentMoveIndex]);
                            // Height is floored at 0.2, including while t runs past 1 during the
                            // pause.
                            if (newPoint.y < 0.2f)
                                newPoint.y = 0.20f;
                            v3.y = newPoint.y;

                            sd.Ghost.DraggableObject.transform.position = v3;
                        }

                        if(sd.measuredTime > sd.movementPathInfo.waitTime[sd.currentMoveIndex] + moveWaitAfterSingleMove)
                        {
                            // 1) se ci sono, eseguo eventi di scoperta
                            if (sd.movementPathInfo.spotEvents[sd.currentMoveIndex].Count > 0)
                            {
                                // Setting the flag blocks Next below; the step is not left until
                                // ExecutingSpottingEvents is false again.
                                sd.ExecutingSpottingEvents = true;
                                Settings.GAMEWORLD.CIM.EffectsManager.ExecuteSpottingEvents(sd.movementPathInfo.spotEvents[sd.currentMoveIndex],sd);
                            }

                            // 2) dopo che ho eseguito gli spotted events passo alla prossima mossa
                            if (!sd.ExecutingSpottingEvents)
                            {
                                // The END coroutine starts in the same frame in which Next ends
                                // the path; End also cleared Started, so later frames skip this
                                // entry.
                                sd.Next();
                                if (sd.TankMovementSimulationEnded)
                                {
                                    StartCoroutine(Animation_SimulateMoveToDestination_END(sd));
                                }
                            }
                        }
                    }
				}
            }
        }
    }

    // --------------------
    // AddGhost()
    // --------------------
    private IEnumerator AddGhostRoutine(cGameUnit unit, MovementAction action)
    {
        Debug.Log("***********************");
        Debug.Log("** CREATING GHOST   **");
        Debug.Log("***********************");

        int id = ++counter;
        AnimateUnit au = unit.GetComponent<AnimateUnit>();
        // Polls every 0.05 s until the unit's AnimateUnit stops animating, then clones.
        while (au.isAnimating)
        {
            yield return new WaitForSeconds(0.05f);
        }

        cGameUnit Ghost = null;
        // Units not on the local player's side are cloned at the action's source with the moving
        // unit's direction; own units are cloned from the action alone.
        if (unit.unit.PlayerSide != Settings.GAMEWORLD.GAME_Scenario.scenario.GameState.OwnSide)
            Ghost = unit.GetGhostClone(id, action.Source, action.MovingUnit.Direction.DirectionValue, action);
        else
            Ghost = unit.GetGhostClone(id, action);

        // da futuri movimenti
        List<MovementData> moves = action.GetPath();

        // simulo lo spostamento?
        vInfantrySimulatorData sd = new vInfantrySimulatorData(id, Ghost, moves, action);
        SimulateMoveToDestination(sd);
    }

    public void AddGhost(cGameUnit unit, MovementAction action)
    {
        StartCoroutine(AddGhostRoutine(unit, action));
    }

    // helper methods 
    private void SimulateMoveToDestination(vInfantrySimulatorData sd)
    {
        htGhosts.Add(sd.ID, sd);
        sd.TankMovementSimulationStarted = true;
    }

    /// <summary>
    /// Timed variant of the move: walks sd.Moves with fixed waits, setting sd.currentPosition and
    /// sd.targetPosition rather than the movementPathInfo arrays, then tears the ghost down like
    /// the END routine but without the tutorial step.
    /// </summary>
    private IEnumerator Animation_SimulateMoveToDestination(vInfantrySimulatorData sd)
    {
        sd.TankMovementSimulationStarted = false;
        yield return new WaitForSeconds(0.5f);
        int idx = 0;
        foreach (MovementData data in sd.Moves)
        {
            if (idx == 0)
            {
                Debug.Log("action " + idx);
                sd.Ghost.PlaceInSquare(false);
                sd.currentPosition = game_world.GAME_Scenario.MapManager.GetWorldPosition_Units(sd.Ghost.CurrentArea.Position.Micro_y, sd.Ghost.CurrentArea.Position.Micro_x, UnitType.TANK);
                yield return new WaitForSeconds(0.3f);
            }
            else if (idx > 0)
            {
                if (idx == sd.Moves.Count - 1)
                    duration = moveDurationLast;
                else
                    duration = moveDuration;

                sd.TankMovementSimulationStarted = true;
                sd.measuredTime = 0;

                sd.targetPosition = game_world.GAME_Scenario.MapManager.GetWorldPosition_Units(data.Square.Position.Micro_y, data.Square.Position.Micro_x, UnitType.TANK);

                yield return new WaitForSeconds(moveDuration);

                sd.currentPosition = sd.targetPosition;
                yield return new WaitForSeconds(0.1f);
            }

            idx++;
        }

        float fadeOutTime = 1f;
        sd.Ghost.gameUnitSound.FadeOut(fadeOutTime);
        sd.TankMovementSimulationStarted = false;
        sd.Ghost.unit.Square = null;
        sd.Ghost.unit.Parent = null;

        yield return new WaitForSeconds(0.2f);
        DestroyImmediate(sd.Ghost.gameObject);
        sd.Ghost = null;

        yield return new WaitForSeconds(fadeOutTime);
        htGhosts.Remove(sd.ID);
        sd = null;
    }

    /// <summary>
    /// Teardown started by Update when the path ends: the movement sound fades over 1 s, the
    /// ghost's Square and Parent are cleared, and after 0.2 s its GameObject is destroyed at once.
    /// </summary>
    private IEnumerator Animation_SimulateMoveToDestination_END(vInfantrySimulatorData sd)
    {
        float fadeOutTime = 1f;
        sd.Ghost.gameUnitSound.FadeOut(fadeOutTime);
        sd.TankMovementSimulationStarted = false;
        sd.Ghost.unit.Square = null;
        sd.Ghost.unit.Parent = null;

        yield return new WaitForSeconds(0.2f);
        DestroyImmediate(sd.Ghost.gameObject);
        sd.Ghost = null;

        // If a tutorial item is active, its message index is set to 1 and the tutorial window
        // shows its next message.
        GameState gs = sd.moveAction.GameState;
        if (gs.CurrentTutorialItem != null)
        {
            gs.CurrentTutorialItem.CurrentMessageIndex = 1;
            vWinTutorialMessage winTutorial = (vWinTutorialMessage)Settings.GAMEWORLD.CIM.NguiWindowsManager.GetWindow(vWinTutorialMessage.Name);
            winTutorial.HandleNextMessage();
        }

        // The entry is removed about 1.2 s after the path ends; Update skips it meanwhile because
        // Started is false.
        yield return new WaitForSeconds(fadeOutTime);
        htGhosts.Remove(sd.ID);
        sd = null;
    }
}

    /// <summary>
    /// Per-path state shared by the simulators: the action, the current step index, the
    /// spotting-in-progress flag and the precomputed path.
    /// </summary>
    public class vBaseSimulatorData
	{
		public MovementAction moveAction;
        /// <summary>
        /// Set when a step's spotting events are handed to the effects manager; while it is true,
        /// Update does not call Next.
        /// </summary>
        public bool ExecutingSpottingEvents;
        public int currentMoveIndex;
        public vMovementPathInfo movementPathInfo;
	}

	public class vInfantrySimulatorData: vBaseSimulatorData
    {
        public int ID;
        public float measuredTime;
        public bool TankMovementSimulationStarted;
        public bool TankMovementSimulationEnded;
        public cGameUnit Ghost;
        /// <summary>
        /// Path from the action; its Count bounds currentMoveIndex and decides when End is called.
        /// </summary>
        public List<MovementData> Moves;
        public Vector3 currentPosition = Vector3.zero;
        public Vector3 targetPosition = Vector3.zero;
        
        public bool unitSoundStarted;
        public bool justCompletedSingleMove;


        /// <summary>
        /// Builds the vMovementPathInfo here, which reads the ghost's CurrentArea, so that area
        /// must already be set.
        /// </summary>
        public vInfantrySimulatorData(int id, cGameUnit g, List<MovementData> d, MovementAction ma)
        {
            this.measuredTime = 0;
            this.ID = id;
            this.TankMovementSimulationStarted = false;
            this.Ghost = g;
            this.Moves = d;
            this.moveAction = ma;
            this.movementPathInfo = new vMovementPathInfo(ma, this.Ghost);
        }

        public void Next()
        {
            this.measuredTime = 0;
            this.currentMoveIndex++;
            // Example: with 4 moves, indexes run 0 to 3; the fourth Next makes the index 4 and
            // ends the simulation.
            if (this.currentMoveIndex >= this.Moves.Count)
                this.End();
        }

        public void End()
        {
            TankMovementSimulationStarted = false;
            TankMovementSimulationEnded = true;
        }
    }

    /// <summary>
    /// Precomputes, for each path step, start and target position, duration, start and target Y
    /// rotation, and spotted events, indexed by currentMoveIndex.
    /// </summary>
    public class vMovementPathInfo
    {
        public MovementAction moveAction;
        public Vector3[] currentPosition;
        public Vector3[] targetPosition;
        public List<SpottedEvent>[] spotEvents;
        public float[] waitTime;
		public float[] targetYrotation;
		public float[] currentRotation;
        public cGameUnit ghost;

        public vMovementPathInfo(MovementAction ma, cGameUnit gh)
        {
            this.ghost = gh;
            this.moveAction = ma;

            List<MovementData> md = ma.GetPath();
            this.currentPosition = new Vector3[md.Count];
            this.targetPosition = new Vector3[md.Count];
            this.spotEvents = new List<SpottedEvent>[md.Count];
            this.waitTime = new float[md.Count];

            this.targetYrotation = new float[md.Count];
            this.currentRotation = new float[md.Count];
            int index = 0;
            foreach (MovementData data in md)
            {
                if (index == 0)
                {
                    // Step 0 starts and ends at the ghost's current square, so it is a stationary
                    // step; world positions use the TANK lookup whatever the unit type.
                    this.currentPosition[index] = Settings.GAMEWORLD.GAME_Scenario.MapManager.GetWorldPosition_Units(this.ghost.CurrentArea.Position.Micro_y, this.ghost.CurrentArea.Position.Micro_x, UnitType.TANK);
                    this.targetPosition[index] = this.currentPosition[index];

                    if(gh.unit.UnitType==UnitType.INFANTRY)
                        this.waitTime[index] = vInfantrySimulator.moveDurationStart;
                    else
                        this.waitTime[index] = vTankSimulator.moveDurationStart;

                    this.currentRotation[index] = cGameUnit.Get_Y_RotationByDirection(this.ghost.unit.Direction.DirectionValue);
					this.targetYrotation[index] = this.currentRotation[index];
				}
                else if(index > 0)
                {

                    this.targetPosition[index] = Settings.GAMEWORLD.GAME_Scenario.MapManager.GetWorldPosition_Units(data.Square.Position.Micro_y, data.Square.Position.Micro_x, UnitType.TANK);
                    this.currentPosition[index] = this.targetPosition[index - 1];

                    if (gh.unit.UnitType == UnitType.INFANTRY)
                        this.waitTime[index] = vInfantrySimulator.moveDuration;
                    else
                        this.waitTime[index] = vTankSimulator.moveDuration;

					// The start rotation is the previous target, which may already lie outside 0
					// to 360 after the adjustment below.
					this.currentRotation[index] = this.targetYrotation[index-1];
					this.targetYrotation[index] = cGameUnit.Get_Y_RotationByDirection(data.Direction.DirectionValue);

					float curr = this.currentRotation[index];
					float targ = this.targetYrotation[index];
					float deltaAse = Mathf.Abs(curr - targ);

					// Shifts the target by 360 when that gives a shorter turn. Example: current
					// 350 and target 10 differ by 340, but 370 is only 20 away, so the target
					// becomes 370; current 10 and target 350 gives -10.
					if (targ < curr)
					{
						float newTargetY = targ + 360;
						float delta2 = Mathf.Abs(curr - newTargetY);

						if (delta2 < deltaAse)
							targ = newTargetY;
					}
					else
					{
						float newTargetY = targ - 360;
						float delta2 = Mathf.Abs(curr - newTargetY);

						if (delta2 < deltaAse)
							targ = newTargetY;
					}

					this.targetYrotation[index] =targ;
				}

                this.spotEvents[index] = new List<SpottedEvent>();
                // Spotted events are grouped by their movement index, so each step plays only its
                // own.
                foreach (SpottedEvent se in this.moveAction.Consequence_SpottedEvents)
                {
                    if ((se.movementIndex == index) && se.movementIndex != null)
                        this.spotEvents[index].Add(se);
                }

                index++;
            }
        }
    }
