/// <summary>
/// Estado del script de AssaultGUI
/// </summary>
public enum eAssaultGUIState
{
    /// <summary>
    /// Only ShowWindow is pinned at 0; the later states count up implicitly to 8.
    /// </summary>
    ShowWindow = 0,
    Starting,
    AssaultRollDice,
    AssaultAskForReroll,
    AssaultReroll,
    AssaultShowInitAnimation,
    AssaultShowFightAnimation,
    AssaultApplyResults,
    AssaultEndPhase,
}
