/// <summary>
/// Army unit subtypes with fixed values: INF 0, LDR 1, MG 2, TANK 3.
/// </summary>
public enum eArmyUnitSubType
{            
      INF       = 0            
    , LDR       = 1
    , MG        = 2
    , TANK      = 3
}
