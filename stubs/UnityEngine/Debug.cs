// Stand-in for Unity's UnityEngine.Debug: messages go to Engine.LogOutput (standard output) and Application.logMessageReceived.
// This is not a debug build.
using System;
using System.Linq;

namespace UnityEngine {
	public static class Debug {
		public static bool isDebugBuild => false;

		public static void Log(object message) => Write(LogType.Log, message);
		/// <summary>
		/// The context object is ignored here; in Unity it links the console entry to that object.
		/// </summary>
		public static void Log(object message, Object context) => Write(LogType.Log, message);
		public static void LogWarning(object message) => Write(LogType.Warning, message);
		public static void LogWarning(object message, Object context) => Write(LogType.Warning, message);
		public static void LogWarningFormat(string format, params object[] args) => Write(LogType.Warning, string.Format(format, args));
		public static void LogError(object message) => Write(LogType.Error, message);
		public static void LogError(object message, Object context) => Write(LogType.Error, message);
		public static void LogException(Exception exception) => Write(LogType.Exception, exception);
		public static void LogException(Exception exception, Object context) => Write(LogType.Exception, exception);
		/// <summary>
		/// This runs in every build here, whereas Unity compiles Debug.Assert calls only where
		/// UNITY_ASSERTIONS is defined.
		/// </summary>
		public static void Assert(bool condition) { if (!condition) { Write(LogType.Assert, "Assertion failed"); } }
		public static void Assert(bool condition, object message) { if (!condition) { Write(LogType.Assert, message); } }

		static readonly object gate = new object();
		static void Write(LogType type, object message) {
			string text = message == null ? "Null" : message is Exception e ? e.GetType().Name + ": " + e.Message : message.ToString();
			string trace = message is Exception ex ? string.Join(Environment.NewLine, (ex.StackTrace ?? "").Split('\n')
				.Select(l => l.TrimEnd('\r')).Where(l => !l.Contains(" System.Reflection.") && !l.Contains(" System.RuntimeMethodHandle."))) : "";
			lock (gate) {
				string prefix = type == LogType.Log ? "" : type == LogType.Warning ? "Warning: " : type == LogType.Exception ? "Exception: " : "Error: ";
				Engine.LogOutput?.WriteLine(prefix + text + (trace.Length > 0 ? Environment.NewLine + trace : ""));
			}
			Application.RaiseLog(text, trace, type);
		}
	}
}
