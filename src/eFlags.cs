/// <summary>
/// Flag sprites of the sides, by sprite name.
/// </summary>
public enum eFlags {
	FLAG_SMALL_US, FLAG_SMALL_GER
}
