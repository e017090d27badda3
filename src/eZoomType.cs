/// <summary>
/// Zoom input kind: Mouse is 0 and the default, Touch is 1.
/// </summary>
public enum eZoomType {
	Mouse,
	Touch
}
