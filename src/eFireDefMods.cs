/// <summary>
/// Two defender fire modifiers. SUPPRESSED is 1 here but 4 in eFireAttMods.
/// </summary>
public enum eFireDefMods {
	TERRAIN,
	SUPPRESSED
}
