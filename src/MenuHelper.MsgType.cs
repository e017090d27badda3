/*
 * Declares eMessageType with two values, Rage and Tutorial, numbered 0 and 1.
 */
using UnityEngine;

public enum eMessageType {
	Rage,
	Tutorial
}
