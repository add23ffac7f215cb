// Stand-in for the Precise Locale plugin (device language, region and currency).
// Values come from System.Globalization.CultureInfo.CurrentCulture and its RegionInfo;
// when the current culture names no region (e.g. the invariant culture), en-US / US / USD / $ are used.
using System.Globalization;

public static class PreciseLocale
{
    /// <summary>Language and region, e.g. "en_US".</summary>
    public static string GetLanguageID()
    {
        return GetLanguage() + "_" + GetRegion();
    }

    /// <summary>Two-letter language code, e.g. "en".</summary>
    public static string GetLanguage()
    {
        var language = CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
        return string.IsNullOrEmpty(language) || language == "iv" ? "en" : language;
    }

    /// <summary>Two-letter region code, e.g. "US".</summary>
    public static string GetRegion()
    {
        var region = Region();
        return region == null ? "US" : region.TwoLetterISORegionName;
    }

    /// <summary>ISO 4217 currency code, e.g. "USD".</summary>
    public static string GetCurrencyCode()
    {
        var region = Region();
        return region == null ? "USD" : region.ISOCurrencySymbol;
    }

    /// <summary>Currency symbol, e.g. "$".</summary>
    public static string GetCurrencySymbol()
    {
        var region = Region();
        return region == null ? "$" : region.CurrencySymbol;
    }

    // The region of the current culture, else that of "en-US"; null when the runtime has no
    // region data at all (globalization-invariant mode).
    private static RegionInfo Region()
    {
        return TryRegion(CultureInfo.CurrentCulture.Name) ?? TryRegion("en-US");
    }

    private static RegionInfo TryRegion(string name)
    {
        if (string.IsNullOrEmpty(name)) return null;
        try
        {
            var region = new RegionInfo(name);
            var code = region.TwoLetterISORegionName;
            return code != null && code.Length == 2 && code != "IV" ? region : null;
        }
        catch (System.ArgumentException)
        {
            // a neutral culture (language only) names no region
            return null;
        }
    }
}
