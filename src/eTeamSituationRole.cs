/*
 * A team role is OFFENSE (0, the default) or DEFENSE (1).
 */
using UnityEngine;

public enum eTeamSituationRole {
	OFFENSE,
	DEFENSE
}
