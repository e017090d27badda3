using UnityEngine;

public static class BezierCurveCalc
{
	/// <summary>
	/// Point at t (0..1) of the cubic Bezier curve from p0 to p3 with control points p1 and p2.
	/// </summary>
	public static Vector3 CalculateBezierPoint(float t, Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3)
	{
		float u = 1f - t;
		return (u * u * u) * p0 + (3f * u * u * t) * p1 + (3f * u * t * t) * p2 + (t * t * t) * p3;
	}
}
