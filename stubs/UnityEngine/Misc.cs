// Stand-in for smaller UnityEngine types: SystemInfo, QualitySettings, UnityException, TextMesh, Animation, GUI, Event.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static partial class SystemInfo
	{
		public static string operatingSystem { get { return Environment.OSVersion.VersionString; } }
		public static string deviceModel { get { return "PC"; } }
	}

	public static partial class QualitySettings
	{
		static readonly string[] s_names = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
		static int s_level = 3;
		public static string[] names { get { return (string[])s_names.Clone(); } }
		public static void SetQualityLevel(int index, bool applyExpensiveChanges) { s_level = Mathf.Clamp(index, 0, s_names.Length - 1); }
	}

	public partial class UnityException : Exception
	{
		public UnityException() { }
		public UnityException(string message) : base(message) { }
	}


	public partial class TextMesh : Component
	{
		public string text { get; set; } = "";
		public Color color { get; set; } = Color.white;
	}

	// Plays nothing; remembers which clip was last started.
	public partial class Animation : Behaviour
	{
		string m_playing;
		public AnimationClip clip { get; set; }
		public bool Play() { m_playing = clip != null ? clip.name : ""; return true; }
		public bool Play(string animation) { m_playing = animation; return true; }
	}

	public partial class AnimationClip : Object
	{
	}

	public partial class Component
	{
	}

	public sealed partial class GameObject
	{
		public Animation animation { get { return GetComponent<Animation>(); } }
	}

	// Immediate-mode GUI: nothing is drawn; labels drawn during the frame are remembered for the host.
	public static partial class GUI
	{
		/// <summary>Stand-in only: texts of GUI.Label calls in the last OnGUI pass.</summary>
		public static readonly List<string> Labels = new List<string>();
		public static void Label(Rect position, string text) { Labels.Add(text); }
		public static bool Button(Rect position, string text) { return false; }
	}

	public enum EventType { MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, ScrollWheel = 6, Repaint = 7, Layout = 8 }

	public sealed partial class Event
	{
		internal static Event s_current;
		public static Event current { get { return s_current; } set { s_current = value; } }
		public EventType type { get; set; }
		public Vector2 mousePosition { get; set; }
		public int button { get; set; }
	}
}
