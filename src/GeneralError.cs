/// <summary>
/// A holder for an error code, a script name and line, and a comment.
/// </summary>
public class GeneralError {
    public int ErrorCode { get; set; }
    public int ScriptLine { get; set; }
    public string ScriptName { get; set; }
    public string ErrorComment { get; set; }
    public GeneralError() { }
}
