/// <summary>
/// Lists four combat kinds; FIRE is 0 and the default value.
/// </summary>
public enum eCombatType {
	FIRE,
	ASSAULT,
	DESTRUCTION,
	BLAST,
}
