using System.Collections.Generic;
using MivoNor.Audio;
using UnityEngine;

/// <summary>
/// Mapped to the OnTileSelected, OnTileDeselected events
/// </summary>
public class TileSoundHelper : MonoBehaviour {
	[Header("Sounds")]
	[SerializeField] private List<AudioClip> selectTileClips;
	[SerializeField] private List<AudioClip> deselectTileClips;
	[SerializeField] private SoundHelper invalidWordSound;
	[SerializeField] private SoundHelper lowWordScoreSound;
	[SerializeField] private SoundHelper medWordScoreSound;
	[SerializeField] private SoundHelper brilliantWordScoreSound;
	[SerializeField] private SoundHelper eggcellentWordScoreSound;
	[SerializeField] private SoundHelper topicWordScoreSound;
	[SerializeField] private SoundHelper bombTileCreatedSound;
	[SerializeField] private SoundHelper bombExplodeSmallSound;
	[SerializeField] private SoundHelper bombExplodeBigSound;

	//////////////////////////////

	// Run the Tile select sound effects
	public void OnTileSelected(int wordLength) {
		// Longer words clamp to the last clip. A wordLength of 0 or less gives a negative index
		// and throws.
		int clipIndex = Mathf.Min(wordLength - 1, selectTileClips.Count - 1);
		SaveableSingleton<AudioEngine>.Instance.Play(selectTileClips[clipIndex]);
	}

	// Run the Tile deselect sound effects
	public void OnTileDeselected(int wordLength) {
		// Clamped at both ends, so a deselect that leaves the word empty (length 0) still plays
		// the first clip.
		int clipIndex = Mathf.Max(0, Mathf.Min(wordLength - 1, deselectTileClips.Count - 1));
		SaveableSingleton<AudioEngine>.Instance.Play(deselectTileClips[clipIndex]);
	}

	// Play sound related to the score the word got
	public void OnWordValidated(int wordScore) {
		// Scores of 10 or less always count as low, even if a threshold is set at or below 10.
		if (wordScore <= 10) {
			lowWordScoreSound.Play();
		} else if (wordScore < SaveableSingleton<GameManager>.Instance.Game.BrilliantWordScoreThreshold) {
			medWordScoreSound.Play();
		} else if (wordScore < SaveableSingleton<GameManager>.Instance.Game.EggcellentWordScoreThreshold) {
			brilliantWordScoreSound.Play();
		} else {
			eggcellentWordScoreSound.Play();
		}
	}

	public void OnTopicWordValidated() {
		topicWordScoreSound.Play();
	}

	// Play sound related to invalid word
	public void OnWordInvalidated() {
		invalidWordSound.Play();
	}

	// Play sound related to bomb
	public void OnBombCreated() {
		bombTileCreatedSound.Play();
	}

	// Play bomb explosion
	public void OnBombExploded(bool isBig) {
		if (isBig) {
			bombExplodeBigSound.Play();
		} else {
			bombExplodeSmallSound.Play();
		}
	}
}
