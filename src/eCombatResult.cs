/// <summary>
/// Lists seven combat outcomes; FAIL is 0, the first and default value.
/// </summary>
public enum eCombatResult
{
	FAIL,
	DAMAGE,
	KILL,
	SUPPRESSIONMARKERS,
	DAMAGEMARKERS,
	DESTRUCTION_KILL,
	DESTRUCTION_DAMAGE
}
