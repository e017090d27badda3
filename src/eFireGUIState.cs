/*
 * Eleven fire interface states in declared order, from Starting at 0 through FireEndPhase at 10.
 */
using UnityEngine;

public enum eFireGUIState {
	Starting,
	FireRollForScatter,
	FireRollDice,
	FireRollDamageMarkersSetup,
	FireRollDamageMarkers,
	FireAskForReroll,
	FireRerollWindow,
	FireRerollCancel,
	FireRerollApply,
	FireShowAnimation,
	FireEndPhase,
}
