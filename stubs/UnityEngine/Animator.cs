// Stand-in for Unity's UnityEngine.Animator: keeps bool and trigger parameters, plays no clips; a state asked about is entered on a later frame and left the frame after, and a parameter set or Play re-arms it
// and starts a transition lasting 0.25 s, so code waiting while the animator is in transition (a screen opening or closing) waits that long.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;

namespace UnityEngine {
	public class Animator : Behaviour {
		static readonly ConditionalWeakTable<Animator, Runtime> runtimes = new ConditionalWeakTable<Animator, Runtime>();

		class Visit { public int asked, lastAsked, entered = int.MinValue; }
		class Runtime {
			public readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
			public readonly Dictionary<(int layer, int state), Visit> visits = new Dictionary<(int, int), Visit>();
			public int lastChange = int.MinValue;
		}
		Runtime R => runtimes.GetValue(this, _ => new Runtime());

		// CRC-32 of the UTF-8 name.
		public static int StringToHash(string name) {
			uint crc = 0xFFFFFFFF;
			foreach (byte b in Encoding.UTF8.GetBytes(name ?? "")) {
				crc ^= b;
				for (int k = 0; k < 8; k++) { crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1; }
			}
			return (int)~crc;
		}

		// Any parameter set or Play starts afresh every state visit that is over or no longer asked about;
		// a state asked about every frame keeps its visit, so a parameter set each frame cannot hold it off.
		void Changed() {
			var r = R; int now = Time.frameCount;
			r.lastChange = now;
			var done = new List<(int, int)>();
			foreach (var kv in r.visits) {
				Visit v = kv.Value;
				if (v.entered != int.MinValue ? v.entered < now : v.lastAsked < now - 1) { done.Add(kv.Key); }
			}
			foreach (var key in done) { r.visits.Remove(key); }
		}

		internal bool IsInState(int layer, int stateHash) {
			var r = R; int now = Time.frameCount;
			if (!r.visits.TryGetValue((layer, stateHash), out var v)) { r.visits[(layer, stateHash)] = new Visit { asked = now, lastAsked = now }; return false; }
			v.lastAsked = now;
			if (v.entered == int.MinValue) {
				if (now <= v.asked) { return false; }
				v.entered = now;
			}
			return now == v.entered;
		}

		public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
		public void SetBool(int id, bool value) { R.bools[id] = value; Changed(); }
		public bool GetBool(string name) => GetBool(StringToHash(name));
		public bool GetBool(int id) => R.bools.TryGetValue(id, out var v) && v;
		public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
		public void SetTrigger(int id) { R.bools[id] = true; Changed(); }
		public void SetInteger(string name, int value) { SetInteger(StringToHash(name), value); }
		public void SetInteger(int id, int value) { Changed(); }
		public void SetFloat(string name, float value) { SetFloat(StringToHash(name), value); }
		public void SetFloat(int id, float value) { Changed(); }

		public void Play(string stateName, int layer = -1, float normalizedTime = 0f) { Changed(); }
		public void Play(int stateNameHash, int layer = -1, float normalizedTime = 0f) { Changed(); }

		// 15 frames, 0.25 s: Unity's default transition duration. The same on every layer.
		const int TransitionFrames = 15;
		public bool IsInTransition(int layerIndex) => Time.frameCount < R.lastChange + TransitionFrames;
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo(this, layerIndex);
	}

	public struct AnimatorStateInfo {
		readonly Animator animator;
		readonly int layer;
		internal AnimatorStateInfo(Animator animator, int layer) { this.animator = animator; this.layer = layer; }

		// Takes "State" or a path such as "Base Layer.State".
		public bool IsName(string name) {
			if (animator == null || name == null) { return false; }
			int dot = name.LastIndexOf('.');
			return animator.IsInState(layer, Animator.StringToHash(dot >= 0 ? name.Substring(dot + 1) : name));
		}
	}
}
