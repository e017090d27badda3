/*
 * Four order target results; NO_TARGET is 0 and the default.
 */
using UnityEngine;

public enum eOrderTargetResult {
	NO_TARGET,
	VALID,
	ENEMY,
	NOT_VALID
}
