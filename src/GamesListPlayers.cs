/// <summary>
/// A data holder for one player's name, side, two flags and a JoinDate string.
/// </summary>
public class GamesListPlayers {
    public string Name { get; set; }
    public int Side { get; set; }
    public bool Active { get; set; }
    public bool Viewed { get; set; }
    public string JoinDate { get; set; }
    public GamesListPlayers() { }
}
