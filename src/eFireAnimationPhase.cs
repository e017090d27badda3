using UnityEngine;

//---------------------------------------------------------------------------------
//FireGui_Images

public enum eFireAnimationPhase {
	/// <summary>
	/// Window is 0, so a phase that is never set is Window. Final is 4, the last of the five.
	/// </summary>
	Window, //before animation, window changes the the FireWindow's
	RollDice, //after rolling the dice, game determines for the possible symbols to roll again
	BaseAnimation, //after selecting a reroll or not, the result is animated
	ApplyResult, //here the result is applied onto the state, as if map, firingunit is affected. An order pops up if needed like: GO or DM. 

	Final //after animation ended, and result is applied, clean up time and set flags.

}
