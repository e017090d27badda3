/// <summary>
/// Four orientations in clockwise order: NORTH 0, EAST 1, SOUTH 2, WEST 3.
/// </summary>
public enum eMapOrientation {
	NORTH,
	EAST,
	SOUTH,
	WEST
}
