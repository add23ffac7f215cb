// Stand-in for the Smart Localization package: the language manager.
// The game ships its texts as plain files, one a language, in src/Resources/Localization/ (the build copies
// them to Localization/ beside the program): Language.<code>.txt, one key=value line each (# starts a comment).
// The keys Language.EnglishName and Language.NativeName name the language itself. The languages are those
// files, in the order of their codes; English is current until ChangeLanguage. GetTextValue looks the key up
// in the table of the current language and gives the key back when it is missing. Made on first use on a
// GameObject of its own that outlives scene loads, as the package's manager does.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace SmartLocalization
{
    public class LanguageManager : MonoBehaviour
    {
        private const string DEFAULT_LANGUAGE = "en";

        // Read once from the shipped files.
        private static readonly List<SmartCultureInfo> supportedLanguages = new List<SmartCultureInfo>();
        private static readonly Dictionary<string, Dictionary<string, string>> tables =
            new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
        private static LanguageManager instance;

        private SmartCultureInfo currentCulture = supportedLanguages.Find(c => c.languageCode == DEFAULT_LANGUAGE);

        static LanguageManager()
        {
            string folder = Path.Combine(AppContext.BaseDirectory, "Localization");
            var files = Directory.GetFiles(folder, "Language.*.txt");
            Array.Sort(files, StringComparer.Ordinal);
            foreach (string file in files)
            {
                string code = Path.GetFileNameWithoutExtension(file).Substring("Language.".Length);
                var table = new Dictionary<string, string>();
                foreach (string line in File.ReadAllLines(file))
                {
                    int equals = line.IndexOf('=');
                    if (line.TrimStart().StartsWith("#") || equals < 0) continue;
                    table[line.Substring(0, equals).Trim()] = line.Substring(equals + 1).Trim();
                }
                tables[code] = table;
                supportedLanguages.Add(new SmartCultureInfo(code, table["Language.EnglishName"], table["Language.NativeName"]));
            }
        }

        /// <summary>The manager; made on first use (on its own GameObject) when none exists.</summary>
        public static LanguageManager Instance
        {
            get
            {
                if (instance == null)
                {
                    var holder = new GameObject("LanguageManager");
                    DontDestroyOnLoad(holder);
                    instance = holder.AddComponent<LanguageManager>();
                }
                return instance;
            }
        }

        /// <summary>Raised after the current language changed.</summary>
        public event Action<LanguageManager> OnChangeLanguage;

        /// <summary>The language whose texts GetTextValue returns.</summary>
        public SmartCultureInfo CurrentlyLoadedCulture
        {
            get { return currentCulture; }
        }

        private void Awake()
        {
            if (instance == null) instance = this;
        }

        private void OnDestroy()
        {
            if (ReferenceEquals(instance, this)) instance = null;
        }

        /// <summary>The text of the key in the current language, or the key itself when there is none.</summary>
        public string GetTextValue(string key)
        {
            if (key == null) return null;
            Dictionary<string, string> table;
            string value;
            if (currentCulture != null && tables.TryGetValue(currentCulture.languageCode, out table) && table.TryGetValue(key, out value))
                return value;
            return key;
        }

        /// <summary>The languages that have texts.</summary>
        public List<SmartCultureInfo> GetSupportedLanguages()
        {
            return new List<SmartCultureInfo>(supportedLanguages);
        }

        /// <summary>
        /// Makes the language current (by its language code) and raises OnChangeLanguage.
        /// A language without a table shows the keys themselves.
        /// </summary>
        public void ChangeLanguage(SmartCultureInfo cultureInfo)
        {
            if (cultureInfo == null) throw new ArgumentNullException(nameof(cultureInfo));
            var known = supportedLanguages.Find(c => string.Equals(c.languageCode, cultureInfo.languageCode, StringComparison.OrdinalIgnoreCase));
            currentCulture = known ?? cultureInfo;
            var handler = OnChangeLanguage;
            if (handler != null) handler(this);
        }
    }
}
