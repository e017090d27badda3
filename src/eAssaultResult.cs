/// <summary>
/// Resultado de un assault
/// </summary>
public enum eAssaultResult { AttackerWins, DefenderWins, Tie}
