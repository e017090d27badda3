using UnityEngine;

/// <summary>
/// OK is 0, so a status that is never set reads as OK.
/// </summary>
public enum eWeaponStatus {
	OK, //return this if the buttons001 was clicked
	
	UNIT_ALREADY_FIRED, //reason that buttons001 was not touchable, the unit already fired
	WEAPON_ALREADY_FIRED,
	NO_VALID_TARGETS,
	HAS_MOVED,
	DM_PRIMARY,
	DM_CREW,
	UNIT_NO_ORDER,
	
	THIS_BUTTON_IS_NOT_A_WEAPON,
	THIS_BUTTON_IS_AN_OPTION,
	
	SUPPLY_PHASE,
}
