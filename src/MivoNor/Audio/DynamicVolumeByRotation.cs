using UnityEngine;

namespace MivoNor.Audio
{
    /// <summary>
    /// Each frame, sets volume from the degrees the object turned since the previous frame, mapped
    /// through GetVolume.
    /// </summary>
    public class DynamicVolumeByRotation : DynamicVolumeBase
    {
        float delta;
        float lastDelta;
        Quaternion lastRotation;

        #region Start
        protected void Start()
        {
            // Seeding from the current rotation makes the first frame's angle zero.
            lastRotation = transform.rotation;
        }
        #endregion

        #region Update
        protected void Update()
        {
            delta = Quaternion.Angle(transform.rotation, lastRotation);
            // MAX_DELTA caps how far the value moves from last frame's, so a sudden turn or stop
            // ramps over several frames.
            delta = Mathf.MoveTowards(lastDelta, delta, MAX_DELTA);

            soundHelper.SetVolume(GetVolume(delta));

            lastRotation = transform.rotation;
            lastDelta = delta;
        }
        #endregion
    }
}
