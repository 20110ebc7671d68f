/*
 * On each play, sets the audio source's pitch from a curve keyed on seconds since the previous
 * play, so rapid repeats sound different.
 */
using UnityEngine;

namespace MivoNor.Audio
{
    public class DynamicPitchByFrequency : AudioBehaviourBase
    {
        float lastPlayTime;

        [SerializeField]
        [Tooltip("Describes how the pitch should change based on how frequently the sound plays.\n\nX value is time since last played, Y value is pitch.")]
        AnimationCurve pitchFrequencyCurve = AnimationCurve.Linear(0, 2, 2, 1);

        #region FrequencyCheck
        protected override void SoundHelper_OnPlay()
        {
            float delta = Time.time - lastPlayTime;
            // Pitch changes only when the gap exceeds the first key's time; with the default
            // curve, a replay after 0.5 s gives 1.75, and gaps past 2 s give 1.
            if (delta > pitchFrequencyCurve.keys[0].time)
            {
                float pitch = pitchFrequencyCurve.Evaluate(delta);
                soundHelper.AudioSource.pitch = pitch;
            }

            // Recorded on every play, even when the pitch was left unchanged.
            lastPlayTime = Time.time;
        }
        #endregion
    }
}
