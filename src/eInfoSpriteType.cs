using UnityEngine;

//enum used to indentify the All infosprite types the game uses. f(ake)GameInfo manages their position, name, etc.
public enum eInfoSpriteType {
	SUPPRESSED,
	/// <summary>
	/// SUPPRESSED is 0, so DAMAGE_MARKERn has the value n, from 1 to 5.
	/// </summary>
	DAMAGE_MARKER1, DAMAGE_MARKER2, DAMAGE_MARKER3, DAMAGE_MARKER4, DAMAGE_MARKER5, 
	AMMO_US,
	AMMO_GER,
	FIREONTHEMOVE,
	LONGRANGE,
	TERRAIN, //name in atlas is different
	OBSTACLES,
	SMOKE, 

	DEFENSIVE_BONUS, //name in atlas is different
	COMBAT_BONUS,
	ASSAULT_BONUS0,
	ASSAULT_BONUS1,
	ASSAULT_BONUS2, 

	SQUARE_BOCAGE,
	SQUARE_ROOM,
	SQUARE_BUSHES,
	SQUARE_FOREST,
	SQUARE_DEEPFOREST,
	SQUARE_RIVER,
	SQUARE_CLEAR,
	SQUARE_RUINE,
	SQUARE_WHEATFIELD,
	SQUARE_DEFPOS,

	/// <summary>
	/// This has the same name as in eEventName, but its value is 28 here and 8 there.
	/// </summary>
	GE_RECRUT_ITEM_VETERAN, 
	US_RECRUT_VETERAN, 

	DIE_US,
	DIE_GER,
}
