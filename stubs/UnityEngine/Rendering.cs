// Stand-in for UnityEngine's renderers (Renderer, MeshRenderer, SpriteRenderer, MeshFilter): hold their settings, draw nothing.
namespace UnityEngine
{
	public partial class Renderer : Component
	{
		Material m_material;
		public bool enabled { get; set; } = true;
		public Material material
		{
			get { if (m_material == null) m_material = new Material { name = name + " (Instance)" }; return m_material; }
			set { m_material = value; }
		}
		public Material[] materials { get { return new[] { material }; } set { m_material = value != null && value.Length > 0 ? value[0] : null; } }
		/// <summary>
		/// The box is sized as a unit cube scaled by the object, not measured from any mesh as in
		/// Unity.
		/// </summary>
		public Bounds bounds { get { return new Bounds(transform.position, lossy()); } }
		Vector3 lossy() { Vector3 s = transform.lossyScale; return new Vector3(System.Math.Abs(s.x), System.Math.Abs(s.y), System.Math.Abs(s.z)); }
	}

	public partial class MeshRenderer : Renderer { }

	public partial class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
	}

	public partial class MeshFilter : Component
	{
		Mesh m_mesh;
	}
}
