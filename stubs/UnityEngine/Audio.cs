// Stand-in for Unity's UnityEngine.AudioSource: plays nothing, but keeps Unity's playing state: a clip "plays" for its length in game time.
using UnityEngine.Audio;

namespace UnityEngine {
	public class AudioSource : Behaviour {
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool playOnAwake = true;
		public float spatialBlend;
		// A property, as in Unity: the scene's fill leaves it None, so the game routes the source to its group.
		public AudioMixerGroup outputAudioMixerGroup { get; set; }

		bool playing;
		float startTime;

		// The clip's length at this pitch; a blank clip has none.
		float ClipSeconds => clip == null || clip.length <= 0f ? 0f : clip.length / (pitch == 0f ? 1f : System.Math.Abs(pitch));

		public bool isPlaying => playing && ClipSeconds > 0f && (loop || Time.time < startTime + ClipSeconds);

		// Sent by the engine: playOnAwake plays the clip when the source becomes active and enabled; disabling stops it.
		void OnEnable() { if (playOnAwake && clip != null) { Play(); } }
		void OnDisable() { Stop(); }

		public void Play() { playing = true; startTime = Time.time; }
		public void Stop() { playing = false; }
	}
}
