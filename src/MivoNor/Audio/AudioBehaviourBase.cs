using UnityEngine;

namespace MivoNor.Audio
{
    /// <summary>
    /// Base of behaviours that change the sound of the SoundHelper beside them each time it plays.
    /// </summary>
    [RequireComponent(typeof(SoundHelper))]
    public abstract class AudioBehaviourBase : MonoBehaviour
    {
        protected SoundHelper soundHelper;

        #region Start
        protected virtual void Awake()
        {
            soundHelper = GetComponent<SoundHelper>();
        }
        #endregion

        #region OnPlay
        protected virtual void OnEnable()
        {
            if (soundHelper != null)
            {
                soundHelper.OnPlay += SoundHelper_OnPlay;
            }
        }

        protected virtual void OnDisable()
        {
            if (soundHelper != null)
            {
                soundHelper.OnPlay -= SoundHelper_OnPlay;
            }
        }

        protected virtual void SoundHelper_OnPlay()
        {
        }
        #endregion
    }
}
