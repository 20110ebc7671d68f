// Stand-in for Unity's UnityEngine.PlayerPrefs: keys with int, float or string values, kept in PlayerPrefs.json in
// Application.persistentDataPath and written on every change.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine {
	public static class PlayerPrefs {
		sealed class Store {
			public Dictionary<string, int> ints = new Dictionary<string, int>();
			public Dictionary<string, float> floats = new Dictionary<string, float>();
			public Dictionary<string, string> strings = new Dictionary<string, string>();
		}
		static Store store;
		static string storePath;

		static Store S {
			get {
				string path = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
				if (store == null || path != storePath) {
					storePath = path;
					store = File.Exists(path) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(path)) ?? new Store() : new Store();
				}
				return store;
			}
		}
		static void Put<T>(Dictionary<string, T> into, string key, T value) {
			Store s = S;
			s.ints.Remove(key); s.floats.Remove(key); s.strings.Remove(key);
			into[key] = value;
			Save();
		}

		public static int GetInt(string key, int defaultValue = 0) => S.ints.TryGetValue(key, out var v) ? v : defaultValue;
		public static float GetFloat(string key, float defaultValue = 0f) => S.floats.TryGetValue(key, out var v) ? v : defaultValue;
		public static string GetString(string key, string defaultValue = "") => S.strings.TryGetValue(key, out var v) ? v : defaultValue;
		/// <summary>
		/// Unity also has SetString, DeleteKey and DeleteAll; they are absent here, so string
		/// values can only come from an existing PlayerPrefs.json.
		/// </summary>
		public static void SetInt(string key, int value) => Put(S.ints, key, value);
		public static void SetFloat(string key, float value) => Put(S.floats, key, value);
		public static bool HasKey(string key) => S.ints.ContainsKey(key) || S.floats.ContainsKey(key) || S.strings.ContainsKey(key);
		public static void Save() { if (store != null) { File.WriteAllText(storePath, JsonConvert.SerializeObject(store, Formatting.Indented)); } }

		internal static void Reset() { store = null; storePath = null; }
	}
}
