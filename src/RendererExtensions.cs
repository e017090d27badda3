using UnityEngine;

public static class RendererExtensions {
	/// <summary>
	/// True when the centre of the renderer's bounds falls inside the camera's view.
	/// </summary>
	public static bool IsVisibleFrom(this Renderer renderer, Camera camera) {
		Vector3 p = camera.WorldToViewportPoint(renderer.bounds.center);
		return p.z > 0 && p.x >= 0 && p.x <= 1 && p.y >= 0 && p.y <= 1;
	}
}
