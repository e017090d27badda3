/// <summary>
/// Six hex kinds, EndZone at 0 through TouchRight at 5, in order.
/// </summary>
public enum eHexType
{
	EndZone,
	Half22m,
	Half1022m,
	Half10,	
	TouchLeft,
	TouchRight,
}
