/// <summary>
/// Tutorial step kinds: a message, movement, order or shooting actions, ending the turn, or AI.
/// </summary>
public enum TutorialItemType
{
    MESSAGE,
    MOVEMENTACTION,
    ORDERACTION,
    AREASHOOTINGACTION,
    SHOOTINGACTION,
    ENDTURN,
    AI
}
