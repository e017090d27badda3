/// <summary>
/// A holder for login, password, email and serial number strings.
/// </summary>
public class MainParams {
    public string login { get; set; }
    public string password { get; set; }
    public string email { get; set; }
    public string serialNum { get; set; }
    public MainParams() { }
}
