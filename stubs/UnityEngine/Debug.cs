// Stand-in for UnityEngine.Debug: every log line goes to standard output.
using System;

namespace UnityEngine
{
	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

	public static partial class Debug
	{
		public static bool isDebugBuild { get { return true; } }
		public static bool developerConsoleVisible { get; set; }

		static void Write(LogType type, string prefix, object message)
		{
			string text = message == null ? "Null" : message.ToString();
			Console.Out.WriteLine(prefix + text);
			Exception e = message as Exception;
			Application.RaiseLog(e != null ? e.GetType().Name + ": " + e.Message : text, e != null ? e.StackTrace ?? "" : "", type);
		}
		public static void Log(object message) { Write(LogType.Log, "", message); }
		public static void Log(object message, Object context) { Log(message); }
		public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
		public static void LogWarning(object message) { Write(LogType.Warning, "Warning: ", message); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
		public static void LogError(object message) { Write(LogType.Error, "Error: ", message); }
		public static void LogError(object message, Object context) { LogError(message); }
		public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
		public static void LogException(Exception exception) { Write(LogType.Exception, "Exception: ", exception); }
		public static void LogException(Exception exception, Object context) { LogException(exception); }
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
		public static void Break() { }
	}
}
