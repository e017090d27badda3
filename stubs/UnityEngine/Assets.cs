// Stand-in for UnityEngine's asset types (Texture, Texture2D, Material, Shader, Sprite, AudioClip, Font, Mesh): blank objects, no pixels.
namespace UnityEngine
{
	public partial class Texture : Object
	{
		public virtual int width { get; set; } = 1;
		public virtual int height { get; set; } = 1;
	}

	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7 }

	// Pixels are kept for real (blank = transparent); reads outside the texture clamp to the edge.
	public partial class Texture2D : Texture
	{
		Color32[] m_pixels;
		public Texture2D() : this(1, 1) { }
		public Texture2D(int width, int height) { this.width = width; this.height = height; m_pixels = new Color32[width * height]; }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { this.format = format; }
		public TextureFormat format { get; private set; } = TextureFormat.RGBA32;
		int Index(int x, int y) { x = Mathf.Clamp(x, 0, width - 1); y = Mathf.Clamp(y, 0, height - 1); return y * width + x; }
		public Color GetPixel(int x, int y) { return m_pixels[Index(x, y)]; }
		public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < width && y < height) m_pixels[y * width + x] = color; }
		public Color32[] GetPixels32() { return (Color32[])m_pixels.Clone(); }
		public void SetPixels32(Color32[] colors) { System.Array.Copy(colors, m_pixels, System.Math.Min(colors.Length, m_pixels.Length)); }
		/// <summary>
		/// Empty: there is no GPU copy to upload, and reads use the stored pixels at once.
		/// </summary>
		public void Apply() { }
	}


	public partial class Shader : Object
	{
		/// <summary>
		/// Any name gives a new shader here; Unity's Shader.Find returns null for a shader it
		/// cannot find.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public partial class Material : Object
	{
		public Material() { }
		public Shader shader { get; set; }
		public Color color { get; set; } = Color.white;
		public Texture mainTexture { get; set; }
		public Vector2 mainTextureOffset { get; set; }
		public Vector2 mainTextureScale { get; set; } = Vector2.one;
		readonly System.Collections.Generic.Dictionary<string, object> m_props = new System.Collections.Generic.Dictionary<string, object>();
		public void SetFloat(string propertyName, float value) { m_props[propertyName] = value; }
		public void SetColor(string propertyName, Color value) { if (propertyName == "_Color") color = value; else m_props[propertyName] = value; }
		public void SetTextureOffset(string propertyName, Vector2 offset) { if (propertyName == "_MainTex") mainTextureOffset = offset; else m_props[propertyName + "_ST.offset"] = offset; }
		public void SetTextureScale(string propertyName, Vector2 scale) { if (propertyName == "_MainTex") mainTextureScale = scale; else m_props[propertyName + "_ST.scale"] = scale; }
	}

	public enum SpriteMeshType { FullRect = 0, Tight = 1 }

	public partial class Sprite : Object
	{
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) { return new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit }; }
		/// <summary>
		/// The extrude and meshType arguments are ignored: this sprite has no mesh to build.
		/// </summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType) { return Create(texture, rect, pivot, pixelsPerUnit); }
		public Vector2 pivot { get; set; }
		public float pixelsPerUnit { get; set; } = 100f;
		public Rect rect { get; set; }
		public Texture2D texture { get; set; }
	}

	public partial class AudioClip : Object
	{
	}

	public partial class Font : Object
	{
	}

	public partial class Mesh : Object
	{
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public int[] triangles { get; set; } = new int[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public void Clear() { vertices = new Vector3[0]; triangles = new int[0]; uv = new Vector2[0]; }
	}
}
