/// <summary>
/// NONE is 0, so a mission with no type set reads as NONE.
/// </summary>
public enum eMissionType {
	NONE,
	POINTS, //eg 3 points (kills at least one unit)
	ELIMINATE, //eg Kill them all
	OCCUPY,
	OCCUPYNOT,
	OCCUPY_SPECIFICUNIT,
	USE, //put a unit on something
	TOUCH, //move a unit to one specific place
	SURVIVE //eg Don't loose more than two units
}
