using UnityEngine;

//---------------------------------------------------------------------------
//Map Square properties

//Defensive Value
public enum eSquareDefensiveValue {
	NONE,
	/// <summary>
	/// AREA_DEFn has the value n, from 1 to 4, because NONE is 0.
	/// </summary>
	AREA_DEF1,
	AREA_DEF2,
	AREA_DEF3,
	AREA_DEF4
}

//Blocks LoS
public enum eSquareBlocksLos {
	NONE,
	AREA_BLOCKALL,
	AREA_BLOCK1,
	AREA_BLOCK2
}

//Crossable by
public enum eSquareCrossableBy {
	/// <summary>
	/// ALL is 0, so a square left at its default is crossable by all.
	/// </summary>
	ALL,
	AREA_CROSSBY_100,
	AREA_CROSSBY_101,
	AREA_CROSSBY_000
}
