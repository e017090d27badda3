// Stand-in for the Easy Save 2 plug-in (ES2): each saved value is kept as JSON text in
// UnityEngine.PlayerPrefs under "ES2:" and its identifier.
using System;
using Newtonsoft.Json;
using UnityEngine;

public static class ES2
{
	const string prefix = "ES2:";

	public static void Save<T>(T data, string identifier)
	{
		PlayerPrefs.SetString(prefix + identifier, JsonConvert.SerializeObject(data));
		PlayerPrefs.Save();
	}

	public static T Load<T>(string identifier)
	{
		if (!PlayerPrefs.HasKey(prefix + identifier)) throw new Exception("ES2: nothing saved as " + identifier);
		return JsonConvert.DeserializeObject<T>(PlayerPrefs.GetString(prefix + identifier));
	}

	public static void Delete(string identifier)
	{
		PlayerPrefs.DeleteKey(prefix + identifier);
		PlayerPrefs.Save();
	}
}
