using UnityEngine;

/// <summary>
/// Timing of a vehicle's move along its path: the first (stationary) step and each further step,
/// read by vMovementPathInfo and the vehicle simulators.
/// </summary>
public class vTankSimulator : MonoBehaviour
{
    public static float moveDurationStart = 0.3f;
    public static float moveDuration = 0.5f;
}
