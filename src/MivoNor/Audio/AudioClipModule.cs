using UnityEngine;

namespace MivoNor.Audio {
	// Marks a child of an AudioClipCollection as a sound; the child's name is the sound id.
	public class AudioClipModule : MonoBehaviour {
	}
}
