/// <summary>
/// GENERIC is 0 and the default; ENDTURN is last, at 13.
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
    ENDTURN
}
