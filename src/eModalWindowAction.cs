/*
 * A single modal window action, EndCurrentTurn, which is 0 and the default.
 */
using UnityEngine;

public enum eModalWindowAction {
	EndCurrentTurn,
}
