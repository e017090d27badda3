using UnityEngine;

/// <summary>
/// The scenario editor's camera: one instance on the main camera. Zoom is the orthographic size,
/// set directly by the editor (SetZoom, the map's zoom, which ResetZoom goes back to) or stepped
/// by the mouse wheel and pinches, within minZoom..maxZoom.
/// </summary>
public class CameraManager : MonoBehaviour
{
	public static CameraManager instance;

	public float minZoom = 5f;
	public float maxZoom = 60f;
	public float wheelStep = 2f;
	public float pinchSpeed = 0.05f;

	private Camera cam;
	private float mapZoom;

	void Awake()
	{
		instance = this;
		cam = GetComponent<Camera>();
	}

	public void SetZoom(float size)
	{
		cam.orthographicSize = mapZoom = Mathf.Clamp(size, minZoom, maxZoom);
	}

	/// <summary>
	/// Sent while a piece is dragged over the map: the closest zoom, to place it.
	/// </summary>
	public void AutoZoom()
	{
		cam.orthographicSize = minZoom;
	}

	/// <summary>
	/// Sent after a piece is dropped on the map: back to the zoom the map was laid out with.
	/// </summary>
	public void ResetZoom()
	{
		if (mapZoom > 0)
			cam.orthographicSize = mapZoom;
	}

	/// <summary>
	/// Mouse: a negative value steps out, otherwise in. Touch: a pinch out (positive) zooms in in
	/// proportion to its speed.
	/// </summary>
	public void Pinch(float ve, eZoomType zoomType)
	{
		float size = zoomType == eZoomType.Mouse ? cam.orthographicSize + (ve < 0 ? wheelStep : -wheelStep) : cam.orthographicSize - ve * pinchSpeed * Time.deltaTime;
		cam.orthographicSize = Mathf.Clamp(size, minZoom, maxZoom);
	}
}
