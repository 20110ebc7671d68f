// Stand-in for Unity's UnityEngine.Audio mixer assets: AudioMixer keeps exposed parameters in a dictionary; snapshot transitions change nothing audible.
using System.Collections.Generic;

namespace UnityEngine.Audio {
	public class AudioMixer : Object {
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();

		public bool SetFloat(string name, float value) { floats[name] = value; return true; }
		public bool GetFloat(string name, out float value) => floats.TryGetValue(name, out value);
		public void TransitionToSnapshots(AudioMixerSnapshot[] snapshots, float[] weights, float timeToReach) { }
	}

	public class AudioMixerGroup : Object {
		public AudioMixer audioMixer;
	}

	public class AudioMixerSnapshot : Object {
		public AudioMixer audioMixer;
		public void TransitionTo(float timeToReach) { }
	}
}
