using UnityEngine;

namespace MivoNor.Utils
{
    public static class UnityUtils
    {
        /// <summary>
        /// The time of the curve's last key: how long the curve runs. 0 for an empty curve.
        /// </summary>
        public static float GetCurveTime(AnimationCurve curve)
        {
            if (curve == null || curve.length == 0) { return 0f; }
            return curve.keys[curve.length - 1].time;
        }
    }
}
