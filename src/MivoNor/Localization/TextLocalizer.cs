/*
 * Keeps a UI Text showing the translation of its key from LocalizationManager: the text is set
 * whenever the component is enabled and again on each language change while it stays enabled.
 * Awake records the label's color, and OnDisable puts it back, undoing any color given through
 * SetText.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MivoNor.Localization
{
    [DisallowMultipleComponent]
    [RequireComponent(typeof(Text))]
    public class TextLocalizer : MonoBehaviour
    {
        private Text _text;

        public string key;
        public TextCase textCase;

        private Color originalColor;

        /// <summary>
        /// Fetches the sibling Text on first use and caches it, so Label works even before Awake.
        /// </summary>
        public Text Label
        {
            get
            {
                if (_text == null)
                {
                    _text = GetComponent<Text>();
                }

                return _text;
            }
        }

        public string text
        {
            get { return Label.text; }
            set { Label.text = value; }
        }

        protected void Awake()
        {
            originalColor = Label.color;
        }

        protected void OnEnable()
        {
            ChangeTextLabel();
            // The event is static and would keep calling this component after it is disabled or
            // destroyed, so OnDisable must remove the handler it adds here.
            LocalizationManager.OnLanguageChanged += LocalizationManager_OnLanguageChanged;
        }

        protected void OnDisable()
        {
            Label.color = originalColor;
            LocalizationManager.OnLanguageChanged -= LocalizationManager_OnLanguageChanged;
        }

        private void LocalizationManager_OnLanguageChanged(LocalizationManager.Language currentLang)
        {
            ChangeTextLabel();
        }

        /// <summary>
        /// An empty key leaves the label untouched. A missing translation still logs a warning and
        /// then writes an empty string; the case change uses the current culture's rules.
        /// </summary>
        private void ChangeTextLabel()
        {
            if (string.IsNullOrEmpty(key))
            {
                return;
            }

            string text = LocalizationManager.Instance.GetText(key);

            if (string.IsNullOrEmpty(text))
            {
                Debug.LogWarningFormat("TextLocalizer: Empty string for key: {0}", key);
            }

            if (textCase == TextCase.Lower)
            {
                text = text.ToLower();
            }
            else if (textCase == TextCase.Upper)
            {
                text = text.ToUpper();
            }

            Label.text = text;
        }

        public void SetText(string newKey)
        {
            key = newKey;
            ChangeTextLabel();
        }

        public void SetText(string newKey, TextCase newCase)
        {
            key = newKey;
            textCase = newCase;
            ChangeTextLabel();
        }

        public void SetText(string newKey, TextCase newCase, Color newColor)
        {
            key = newKey;
            textCase = newCase;
            Label.color = newColor;
            ChangeTextLabel();
        }
    }
}
