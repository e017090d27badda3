using UnityEngine;

public enum eFireBlast_EnterAction { //in UI: "what to do when entering an area of Blast"
	ContinueWithNextArea,
	/// <summary>
	/// UNKNOWN is last, at 1, so the default value is ContinueWithNextArea, not UNKNOWN.
	/// </summary>
	UNKNOWN
}
