/*
 * Pairs a map square with the unit looked up on it.
 */
using UnityEngine;

public class MapSquareContent {

	public cGameUnit Unit;
	public MapSquare Square;

}
