/*
 * The entry action NONE is 0 and the default; RESELECT_SAMEUNIT is 1.
 */
using UnityEngine;

public enum eStateActive_EnterAction {
	NONE,
	RESELECT_SAMEUNIT
}
