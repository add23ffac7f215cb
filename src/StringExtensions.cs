/*
 * Looks up a key's translated text through the SmartLocalization LanguageManager singleton.
 */
using SmartLocalization;

public static class StringExtensions
{
	public static string Localize(this string key)
	{
		return LanguageManager.Instance.GetTextValue(key);
	}
}
