// Stand-in for the SplineTrailRenderer script (draws a trail behind a moving object). Nothing is
// drawn here, so there is no trail to clear.
using UnityEngine;

public class SplineTrailRenderer : MonoBehaviour
{
	public void Clear() { }
}
