/*
 * Data holders for one challenge record, including its player list and a MiscData string with a
 * stored CRC32 value.
 */
using System.Collections.Generic;
public class ListChallenges {
    public int ChallengeID { get; set; }
    public string ChallengerName { get; set; }
    public int PlayersNum { get; set; }
    public int SidesNum { get; set; }
    public string PlayerNext { get; set; }
    public string GameName { get; set; }
    public string IssueDate { get; set; }
    public bool Private { get; set; }
    public bool Invited { get; set; }
    public bool Paired { get; set; }
    public int ProductID { get; set; }
    public int InitialTurnNum { get; set; }
    public string CreatedBy { get; set; }
    public string MiscData { get; set; }
    /// <summary>
    /// This value is unsigned to fit the full 32-bit range of a CRC32 checksum, and nothing here
    /// computes it or checks it against MiscData.
    /// </summary>
    public uint MiscDataCRC32 { get; set; }
    public List<ListChallengesPlayers> Players { get; set; }
    public ListChallenges() { }
}
