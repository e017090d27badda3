/// <summary>
/// The one GET parameter of a challenge request (CallServerFunction sends each property as name=value).
/// </summary>
public class CancelChallengeGETParameters<T> {
	public T ChallengeID { get; set; }

	public CancelChallengeGETParameters(T challengeID) {
		ChallengeID = challengeID;
	}
}
