// Stand-in for UnityEngine.PlayerPrefs: kept in <EngineHost.DataFolder>/playerprefs.json, written on every change.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
	public static partial class PlayerPrefs
	{
		class Store
		{
			public Dictionary<string, int> Ints = new Dictionary<string, int>();
			public Dictionary<string, float> Floats = new Dictionary<string, float>();
			public Dictionary<string, string> Strings = new Dictionary<string, string>();
		}
		static Store s_store;

		static string FilePath { get { return Path.Combine(EngineHost.DataFolder, "playerprefs.json"); } }
		static Store Data
		{
			get
			{
				if (s_store == null)
				{
					s_store = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(FilePath)) : null;
					if (s_store == null) s_store = new Store();
				}
				return s_store;
			}
		}
		internal static void Reset() { s_store = null; }

		public static void Save()
		{
			Directory.CreateDirectory(EngineHost.DataFolder);
			File.WriteAllText(FilePath, JsonConvert.SerializeObject(Data, Formatting.Indented));
		}
		static void Remove(string key) { Data.Ints.Remove(key); Data.Floats.Remove(key); Data.Strings.Remove(key); }

		/// <summary>
		/// Every setter and DeleteKey writes the whole store to playerprefs.json at once, whereas
		/// Unity keeps changes in memory until Save is called or the application quits.
		/// </summary>
		public static void SetInt(string key, int value) { Remove(key); Data.Ints[key] = value; Save(); }
		public static void SetString(string key, string value) { Remove(key); Data.Strings[key] = value ?? ""; Save(); }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { int v; return Data.Ints.TryGetValue(key, out v) ? v : defaultValue; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { string v; return Data.Strings.TryGetValue(key, out v) ? v : defaultValue; }
		public static bool HasKey(string key) { return Data.Ints.ContainsKey(key) || Data.Floats.ContainsKey(key) || Data.Strings.ContainsKey(key); }
		public static void DeleteKey(string key) { Remove(key); Save(); }
		public static void DeleteAll() { s_store = new Store(); Save(); }
	}
}
