/// <summary>
/// Names the roles an AI unit can be given; NORMAL_DEFENSIVE is value zero and so the default.
/// </summary>
public enum AIUnitRole
{
    NORMAL_DEFENSIVE,
    ANTI_TANK,
    TARGET_TO_DEFEND,
    SNIPER,
    LEADER,
    MORTAR
}
