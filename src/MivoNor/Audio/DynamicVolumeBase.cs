using UnityEngine;

namespace MivoNor.Audio
{
    /// <summary>
    /// Base of behaviours that set the volume of the SoundHelper beside them from a per-frame amount of change.
    /// </summary>
    [RequireComponent(typeof(SoundHelper))]
    public abstract class DynamicVolumeBase : MonoBehaviour
    {
        protected const float MAX_DELTA = 2f;

        [SerializeField]
        [Tooltip("X value is the change per frame, Y value is volume.")]
        protected AnimationCurve volumeCurve = AnimationCurve.Linear(0, 0, MAX_DELTA, 1);

        protected SoundHelper soundHelper;

        #region Start
        protected virtual void Awake()
        {
            soundHelper = GetComponent<SoundHelper>();
        }
        #endregion

        #region GetVolume
        protected float GetVolume(float delta)
        {
            return volumeCurve.Evaluate(delta);
        }
        #endregion
    }
}
