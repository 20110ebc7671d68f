using System;
using System.Collections;
using UnityEngine;

namespace MivoNor.Utils
{
    /// <summary>
    /// Draws a particle system's particles to this object.
    /// </summary>
    public class ParticleAttractor : MonoBehaviour
    {
        /// <summary>
        /// Reports progress (0 to 1) and the particles that arrived in that step while the system
        /// lives, at least once, then calls onDone.
        /// </summary>
        public void AttractSystem(ParticleSystem system, Action<float, float> onProgress, Action onDone)
        {
            if (gameObject.activeInHierarchy)
            {
                StartCoroutine(CR_Attract(system, onProgress, onDone));
            }
            else
            {
                // No coroutine can run on an inactive object: everything arrives at once.
                int count = system != null ? system.particleCount : 0;
                if (onProgress != null) { onProgress(1f, count); }
                if (onDone != null) { onDone(); }
            }
        }

        private IEnumerator CR_Attract(ParticleSystem system, Action<float, float> onProgress, Action onDone)
        {
            float progress = 0f, total = 0f;
            if (system != null)
            {
                if (!system.IsAlive()) { system.Play(); }
                float duration = Mathf.Max(system.main.duration, 0.01f);
                total = system.particleCount;
                float elapsed = 0f;
                while (progress < 1f && system != null && system.IsAlive())
                {
                    yield return null;
                    elapsed += Time.deltaTime;
                    float next = Mathf.Clamp01(elapsed / duration);
                    if (onProgress != null) { onProgress(next, Mathf.Round(total * next) - Mathf.Round(total * progress)); }
                    progress = next;
                }
            }
            if (progress < 1f && onProgress != null) { onProgress(1f, Mathf.Round(total) - Mathf.Round(total * progress)); }
            if (onDone != null) { onDone(); }
        }
    }
}
