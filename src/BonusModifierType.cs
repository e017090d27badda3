/// <summary>
/// Kinds of bonus modifier: combat, defense, range, line of sight, suppression, recruitment, fire
/// on the move and assault.
/// </summary>
public enum BonusModifierType
{
    COMBAT_BONUS,
    DEFENSE_VALUE,
    DEFENSE_TERRAIN,
    RANGE,
    LOS_TERRAIN,
    LOS_SMOKE,
    SUPPRESSED_TOKEN,
    RECRUITMENT_OPTION,
    FIREONTHEMOVE,
    ASSAULT
}
