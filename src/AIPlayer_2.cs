/// <summary>
/// Empty class with only a parameterless constructor and no state.
/// </summary>
public class AIPlayer_2 {
	public AIPlayer_2 () {
	}
}
