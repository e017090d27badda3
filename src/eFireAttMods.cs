/// <summary>
/// Eight attacker fire modifiers, RANGE at 0 through TERRAIN at 7, in order.
/// </summary>
public enum eFireAttMods
{
	RANGE,
	OBSTACLES,
	SMOKE,
	FIREONTHEMOVE,
	SUPPRESSED,
	AMMO,
	ASSAULTBONUS,
	TERRAIN,
}
