/*
 * Eight rules topics, Ambush at 0 through Phases at 7, in declared order.
 */
using UnityEngine;

public enum eRulesTopic {
	Ambush,
	Firing,
	Assault, 
	Suppressive,
	Los,
	Zoc,
	Buildings,
	Phases
}
