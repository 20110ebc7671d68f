using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MivoNor.Audio;
using MivoNor.UI;
using MivoNor.Utils;
using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// Handles the dynamic music and ambience mixing based on the game state
/// Note: We exclude music/ambience source related functions from AudioEngine purposely, as it
/// doesn't really serve a practical purpose (all music transitions are pretty complex/handled here)
/// 
/// Removing the separation between the main mixer and the music mixer would make this a bit simpler,
/// but because there are some transitions we need to prioritize above other stuff (such as the music
/// snapshot for losing/winning...), I'm separating the music from the rest which will prioritize it.
/// </summary>
public class AudioManager : MonoSingleton<AudioManager> {
	// Constants
	public const string MUSIC_VOLUME_PARAM = "Music_Volume";							// Scales the volume of the music while a modal is open (making it less likely the user is still attempting to play the game)
	public const string MUSIC_LOWPASS_CUTOFF_FREQ_PARAM = "Music_Lowpass_Cutoff_Freq"; 	// Scale volume and filter music while a modal is open (making it less likely the user is still attempting to play the game)
	public const string AMBIENCE_VOLUME_PARAM = "Ambience_Volume";						// Handles ambience when a modal is open (submm, HOF, etc)
	
	// Mixers
	[Header("Mixers")]
	[SerializeField] private AudioMixer mainMixer;						// Exposes snapshots related to global music/ambience transitions
	[SerializeField] private AudioMixer musicMixer;						// Exposes snapshots related to the LevelSelect music crossfading
	
	// Snapshots
	[Header("Snapshots")]
	[SerializeField] private AudioMixerSnapshot loginSnapshot;			// Snapshot for login music (uses shared AudioSource)
	[SerializeField] private AudioMixerSnapshot levelSelectSnapshot;	// Snapshot for LevelSelect music (uses shared AudioSource)
	[SerializeField] private AudioMixerSnapshot inGameSnapshot;			// Snapshot for in-game music
	[Header("Level Select")]
	[SerializeField] private AudioMixerSnapshot[] levelSelectSnapshots = new AudioMixerSnapshot[10];	// Snapshots for LevelSelect music during scrolling (uses multiple unique sources, one snapshot per source)
	private float[] levelSelectSnapshotWeights;

	// Music
	[Header("In Game")]
	[SerializeField] private AudioSource inGameMusic;			// In-game top music - Plate
	[SerializeField] private SoundHelper levelPassedMusic;		// Won music/sfx - Cymbol
	[SerializeField] private SoundHelper levelFailedMusic;		// Lost music/sfx - Strings
	[SerializeField] private AudioSource inGameAmbience;		// Ambient sound in the level
	[SerializeField] private List<AudioSource> levelSelectMusicSources = new List<AudioSource>();	// EXCLUDES login music source (separated so we can run snapshot transitions)
	
	// Settings
	[Header("Settings")]
	[SerializeField] private float modalOpenTransitionTime = 0.5f;	// Used by the by the music filter snapshots when a modal is open
	[SerializeField] private AnimationCurve musicLowpassCutoffCurve;
	[SerializeField] private AnimationCurve musicVolumeCurve;
	[SerializeField] private AnimationCurve ambienceVolumeCurve;

	//////////////////////////////

	protected void Start() {
		// Sized to match the snapshot array so the two arrays passed to TransitionToSnapshots
		// always have equal length.
		levelSelectSnapshotWeights = new float[levelSelectSnapshots.Length];

		// Subscriptions here are mirrored one for one in OnDestroy; add or remove handlers in both
		// places.
		GameMode.OnLevelStarted += OnLevelStarted;
		GameMode.OnLevelPassed += OnLevelPassed;
		GameMode.OnLevelFailed += OnLevelFailed;
		ScreenManager.OnScreenChanged += OnScreenChanged;
		ScreenManager.OnModalOpening += OnModalOpening;
		ScreenManager.OnModalClosing += OnModalClosing;
		UIManager.Instance.LevelSelectScreen.OnScroll += OnLevelSelectScroll;
	}

