// Stand-in for the Smart Localization plug-in (SmartLocalization.LanguageManager). The texts are read from
// Resources/Language.<code>.txt beside the running assembly, for the system language when its file exists, else
// English (Language.en.txt, the one file the project ships): lines "key=value", "#" comments, "\n" for a new line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

namespace SmartLocalization
{
    public class LanguageManager
    {
        static LanguageManager instance;
        public static LanguageManager Instance => instance ?? (instance = new LanguageManager());

        readonly Dictionary<string, string> texts = new Dictionary<string, string>();

        LanguageManager()
        {
            string code = CultureInfo.GetCultures(CultureTypes.NeutralCultures)
                .FirstOrDefault(c => c.EnglishName == Application.systemLanguage.ToString())?.TwoLetterISOLanguageName;
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", "Language." + code + ".txt");
            if (!File.Exists(file)) file = Path.Combine(AppContext.BaseDirectory, "Resources", "Language.en.txt");
            foreach (string line in File.ReadAllLines(file))
            {
                int eq = line.IndexOf('=');
                if (eq > 0 && !line.StartsWith("#")) texts[line.Substring(0, eq)] = line.Substring(eq + 1).Replace("\\n", "\n");
            }
        }

        public string GetTextValue(string key)
        {
            if (key != null && texts.TryGetValue(key, out string text)) return text;
            Debug.LogError("LanguageManager: no text for key " + key);
            return null;
        }
    }
}
