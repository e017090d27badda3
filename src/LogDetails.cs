/// <summary>
/// Holds a request body and a server response as two strings.
/// </summary>
public class LogDetails {
    public string PostBody { get; set; }
    public string ServerResponse { get; set; }
    public LogDetails() { }
}
