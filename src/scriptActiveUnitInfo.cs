using UnityEngine;

/// <summary>
/// On an entry of the active-units list: the unit it shows. Clicking the entry brings the camera
/// to that unit.
/// </summary>
public class scriptActiveUnitInfo : MonoBehaviour
{
	public cGameUnit unit;

	void OnClick()
	{
		if (unit != null)
			unit.MoveCameraHere();
	}
}
