/*
 * Moves the real unit itself along a movement action's path, using the same vInfantrySimulatorData
 * and vMovementPathInfo timing as the ghost simulator, without cloning or destroying anything.
 * AddUnit starts registration and at once returns an estimated duration. Update then advances each
 * entry per frame and pauses while spotting events run. At the end, the END coroutine plays
 * landing effects, fades the movement sound and drops the entry.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using talsaVioStrykerEngine.Persistence;


/// <summary>
/// This script is used to animate the movement of a unit.
/// The unit itself is moved along its path, without creating a ghost clone.
/// </summary>
///
public class vInfantrySimulatorAI : MonoBehaviour
{
    private int counter = 0;
    private GAME_WORLD game_world;
	private Hashtable htGhosts = new Hashtable();

    /// <summary>
    /// Used for AddUnit's estimate and the timed coroutine; the per-step times that Update follows
    /// come from vMovementPathInfo, which reads the static durations of vInfantrySimulator or
    /// vTankSimulator.
    /// </summary>
    public float moveDuration = 0.35f;

    // Start is called before the first frame update
    void Start()
    {
        game_world = GetComponent<GAME_WORLD>();
    }

    float duration;
	void Update()
	{
		if (!Settings.GAMEWORLD.CIM.EffectsManager.ExecutingSpottedEvents)
		{
			if (htGhosts.Count > 0)
			{
				foreach (System.Collections.DictionaryEntry htGhostsEntry in htGhosts)
				{
					vInfantrySimulatorData sd = (vInfantrySimulatorData)htGhostsEntry.Value;
					// Unlike the ghost simulator, an entry whose own spotting events are running
					// is skipped entirely, so its measuredTime does not grow meanwhile.
					if (sd.TankMovementSimulationStarted && !sd.ExecutingSpottingEvents)
					{
						sd.measuredTime += Time.deltaTime;

						// update position interpolation
						if (sd.currentMoveIndex == 0)
						{
							sd.Ghost.PlaceInSquare(false);
							if (!sd.unitSoundStarted)
							{
								sd.Ghost.gameUnitSound.PlaySound_Movement();
								sd.unitSoundStarted = true;
							}
						}
						else
						{
							#region classic position
							Vector3 v3 = Vector3.Lerp(sd.movementPathInfo.currentPosition[sd.currentMoveIndex], sd.movementPathInfo.targetPosition[sd.currentMoveIndex], sd.measuredTime / sd.movementPathInfo.waitTime[sd.currentMoveIndex]);
							#endregion

							#region bezier orientation
							float t = sd.measuredTime / sd.movementPathInfo.waitTime[sd.currentMoveIndex];

							Vector3 v3NewPos = Vector3.Lerp(sd.movementPathInfo.currentPosition[sd.currentMoveIndex], sd.movementPathInfo.targetPosition[sd.currentMoveIndex], 0.35f);
							v3NewPos.y = 20;

							Vector3 v3NewPos2 = Vector3.Lerp(sd.movementPathInfo.currentPosition[sd.currentMoveIndex], sd.movementPathInfo.targetPosition[sd.currentMoveIndex], 0.70f);
							v3NewPos2.y = 20;

							Vector3 newPoint = BezierCurveCalc.CalculateBezierPoint(t, sd.movementPathInfo.currentPosition[sd.currentMoveIndex], v3NewPos, v3NewPos2, sd.movementPathInfo.targetPosition[sd.currentMoveIndex]);
							if (newPoint.y < 0.2f)
								newPoint.y = 0.20f;
							v3.y = newPoint.y;

							sd.Ghost.DraggableObject.transform.position = v3;
							#endregion
						}

						// Shares the ghost simulator's 0.1 s post-step pause.
						if (sd.measuredTime > sd.movementPathInfo.waitTime[sd.currentMoveIndex] + vInfantrySimulator.moveWaitAfterSingleMove)
						{
							// 1) se ci sono, eseguo eventi di scoperta
							if (sd.movementPathInfo.spotEvents[sd.currentMoveIndex].Count > 0)
							{
								sd.ExecutingSpottingEvents = true;
								Settings.GAMEWORLD.CIM.EffectsManager.ExecuteSpottingEvents(sd.movementPathInfo.spotEvents[sd.currentMoveIndex], sd);
							}

							// 2) dopo che ho eseguito gli spotted events passo alla prossima mossa
							if (!sd.ExecutingSpottingEvents)
							{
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

	#region AddGhost()
	private IEnumerator AddGhostRoutine(cGameUnit unit, MovementAction action)
	{
		Debug.Log("***********************");
		Debug.Log("** CREATING GHOST   **");
		Debug.Log("***********************");

		counter++;
		int id = counter;
		AnimateUnit au = unit.GetComponent<AnimateUnit>();
		// Items and units without an AnimateUnit skip the wait; others poll every 0.05 s until
		// their animation ends.
		while (!unit.isItem && au != null && au.isAnimating)
		{
			yield return new WaitForSeconds(0.05f);
		}

		// The unit itself is animated, so the teardown below leaves it in place.
		cGameUnit Ghost = unit;

		// da futuri movimenti
		List<MovementData> moves = action.GetPath();

		// simulo lo spostamento?
		vInfantrySimulatorData sd = new vInfantrySimulatorData(id, Ghost, moves, action);
		SimulateMoveToDestination(sd);
	}

	public float AddUnit(cGameUnit unit, MovementAction action)
	{
		StartCoroutine(AddGhostRoutine(unit, action));

		// Estimate: 0.35 s per path square plus 0.5 s, plus 3.25 s per spotted event. Example: 4
		// squares and 1 event give 1.4 + 0.5 + 3.25 = 5.15 s. It is computed right away, before
		// the coroutine waits for the unit's animation.
		float duration = moveDuration * action.GetPath().Count + 0.5f;
		duration += 3.25f * action.Consequence_SpottedEvents.Count;

		return duration;
	}

	// helper methods 
	private void SimulateMoveToDestination(vInfantrySimulatorData sd)
	{
		htGhosts.Add(sd.ID, sd);
		sd.TankMovementSimulationStarted = true;
	}

	// -------------
	// MAIN METHOD
	// -------------
	private IEnumerator Animation_SimulateMoveToDestination(vInfantrySimulatorData sd)
	{
		// Timed variant: steps through sd.Moves with fixed waits, writing sd.currentPosition and
		// sd.targetPosition, then fades the sound; it leaves the entry in htGhosts and the unit in
		// place.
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
				yield return new WaitForSeconds(moveDuration - 0.1f);
			}
			else if (idx > 0)
			{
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

        yield return new WaitForSeconds(0.2f);

        float fadeOutTime = 1f;
		sd.Ghost.gameUnitSound.FadeOut(fadeOutTime);
        sd.TankMovementSimulationStarted = false;

        yield return new WaitForSeconds(fadeOutTime);
        sd = null;
	}

	/// <summary>
	/// End of the path: infantry gets a drop-on-ground sound and non-item units raise dust at the
	/// action's destination. After 0.2 s the sound fades over 1 s, and then the entry is removed.
	/// </summary>
	private IEnumerator Animation_SimulateMoveToDestination_END(vInfantrySimulatorData sd)
	{
		if (sd.Ghost.unit.UnitType == UnitType.INFANTRY)
		{
			sd.Ghost.gameUnitSound.PlaySound_DropOnGround();
		}

		if (sd != null)
		{
			if (sd.Ghost != null)
			{
				if (!sd.Ghost.isItem)
				{
					if (sd.moveAction != null)
					{
						if (sd.moveAction.Destination != null)
						{
							sd.Ghost.AnimateRaiseDustOnGround(sd.moveAction.Destination);
						}
					}
				}
			}
		}

		yield return new WaitForSeconds(0.2f);


		float fadeOutTime = 1f;
		sd.Ghost.gameUnitSound.FadeOut(fadeOutTime);
		sd.TankMovementSimulationStarted = false;

		yield return new WaitForSeconds(fadeOutTime);
		// Removal happens about 1.2 s after the path ends; until then Update skips the entry
		// because Started is false.
		htGhosts.Remove(sd.ID);
		sd = null;
	}
	#endregion
}
