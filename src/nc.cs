/// <summary>
/// The one GET parameter of a challenge request (CallServerFunction sends each property as name=value).
/// </summary>
public class nc<T> {
	public T ChallengeID { get; set; }

	public nc(T challengeID) {
		ChallengeID = challengeID;
	}
}
