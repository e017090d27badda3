// Stand-in for UnityEngine.Resources: data files (xml, csv, txt, json, bytes) are read from EngineHost.ResourcesFolder;
// art that is not there comes back as a blank object of the asked type (a prefab: the host's, if it has one).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static partial class Resources
	{
		static readonly string[] DataExt = { ".xml", ".csv", ".txt", ".json", ".bytes" };
		static readonly Dictionary<string, Type> ArtExt = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase)
		{
			{ ".png", typeof(Texture2D) }, { ".jpg", typeof(Texture2D) }, { ".tga", typeof(Texture2D) }, { ".psd", typeof(Texture2D) },
			{ ".mat", typeof(Material) }, { ".wav", typeof(AudioClip) }, { ".ogg", typeof(AudioClip) }, { ".mp3", typeof(AudioClip) },
			{ ".ttf", typeof(Font) }, { ".otf", typeof(Font) }, { ".prefab", typeof(GameObject) }
		};
		static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();

		internal static void Reset() { s_cache.Clear(); }

		// the file for a resource path, looked up without regard to case
		static string FindFile(string path, IEnumerable<string> extensions)
		{
			string dir = EngineHost.ResourcesFolder;
			string[] parts = path.Replace('\\', '/').Trim('/').Split('/');
			for (int i = 0; i < parts.Length - 1; i++)
			{
				if (!Directory.Exists(dir)) return null;
				string sub = Directory.GetDirectories(dir).FirstOrDefault(d => string.Equals(Path.GetFileName(d), parts[i], StringComparison.OrdinalIgnoreCase));
				if (sub == null) return null;
				dir = sub;
			}
			if (!Directory.Exists(dir)) return null;
			string last = parts[parts.Length - 1];
			string[] files = Directory.GetFiles(dir);
			foreach (string ext in extensions)
			{
				string f = files.FirstOrDefault(x => string.Equals(Path.GetFileName(x), last + ext, StringComparison.OrdinalIgnoreCase));
				if (f != null) return f;
			}
			return null;
		}

		static string LastName(string path) { string p = path.Replace('\\', '/').TrimEnd('/'); return p.Substring(p.LastIndexOf('/') + 1); }

		public static Object Load(string path)
		{
			string data = FindFile(path, DataExt);
			if (data != null) return Load(path, typeof(TextAsset));
			string art = FindFile(path, ArtExt.Keys);
			if (art != null) return Load(path, ArtExt[Path.GetExtension(art)]);
			// Unity returns null here without logging; this stub also logs a warning.
			Debug.LogWarning("Resources.Load: nothing at '" + path + "'");
			return null;
		}

		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

		public static Object Load(string path, Type type)
		{
			string key = type.FullName + "|" + path.ToLowerInvariant();
			if (type == typeof(Object)) return Load(path);
			if (type == typeof(Texture)) type = typeof(Texture2D);
			Object o;
			if (s_cache.TryGetValue(key, out o) && o) return o;
			if (type == typeof(TextAsset))
			{
				string file = FindFile(path, DataExt);
				// A missing data file throws FileNotFoundException here, whereas Unity's
				// Resources.Load returns null for a missing resource of any type.
				if (file == null)
					throw new FileNotFoundException("Resources.Load: data file '" + path + "' (.xml/.csv/.txt/.json/.bytes) not found in " + EngineHost.ResourcesFolder);
				o = new TextAsset(File.ReadAllBytes(file)) { name = LastName(path) };
			}
			else if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				var prefab = (EngineHost.BuildPrefab == null ? null : EngineHost.BuildPrefab(LastName(path))) ?? new GameObject(LastName(path), true) { m_placeholder = true };
				o = type == typeof(GameObject) ? (Object)prefab : prefab.GetComponent(type);
			}
			else if (typeof(Object).IsAssignableFrom(type) && !type.IsAbstract)
			{
				o = (Object)Activator.CreateInstance(type, true);
				o.name = LastName(path);
			}
			else return null;
			s_cache[key] = o;
			return o;
		}

		public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path, typeof(T)).Cast<T>().ToArray(); }
		public static Object[] LoadAll(string path, Type type)
		{
			string dir = Path.Combine(EngineHost.ResourcesFolder, path.Trim('/'));
			if (!Directory.Exists(dir)) return new Object[0];
			var list = new List<Object>();
			foreach (string f in Directory.GetFiles(dir).OrderBy(x => x, StringComparer.Ordinal))
			{
				string rel = path.Trim('/') + "/" + Path.GetFileNameWithoutExtension(f);
				string ext = Path.GetExtension(f);
				Type t = DataExt.Contains(ext.ToLowerInvariant()) ? typeof(TextAsset) : ArtExt.ContainsKey(ext) ? ArtExt[ext] : null;
				if (t == null) continue;
				if (type == typeof(Object) || type.IsAssignableFrom(t)) list.Add(Load(rel, t));
				else if (t != typeof(TextAsset) && t != typeof(GameObject)) list.Add(Load(rel, type));
			}
			return list.ToArray();
		}
	}

	public partial class TextAsset : Object
	{
		readonly byte[] m_bytes;
		public TextAsset() { m_bytes = new byte[0]; }
		internal TextAsset(byte[] bytes) { m_bytes = bytes; }
		public string text
		{
			get
			{
				using (var r = new StreamReader(new MemoryStream(m_bytes), System.Text.Encoding.UTF8, true)) return r.ReadToEnd();
			}
		}
		public override string ToString() { return text; }
	}
}
