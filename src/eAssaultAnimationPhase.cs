/// <summary>
/// Representa las fases de la animacion del assault en que estado estamos (sincronizado por eventos)
/// </summary>
public enum eAssaultAnimationPhase
{
    /// <summary>
    /// Eight phases valued 0 to 7; Final holds the highest value.
    /// </summary>
    ShowWindow,
    RollDice,
    MoveUnit,
    IntroAnimation,
    AssaultAnimation,
    ApplyResults,
    AskForReroll,
    Final
}
