// Stand-in for UnityEngine's renderers (Renderer, MeshRenderer, SpriteRenderer, MeshFilter): hold their settings, draw nothing.
namespace UnityEngine
{
	public partial class Renderer : Component
	{
		Material m_material;
		public bool enabled { get; set; } = true;
		public Material sharedMaterial { get { return m_material; } set { m_material = value; } }
		public Material material
		{
			get { if (m_material == null) m_material = new Material { name = name + " (Instance)" }; return m_material; }
			set { m_material = value; }
		}
		public Material[] materials { get { return new[] { material }; } set { m_material = value != null && value.Length > 0 ? value[0] : null; } }
		public Material[] sharedMaterials { get { return materials; } set { materials = value; } }
		public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
		public int sortingOrder { get; set; }
		public string sortingLayerName { get; set; } = "Default";
		public int sortingLayerID { get; set; }
		public bool castShadows { get; set; }
		public bool receiveShadows { get; set; }
		public Bounds bounds { get { return new Bounds(transform.position, lossy()); } }
		Vector3 lossy() { Vector3 s = transform.lossyScale; return new Vector3(System.Math.Abs(s.x), System.Math.Abs(s.y), System.Math.Abs(s.z)); }
	}

	public partial class MeshRenderer : Renderer { }

	public partial class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
		public bool flipX { get; set; }
		public bool flipY { get; set; }
	}

	public partial class MeshFilter : Component
	{
		Mesh m_mesh;
		public Mesh sharedMesh { get { return m_mesh; } set { m_mesh = value; } }
		public Mesh mesh { get { if (m_mesh == null) m_mesh = new Mesh(); return m_mesh; } set { m_mesh = value; } }
	}
}
