// Not NGUI API: the host's way to use the stand-in NGUI widgets (commands click, show, type).
// A click goes to the object as NGUI's UICamera sends it: OnPress(true), OnPress(false), OnClick
// (the UIButton there runs its onClick delegates), with UIButton.current set to the button; a second
// click on the same object within the double-click time sends OnDoubleClick after its OnClick.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using UnityEngine;

public static class NGUIDriver
{
	const float DoubleClickTime = 0.3f;
	static GameObject s_lastClicked;
	static float s_lastClickTime;

	// Finds the active object of that name (or path ending, "Panel/btnOk") that carries a UIButton
	// or UIToggle, else a collider or an OnClick receiver, and clicks it. False if none.
	public static bool Click(string name)
	{
		GameObject target = null;
		int best = 0;
		foreach (GameObject go in ActiveObjects())
		{
			if (!NameMatches(go, name)) continue;
			int rank = ClickRank(go);
			if (rank > best) { best = rank; target = go; }
		}
		if (target == null) return false;
		UIButton button = null;
		foreach (UIButton b in target.GetComponents<UIButton>())
			if (b.usable) { button = b; break; }
		UICamera.selectedObject = target;
		UIButton.current = button;
		try
		{
			target.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
			target.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
			target.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
			if (target == s_lastClicked && Time.realtimeSinceStartup - s_lastClickTime < DoubleClickTime)
				target.SendMessage("OnDoubleClick", SendMessageOptions.DontRequireReceiver);
		}
		finally { UIButton.current = null; s_lastClicked = target; s_lastClickTime = Time.realtimeSinceStartup; }
		return true;
	}

	// One line per active label (its object's name and text), button, toggle, input field and popup.
	public static string Show()
	{
		StringBuilder sb = new StringBuilder();
		foreach (GameObject go in ActiveObjects())
		{
			foreach (Component c in go.GetComponents<Component>())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || !mb.enabled) continue;
				if (c is UILabel) sb.Append("label ").Append(go.name).Append(": ").Append(OneLine(((UILabel)c).text)).Append('\n');
				else if (c is UIButton) sb.Append("button ").Append(go.name).Append('\n');
				else if (c is UIToggle) sb.Append("toggle ").Append(go.name).Append(": ").Append(((UIToggle)c).value ? "on" : "off").Append('\n');
				else if (c is UIInput) sb.Append("input ").Append(go.name).Append(": ").Append(OneLine(((UIInput)c).value)).Append('\n');
				else if (c is UIProgressBar) sb.Append("slider ").Append(go.name).Append(": ").Append(((UIProgressBar)c).value.ToString("0.###", CultureInfo.InvariantCulture)).Append('\n');
				else if (c is UIPopupList) sb.Append("popup ").Append(go.name).Append(": ").Append(OneLine(((UIPopupList)c).value)).Append(" [").Append(string.Join(", ", ((UIPopupList)c).items)).Append("]\n");
			}
		}
		return sb.ToString();
	}

	// Sets the value of the active input field of that name and submits it, or picks that item of
	// the popup list of that name, or sets that slider to the number (0..1). False if none.
	public static bool Type(string name, string text)
	{
		foreach (GameObject go in ActiveObjects())
		{
			if (!NameMatches(go, name)) continue;
			foreach (Component c in go.GetComponents<Component>())
			{
				UIInput input = c as UIInput;
				if (input != null && input.enabled)
				{
					input.isSelected = true;
					input.value = text;
					input.Submit();
					return true;
				}
				UIPopupList popup = c as UIPopupList;
				if (popup != null && popup.enabled)
				{
					popup.value = text;
					return true;
				}
				UIProgressBar bar = c as UIProgressBar;
				float v;
				if (bar != null && bar.enabled && float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out v))
				{
					bar.value = v;
					return true;
				}
			}
		}
		return false;
	}

	// Active objects, ordered by their path in the hierarchy.
	static List<GameObject> ActiveObjects()
	{
		List<KeyValuePair<string, GameObject>> list = new List<KeyValuePair<string, GameObject>>();
		foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
			if (t.gameObject.activeInHierarchy) list.Add(new KeyValuePair<string, GameObject>(PathOf(t), t.gameObject));
		list.Sort((a, b) => string.CompareOrdinal(a.Key, b.Key));
		return list.ConvertAll(p => p.Value);
	}

	static string PathOf(Transform t)
	{
		string path = t.name;
		for (Transform p = t.parent; p != null; p = p.parent) path = p.name + "/" + path;
		return path;
	}

	static bool NameMatches(GameObject go, string name)
	{
		if (go.name == name) return true;
		return name.Contains("/") && ("/" + PathOf(go.transform)).EndsWith("/" + name, StringComparison.Ordinal);
	}

	static int ClickRank(GameObject go)
	{
		int rank = 0;
		foreach (Component c in go.GetComponents<Component>())
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && !mb.enabled) continue;
			if (c is UIButton || c is UIToggle) rank = Math.Max(rank, 3);
			else if (c is Collider) rank = Math.Max(rank, 2);
			else if (mb != null && HasOnClick(mb.GetType())) rank = Math.Max(rank, 1);
		}
		return rank;
	}

	static bool HasOnClick(Type type)
	{
		for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			if (t.GetMethod("OnClick", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly) != null) return true;
		return false;
	}

	static string OneLine(string s) { return (s ?? "").Replace("\r", "").Replace("\n", "\\n"); }
}
