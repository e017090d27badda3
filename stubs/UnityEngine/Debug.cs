// Stand-in for UnityEngine.Debug: every log line goes to standard output.
using System;

namespace UnityEngine
{
	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

	public static partial class Debug
	{

		static void Write(LogType type, string prefix, object message)
		{
			string text = message == null ? "Null" : message.ToString();
			Console.Out.WriteLine(prefix + text);
			Exception e = message as Exception;
			Application.RaiseLog(e != null ? e.GetType().Name + ": " + e.Message : text, e != null ? e.StackTrace ?? "" : "", type);
		}
		public static void Log(object message) { Write(LogType.Log, "", message); }
		public static void LogWarning(object message) { Write(LogType.Warning, "Warning: ", message); }
		public static void LogError(object message) { Write(LogType.Error, "Error: ", message); }
		public static void LogException(Exception exception) { Write(LogType.Exception, "Exception: ", exception); }
	}
}
