using UnityEngine;

/// <summary>
/// current is 0, so a default atlas side is current, not front.
/// </summary>
public enum eUnitSideAtlas {
	current, //if model.FrontBack is 0, it's the same as the front
	front,
	back
}
