using UnityEngine;

/// <summary>
/// One deployment cell shown on the editor map: the map point it covers and the side that may
/// deploy there. Map3dManager makes one per painted cell and keeps them in its area list.
/// </summary>
public class DeployArea : MonoBehaviour {

	public MapPoint mapPoint;
	public PlayerSide areaSide;
}
