/// <summary>
/// Seven map area kinds, from CLEAR (0, the default) through SEA (6).
/// </summary>
public enum eMapAreaType {
	CLEAR,
	BOCAGE,
	FOREST,
	BUILDING,
	DEFPOS,
	RIVER,
	SEA
}
