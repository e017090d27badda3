using UnityEngine;

public enum eFireTargetResult {
	VALID_NOLOS,
	VALID_NORANGE,
	VALID_NOWEAPON,
	VALID_OTHERWEAPON, //valid target, but not valid for the selected one
	VALID_DESTRUCTION_BUILDING, //valid target, no weapon, but target is a building
	VALID_DESTRUCTION_WRECK,  //valid target, no weapon, but target is a Wreck, can be repaired
	VALID, //valid target with selected weapon
	/// <summary>
	/// Every VALID value, VALID itself included, is below NO_TARGET at 7. Inserting a member above
	/// this line shifts that split.
	/// </summary>
	NO_TARGET,
	NO_TARGET_NORANGE,
	NO_LOS,
	FRIEND,

}
