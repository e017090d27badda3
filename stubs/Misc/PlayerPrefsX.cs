// Stand-in for the PlayerPrefsX script (arrays in PlayerPrefs): a string array is kept as one
// JSON text under its key in UnityEngine.PlayerPrefs.
using Newtonsoft.Json;
using UnityEngine;

public static class PlayerPrefsX
{
	public static bool SetStringArray(string key, string[] value)
	{
		PlayerPrefs.SetString(key, JsonConvert.SerializeObject(value ?? new string[0]));
		return true;
	}

	// An empty array when nothing is stored under the key.
	public static string[] GetStringArray(string key)
	{
		string text = PlayerPrefs.GetString(key, "");
		if (string.IsNullOrEmpty(text)) return new string[0];
		return JsonConvert.DeserializeObject<string[]>(text) ?? new string[0];
	}
}
