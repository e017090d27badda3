/// <summary>
/// Names seven dice action kinds, numbered 0 to 6 in order.
/// </summary>
public enum eDiceActionType {
	PASS,
	GATHER,
	KICK,
	KICKOFF,
	FOUL,
	LINEOUT,
	SCRUM
}
