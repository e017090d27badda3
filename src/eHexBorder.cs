/// <summary>
/// A hex border is Open (0, the default) or Blocked (1).
/// </summary>
public enum eHexBorder {
	Open,
	Blocked
}
