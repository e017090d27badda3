using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loads textures from Resources once and hands out the same object afterwards.
/// </summary>
public class cResourceLoader
{
	private Dictionary<string, Texture2D> textures = new Dictionary<string, Texture2D>();

	public Texture2D GetTexture2D(string path)
	{
		Texture2D tex;
		if (!textures.TryGetValue(path, out tex)) {
			tex = Resources.Load<Texture2D>(path);
			textures[path] = tex;
		}
		return tex;
	}
}
