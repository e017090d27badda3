/// <summary>
/// Movement part of the game logic; it keeps its owner.
/// </summary>
public class cMovementLogic
{
	public GAME_LOGIC game_logic;

	public cMovementLogic(GAME_LOGIC logic)
	{
		game_logic = logic;
	}
}
