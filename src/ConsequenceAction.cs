/// <summary>
/// Consequence actions with explicit numbers 0 to 13; a new member needs an unused number so each
/// existing name keeps its value.
/// </summary>
public enum ConsequenceAction 
{ 
    CARD = 0, 
    DIALOG = 1, 
    NOTHING = 2, 
    ITEMS_APPEAR = 3, 
    OPTIONS_UNLOCK = 4, 
    UNITS_APPEAR = 5, 
    UNITS_FREEZE = 6, 
    UNITS_UNFREEZE = 7, 
    POINTS = 8, 
    GOLD = 9, 
    AGGRESSIVITY = 10, 
    VICTORY = 11,
    SIDE_OBJECTIVE = 12, 
    AWARD_OPTIONS = 13 

}
