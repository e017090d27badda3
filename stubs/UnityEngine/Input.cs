// Stand-in for UnityEngine.Input: key, mouse and touch state fed by the host through EngineHost.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

	public partial struct Touch
	{
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static partial class Input
	{
		static readonly HashSet<KeyCode> s_pending = new HashSet<KeyCode>();
		static HashSet<KeyCode> s_held = new HashSet<KeyCode>();
		static HashSet<KeyCode> s_down = new HashSet<KeyCode>();
		static HashSet<KeyCode> s_up = new HashSet<KeyCode>();
		internal static Vector3 s_mouse;
		internal static float s_wheelPending;
		static float s_wheel;

		internal static void Press(KeyCode k) { s_pending.Add(k); }
		internal static void BeginFrame()
		{
			s_up = new HashSet<KeyCode>(s_held);
			s_up.ExceptWith(s_pending);
			s_down = new HashSet<KeyCode>(s_pending);
			s_down.ExceptWith(s_held);
			s_held = new HashSet<KeyCode>(s_pending);
			s_pending.Clear();
			s_wheel = s_wheelPending;
			s_wheelPending = 0;
		}
		internal static void EndFrame() { }
		internal static void Reset()
		{
			s_pending.Clear(); s_held.Clear(); s_down.Clear(); s_up.Clear();
			s_mouse = Vector3.zero;
			s_wheel = s_wheelPending = 0;
		}

		static KeyCode Code(string name)
		{
			name = name.Trim().ToLowerInvariant();
			if (name.Length == 1 && (char.IsLetterOrDigit(name[0]) || name[0] == ' ')) return (KeyCode)name[0];
			switch (name)
			{
				case "space": return KeyCode.Space;
				case "escape": return KeyCode.Escape;
				case "return": return KeyCode.Return;
				case "enter": return KeyCode.KeypadEnter;
				case "tab": return KeyCode.Tab;
				case "backspace": return KeyCode.Backspace;
				case "delete": return KeyCode.Delete;
				case "up": return KeyCode.UpArrow;
				case "down": return KeyCode.DownArrow;
				case "left": return KeyCode.LeftArrow;
				case "right": return KeyCode.RightArrow;
				case "left shift": return KeyCode.LeftShift;
				case "right shift": return KeyCode.RightShift;
				case "left ctrl": return KeyCode.LeftControl;
				case "right ctrl": return KeyCode.RightControl;
				case "left alt": return KeyCode.LeftAlt;
				case "right alt": return KeyCode.RightAlt;
			}
			KeyCode k;
			if (Enum.TryParse(name, true, out k)) return k;
			throw new ArgumentException("Input Key named: " + name + " is unknown");
		}

		public static bool GetKey(KeyCode key) { return s_held.Contains(key); }
		public static bool GetKey(string name) { return GetKey(Code(name)); }
		public static bool GetKeyDown(KeyCode key) { return s_down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return s_up.Contains(key); }
		public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }
		public static bool anyKey { get { return s_held.Count > 0; } }
		public static Vector3 mousePosition { get { return s_mouse; } }

		/// <summary>
		/// Returns the raw value unchanged. Unity's GetAxis eases keyboard axes toward -1, 0 or 1
		/// over several frames using the axis sensitivity and gravity, whereas values here jump
		/// straight between them.
		/// </summary>
		public static float GetAxis(string axisName) { return GetAxisRaw(axisName); }
		public static float GetAxisRaw(string axisName)
		{
			switch (axisName)
			{
				case "Horizontal": return (GetKey(KeyCode.RightArrow) || GetKey(KeyCode.D) ? 1f : 0f) - (GetKey(KeyCode.LeftArrow) || GetKey(KeyCode.A) ? 1f : 0f);
				case "Vertical": return (GetKey(KeyCode.UpArrow) || GetKey(KeyCode.W) ? 1f : 0f) - (GetKey(KeyCode.DownArrow) || GetKey(KeyCode.S) ? 1f : 0f);
				case "Mouse ScrollWheel": return s_wheel;
				// An axis name other than these three gives 0 here, while Unity throws an
				// ArgumentException for an axis that is not set up.
				default: return 0f;
			}
		}
		public static void ResetInputAxes() { s_held.Clear(); s_down.Clear(); s_up.Clear(); }
	}
}
