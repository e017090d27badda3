/*
 * Two fire kinds: Normal is 0 and the default, Blast is 1.
 */
using UnityEngine;

public enum eFireType {
	Normal,
	Blast,
}
