using UnityEngine;

/// <summary>
/// On a blast result tile: the shot of the blast area it shows, and that shot's target.
/// </summary>
public class scriptBlastShootInfo : MonoBehaviour
{
	public ShootingAction shoot;

	public Unit target
	{
		get { return shoot != null ? shoot.target : null; }
	}
}