	protected void OnDestroy() {
		GameMode.OnLevelStarted -= OnLevelStarted;
		GameMode.OnLevelPassed -= OnLevelPassed;
		GameMode.OnLevelFailed -= OnLevelFailed;
		ScreenManager.OnScreenChanged -= OnScreenChanged;
		ScreenManager.OnModalOpening -= OnModalOpening;
		ScreenManager.OnModalClosing -= OnModalClosing;
		// OnDestroy still reaches into UIManager.Instance, so it depends on that singleton being
		// alive when this object is destroyed.
		UIManager.Instance.LevelSelectScreen.OnScroll -= OnLevelSelectScroll;
	}

	// Transition to in-game music
	private void OnLevelStarted(Level level) {
		// Level select sources are stopped first so their snapshot weights no longer matter once
		// the in-game snapshot takes over.
		levelSelectMusicSources.ForEach(source => source.Stop());
		levelFailedMusic.Stop();		// Stop music (in case it was still playing after leaving LevelSelect)

		inGameMusic.Play();
		inGameSnapshot.TransitionTo(1f);

		// Play level ambience
		if (level.Topic.TopicAmbience != null) {
			inGameAmbience.clip = level.Topic.TopicAmbience;
			inGameAmbience.Play();
		}
	}

	// Transition to in-game won music
	private void OnLevelPassed(Level level, int score) {
		inGameMusic.Stop();
		levelPassedMusic.Play();
	}

	// Transition to in-game lost music
	private void OnLevelFailed(Level level, int score) {
		inGameMusic.Stop();
		levelFailedMusic.Play();
	}

	// Transition to screen music/sounds
	private void OnScreenChanged(UIScreen nextScreen, UIScreen prevScreen) {
		// Transition to login screen
		if (nextScreen == UIManager.Instance.LoginScreen) {
			// Level select sources start at login, so the music is already running when the player
			// reaches LevelSelect.
			loginSnapshot.TransitionTo(1f);
			levelSelectMusicSources.ForEach(source => source.Play());

		// Transition to Level Select
		} else if (nextScreen == UIManager.Instance.LevelSelectScreen) {
			inGameAmbience.Stop();		// Stop ingame ambience
			levelPassedMusic.Stop();	// Stop music (in case it was still playing after leaving InGame)
			levelFailedMusic.Stop();	// Stop music (in case it was still playing after leaving InGame)

			// Coming from login the sources are already playing; calling Play again would restart
			// them from the beginning.
			if (prevScreen != UIManager.Instance.LoginScreen) {
				levelSelectMusicSources.ForEach(source => source.Play());
			}
			levelSelectSnapshot.TransitionTo(0.5f);

			// If coming from a game, stop after transition (for whoosh sound fx)
			if (prevScreen == UIManager.Instance.InGameScreen) {
				// The in-game source keeps playing through the 0.5 second snapshot fade, which
				// matches the snapshot transition time above.
				StartCoroutine(CR_StopAfter(inGameMusic, 0.5f));
			}
		}
	}

	// Transition to music with lowpass filter when modal is open
	private void OnModalOpening(UIModal newModal) {
		// With music disabled no filtering is applied, so open and close calls stay paired only
		// while the setting does not change.
		if (!SaveableSingleton<AudioEngine>.Instance.MusicEnabled) {
			return;
		}

		// Don't lowpass the victory/lose modal music
		if (newModal != UIManager.Instance.VictoryModal && newModal != UIManager.Instance.TimesUpModal) {
			StartCoroutine(CR_FilterMusic(true));
		}
	}

	// Transition to music with lowpass filter when modal is closed
	private void OnModalClosing(UIModal closedModal) {
		if (!SaveableSingleton<AudioEngine>.Instance.MusicEnabled) {
			return;
		}

		// Only transition if there isn't a modal open (while one modal is closing, a new modal can open... quick transition from shop to skip... etc)
		if (!UIManager.Instance.ScreenManager.HasModalOpen) {
			StartCoroutine(CR_FilterMusic(false));
		}
	}

