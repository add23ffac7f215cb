// Stand-in for the Smart Localization package: the description of one language.
namespace SmartLocalization
{
    public class SmartCultureInfo
    {
        /// <summary>Language code, e.g. "en" or "ru"; identifies the language's text table.</summary>
        public string languageCode;
        /// <summary>Name in English, e.g. "Russian".</summary>
        public string englishName;
        /// <summary>Name in the language itself, e.g. "Русский".</summary>
        public string nativeName;

        public SmartCultureInfo()
        {
        }

        public SmartCultureInfo(string languageCode, string englishName, string nativeName)
        {
            this.languageCode = languageCode;
            this.englishName = englishName;
            this.nativeName = nativeName;
        }

        public override string ToString()
        {
            return languageCode + " (" + englishName + ")";
        }
    }
}
