/*
 * RealEnglishName gives a language's English name without the region part that Smart Localization
 * adds in brackets ("Chinese (Simplified)" -> "Chinese"); flags are named by it.
 */
using SmartLocalization;

public static class SmartCultureInfoExtensions
{
    public static string RealEnglishName(this SmartCultureInfo info)
    {
        if (info == null || string.IsNullOrEmpty(info.englishName))
            return string.Empty;
        int bracket = info.englishName.IndexOf('(');
        return bracket > 0 ? info.englishName.Substring(0, bracket).Trim() : info.englishName.Trim();
    }
}
