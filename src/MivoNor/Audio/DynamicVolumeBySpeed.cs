using UnityEngine;

namespace MivoNor.Audio
{
    /// <summary>
    /// Each frame, sets volume from the distance moved since the previous frame, so the input
    /// depends on frame duration as well as speed.
    /// </summary>
    public class DynamicVolumeBySpeed : DynamicVolumeBase
    {
        float delta;
        float lastDelta;
        Vector3 lastPosition;

        #region Start
        protected void Start()
        {
            // Seeding from the current position makes the first frame's distance zero.
            lastPosition = transform.position;
        }
        #endregion

        #region Update
        protected void Update()
        {
            delta = Vector3.Distance(transform.position, lastPosition);
            // MAX_DELTA caps the change from last frame's value, smoothing sudden starts and
            // stops.
            delta = Mathf.MoveTowards(lastDelta, delta, MAX_DELTA);

            soundHelper.SetVolume(GetVolume(delta));

            lastPosition = transform.position;
            lastDelta = delta;
        }
        #endregion
    }
}
