/*
 * Lets the player pick the UI language with one toggle per language and stores the choice in
 * PlayerPrefs under CurrentLanguage. Awake maps each language code to its toggle. Start restores
 * the saved choice, falling back to English, and only then attaches the change handlers, which
 * save the new code and pass it to LanguageManager.
 */
using System.Collections.Generic;
using Assets.SmartLocalization.Scripts.uGUI;
using static Common.Assets.Scripts.Common.GlobalCommon;
using SellaRo.Assets.Scripts.Client.UI.BasicControls;
using Scripts.Client.UI.BasicControls;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Screens
{
    public class LanguageScreen : ScreenLogic
    {
        /// <summary>
        /// Uses the same codes as the toggle map built in Awake.
        /// </summary>
        public static readonly Dictionary<string, AvailableLanguage> AvailableLanguageMap =
            new Dictionary<string, AvailableLanguage>
            {
                {"en", AvailableLanguage.English },
                {"zh-CHT", AvailableLanguage.ChineseTraditional },
                {"de-DE", AvailableLanguage.German },
                {"pt-BR", AvailableLanguage.Portuguese },
                {"es-ES", AvailableLanguage.Spanish },
                {"ru", AvailableLanguage.Russian },
            };

        [SerializeField]
        private Button _buttonClose;
        [SerializeField]
        private Toggle _toggleEnglish;
        [SerializeField]
        private Toggle _toggleTraditionalChinese;
        [SerializeField]
        private Toggle _toggleGermany;
        [SerializeField]
        private Toggle _togglePortuguese;
        [SerializeField]
        private Toggle _toggleSpanish;
        [SerializeField]
        private Toggle _toggleRussian;
        
        /// <summary>
        /// Keyed by the language codes stored in PlayerPrefs; filled in Awake so Start can look up
        /// the saved code.
        /// </summary>
        private readonly Dictionary<string, Toggle> _languageTogglesMap = new Dictionary<string, Toggle>();

        private void Awake()
        {
            _buttonClose.onClick.AddListener(() =>
            {
                ScreenStack.Instance.RemoveScreen(this);
            });

            _languageTogglesMap.Add("en", _toggleEnglish);
            _languageTogglesMap.Add("zh-CHT", _toggleTraditionalChinese);
            _languageTogglesMap.Add("de-DE", _toggleGermany);
            _languageTogglesMap.Add("pt-BR", _togglePortuguese);
            _languageTogglesMap.Add("es-ES", _toggleSpanish);
            _languageTogglesMap.Add("ru", _toggleRussian);
        }

        private void Start()
        {
            string savedLanguageCode = PlayerPrefs.GetString("CurrentLanguage", string.Empty);

            // First run: nothing is saved yet, so English is saved as the default and selected.
            if (string.IsNullOrEmpty(savedLanguageCode))
            {
                PlayerPrefs.SetString("CurrentLanguage", "en");
                PlayerPrefs.Save();

                _toggleEnglish.isOn = true;
            }
            else
            {
                // A saved code that has no toggle in this map falls back to selecting English
                // without overwriting the saved value.
                if (_languageTogglesMap.ContainsKey(savedLanguageCode))
                    _languageTogglesMap[savedLanguageCode].isOn = true;
                else
                    _toggleEnglish.isOn = true;
            }

            // Now setup event handler
            foreach (var kvp in _languageTogglesMap)
            {
                // Handlers are added only after the initial isOn is set, so restoring the saved
                // selection does not save it again or call ChangeLanguage; each lambda uses its
                // own copy of the key.
                var localKvp = kvp;
                kvp.Value.onValueChanged.AddListener((isOn) => OnToggleValueChanged(localKvp.Key, isOn));
            }
        }

        private void OnToggleValueChanged(string languageCode, bool isOn)
        {
            // A toggle switching off is ignored, so only the newly selected code is saved and
            // applied.
            if (isOn)
            {
                PlayerPrefs.SetString("CurrentLanguage", languageCode);
                PlayerPrefs.Save();
                LanguageManager.Instance.ChangeLanguage(languageCode);
            }
        }
    }
}
