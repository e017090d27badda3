/// <summary>
/// Reasons a game ended; NO_VICTORY is first, so an unset value means no victory.
/// </summary>
public enum ReasonForVictory
{
    NO_VICTORY,
    VICTORY_CONDITION_REACHED,
    NO_MORE_UNITS,
    NO_MORE_ORDERS,
    VICTORY_CONDITION_NOT_REACHED,
    OPPONENT_RESIGNED,
    VICTORY_AT_POINTS,
    DOUBLE_DEFEAT
}