	// Transition the music snapshots based on the offset (only if there's not a modal open)
	private void OnLevelSelectScroll(Vector2 normalizedScrollOffset) {
		// Calculate weights
		float scaledOffset = Mathf.Min(normalizedScrollOffset.y * levelSelectSnapshots.Length, levelSelectSnapshots.Length * 0.95f);	// Clamped at 0.95 because the max snapshot index is levelSelectSnapshots.Length - 1
		for (int i = 0; i < levelSelectSnapshotWeights.Length; i++) {
			// The graph is a quadratic curve with roots offset by 0.6f going both ways
			levelSelectSnapshotWeights[i] = Mathf.Clamp01(((-1) * (scaledOffset - (i - 0.6f)) * (scaledOffset - (i + 0.6f)) + 0.3f));	// Offset multiplier and y-offset so actual dominant range is around ~0.6f wide
		}

		// Apply them
		musicMixer.TransitionToSnapshots(levelSelectSnapshots, levelSelectSnapshotWeights, 0.1f);
	}

	// Stop a source after a delay
	private IEnumerator CR_StopAfter(AudioSource source, float delay) {
		yield return new WaitForSeconds(delay);
		source.Stop();
	}

	// Filter the music while a modal is open
	private IEnumerator CR_FilterMusic(bool isModalOpen) {
		// modalOpenTransitionTime must be above zero, or speed becomes infinite and the fade
		// finishes in one frame.
		float speed = 1/modalOpenTransitionTime;

		// User opened modal (transition to filtered music)
		if (isModalOpen) {
			// t runs from 0 (no modal) to 1 (modal open). Each curve maps t to a mixer parameter
			// value.
			float t = 0;
			while (t < 1f) {
				musicMixer.SetFloat(MUSIC_VOLUME_PARAM, musicVolumeCurve.Evaluate(t));
				musicMixer.SetFloat(MUSIC_LOWPASS_CUTOFF_FREQ_PARAM, musicLowpassCutoffCurve.Evaluate(t));
				mainMixer.SetFloat(AMBIENCE_VOLUME_PARAM, ambienceVolumeCurve.Evaluate(t));

				// Each value is applied before yielding, so the first step takes effect on the
				// frame the coroutine starts.
				yield return null;

				t += Time.deltaTime * speed;
			}

			// The loop can exit with t past 1, so the end values are set exactly afterwards.
			musicMixer.SetFloat(MUSIC_VOLUME_PARAM, musicVolumeCurve.Evaluate(1f));
			musicMixer.SetFloat(MUSIC_LOWPASS_CUTOFF_FREQ_PARAM, musicLowpassCutoffCurve.Evaluate(1f));
			mainMixer.SetFloat(AMBIENCE_VOLUME_PARAM, ambienceVolumeCurve.Evaluate(1f));

		// User closed modal (transition back to full volume)
		} else {
			float t = 1f;
			// Nothing stops an earlier open coroutine that is still running, so a quick open and
			// close can leave two fades writing the same parameters.
			while (t >= 0) {
				musicMixer.SetFloat(MUSIC_VOLUME_PARAM, musicVolumeCurve.Evaluate(t));
				musicMixer.SetFloat(MUSIC_LOWPASS_CUTOFF_FREQ_PARAM, musicLowpassCutoffCurve.Evaluate(t));
				mainMixer.SetFloat(AMBIENCE_VOLUME_PARAM, ambienceVolumeCurve.Evaluate(t));

				yield return null;

				t -= Time.deltaTime * speed;
			}

			// The loop exits with t slightly below 0, so the unfiltered values are set exactly
			// afterwards.
			musicMixer.SetFloat(MUSIC_VOLUME_PARAM, musicVolumeCurve.Evaluate(0f));
			musicMixer.SetFloat(MUSIC_LOWPASS_CUTOFF_FREQ_PARAM, musicLowpassCutoffCurve.Evaluate(0f));
			mainMixer.SetFloat(AMBIENCE_VOLUME_PARAM, ambienceVolumeCurve.Evaluate(0f));
		}

		yield break;
	}
}
