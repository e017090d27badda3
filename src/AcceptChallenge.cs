/// <summary>
/// Plain data holders: one carries a File string, and the other pairs a GET object with a POST
/// object.
/// </summary>
public class AcceptChallengePOST {
    public string File { get; set; }
    public AcceptChallengePOST() { }
}
public class AcceptChallengeParams {
    public AcceptChallenge GET { get; set; }
    public AcceptChallengePOST POST { get; set; }
    public AcceptChallengeParams() { }
}
