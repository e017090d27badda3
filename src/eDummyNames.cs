using UnityEngine;

public enum eDummyNames {
	Dummy1, //used for overlay hexes
	Dummy2, //used for originalposition
	/// <summary>
	/// MainHexCube is 2, after the two dummies. Inserting a member above it shifts its value.
	/// </summary>
	MainHexCube,
	MainHexTouchLeftCube,
	MainHexTouchRightCube
}
