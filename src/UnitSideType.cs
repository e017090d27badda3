/// <summary>
/// Which face of a unit is meant: FRONT, which is the default, or BACK.
/// </summary>
public enum UnitSideType
{
    FRONT,
    BACK
}
