/// <summary>
/// Server calls, from SerialInformation through OpenStats; values follow declaration order, so
/// inserting a member renumbers every member after it.
/// </summary>
public enum ServerFunction
{
	SerialInformation,
	Register,
	Auth,
	GamesList,
    ListChallenges,
    IssueChallenge,
    AcceptChallenge,
    StartChallenge,
    DownloadChallenge,
    DownloadInstance,
    UploadInstance,
    UploadChallenge,
    CancelChallenge,
    MarkGameViewed,
    LeaveChallenge,
    KickPlayer,
    OpenStats
}
