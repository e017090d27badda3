/*
 * Three explosion phases, Descend, Ascend and Stop, valued 0, 1 and 2.
 */
using UnityEngine;

public enum eExplosionTimePhase
{
	Descend,
	Ascend,
	Stop
}
