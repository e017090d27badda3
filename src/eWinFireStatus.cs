/// <summary>
/// Fire window status: UnitSelected is 0 and the default, NothingSelected is 1.
/// </summary>
public enum eWinFireStatus
{
	UnitSelected,
	NothingSelected
}
