/// <summary>
/// Unit categories: infantry, vehicle, tank or bunker.
/// </summary>
public enum UnitType
{
    INFANTRY,
    VEHICLE,
    TANK,
    BUNKER
}
