using UnityEngine;

namespace MivoNor.Audio {
	// The sound a SoundHelper plays: the source its clip goes through.
	public class SoundInstance {
		public AudioSource AudioSource { get; private set; }

		public SoundInstance(AudioSource source) {
			AudioSource = source;
		}
	}
}
