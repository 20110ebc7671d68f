// Stand-in for Unity's UnityEngine.WWW: reads a local file (a plain path or file:// URL) at once; anything else, such as a file
// inside an Android package (jar:file://), fails with an error and no bytes.
using System;
using System.IO;
using System.Text;

namespace UnityEngine {
	public class WWW : CustomYieldInstruction, IDisposable {
		public string url { get; }
		public byte[] bytes { get; }
		public string error { get; }
		public bool isDone => true;
		public string text => Encoding.UTF8.GetString(bytes);
		public override bool keepWaiting => false;

		public WWW(string url) {
			this.url = url;
			bytes = new byte[0];
			string path = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? url.Substring(7) : url;
			if (path.Contains("://")) { error = "Unsupported URL: " + url; return; }
			try { bytes = File.ReadAllBytes(path); } catch (Exception e) { error = e.Message; }
		}
		public void Dispose() { }
	}
}
