// Stand-in for Unity's UnityEngine.Resources and TextAsset: Load reads <output>/Resources/<path>.<any extension> as a TextAsset
// (the path's letter case does not matter, as in Unity); other asset kinds are not loaded.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine {
	/// <summary>
	/// Only Load exists here; Unity's LoadAll, LoadAsync and UnloadUnusedAssets have no
	/// counterpart.
	/// </summary>
	public static class Resources {
		static readonly Dictionary<string, TextAsset> loaded = new Dictionary<string, TextAsset>(StringComparer.OrdinalIgnoreCase);

		public static Object Load(string path) => Load(path, typeof(Object));
		public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
		public static Object Load(string path, Type systemTypeInstance) {
			if (string.IsNullOrEmpty(path) || !systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) { return null; }
			if (loaded.TryGetValue(path, out var cached)) { return cached; }
			string file = FindFile(path);
			if (file == null) { return null; }
			var asset = new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileNameWithoutExtension(file) };
			loaded[path] = asset;
			return asset;
		}

		static string FindFile(string path) {
			string dir = Path.Combine(AppContext.BaseDirectory, "Resources");
			string[] parts = path.Replace('\\', '/').Trim('/').Split('/');
			for (int i = 0; i < parts.Length - 1; i++) {
				if (!Directory.Exists(dir)) { return null; }
				dir = Directory.GetDirectories(dir).OrderBy(d => Path.GetFileName(d) == parts[i] ? 0 : 1)
					.FirstOrDefault(d => string.Equals(Path.GetFileName(d), parts[i], StringComparison.OrdinalIgnoreCase));
				if (dir == null) { return null; }
			}
			if (!Directory.Exists(dir)) { return null; }
			string leaf = parts[parts.Length - 1];
			return Directory.GetFiles(dir).Where(f => !f.EndsWith(".meta", StringComparison.OrdinalIgnoreCase))
				.OrderBy(f => Path.GetFileNameWithoutExtension(f) == leaf ? 0 : 1)
				.FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), leaf, StringComparison.OrdinalIgnoreCase));
		}

		internal static void Reset() { loaded.Clear(); }
	}

	public class TextAsset : Object {
		readonly byte[] m_Bytes;
		string m_Text;

		public TextAsset() : this("") { }
		public TextAsset(string text) { m_Text = text ?? ""; m_Bytes = Encoding.UTF8.GetBytes(m_Text); }
		internal TextAsset(byte[] bytes) { m_Bytes = bytes; }

		public byte[] bytes => m_Bytes;
		// UTF-8 without a byte order mark, as Unity gives it.
		public string text {
			get {
				if (m_Text == null) {
					int skip = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
					m_Text = Encoding.UTF8.GetString(m_Bytes, skip, m_Bytes.Length - skip);
				}
				return m_Text;
			}
		}
		public override string ToString() => text;
	}
}
