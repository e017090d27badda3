/// <summary>
/// Attacker1 and Attacker2 are set explicitly to 0 and 1; the rest follow, so Defender2 is 5.
/// </summary>
public enum eDieRollInfo {
	Attacker1 = 0,
	Attacker2 = 1,
	Attacker3,
	Attacker4,

	Defender1,
	Defender2
}
