/*
 * The game's language. On Awake it restores the language saved in PlayerPrefs "Language" (a
 * language code). Languages are listed in Smart Localization's order: GetSupportedLanguages gives
 * their English names (which name the flags), GetLanguages their own names for display. GetFlag
 * accepts any of these names. SetLanguage switches the language; every change is saved.
 */
using System.Collections.Generic;
using System.Linq;
using SmartLocalization;
using UnityEngine;

public class LanguageController : MonoBehaviour
{
    private const string LANGUAGE_KEY = "Language";

    public static LanguageController instance;

    public LanguageManager languageManager;

    /// <summary>
    /// Flag sprites, each named by the English name of its language.
    /// </summary>
    public Sprite[] flags;

    void Awake()
    {
        instance = this;
        languageManager = LanguageManager.Instance;
        string saved = PlayerPrefs.GetString(LANGUAGE_KEY, string.Empty);
        if (!string.IsNullOrEmpty(saved))
        {
            SmartCultureInfo culture = Cultures().FirstOrDefault(c => c.languageCode == saved);
            if (culture != null)
                languageManager.ChangeLanguage(culture);
        }
        // Any change is kept, also the ones made straight through the manager (LanguagePanel).
        languageManager.OnChangeLanguage += SaveLanguage;
    }

    void OnDestroy()
    {
        if (languageManager != null)
            languageManager.OnChangeLanguage -= SaveLanguage;
        if (instance == this)
            instance = null;
    }

    private void SaveLanguage(LanguageManager manager)
    {
        PlayerPrefs.SetString(LANGUAGE_KEY, manager.CurrentlyLoadedCulture.languageCode);
        PlayerPrefs.Save();
    }

    private static List<SmartCultureInfo> Cultures()
    {
        return LanguageManager.Instance.GetSupportedLanguages();
    }

    public static string[] GetSupportedLanguages()
    {
        return Cultures().Select(c => c.RealEnglishName()).ToArray();
    }

    public string[] GetLanguages()
    {
        return Cultures().Select(c => string.IsNullOrEmpty(c.nativeName) ? c.RealEnglishName() : c.nativeName).ToArray();
    }

    public int GetIndexOfCurrentLanguage()
    {
        SmartCultureInfo currentCulture = LanguageManager.Instance.CurrentlyLoadedCulture;
        if (currentCulture == null)
            return 0;
        int index = Cultures().FindIndex(c => c.languageCode == currentCulture.languageCode);
        return index < 0 ? 0 : index;
    }

    public Sprite GetFlag(string language)
    {
        List<SmartCultureInfo> cultures = Cultures();
        SmartCultureInfo culture = cultures.FirstOrDefault(c =>
            c.RealEnglishName() == language || c.englishName == language || c.nativeName == language);
        string flagName = culture != null ? culture.RealEnglishName() : language;
        if (flags == null)
            return null;
        return flags.FirstOrDefault(flag => flag != null && flag.name == flagName);
    }

    public static SmartCultureInfo GetLanguageIndex(int index)
    {
        List<SmartCultureInfo> cultures = Cultures();
        if (index < 0 || index >= cultures.Count)
            return null;
        return cultures[index];
    }

    public static void SetLanguage(SmartCultureInfo culture)
    {
        if (culture == null)
            return;
        LanguageManager.Instance.ChangeLanguage(culture);
        if (instance == null)
        {
            PlayerPrefs.SetString(LANGUAGE_KEY, culture.languageCode);
            PlayerPrefs.Save();
        }
    }
}
