/// <summary>
/// Base armies with fixed values, GERMAN_BASE 0 and US_BASE 1.
/// </summary>
public enum eArmies
{            
      GERMAN_BASE   = 0            
    , US_BASE       = 1
}
