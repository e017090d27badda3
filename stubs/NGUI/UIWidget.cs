// Stand-in for NGUI's widgets: UIWidget (colour, size, depth, anchors), UILabel, UISprite,
// UITexture, and the sprite atlas types UIAtlas and UISpriteData. Nothing is drawn; the
// widgets keep the values the game sets and reads. As the game's UI plug-in does, a label
// passes the text it is given through the game's LabelTranslator.Translate unless its
// IgnoreTranslation is set (found by name: the game's assembly builds on this one).
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public class AnchorPoint
	{
		public Transform target;
		public int absolute;
	}

	public AnchorPoint leftAnchor = new AnchorPoint();
	public AnchorPoint rightAnchor = new AnchorPoint();
	public AnchorPoint topAnchor = new AnchorPoint();
	public AnchorPoint bottomAnchor = new AnchorPoint();

	public Color color = Color.white;
	public int depth;
	public int width = 100;
	public int height = 100;

	public float alpha
	{
		get { return color.a; }
		set { Color c = color; c.a = value; color = c; }
	}

	public Vector2 localSize { get { return new Vector2(width, height); } }

	public bool isAnchored { get { return leftAnchor.target != null || rightAnchor.target != null || topAnchor.target != null || bottomAnchor.target != null; } }

	public void SetAnchor(Transform t)
	{
		leftAnchor.target = rightAnchor.target = topAnchor.target = bottomAnchor.target = t;
	}

	public void SetDimensions(int w, int h) { width = w; height = h; }

	public virtual void MakePixelPerfect() { }

	// Asks for a redraw; nothing is drawn here.
	public void SetDirty() { }

	public virtual Texture mainTexture { get { return null; } set { } }

	// Fits the object's box collider, if it has one, to the widget's size.
	public void ResizeCollider()
	{
		foreach (BoxCollider box in GetComponents<BoxCollider>())
			box.size = new Vector3(width, height, box.size.z);
	}
}

// Nothing is drawn, so no widget has a draw call.
public class UIDrawCall
{
	public Material dynamicMaterial;
}

public class UILabel : UIWidget
{
	static readonly System.Reflection.MethodInfo translate = System.Type.GetType("LabelTranslator, Game")?.GetMethod("Translate");
	string m_text = "";
	public string text { get { return m_text; } set { m_text = IgnoreTranslation || translate == null ? value : (string)translate.Invoke(null, new object[] { value, null, null, null }); } }
	public Color effectColor = Color.black;
	public int fontSize = 16;
	// Fonts are art, which the stand-in has none of: a label keeps a blank one, as a scene's label always has a font.
	Font m_font = new Font();
	public Font trueTypeFont { get { return m_font; } set { m_font = value ?? new Font(); } }
	public bool IgnoreTranslation;
}

public class UISprite : UIWidget
{
	public UIAtlas atlas;
	public string spriteName;

	public UISpriteData GetAtlasSprite() { return atlas != null ? atlas.GetSprite(spriteName) : null; }

	public override void MakePixelPerfect()
	{
		UISpriteData sd = GetAtlasSprite();
		if (sd != null && sd.width > 0 && sd.height > 0) SetDimensions(sd.width, sd.height);
	}
}

public class UITexture : UIWidget
{
	Texture tex;
	public float fillAmount = 1f;
	public Material material;

	public UIDrawCall drawCall { get { return null; } }

	// A texture widget in a scene shows a texture: a blank one (art is not here) until one is set.
	public override Texture mainTexture { get { return tex ?? (tex = new Texture2D(0, 0)); } set { tex = value; } }

	public override void MakePixelPerfect()
	{
		if (tex != null && tex.width > 0 && tex.height > 0) SetDimensions(tex.width, tex.height);
	}
}

public class UISpriteData
{
	public string name;
	public int width;
	public int height;
}

public class UIAtlas : MonoBehaviour
{
	public List<UISpriteData> spriteList = new List<UISpriteData>();

	// An atlas standing in for one a scene would have supplied (a scene-table object or a placeholder;
	// the code makes none) knows every sprite asked of it, at NGUI's default widget size.
	public UISpriteData GetSprite(string spriteName)
	{
		foreach (UISpriteData sd in spriteList)
			if (sd.name == spriteName) return sd;
		if (spriteName == null || gameObject == null) return null;
		UISpriteData made = new UISpriteData { name = spriteName, width = 100, height = 100 };
		spriteList.Add(made);
		return made;
	}
}
