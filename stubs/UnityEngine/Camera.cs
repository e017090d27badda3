// Stand-in for UnityEngine.Camera: a plain projection from the camera's transform (orthographic or perspective) onto the 1280x720 screen.
using System;
using System.Linq;

namespace UnityEngine
{

	public partial class Camera : Behaviour
	{
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
		public Rect pixelRect
		{
			get { Rect r = rect; return new Rect(r.x * Screen.width, r.y * Screen.height, r.width * Screen.width, r.height * Screen.height); }
			set { rect = new Rect(value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height); }
		}
		public int pixelWidth { get { return (int)pixelRect.width; } }
		public int pixelHeight { get { return (int)pixelRect.height; } }
		/// <summary>
		/// The setter ignores its value: aspect always follows pixelRect, whereas setting it in
		/// Unity overrides the ratio.
		/// </summary>
		public float aspect { get { Rect p = pixelRect; return p.height > 0 ? p.width / p.height : 1f; } set { } }

		public static Camera main { get { return GameObject.FindWithTag("MainCamera").GetComponent<Camera>(); } }
		public static Camera mainCamera { get { return main; } }
		/// <summary>
		/// Returns the main camera; in Unity current is the camera now rendering.
		/// </summary>
		public static Camera current { get { return main; } }
		public static Camera[] allCameras { get { return Engine.FindObjects(typeof(Camera)).Cast<Camera>().Where(c => c.enabled).ToArray(); } }

		// camera space: x right, y up, z forward (depth)
		Vector3 ToCamera(Vector3 world) { return Quaternion.Inverse(transform.rotation) * (world - transform.position); }
		Vector3 FromCamera(Vector3 local) { return transform.position + transform.rotation * local; }
		float Tan { get { return (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); } }

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 c = ToCamera(position);
			float hx, hy;
			if (orthographic) { hy = orthographicSize; hx = hy * aspect; }
			else { float z = Math.Abs(c.z) < 1e-6f ? 1e-6f : c.z; hy = Tan * z; hx = hy * aspect; }
			return new Vector3(0.5f + c.x / (2 * hx), 0.5f + c.y / (2 * hy), c.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			float hy = orthographic ? orthographicSize : Tan * v.z, hx = hy * aspect;
			return FromCamera(new Vector3((v.x - 0.5f) * 2 * hx, (v.y - 0.5f) * 2 * hy, v.z));
		}
		public Vector3 ViewportToScreenPoint(Vector3 v) { Rect p = pixelRect; return new Vector3(p.x + v.x * p.width, p.y + v.y * p.height, v.z); }
		public Vector3 ScreenToViewportPoint(Vector3 s) { Rect p = pixelRect; return new Vector3((s.x - p.x) / p.width, (s.y - p.y) / p.height, s.z); }
		public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }
		public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }
		public Ray ViewportPointToRay(Vector3 v)
		{
			if (orthographic) return new Ray(ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane)), transform.forward);
			Vector3 near = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane));
			return new Ray(near, near - transform.position);
		}
		public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }
	}
}
