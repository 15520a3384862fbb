using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace Zenvetor
{
    /// <summary>
    /// Localization client. The texts ship with the game in Resources/Zenvetor/texts, one object
    /// of key/text pairs per language code: {"en": {"play": "Play", ...}, "ru": {...}}.
    /// </summary>
    public class ZenvetorClient
    {
        private const string DefaultLanguage = "en";

        private static ZenvetorClient _client;
        private static string _selectedLanguage;

        private Dictionary<string, object> _texts;
        private Dictionary<string, object> _defaultTexts;
        private FontMap _fontMap;

        public event Action OnZenvetorInitialized;

        /// <summary>
        /// Code of the system language ("en", "ru", "zh-cn", ...), or "en" when the texts have no
        /// such language.
        /// </summary>
        public static string SelectedLanguage
        {
            get
            {
                if (_selectedLanguage == null)
                {
                    GetZenvetor().Load();
                }
                return _selectedLanguage;
            }
        }

        public static void Init()
        {
            if (_client == null)
            {
                _client = new ZenvetorClient();
            }
        }

        public static ZenvetorClient GetZenvetor()
        {
            Init();
            return _client;
        }

        public void LoadData()
        {
            Load();
            if (OnZenvetorInitialized != null) OnZenvetorInitialized();
        }

        /// <summary>
        /// Falls back to the English text, then to the key itself.
        /// </summary>
        public string GetText(string key)
        {
            if (_texts == null)
            {
                Load();
            }
            object text;
            if (_texts.TryGetValue(key, out text) || _defaultTexts.TryGetValue(key, out text))
            {
                return (string)text;
            }
            return key;
        }

        public Font GetFont()
        {
            if (_fontMap == null)
            {
                _fontMap = Resources.Load<FontMap>("Font Map");
            }
            return _fontMap != null ? _fontMap.GetCurrentFont() : null;
        }

        private void Load()
        {
            var asset = Resources.Load<TextAsset>("Zenvetor/texts");
            var languages = asset != null
                ? (Dictionary<string, object>)MiniJSON.Json.Deserialize(asset.text)
                : new Dictionary<string, object>();
            var code = GetLanguageCode(Application.systemLanguage);
            _selectedLanguage = languages.ContainsKey(code) ? code : DefaultLanguage;
            _defaultTexts = languages.ContainsKey(DefaultLanguage)
                ? (Dictionary<string, object>)languages[DefaultLanguage]
                : new Dictionary<string, object>();
            _texts = languages.ContainsKey(_selectedLanguage)
                ? (Dictionary<string, object>)languages[_selectedLanguage]
                : _defaultTexts;
        }

        /// <summary>
        /// Chinese has a code per script; other languages take the two-letter code of the culture
        /// with the same English name, for example Russian gives "ru".
        /// </summary>
        private static string GetLanguageCode(SystemLanguage language)
        {
            switch (language)
            {
                case SystemLanguage.Chinese:
                case SystemLanguage.ChineseSimplified:
                    return "zh-cn";
                case SystemLanguage.ChineseTraditional:
                    return "zh-tw";
            }
            var culture = CultureInfo.GetCultures(CultureTypes.NeutralCultures)
                .FirstOrDefault(c => c.EnglishName == language.ToString());
            return culture != null ? culture.TwoLetterISOLanguageName : DefaultLanguage;
        }
    }
}
