using System;
using UnityEngine;

namespace MivoNor.Audio
{
    /// <summary>
    /// Plays its clip through an AudioSource routed to the mixer group of its sound type.
    /// </summary>
    public class SoundHelper : MonoBehaviour
    {
        public event Action OnPlay;

        [Header("Source")]
        [SerializeField] protected AudioSource customSource;
        [SerializeField] protected SoundType soundType = SoundType.Sfx;

        [Header("Clip")]
        [SerializeField] protected AudioClip clip;

        protected SoundInstance currentSound;

        #region Properties
        public AudioSource AudioSource
        {
            get
            {
                SetUpSource();
                return currentSound.AudioSource;
            }
        }
        #endregion

        #region Start
        protected virtual void Awake()
        {
            SetUpSource();
        }

        protected virtual void Update()
        {
        }

        /// <summary>
        /// Also called from Play and AudioSource, so a helper whose object never woke up still plays,
        /// and a source made before the AudioEngine woke up is routed once it has.
        /// </summary>
        private void SetUpSource()
        {
            if (customSource == null)
            {
                customSource = GetComponent<AudioSource>();
                if (customSource == null)
                {
                    customSource = gameObject.AddComponent<AudioSource>();
                }
                customSource.playOnAwake = false;
            }
            if (customSource.outputAudioMixerGroup == null && AudioEngine.Instance != null)
            {
                customSource.outputAudioMixerGroup = AudioEngine.Instance.GetMixerGroup(soundType);
            }
            if (currentSound == null || currentSound.AudioSource != customSource)
            {
                currentSound = new SoundInstance(customSource);
            }
        }
        #endregion

        #region Play
        public virtual void Play()
        {
            SetUpSource();
            if (clip != null)
            {
                customSource.clip = clip;
            }
            // Listeners run before the source starts, so a pitch or volume they set applies to this play.
            if (OnPlay != null)
            {
                OnPlay();
            }
            customSource.Play();
        }

        public virtual void Stop()
        {
            if (customSource != null)
            {
                customSource.Stop();
            }
        }

        public void SetPitch(float pitch)
        {
            AudioSource.pitch = pitch;
        }

        public void SetVolume(float volume)
        {
            AudioSource.volume = volume;
        }
        #endregion
    }
}
