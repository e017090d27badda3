/*
 * Two highlight object kinds: SimpleRotate is 0 and the default, SimplePositional is 1.
 */
using UnityEngine;

public enum eHighlightObjectType {
	SimpleRotate,
	SimplePositional
}
