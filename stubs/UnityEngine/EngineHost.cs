// Stand-in-only control surface (not Unity API): what the host and the tests use to drive the stand-in engine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class EngineHost
	{
		static string s_dataFolder;
		/// <summary>Folder for PlayerPrefs and Application.persistentDataPath (default: per-user data folder/wargame).</summary>
		public static string DataFolder
		{
			get
			{
				if (s_dataFolder == null)
				{
					string root = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
					if (string.IsNullOrEmpty(root)) root = Path.GetTempPath();
					s_dataFolder = Path.Combine(root, "wargame");
				}
				return s_dataFolder;
			}
			set { s_dataFolder = value; PlayerPrefs.Reset(); }
		}
		/// <summary>Folder Resources.Load reads (default: Resources next to the program).</summary>
		public static string ResourcesFolder { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");
		/// <summary>Called with the level name after Application.LoadLevel has cleared the old scene.</summary>
		public static Action<string> BuildScene;
		/// <summary>Called by Resources.Load with the name of a prefab that is not in the Resources folder: the host's prefab, or null for a blank placeholder.</summary>
		public static Func<string, GameObject> BuildPrefab;
		/// <summary>Takes an object tree the host built out of the scene as a prefab asset: detached, never awake or updated.</summary>
		public static GameObject KeepAsPrefab(GameObject root)
		{
			if (root.m_transform.m_parent != null) root.m_transform.m_parent.m_children.Remove(root.m_transform);
			root.m_transform.m_parent = null;
			Engine.MakeAsset(root);
			return root;
		}
		/// <summary>Level names in build order, for Application.LoadLevel(int) and loadedLevel.</summary>
		public static List<string> SceneNames { get; } = new List<string>();
		/// <summary>Set by Application.Quit.</summary>
		public static bool QuitRequested { get; set; }
		/// <summary>Exceptions thrown by scripts during engine calls (logged and swallowed, as Unity does).</summary>
		public static List<Exception> Exceptions { get; } = new List<Exception>();

		public const float FrameTime = Time.Step;

		/// <summary>One frame: Start, FixedUpdate, Update, Invoke, coroutines, LateUpdate, OnGUI, end of frame, Destroy, level load.</summary>
		public static void Frame() { Engine.Frame(); }
		public static void RunFrames(int n)
		{
			for (int i = 0; i < n && !QuitRequested; i++) Engine.Frame();
		}
		/// <summary>Runs frames for that much game time (1/30 s each); stops early after Application.Quit.</summary>
		public static void RunSeconds(float seconds) { RunFrames((int)Math.Ceiling(seconds / FrameTime - 1e-4)); }

		public static void PressKey(KeyCode key) { Input.Press(key); }
		/// <summary>Holds a mouse button (0 left, 1 right, 2 middle) down for the next frame.</summary>
		public static void PressMouse(int button) { Input.Press(KeyCode.Mouse0 + button); }
		/// <summary>Turns the mouse wheel for the next frame ("Mouse ScrollWheel" axis: up positive, 0.1 a notch).</summary>
		public static void TurnWheel(float delta) { Input.s_wheelPending += delta; }
		public static Vector3 MousePosition { get { return Input.s_mouse; } set { Input.s_mouse = value; } }

		/// <summary>An empty object standing for one a scene would have held: GetComponent on it adds the component.</summary>
		public static GameObject Placeholder(string name) { return new GameObject(name) { m_placeholder = true }; }

		/// <summary>The scene's live game objects (active in hierarchy).</summary>
		public static IEnumerable<GameObject> AllObjects { get { return Engine.Scene().Where(g => g.activeInHierarchy); } }

		/// <summary>Destroys every object (kept ones too); resets time, input, random seed, log callbacks, resources and prefs caches.</summary>
		public static void Reset()
		{
			Engine.Reset();
			Time.Reset();
			global::TouchDriver.Reset();
			Input.Reset();
			Random.Reset();
			Resources.Reset();
			PlayerPrefs.Reset();
			QuitRequested = false;
			Exceptions.Clear();
			Application.ResetState();
			GUI.Labels.Clear();
			AudioSource.Played.Clear();
			Screen.SetResolution(1280, 720, false);
		}
	}
}
