using UnityEngine;

/// <summary>
/// Mapped to pop sounds for showing song/topic progression
/// </summary>
public class MovesRemainingSoundHelper : MonoBehaviour {
	[SerializeField] private AudioClip[] turnsRemainingSounds;
	[SerializeField] private AudioSource turnsRemainingSource;

	// Play the next sound
	public void PlaySound() {
		turnsRemainingSource.Play();
	}

	// Select the next sound to play
	public void OnTurnsRemaining(int turnsRemaining) {
		// Stopping here means the clip change below never swaps the clip under a sound that is
		// still playing.
		if (turnsRemainingSource.isPlaying) {
			turnsRemainingSource.Stop();
		}

		// Counts outside 1..Length keep the previous clip, so PlaySound may replay the last
		// selected sound.
		if (turnsRemaining > 0 && turnsRemaining <= turnsRemainingSounds.Length) {
			turnsRemainingSource.clip = turnsRemainingSounds[turnsRemaining - 1];
		}
	}
}
