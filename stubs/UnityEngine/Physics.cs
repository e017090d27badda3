// Stand-in for UnityEngine's physics queries (Physics, Collider, BoxCollider, Rigidbody): ray casts against the box colliders that exist.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public partial class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
		/// <summary>
		/// A collider class that does not override Cast is never hit by ray casts here and has
		/// empty bounds at its transform, unlike Unity, which uses each collider's real shape.
		/// </summary>
		internal virtual bool Cast(Ray ray, out RaycastHit hit, float maxDistance) { hit = new RaycastHit(); return false; }
		public Vector3 ClosestPointOnBounds(Vector3 position) { return bounds.ClosestPoint(position); }
	}

	public partial class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		public override Bounds bounds
		{
			get
			{
				Vector3 h = size * 0.5f;
				var b = new Bounds(transform.TransformPoint(center), Vector3.zero);
				for (int i = 0; i < 8; i++)
					b.Encapsulate(transform.TransformPoint(center + new Vector3((i & 1) == 0 ? -h.x : h.x, (i & 2) == 0 ? -h.y : h.y, (i & 4) == 0 ? -h.z : h.z)));
				return b;
			}
		}

		// slab test in the box's own space; the ray parameter stays the world distance
		internal override bool Cast(Ray ray, out RaycastHit hit, float maxDistance)
		{
			hit = new RaycastHit();
			Vector3 o = transform.InverseTransformPoint(ray.origin);
			Vector3 d = transform.InverseTransformPoint(ray.origin + ray.direction) - o;
			Vector3 min = center - size * 0.5f, max = center + size * 0.5f;
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			int axis = -1; float sign = 0;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1e-12f)
				{
					if (o[i] < min[i] || o[i] > max[i]) return false;
					continue;
				}
				float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
				float s = -1;
				if (t1 > t2) { float t = t1; t1 = t2; t2 = t; s = 1; }
				if (t1 > tmin) { tmin = t1; axis = i; sign = s; }
				tmax = Math.Min(tmax, t2);
				if (tmin > tmax) return false;
			}
			if (axis < 0 || tmin < 0 || tmin > maxDistance) return false;
			Vector3 n = Vector3.zero;
			n[axis] = sign;
			hit.point = ray.GetPoint(tmin);
			hit.normal = transform.TransformDirection(n).normalized;
			hit.distance = tmin;
			hit.collider = this;
			return true;
		}
	}

	public partial class Rigidbody : Component
	{
		public float drag { get; set; }
		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
		/// <summary>
		/// The body is empty, so no force is applied, whereas Unity pushes the body away from
		/// explosionPosition.
		/// </summary>
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier, ForceMode mode) { }
	}

	public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

	public partial struct LayerMask
	{
		int m_mask;
		public int value { get { return m_mask; } set { m_mask = value; } }
		public static implicit operator int(LayerMask m) { return m.m_mask; }
		public static implicit operator LayerMask(int i) { return new LayerMask { m_mask = i }; }
		static readonly string[] Builtin = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
	}

	public static partial class Physics
	{
		public const int IgnoreRaycastLayer = 4;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

		public static RaycastHit[] RaycastAll(Ray ray) { return RaycastAll(ray, float.PositiveInfinity, DefaultRaycastLayers); }
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance) { return RaycastAll(ray, maxDistance, DefaultRaycastLayers); }
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask)
		{
			var hits = new List<RaycastHit>();
			foreach (GameObject g in Engine.Scene())
			{
				if (!g.activeInHierarchy || ((1 << g.layer) & layerMask) == 0) continue;
				foreach (Component c in g.m_components.ToArray())
				{
					Collider col = c as Collider;
					RaycastHit h;
					if (col != null && col.enabled && !col.m_destroyed && col.Cast(ray, out h, maxDistance)) hits.Add(h);
				}
			}
			// Hits are sorted nearest first. Unity's RaycastAll returns hits in no particular
			// order, so callers that rely on this order would behave differently in Unity.
			return hits.OrderBy(h => h.distance).ToArray();
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit[] all = RaycastAll(ray, maxDistance, layerMask);
			hitInfo = all.Length > 0 ? all[0] : new RaycastHit();
			return all.Length > 0;
		}
	}
}
