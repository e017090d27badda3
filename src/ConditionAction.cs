/// <summary>
/// Condition actions with explicit values 0 to 5, so each name keeps its number if members are
/// reordered.
/// </summary>
public enum ConditionAction
{
    ELIMINATE = 0,
    USE = 1,
    OCCUPY = 2,
    SURVIVE = 3,
    ALWAYS = 4,
    POINTS = 5
}
