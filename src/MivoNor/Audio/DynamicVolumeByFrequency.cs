/*
 * On each play, sets the audio source's volume from a curve keyed on seconds since the previous
 * play, quieting rapid repeats.
 */
using UnityEngine;

namespace MivoNor.Audio
{
    public class DynamicVolumeByFrequency : AudioBehaviourBase
    {
        float lastPlayTime;

        [SerializeField]
        [Tooltip("Describes how the volume should change based on how frequently the sound plays.\n\nX value is time since last played, Y value is pitch.")]
        AnimationCurve volumeFrequencyCurve = AnimationCurve.Linear(0, 0.5f, 2, 1);

        #region FrequencyCheck
        protected override void SoundHelper_OnPlay()
        {
            float delta = Time.time - lastPlayTime;
            // Volume changes only when the gap exceeds the first key's time; with the default
            // curve, a replay after 1 s gives 0.75, and gaps past 2 s give 1.
            if (delta > volumeFrequencyCurve.keys[0].time)
            {
                float volume = volumeFrequencyCurve.Evaluate(delta);
                soundHelper.AudioSource.volume = volume;
            }

            // Recorded on every play, even when the volume was left unchanged.
            lastPlayTime = Time.time;
        }
        #endregion
    }
}
