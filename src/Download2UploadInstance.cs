/// <summary>
/// A data holder for an instance ID, a File string, the next player and side, a turn number and a
/// GamesList object.
/// </summary>
public class Download2UploadInstance {
    public int InstanceID { get; set; }
    public string File { get; set; }
    public string PlayerNext { get; set; }
    public int SideNext { get; set; }
    public int TurnNum { get; set; }
    public GamesList instanceInfo { get; set; }
    public Download2UploadInstance() { }
} 
