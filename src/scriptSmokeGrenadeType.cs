using UnityEngine;

/// <summary>
/// On a smoke cloud: its size (the big or the small smoke prefab) and the square it covers.
/// </summary>
public class scriptSmokeGrenadeType : MonoBehaviour
{
	public eSmokeGrenadeType SmokeGrenadeType;
	public MapSquare ms;

	void Awake()
	{
		// Clones of the small prototype ("SmokeGrenadeSmall(Clone)") are the small kind.
		if (gameObject.name.StartsWith("SmokeGrenadeSmall"))
			SmokeGrenadeType = eSmokeGrenadeType.Small;
	}
}
