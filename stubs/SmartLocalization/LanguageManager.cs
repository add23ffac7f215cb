// Stand-in for the Smart Localization package: the language manager.
// Texts live in per-language tables that the host fills with SetLanguageTable(culture, texts);
// GetTextValue looks the key up in the table of the current language and gives the key back
// when the key is missing. Until the host loads anything, English is current and its table is empty.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SmartLocalization
{
    public class LanguageManager : MonoBehaviour
    {
        // Shared by every instance, so texts loaded before the instance exists are kept.
        private static readonly List<SmartCultureInfo> supportedLanguages = new List<SmartCultureInfo>();
        private static readonly Dictionary<string, Dictionary<string, string>> tables =
            new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
        private static SmartCultureInfo currentCulture;
        private static LanguageManager instance;

        static LanguageManager()
        {
            var english = new SmartCultureInfo("en", "English", "English");
            supportedLanguages.Add(english);
            tables[english.languageCode] = new Dictionary<string, string>();
            currentCulture = english;
        }

        /// <summary>The manager; made on first use (on its own GameObject) when none exists.</summary>
        public static LanguageManager Instance
        {
            get
            {
                if (instance == null)
                {
                    var holder = new GameObject("LanguageManager");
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

        /// <summary>
        /// Host entry: sets the texts (key -> text) of a language and adds the language to the
        /// supported ones. A language with the same code is replaced.
        /// </summary>
        public void SetLanguageTable(SmartCultureInfo culture, IDictionary<string, string> texts)
        {
            if (culture == null) throw new ArgumentNullException(nameof(culture));
            if (culture.languageCode == null) throw new ArgumentException("The culture has no language code.", nameof(culture));
            int index = supportedLanguages.FindIndex(c => string.Equals(c.languageCode, culture.languageCode, StringComparison.OrdinalIgnoreCase));
            if (index >= 0) supportedLanguages[index] = culture;
            else supportedLanguages.Add(culture);
            if (currentCulture != null && string.Equals(currentCulture.languageCode, culture.languageCode, StringComparison.OrdinalIgnoreCase))
                currentCulture = culture;
            tables[culture.languageCode] = texts == null ? new Dictionary<string, string>() : new Dictionary<string, string>(texts);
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
