/// <summary>
/// Data holders: a POST object with a File string, and a wrapper that pairs GET and POST objects.
/// </summary>
public class IssueChallengePOSTParameters {
    public string File { get; set; }
    public IssueChallengePOSTParameters() { }
}
public class IssueChallengeParameters {
    public IssueChallengeGETParameters GET { get; set; }
    public IssueChallengePOSTParameters POST { get; set; }
    public IssueChallengeParameters() { }
}
