/// <summary>
/// One side of the battle: its army of game pieces, its side and its slot (0 own, 1 enemy).
/// </summary>
public class cPlayer {
	public cArmy ARMY;
	public PlayerSide SIDE;
	public int ID;

	public cPlayer(cArmy army, PlayerSide side, int id) {
		ARMY = army;
		SIDE = side;
		ID = id;
	}
}
