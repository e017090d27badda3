using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Moves a vehicle itself (no ghost) along the path of a movement action: it drives on the ground
/// from square to square, turning toward each step's facing, and stops for the spotted events of a
/// step before going on. Used for the opponent's vehicle moves.
/// </summary>
public class vTankSimulatorAI : MonoBehaviour
{
    private int counter = 0;
    private Hashtable htUnits = new Hashtable();

    void Update()
    {
        if (Settings.GAMEWORLD.CIM.EffectsManager.ExecutingSpottedEvents || htUnits.Count == 0)
            return;

        foreach (DictionaryEntry entry in htUnits)
        {
            vInfantrySimulatorData sd = (vInfantrySimulatorData)entry.Value;
            if (!sd.TankMovementSimulationStarted || sd.ExecutingSpottingEvents)
                continue;

            sd.measuredTime += Time.deltaTime;
            vMovementPathInfo info = sd.movementPathInfo;
            int i = sd.currentMoveIndex;

            if (i == 0)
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
                float t = Mathf.Clamp01(sd.measuredTime / info.waitTime[i]);
                Vector3 pos = Vector3.Lerp(info.currentPosition[i], info.targetPosition[i], t);
                pos.y = sd.Ghost.DraggableObject.transform.position.y;
                sd.Ghost.DraggableObject.transform.position = pos;
                float y = Mathf.Lerp(info.currentRotation[i], info.targetYrotation[i], t);
                Vector3 rot = sd.Ghost.DraggableObject.transform.eulerAngles;
                sd.Ghost.DraggableObject.transform.eulerAngles = new Vector3(rot.x, y, rot.z);
            }

            if (sd.measuredTime > info.waitTime[i] + vInfantrySimulator.moveWaitAfterSingleMove)
            {
                if (info.spotEvents[i].Count > 0)
                {
                    sd.ExecutingSpottingEvents = true;
                    Settings.GAMEWORLD.CIM.EffectsManager.ExecuteSpottingEvents(info.spotEvents[i], sd);
                }
                if (!sd.ExecutingSpottingEvents)
                {
                    sd.Next();
                    if (sd.TankMovementSimulationEnded)
                        StartCoroutine(routine_End(sd));
                }
            }
        }
    }

    private IEnumerator routine_AddUnit(cGameUnit unit, MovementAction action)
    {
        counter++;
        int id = counter;
        AnimateUnit au = unit.GetComponent<AnimateUnit>();
        while (!unit.isItem && au != null && au.isAnimating)
            yield return new WaitForSeconds(0.05f);

        vInfantrySimulatorData sd = new vInfantrySimulatorData(id, unit, action.GetPath(), action);
        htUnits.Add(sd.ID, sd);
        sd.TankMovementSimulationStarted = true;
    }

    /// <summary>
    /// Starts the move and returns about how long it takes: each step's time plus its pause, and
    /// 3.25 s for each spotted event.
    /// </summary>
    public float AddUnit(cGameUnit unit, MovementAction action)
    {
        StartCoroutine(routine_AddUnit(unit, action));

        int steps = action.GetPath().Count;
        float duration = vTankSimulator.moveDurationStart + (steps - 1) * (vTankSimulator.moveDuration + vInfantrySimulator.moveWaitAfterSingleMove) + 0.5f;
        duration += 3.25f * action.Consequence_SpottedEvents.Count;
        return duration;
    }

    /// <summary>
    /// The vehicle is set exactly on its square, the engine fades and the entry is dropped after
    /// a yield, so Update's enumeration is not changed under it.
    /// </summary>
    private IEnumerator routine_End(vInfantrySimulatorData sd)
    {
        yield return new WaitForSeconds(0.1f);
        sd.Ghost.PlaceInSquare(false);
        if (sd.moveAction != null && sd.moveAction.Destination != null && !sd.Ghost.isItem)
            sd.Ghost.AnimateRaiseDustOnGround(sd.moveAction.Destination);

        float fadeOutTime = 1f;
        sd.Ghost.gameUnitSound.FadeOut(fadeOutTime);
        yield return new WaitForSeconds(fadeOutTime);
        htUnits.Remove(sd.ID);
    }
}
