/*
 * Holds one unit with the square it leaves and the square it ends in.
 */
using UnityEngine;

public class SimpleUnitMovement {
    public Unit Unit { get; set; }
    public MapSquare Source { get; set; }
	public MapSquare Destination { get;set;}
}
