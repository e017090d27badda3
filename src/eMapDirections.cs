/// <summary>
/// Eight directions whose values are not in compass order: N is 0, E is 6 and W is 7.
/// </summary>
public enum eMapDirections
{
	N,
	NE,
	NW,
	S,
	SE,
	SW,
	E,
	W
}
