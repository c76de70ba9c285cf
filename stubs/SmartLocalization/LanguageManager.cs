// Stand-in for the SmartLocalization SDK (SmartLocalization): one strings file per language,
// Application.dataPath/Resources/Localization/<code>.json, a JSON object of key to text.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace SmartLocalization
{
    public delegate void ChangeLanguageEventHandler(LanguageManager thisLanguageManager);

    public class LanguageManager : MonoBehaviour
    {
        public const string DefaultLanguage = "en";
        static LanguageManager _instance;
        Dictionary<string, string> _texts = new Dictionary<string, string>();

        public static LanguageManager Instance
        {
            get
            {
                if (_instance != null) return _instance;
                var go = new GameObject("LanguageManager");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<LanguageManager>();
                _instance.Load(DefaultLanguage);
                return _instance;
            }
        }

        internal static bool HasInstance => _instance != null;

        public event ChangeLanguageEventHandler OnChangeLanguage;

        public string CurrentLanguage { get; private set; }

        void Load(string languageCode)
        {
            var asset = Resources.Load<TextAsset>("Localization/" + languageCode);
            _texts = asset == null ? new Dictionary<string, string>() : JsonConvert.DeserializeObject<Dictionary<string, string>>(asset.text);
            CurrentLanguage = languageCode;
        }

        public void ChangeLanguage(string languageCode)
        {
            Load(languageCode);
            OnChangeLanguage?.Invoke(this);
        }

        /// <summary>The text for the key in the current language, or null when the key is missing.</summary>
        public string GetTextValue(string key) => key != null && _texts.TryGetValue(key, out var v) ? v : null;

        /// <summary>Formats the key's text with the arguments; a text that does not fit them is returned as it is.</summary>
        public string SafeFormat(string key, params object[] args)
        {
            var text = GetTextValue(key) ?? string.Empty;
            try { return string.Format(text, args); }
            catch (FormatException) { return text; }
        }
    }
}
