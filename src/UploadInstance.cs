/// <summary>
/// Upload data holders: the GET values describe the instance, turn, outcome and file checks, and
/// the POST object carries the File string.
/// </summary>
public class UploadInstanceGETParameters {
    public int InstanceID { get; set; }    
    public string PlayerNext { get; set; }
    public int SideNext { get; set; }
    public string MiscData { get; set; }
    public uint MiscDataCRC32 { get; set; }
    public int TurnNum { get; set; }
    public int GameOver { get; set; }
    public int FileSize { get; set; }
    /// <summary>
    /// This value is unsigned like MiscDataCRC32 so it fits a 32-bit checksum, and no code here
    /// computes it.
    /// </summary>
    public uint CRC32 { get; set; }
    public int WinningSide { get; set; }
    public int Resigned { get; set; }
    public UploadInstanceGETParameters() { }
}
public class UploadInstancePOSTParameters {
    public string File { get; set; }
    public UploadInstancePOSTParameters() { }
}
