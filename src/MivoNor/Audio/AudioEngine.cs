/*
 * Turns two saved switches, sfx and music, into mixer volumes and plays one-shot clips. Save
 * writes the switches as "1" or "0" and Load reads them back; Load pushes them into the mixer only
 * once Start has run. ApplySwitches is the one path from switches to mixer, and the music switch
 * also governs Ambience. Play sends every clip through one AudioSource routed to the Sfx group.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

namespace MivoNor.Audio
{
    /// <summary>
    /// Owns the mixer groups and the saved sfx/music switches, and plays one-shot sound effects.
    /// </summary>
    public class AudioEngine : SaveableSingleton<AudioEngine>
    {
        /// <summary>
        /// -80 dB is the floor of Unity's mixer volume range; unmuting always restores 0 dB, not an
        /// earlier level.
        /// </summary>
        private const float MUTED_DB = -80f;
        private const float UNMUTED_DB = 0f;
        /// <summary>
        /// Keys in the saved dictionary; renaming one makes existing saves read as missing, so that
        /// switch comes back on.
        /// </summary>
        private const string SFX_KEY = "SFX";
        private const string MUSIC_KEY = "MUS";

        [Header("Mixer")]
        [SerializeField] private AudioMixer mixer;
        [SerializeField] private AudioMixerGroup sfxGroup;
        [SerializeField] private AudioMixerGroup musicGroup;
        [SerializeField] private AudioMixerGroup ambienceGroup;

        [Header("Exposed Volume Params")]
        [SerializeField] private string sfxVolumeParam = "Sfx_Group_Volume";
        [SerializeField] private string musicVolumeParam = "Music_Group_Volume";
        [SerializeField] private string ambienceVolumeParam = "Ambience_Group_Volume";

        private AudioSource oneShotSource;
        private bool sfxEnabled = true;
        private bool musicEnabled = true;
        /// <summary>
        /// False until Start; Load reads it to decide whether to touch the mixer itself.
        /// </summary>
        private bool hasStarted;

        #region Properties
        /// <summary>
        /// Setting either property changes only the stored flag; the mixer follows at the next
        /// ApplySwitches, from Start or Load, and Save writes the new value.
        /// </summary>
        public bool SfxEnabled
        {
            get { return sfxEnabled; }
            set { sfxEnabled = value; }
        }

        public bool MusicEnabled
        {
            get { return musicEnabled; }
            set { musicEnabled = value; }
        }
        #endregion

        #region Start
        /// <summary>
        /// The mixer takes values from Start on, so the first Load (in Awake) is applied here; later loads at once.
        /// </summary>
        protected void Start()
        {
            hasStarted = true;
            ApplySwitches();
        }
        #endregion

        #region Mixer
        private void ApplySwitches()
        {
            SetGroupMuted(SoundType.Sfx, !sfxEnabled);
            SetGroupMuted(SoundType.Music, !musicEnabled);
            SetGroupMuted(SoundType.Ambience, !musicEnabled);
        }

        /// <summary>
        /// Mutes or unmutes one group directly without touching the saved switches, so the next
        /// Load puts the group back to its switch.
        /// </summary>
        public void MuteAudioGroup(SoundType type)
        {
            SetGroupMuted(type, true);
        }

        public void UnmuteAudioGroup(SoundType type)
        {
            SetGroupMuted(type, false);
        }

        private void SetGroupMuted(SoundType type, bool muted)
        {
            if (mixer != null)
            {
                mixer.SetFloat(GetVolumeParam(type), muted ? MUTED_DB : UNMUTED_DB);
            }
        }

        private string GetVolumeParam(SoundType type)
        {
            switch (type)
            {
                case SoundType.Music: return musicVolumeParam;
                case SoundType.Ambience: return ambienceVolumeParam;
                // Sfx and any unlisted value both fall here.
                default: return sfxVolumeParam;
            }
        }

        public AudioMixerGroup GetMixerGroup(SoundType type)
        {
            switch (type)
            {
                case SoundType.Music: return musicGroup;
                case SoundType.Ambience: return ambienceGroup;
                default: return sfxGroup;
            }
        }
        #endregion

        #region Play
        /// <summary>
        /// Plays a clip once on the Sfx group, through a source of its own made on the first play.
        /// </summary>
        public void Play(AudioClip clip)
        {
            if (clip == null)
            {
                return;
            }
            // One source is reused for every clip, so starting a new clip cuts off one still
            // playing.
            if (oneShotSource == null)
            {
                oneShotSource = gameObject.AddComponent<AudioSource>();
                oneShotSource.playOnAwake = false;
                oneShotSource.outputAudioMixerGroup = sfxGroup;
            }
            oneShotSource.clip = clip;
            oneShotSource.Play();
        }
        #endregion

        #region Load / Save
        public override Dictionary<string, string> Save()
        {
            return new Dictionary<string, string>
            {
                { SFX_KEY, sfxEnabled ? "1" : "0" },
                { MUSIC_KEY, musicEnabled ? "1" : "0" }
            };
        }

        public override void Load(Dictionary<string, string> data)
        {
            sfxEnabled = ReadBool(data, SFX_KEY);
            musicEnabled = ReadBool(data, MUSIC_KEY);
            if (hasStarted)
            {
                ApplySwitches();
            }
        }

        /// <summary>
        /// Both switches are on with no save yet or a missing key.
        /// </summary>
        private static bool ReadBool(Dictionary<string, string> data, string key)
        {
            string value;
            // Only the exact string "0" reads as off: null data, a missing key, "1" or any other
            // text all give true.
            return data == null || !data.TryGetValue(key, out value) || value != "0";
        }
        #endregion
    }
}
