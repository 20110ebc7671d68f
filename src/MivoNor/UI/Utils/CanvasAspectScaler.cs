/*
 * Each time the component is enabled, resizes the canvas RectTransform's width so its aspect
 * matches the main camera, while the height stays the same.
 */
using UnityEngine;

namespace MivoNor.UI.Utils {
    [RequireComponent(typeof(Canvas))]
    public class CanvasAspectScaler : MonoBehaviour {

        [SerializeField]
        private Vector2 designSize;


        protected void OnEnable () {
            ScaleRect();
        }

        /// <summary> Generates proper vertical size for device screen </summary>
        public void ScaleRect() {
            RectTransform _myRect = GetComponent<RectTransform>();
            float desiredAspect;
            if(designSize != Vector2.zero) {
                desiredAspect = designSize.x / designSize.y;
            }
            else {
                desiredAspect = _myRect.rect.width / _myRect.rect.height;
            }
            if(Camera.main == null) {
                Debug.LogWarning("[CanvasAspectScaler]::No main camera found!");
                return;
            }

            float targetAspect = Camera.main.aspect;
            // Example: a 1080x1920 design gives 0.5625, and a camera aspect of 0.5 gives a factor
            // of 1.125, so the width becomes 960 and 960x1920 matches the camera. With no design
            // size, the rect's current size is the base.
            float factor = desiredAspect / targetAspect;
            
            if(designSize != Vector2.zero) {
                _myRect.sizeDelta = new Vector2(designSize.x / factor, designSize.y);
            }
            else {
                _myRect.sizeDelta = new Vector2(_myRect.rect.width / factor, _myRect.rect.height);
            }
        }
    }
}
