using UnityEngine;

/// <summary>
/// The scenario editor's camera: one instance on the main camera. Zoom is the orthographic size,
/// set directly by the editor (SetZoom) or stepped by the mouse wheel and pinches, within
/// minZoom..maxZoom.
/// </summary>
public class CameraManager : MonoBehaviour
{
	public static CameraManager instance;

	public float minZoom = 5f;
	public float maxZoom = 60f;
	public float wheelStep = 2f;
	public float pinchSpeed = 0.05f;

	private Camera cam;

	void Awake()
	{
		instance = this;
		cam = GetComponent<Camera>();
	}

	public void SetZoom(float size)
	{
		cam.orthographicSize = Mathf.Clamp(size, minZoom, maxZoom);
	}

	/// <summary>
	/// Mouse: a negative value steps out, otherwise in. Touch: a pinch out (positive) zooms in in
	/// proportion to its speed.
	/// </summary>
	public void Pinch(float ve, eZoomType zoomType)
	{
		if (zoomType == eZoomType.Mouse)
			SetZoom(cam.orthographicSize + (ve < 0 ? wheelStep : -wheelStep));
		else
			SetZoom(cam.orthographicSize - ve * pinchSpeed * Time.deltaTime);
	}
}
