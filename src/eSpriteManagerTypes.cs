/*
 * Six sprite manager kinds, AREAHL_GER at 0 through AREA_HL_ASSANDFIRE at 5.
 */
using UnityEngine;

public enum eSpriteManagerTypes {
	AREAHL_GER,
	AREAHL_US,
	AREA_HL_FIRE_GER,
	DEBUGTEXT,
	AREA_HL_ASSAULT,
	AREA_HL_ASSANDFIRE
}
