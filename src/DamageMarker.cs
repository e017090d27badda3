/// <summary>
/// Damage markers a unit can take, from CREW through DESTRUCTION, which is last.
/// </summary>
public enum DamageMarker
{
    CREW,
    TRACK,
    HULL,
    PRIMARY_WEAPON,
    DESTRUCTION
}
