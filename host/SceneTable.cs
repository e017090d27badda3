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

	// scene -> root objects: { object name, component type names ... }
	public static readonly Dictionary<string, string[][]> Scenes = new Dictionary<string, string[][]>
	{
		{ "LevelZero", new[] { new[] { "GameEnvironment", "GameEnvironment" } } },
		{ "MainMenu", new[] { new[] { "MainMenu", "MenuStart", "cGameUnitSound" } } },
	};

	public static void Build(string scene)
	{
		string[][] roots;
		if (!Scenes.TryGetValue(scene, out roots))
		{
			Console.Out.WriteLine("host: scene '" + scene + "' is not in the scene table");
			return;
		}
		var made = new List<GameObject>();
		foreach (string[] root in roots)
		{
			var go = new GameObject(root[0]);
			go.SetActive(false);
			foreach (string typeName in root.Skip(1))
			{
				Type t = Type.GetType(typeName + ", Game");
				if (t == null) Console.Out.WriteLine("host: component type '" + typeName + "' of scene '" + scene + "' is not in the build");
				else FillInspectorFields(go.AddComponent(t), go.transform, 0);
			}
			made.Add(go);
		}
		foreach (GameObject go in made) go.SetActive(true);
	}

	// What the scene file would have set in the inspector: an empty array or list where the field is null,
	// and a placeholder object (child of the root) for each object or component field left null; the game's
	// own components only for the fields of the root's components (deeper ones the scene would have left empty).
	static void FillInspectorFields(Component c, Transform parent, int depth)
	{
		if (c.GetType().Assembly.GetName().Name != "Game") return;
		foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
		{
			if (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true)) || f.IsDefined(typeof(NonSerializedAttribute), true) || f.GetValue(c) != null) continue;
			Type t = f.FieldType;
			if (t.IsArray) f.SetValue(c, Array.CreateInstance(t.GetElementType(), 0));
			else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(t));
			else if (depth < 3 && (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && (depth == 0 || t.Assembly.GetName().Name != "Game")))
			{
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
