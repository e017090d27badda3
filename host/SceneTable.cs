using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

// The scenes the game loads: for each scene name, its root objects and the project's own components they carry.
// Types are named, not referenced, so the host builds whatever part of the game is in the build.
public static class SceneTable
{
	// Build order (Application.LoadLevel(int) counts in it).
	public static readonly string[] Order = { "LevelZero", "MainMenu" };

	// scene -> root objects: { object name, component type names ... } (the game's own, or stand-in types by full name;
	// "UIButton(MenuStart2.Button_US)" is a button whose onClick calls that method, as the scene file sets it)
	public static readonly Dictionary<string, string[][]> Scenes = new Dictionary<string, string[][]>
	{
		{ "LevelZero", new[] { new[] { "GameEnvironment", "GameEnvironment" }, new[] { "ThreadManager", "ThreadManager" } } },
		{ "MainMenu", new[] {
			new[] { "MainMenu", "MenuStart", "cGameUnitSound", "UnityEngine.AudioSource" },
			new[] { "btnTutorial", "UIButton(MenuStart.PlayMenu_Click)" },
			new[] { "btnOptions", "UIButton(MenuStart.Button_Options)" },
			new[] { "MainMenu/Panel_Options", "vWinMainOptions", "UIPanel", "TweenPosition" },
			new[] { "MainMenu/Panel_Options/sprBack1", "UISprite" },
			new[] { "MainMenu/Panel_Options/sprBack2", "UISprite" },
			new[] { "MainMenu/Panel_Options/btnBack", "UIButton(MenuStart.Options_Click)" },
			new[] { "MainMenu/Panel_Options/btnOK", "UIButton(MenuStart.Options_Click)" },
			new[] { "MainMenu/Panel_Options/btnChangePlayer", "UIButton(MenuStart.ChangePlayer_Click)" },
			new[] { "MainMenu/Panel_Options/glSliderGraphics", "UISlider" },
			new[] { "MainMenu/Panel_Options/glSliderSounds", "UISlider" },
			new[] { "MainMenu/Panel_Options/chkMusic", "UIToggle" },
			new[] { "MainMenu/Panel_Options/chkScroll", "UIToggle" },
			new[] { "MainMenu/Panel_Options/texRank", "UITexture" },
			new[] { "MainMenu/Panel_Options/lblRankName", "UILabel" },
			new[] { "MainMenu/Panel_Options/lblRankPoints", "UILabel" },
			new[] { "MainMenu/Panel_Options/lblRankPointsNext", "UILabel" },
			new[] { "MainMenu/Panel_Options/txtName", "UISprite", "UIInput" },
			new[] { "MainMenu/Panel_Options/sprBackRank", "UISprite" },
			new[] { "MainMenu/Panel_Options/sprLangPopup", "UISprite", "UIPopupList" },
			new[] { "MainMenu/Panel_Options/sprLangFlag", "UISprite" },
			new[] { "MainMenu/Panel_Options/lblDescr1", "UILabel" },
			new[] { "MainMenu/Panel_Options/lblDescr2", "UILabel" },
			new[] { "MainMenu/Panel_Options/lblDescr3", "UILabel" },
			new[] { "MainMenu/Panel_Options/lblDescr4", "UILabel" },
			new[] { "MainMenu/Panel_Options/lblDescr5", "UILabel" },
			new[] { "MainMenu/Panel_Options/lblDescr6", "UILabel" } } },
		{ "MainMenuCampaign2", new[] { new[] { "MainMenuCampaign2", "MenuStart2" }, new[] { "btnUS", "UIButton(MenuStart2.Button_US)" }, new[] { "btnGERMAN", "UIButton(MenuStart2.Button_GERMAN)" }, new[] { "btnUK", "UIButton(MenuStart2.Button_UK)" }, new[] { "btnBack", "UIButton(MenuStart2.Button_Back)" } } },
	};

	public static void Build(string scene)
	{
		string[][] roots;
		if (!Scenes.TryGetValue(scene, out roots))
		{
			Console.Out.WriteLine("host: scene '" + scene + "' is not in the scene table");
			return;
		}
		var made = new Dictionary<string, GameObject>();
		var added = new List<Component>();
		var clicks = new List<KeyValuePair<UIButton, string>>();
		foreach (string[] root in roots)
		{
			int slash = root[0].LastIndexOf('/');
			var go = new GameObject(root[0].Substring(slash + 1));
			go.SetActive(false);
			if (slash >= 0) go.transform.parent = made[root[0].Substring(0, slash)].transform;
			foreach (string entry in root.Skip(1))
			{
				string typeName = entry.Split('(')[0];
				Type t = Type.GetType(typeName + ", Game") ?? Type.GetType(typeName + ", Stubs");
				if (t == null) Console.Out.WriteLine("host: component type '" + typeName + "' of scene '" + scene + "' is not in the build");
				else
				{
					Component c = go.AddComponent(t);
					added.Add(c);
					if (c is UIButton && entry != typeName) clicks.Add(new KeyValuePair<UIButton, string>((UIButton)c, entry.Substring(typeName.Length + 1).TrimEnd(')')));
				}
			}
			made.Add(root[0], go);
		}
		foreach (Component c in added) FillInspectorFields(c, c.transform, 0);
		// "UIButton(Type.Method)": the button's onClick calls Method of the scene's Type component, as the scene file sets it.
		foreach (var click in clicks)
		{
			string[] tm = click.Value.Split('.');
			Component target = made.Values.Select(g => g.GetComponent(tm[0])).FirstOrDefault(c => c != null);
			if (target == null) Console.Out.WriteLine("host: no " + tm[0] + " in scene '" + scene + "' for button " + click.Key.name);
			else click.Key.onClick.Add(new EventDelegate((MonoBehaviour)target, tm[1]));
		}
		foreach (GameObject go in made.Values) go.SetActive(true);
	}

	// What the scene file would have set in the inspector: an empty array or list where the field is null,
	// and a placeholder object (child of the root) for each object or component field left null; the game's
	// own components only for the fields of the root's components (deeper ones the scene would have left empty).
	static void FillInspectorFields(Component c, Transform parent, int depth)
	{
		if (c.GetType().Assembly.GetName().Name != "Game") return;
		foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
		{
			if (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true)) || f.IsDefined(typeof(NonSerializedAttribute), true) || f.IsDefined(typeof(HideInInspector), true) || f.GetValue(c) != null) continue;
			Type t = f.FieldType;
			if (t.IsArray) f.SetValue(c, Array.CreateInstance(t.GetElementType(), 0));
			else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(t));
			else if (depth < 3 && (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && (depth == 0 || t.Assembly.GetName().Name != "Game")))
			{
				Transform declared = parent.Cast<Transform>().FirstOrDefault(ch => ch.name == f.Name);
				if (declared != null)
				{
					f.SetValue(c, t == typeof(GameObject) ? declared.gameObject : t == typeof(Transform) ? declared : (object)declared.GetComponent(t));
					continue;
				}
				GameObject ph = EngineHost.Placeholder(f.Name);
				ph.transform.parent = parent;
				if (t == typeof(GameObject)) f.SetValue(c, ph);
				else
				{
					Component added = t == typeof(Transform) ? ph.transform : ph.AddComponent(t);
					f.SetValue(c, added);
					FillInspectorFields(added, ph.transform, depth + 1);
				}
			}
		}
	}
}
