/// <summary>
/// Army unit types with fixed values: INF 0, LVE 1, HVE 2.
/// </summary>
public enum eArmyUnitType
{            
      INF       = 0            
    , LVE       = 1
    , HVE       = 2
}
