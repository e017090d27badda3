using UnityEngine;

//what the user is supposed to do, used by Sequence Manager
public enum eTutorialActionType {
	/// <summary>
	/// NONE is 0, so a tutorial step with no action set reads as NONE.
	/// </summary>
	NONE,
	ORDER,
	MOVE,
	FIRE,
	FIREBLAST,
	MOVE_PLACEREAR,
	ENDOFTURN,
	TOUCHHERE,
}
