using UnityEngine;

namespace MivoNor.Audio
{
    /// <summary>
    /// Base of behaviours that set the pitch of the SoundHelper beside them from a per-frame amount of change.
    /// </summary>
    [RequireComponent(typeof(SoundHelper))]
    public abstract class DynamicPitchBase : MonoBehaviour
    {
        protected const float MAX_DELTA = 2f;

        [SerializeField]
        [Tooltip("X value is the change per frame, Y value is pitch.")]
        protected AnimationCurve pitchCurve = AnimationCurve.Linear(0, 1, MAX_DELTA, 2);

        protected SoundHelper soundHelper;

        #region Start
        protected virtual void Awake()
        {
            soundHelper = GetComponent<SoundHelper>();
        }
        #endregion

        #region GetPitch
        protected float GetPitch(float delta)
        {
            return pitchCurve.Evaluate(delta);
        }
        #endregion
    }
}
