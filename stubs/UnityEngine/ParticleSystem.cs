// Stand-in for Unity's UnityEngine.ParticleSystem: draws nothing; alive only while playing its duration (1 s unless set) in game time, playing on activation when playOnAwake.
using System.Linq;

namespace UnityEngine {
	public class ParticleSystem : Component {
		[SerializeField] internal float duration = 1f;
		[SerializeField] internal bool loop;
		[SerializeField] internal bool playOnAwake = true;
		[SerializeField] internal Burst[] bursts = new Burst[0];

		bool playing, cleared;
		float startTime;

		public struct Burst {
			public float time;
			public short minCount, maxCount;
		}

		public struct MainModule {
			readonly ParticleSystem ps;
			internal MainModule(ParticleSystem ps) { this.ps = ps; }
			public float duration { get => ps.duration; set => ps.duration = value; }
			public bool loop { get => ps.loop; set => ps.loop = value; }
			public bool playOnAwake { get => ps.playOnAwake; set => ps.playOnAwake = value; }
		}

		public struct EmissionModule {
			readonly ParticleSystem ps;
			internal EmissionModule(ParticleSystem ps) { this.ps = ps; }
			public void SetBursts(Burst[] bursts) { ps.bursts = (Burst[])bursts.Clone(); }
		}

		void OnEnable() { if (playOnAwake) { Restart(); } }
		void OnDisable() { playing = false; }
		void Restart() { playing = true; cleared = false; startTime = Time.time; }

		public MainModule main => new MainModule(this);
		public EmissionModule emission => new EmissionModule(this);

		bool SelfAlive => playing && (loop || Time.time - startTime < duration);
		// With its children, as Unity's calls default to.
		ParticleSystem[] Tree => GetComponentsInChildren<ParticleSystem>();

		public bool isPlaying => SelfAlive;
		// The bursts' particles, while the system is alive and not cleared.
		public int particleCount => SelfAlive && !cleared ? bursts.Sum(b => (int)b.maxCount) : 0;

		public bool IsAlive() => IsAlive(true);
		public bool IsAlive(bool withChildren) => withChildren ? Tree.Any(ps => ps.SelfAlive) : SelfAlive;

		public void Play() { foreach (var ps in Tree) { if (!ps.SelfAlive) { ps.Restart(); } } }
		public void Stop() { foreach (var ps in Tree) { ps.playing = false; } }
		public void Clear() { foreach (var ps in Tree) { ps.cleared = true; } }
	}
}
