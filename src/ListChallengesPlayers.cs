/// <summary>
/// A data holder for one player entry: a name, a side and JoinDate text.
/// </summary>
public class ListChallengesPlayers {
    public string Name { get; set; }
    public int Side { get; set; }
    public string JoinDate { get; set; }
    public ListChallengesPlayers() { }
}
