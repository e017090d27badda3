// Stand-in for UnityEngine.Application (levels, quit, platform, paths, log callback) and SystemLanguage/RuntimePlatform.
using System;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, OSXDashboardPlayer = 4, WindowsWebPlayer = 5,
		WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
	}

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
		Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
		Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
		Ukrainian, Vietnamese, Unknown
	}

	public static partial class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		static LogCallback s_logCallback;
		public static event LogCallback logMessageReceived;
		public static void RegisterLogCallback(LogCallback handler) { s_logCallback = handler; }
		internal static void ResetState()
		{
			s_logCallback = null;
			logMessageReceived = null;
			s_loadedLevelName = "";
			s_loadedLevel = -1;
		}
		internal static void RaiseLog(string condition, string stackTrace, LogType type)
		{
			if (s_logCallback != null) s_logCallback(condition, stackTrace, type);
			if (logMessageReceived != null) logMessageReceived(condition, stackTrace, type);
		}

		internal static string s_loadedLevelName = "";
		internal static int s_loadedLevel = -1;
		public static string loadedLevelName { get { return s_loadedLevelName; } }
		public static bool isLoadingLevel { get { return Engine.s_pendingLevel != null; } }
		public static void LoadLevel(string name) { Engine.s_pendingLevel = name; }
		public static void LoadLevel(int index) { LoadLevel(EngineHost.SceneNames[index]); }

		public static void Quit() { EngineHost.QuitRequested = true; }
		/// <summary>
		/// Always LinuxPlayer; Unity reports the real platform.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static int targetFrameRate { get; set; } = -1;
		/// <summary>
		/// Fixed; Unity returns the version from the player settings.
		/// </summary>
		public static string version { get { return "1.0"; } }

		public static SystemLanguage systemLanguage
		{
			get
			{
				// Unity asks the system; here the current UI culture's English name is matched by
				// prefix, so "French (France)" gives French, and no match gives English.
				string n = CultureInfo.CurrentUICulture.EnglishName;
				if (CultureInfo.CurrentUICulture.Equals(CultureInfo.InvariantCulture)) return SystemLanguage.English;
				foreach (SystemLanguage l in Enum.GetValues(typeof(SystemLanguage)))
					if (n.StartsWith(l.ToString(), StringComparison.Ordinal)) return l;
				return SystemLanguage.English;
			}
		}
	}
}
