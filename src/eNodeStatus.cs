/*
 * Node status is none, open or closed; none is 0 and the default.
 */
using UnityEngine;

public enum eNodeStatus {
	none,
	open,
	closed
}
