// Stand-in for Unity's UnityEngine.Debug (engine not available): log lines go to EngineHost.Logs (and the
// console when the environment variable UNITY_LOG_CONSOLE=1). The stand-in plays a development build
// (isDebugBuild), so the game keeps its logging on.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static bool isDebugBuild { get { return true; } }
		public static ILogger unityLogger { get; } = new Logger();

		internal static void Write(LogType type, object message)
		{
			if (!unityLogger.logEnabled) return;
			string text = message == null ? "Null" : message.ToString();
			EngineHost.AddLog(type == LogType.Log ? text : "[" + type + "] " + text);
		}

		public static void Log(object message) { Write(LogType.Log, message); }
		public static void LogWarning(object message) { Write(LogType.Warning, message); }
		public static void LogError(object message) { Write(LogType.Error, message); }
		public static void LogException(Exception exception) { Write(LogType.Exception, exception); }
		/// <summary>
		/// The context is ignored in this stub; Unity uses it to tie the console entry to that
		/// object.
		/// </summary>
		public static void LogException(Exception exception, Object context) { Write(LogType.Exception, exception); }
		public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
		public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(format, args)); }
		public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args)); }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
	}

	public interface ILogger
	{
		bool logEnabled { get; set; }
	}

	public class Logger : ILogger
	{
		public bool logEnabled { get; set; } = true;
	}

	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }
}
