/// <summary>
/// Adds version and login strings to GeneralError, and its redeclared ErrorCode hides the inherited
/// one.
/// </summary>
public class SerialInformation : GeneralError {
    public int ErrorCode { get; set; }  
    public string clientVersion { get; set; }
    public string login { get; set; }
    public SerialInformation() { }
}
