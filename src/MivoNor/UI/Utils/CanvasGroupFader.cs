/*
 * Fades a CanvasGroup's alpha toward a target, either at once or through a coroutine, and raises
 * OnFadeIn or OnFadeOut when a timed fade ends, choosing by comparing the start and end alpha.
 * lastTargetAlpha holds the most recent target, so repeated requests for the same alpha are
 * ignored. A new request stops any running fade and starts from the current alpha.
 */
using System.Collections;
using UnityEngine;

namespace MivoNor.UI.Utils {
    [RequireComponent(typeof(CanvasGroup))]
    public class CanvasGroupFader : MonoBehaviour {
        private CanvasGroup _canvasGroup;
        private CanvasGroup canvasGroup {
            get {
                if (_canvasGroup == null) {
                    _canvasGroup = GetComponent<CanvasGroup>();
                }
                return _canvasGroup;
            }
        }

        private float lastTargetAlpha;
        private bool isFading;

        public float fadeDuration = 0.2f;
        public float targetAlpha = 1f;    

        public delegate void CanvasFadeDelegate();
        public event CanvasFadeDelegate OnFadeIn;
        public event CanvasFadeDelegate OnFadeOut;

        protected void Awake() {
            lastTargetAlpha = targetAlpha;
        }

        protected void OnDisable() {
            // The disable stops a running fade, so it ends here at its target, with its event.
            if (isFading) {
                isFading = false;
                // The direction is read from the current alpha against the target.
                var fadingOut = canvasGroup.alpha > lastTargetAlpha;
                canvasGroup.alpha = lastTargetAlpha;
                if (fadingOut) {
                    if (OnFadeOut != null) { OnFadeOut(); }
                }
                else {
                    if (OnFadeIn != null) { OnFadeIn(); }
                }
            }
            FadeTo(lastTargetAlpha, 0);
        }

        protected void OnDestroy() {
            OnFadeIn = null;
            OnFadeOut = null;
        }

        public void FadeIn() {
            FadeTo(targetAlpha, fadeDuration);
        }

        public void FadeOut() {
            FadeTo(0, fadeDuration);
        }

        public void FadeInOverDuration(float duration) {
            FadeTo(targetAlpha, duration);
        }

        public void FadeOutOverDuration(float duration) {
            FadeTo(0, duration);
        }

        public void FadeTo(float toAlpha, float duration) {
            // Compared with the last target, not the current alpha, so a call for the alpha that a
            // running fade is already heading toward changes nothing.
            if (toAlpha == lastTargetAlpha) { return; }

            if (isFading) {
                StopAllCoroutines();
                isFading = false;
            }

            if (duration != 0) {
                StartCoroutine(CR_Fade(canvasGroup.alpha, toAlpha, duration));
            }
            else {
                canvasGroup.alpha = toAlpha;
                lastTargetAlpha = toAlpha;
            }

            // The group stays interactable for any nonzero target, including while the fade runs.
            _canvasGroup.interactable = (toAlpha != 0f);
        }
        
        private IEnumerator CR_Fade(float fromAlpha, float toAlpha, float duration) {
            isFading = true;
            lastTargetAlpha = toAlpha;
            // Example: a 0.2 second duration gives a speed of 5, so t grows by five times each
            // frame's delta and passes 1 after about 0.2 seconds; the alpha is then set exactly to
            // the target.
            var speed = 1 / duration;
            for (var t = 0f; t < 1; t += Time.deltaTime * speed) {
                canvasGroup.alpha = Mathf.Lerp(fromAlpha, toAlpha, t);
                yield return null;
            }
            canvasGroup.alpha = toAlpha;
            isFading = false;
            if (fromAlpha > toAlpha) {
                if (OnFadeOut != null) { OnFadeOut(); }
            }
            else {
                if (OnFadeIn != null) { OnFadeIn(); }
            }
        }
    }
}
