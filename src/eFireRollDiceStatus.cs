/// <summary>
/// Two dice-roll statuses; RollingForFire is 0 and the default.
/// </summary>
public enum eFireRollDiceStatus {
	RollingForFire,
	RollingForDamageMarkers
}
