/*
 * Three menu smoke states; Idle is 0 and the default.
 */
using UnityEngine;

public enum eMenuSmokeStatus {
	Idle,
	Disappearing,
	Appearing
}
