/*
 * A team is HOME (0, the default) or AWAY (1).
 */
using UnityEngine;

public enum eTeamHomeAway {
	HOME,
	AWAY
}
