/// <summary>
/// A data holder that carries only an integer InstanceID, which is set after construction.
/// </summary>
public class DownloadInstance {
    public int InstanceID { get; set; }
    public DownloadInstance() { }
}
