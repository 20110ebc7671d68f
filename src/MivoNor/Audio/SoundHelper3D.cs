/*
 * Makes a SoundHelper play through a fully 3D AudioSource and, while a sound plays, moves that
 * source to follow a chosen transform each frame. Play and Stop turn the component on and off, so
 * the following in Update only runs between them.
 */
using UnityEngine;

namespace MivoNor.Audio
{
    public class SoundHelper3D : SoundHelper
    {
        [Header("Spatialization")]
        [SerializeField]
        protected Transform targetTransform;

        private bool isDynamic = true;

        protected override void Awake()
        {
            // An assigned source is kept as it is; only a source found or added here is set to 3D
            // with no play on awake, and only an added one gets a mixer group.
            if (customSource == null)
            {
                customSource = GetComponent<AudioSource>();

                if (customSource == null)
                {
                    customSource = gameObject.AddComponent<AudioSource>();
                    customSource.outputAudioMixerGroup = AudioEngine.Instance.GetMixerGroup(soundType);
                }

                customSource.playOnAwake = false;
                customSource.spatialBlend = 1;
            }

            // With no target, or a target that is this object's own transform, following is
            // switched off.
            if (targetTransform == null)
            {
                isDynamic = false;
                targetTransform = gameObject.transform;
            }
            else if (targetTransform == transform)
            {
                isDynamic = false;
            }

            base.Awake();
        }

        protected override void Update()
        {
            if (isDynamic && currentSound.AudioSource.isPlaying)
            {
                customSource.transform.position = targetTransform.position;
            }

            base.Update();
        }

        public override void Play()
        {
            base.Play();
            enabled = true;
        }

        public override void Stop()
        {
            base.Stop();
            enabled = false;
        }
    }
}
