// Stand-in for Unity's UnityEngine.Application, SystemInfo and Screen: a Windows desktop player whose data folder is the setting
// GAME_DATA_DIR (default ./GameData), on a 1080 x 1920 portrait screen; OpenURL only logs.
using System;
using System.IO;

namespace UnityEngine {
	public enum RuntimePlatform {
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
		LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
	}

	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

	public static class Application {
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		// Raised for every Debug message, as Unity does.
		public static event LogCallback logMessageReceived;
		internal static void RaiseLog(string condition, string stackTrace, LogType type) => logMessageReceived?.Invoke(condition, stackTrace, type);

		public static RuntimePlatform platform => RuntimePlatform.WindowsPlayer;
		public static bool isPlaying => true;
		public static string version => "1.0";
		public static int targetFrameRate { get; set; } = -1;
		public static string dataPath => AppContext.BaseDirectory.TrimEnd('/', '\\');
		// Read anew on each use, so each test may point it at a fresh folder; made if missing.
		public static string persistentDataPath {
			get {
				string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
				if (string.IsNullOrEmpty(dir)) { dir = Path.Combine(Directory.GetCurrentDirectory(), "GameData"); }
				dir = Path.GetFullPath(dir);
				Directory.CreateDirectory(dir);
				return dir;
			}
		}
		public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);
	}

	public static class SystemInfo {
		public static string deviceModel => "PC";
	}

	public static class SleepTimeout {
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Screen {
		public static int width { get; private set; } = 1080;
		public static int height { get; private set; } = 1920;
		public static Rect safeArea => new Rect(0f, 0f, width, height);
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
		internal static void Reset() { width = 1080; height = 1920; sleepTimeout = SleepTimeout.SystemSetting; }
	}
}
