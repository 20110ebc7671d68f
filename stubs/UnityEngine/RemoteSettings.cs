// Stand-in for Unity's UnityEngine.RemoteSettings: there are no remote values, so every Get returns the default it is given;
// ForceUpdate raises Updated at the start of the next frame, as a finished fetch would.
namespace UnityEngine {
	public static class RemoteSettings {
		public delegate void UpdatedEventHandler();
		public static event UpdatedEventHandler Updated;

		public static string GetString(string key, string defaultValue = "") => defaultValue;
		public static void ForceUpdate() => Engine.Defer(() => Updated?.Invoke());

		internal static void Reset() { Updated = null; }
	}
}
