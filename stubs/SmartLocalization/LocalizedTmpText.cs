// Stand-in for the SmartLocalization TextMesh Pro label (Assets.SmartLocalization.Scripts.uGUI): shows the text of its
// key in the current language, formatted with its Parameters, and follows language changes.
using SmartLocalization;
using TMPro;
using UnityEngine;

namespace Assets.SmartLocalization.Scripts.uGUI
{
    public class LocalizedTmpText : MonoBehaviour
    {
        public string localizedKey = string.Empty;
        TMP_Text _text;

        public TMP_Text Text => _text != null ? _text : _text = GetComponent<TMP_Text>() ?? gameObject.AddComponent<TMP_Text>();

        object[] _parameters;

        /// <summary>Format arguments for the text; setting them redraws a text that has its key.</summary>
        public object[] Parameters
        {
            get => _parameters;
            set
            {
                _parameters = value;
                if (!string.IsNullOrEmpty(localizedKey)) OnChangeLanguage(LanguageManager.Instance);
            }
        }

        public string TextKey
        {
            get => localizedKey;
            set
            {
                localizedKey = value;
                OnChangeLanguage(LanguageManager.Instance);
            }
        }

        void Awake()
        {
            LanguageManager.Instance.OnChangeLanguage += OnChangeLanguage;
            if (!string.IsNullOrEmpty(localizedKey)) OnChangeLanguage(LanguageManager.Instance);
        }

        void OnDestroy()
        {
            if (LanguageManager.HasInstance) LanguageManager.Instance.OnChangeLanguage -= OnChangeLanguage;
        }

        void OnChangeLanguage(LanguageManager languageManager)
        {
            var value = languageManager.GetTextValue(localizedKey) ?? string.Empty;
            Text.text = Parameters == null ? value : string.Format(value, Parameters);
        }
    }
}
