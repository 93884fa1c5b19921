// Stand-in for the Smart Localization plug-in (SmartLocalization.LanguageManager). Texts are read from
// Resources/Language.<code>.txt beside the running assembly: lines "key=value", "#" comments, "\n" for a new line.
// The language is the system language (Application.systemLanguage) when its file exists, else English ("en").
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace SmartLocalization
{
    public class SmartCultureInfo
    {
        public string languageCode, englishName;

        public SmartCultureInfo(string languageCode, string englishName) { this.languageCode = languageCode; this.englishName = englishName; }
    }

    public delegate void ChangeLanguageEventHandler(LanguageManager thisLanguageManager);

    public class LanguageManager
    {
        static readonly Dictionary<SystemLanguage, string> codes = new Dictionary<SystemLanguage, string>
        {
            { SystemLanguage.English, "en" }, { SystemLanguage.French, "fr" }, { SystemLanguage.German, "de" },
            { SystemLanguage.Spanish, "es" }, { SystemLanguage.Italian, "it" }, { SystemLanguage.Portuguese, "pt" },
            { SystemLanguage.Russian, "ru" }, { SystemLanguage.Japanese, "ja" }, { SystemLanguage.Korean, "ko" },
            { SystemLanguage.Chinese, "zh" }, { SystemLanguage.Dutch, "nl" }, { SystemLanguage.Turkish, "tr" },
        };

        static LanguageManager instance;
        public static LanguageManager Instance => instance ?? (instance = new LanguageManager());
        public static bool HasInstance => instance != null;

        Dictionary<string, string> texts = new Dictionary<string, string>();

        public event ChangeLanguageEventHandler OnChangeLanguage;
        public SmartCultureInfo CurrentlyLoadedCulture { get; private set; }

        LanguageManager()
        {
            ChangeLanguage(codes.TryGetValue(Application.systemLanguage, out string code) && IsLanguageSupported(code) ? code : "en");
        }

        static string FileOf(string code) => Path.Combine(AppContext.BaseDirectory, "Resources", "Language." + code + ".txt");

        public bool IsLanguageSupported(string languageCode) => File.Exists(FileOf(languageCode));

        public List<SmartCultureInfo> GetSupportedLanguages() =>
            codes.Where(c => IsLanguageSupported(c.Value)).Select(c => new SmartCultureInfo(c.Value, c.Key.ToString())).ToList();

        public void ChangeLanguage(string languageCode)
        {
            var loaded = new Dictionary<string, string>();
            if (IsLanguageSupported(languageCode))
                foreach (string line in File.ReadAllLines(FileOf(languageCode)))
                {
                    int eq = line.IndexOf('=');
                    if (eq > 0 && !line.StartsWith("#")) loaded[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Replace("\\n", "\n");
                }
            else Debug.LogError("LanguageManager: no language file " + FileOf(languageCode));
            texts = loaded;
            CurrentlyLoadedCulture = new SmartCultureInfo(languageCode, codes.FirstOrDefault(c => c.Value == languageCode).Key.ToString());
            OnChangeLanguage?.Invoke(this);
        }

        public bool HasKey(string key) => key != null && texts.ContainsKey(key);

        public string GetTextValue(string key)
        {
            if (HasKey(key)) return texts[key];
            Debug.LogError("LanguageManager: no text for key " + key);
            return null;
        }
    }
}
