/// <summary>
/// GENERIC is 0 and the default; ENDTURN is at 13, and CONSUMABLE, which the opponent's replay reads, after it.
/// </summary>
public enum PlayerActionType
{
	GENERIC,
    MOVEMENT,
    VEHICLEMOVEMENT,
    ASSAULT,
    AREASHOOTING,
    SHOOTING,
    ORDER,
    AMBUSH,
    TRIPOD,
    STICKYBOMB,
    DESTRUCTION,
    DEPLOYMENT,
    OPPORTUNITY,
    ENDTURN,
    CONSUMABLE
}
