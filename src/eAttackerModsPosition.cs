/// <summary>
/// Two positions for attacker modifiers, UP and DOWN, with UP as the default.
/// </summary>
public enum eAttackerModsPosition
{
    UP
    ,DOWN
}
