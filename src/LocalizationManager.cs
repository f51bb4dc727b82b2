/*
 * Caches parsed localizations by language code and keeps one of them current. English is loaded
 * first and serves as the fallback for every lookup. get() lazily creates one shared instance from
 * the stored language preference, and the string extension routes lookups through it.
 */
using System.Collections.Generic;
using UnityEngine;

public sealed class LocalizationManager
{
	static private LocalizationManager instance;

	private Localization currentLocalization;
	private Dictionary<string, Localization> localizations = new Dictionary<string, Localization>();



	/// <summary>
	/// A null language means the device's system language. A non-English current localization is
	/// parsed here but not put in the cache, so a later getLocalization for that language parses
	/// the file again.
	/// </summary>
	public LocalizationManager(SystemLanguage? language = null)
	{
		localizations["en"] = LocalizationParser.parseLanguageFile("en", SystemLanguage.English);

		string code = codeForLanguage(language ?? Application.systemLanguage);
		currentLocalization = code == "en" ? localizations["en"] : LocalizationParser.parseLanguageFile(code, language ?? Application.systemLanguage);
	}

	public static LocalizationManager get()
	{
		if (instance == null) {
			instance = new LocalizationManager(Data.data().currentLanguage());
		}
		return instance;
	}

	public void setLanguage(SystemLanguage language)
	{
		currentLocalization = getLocalization(language);
	}

	public Localization getLocalization(SystemLanguage language)
	{
		string code = codeForLanguage(language);
		if (!localizations.ContainsKey(code)) {
			localizations[code] = LocalizationParser.parseLanguageFile(code, language);
		}

		return localizations[code];
	}

	public Localization getCurrentLocalization()
	{
		return currentLocalization;
	}

	/// <summary>
	/// Chinese and ChineseSimplified share "zh", and any unlisted language maps to "en".
	/// </summary>
	private string codeForLanguage(SystemLanguage language)
	{
		switch (language)
		{
			case SystemLanguage.Danish:
				return "da";
			case SystemLanguage.English:
				return "en";
			case SystemLanguage.Japanese:
				return "ja";
			case SystemLanguage.German:
				return "de";
			case SystemLanguage.Spanish:
				return "es";
			case SystemLanguage.French:
				return "fr";
			case SystemLanguage.Italian:
				return "it";
			case SystemLanguage.Korean:
				return "ko";
			case SystemLanguage.Portuguese:
				return "pt";
			case SystemLanguage.Russian:
				return "ru";
			case SystemLanguage.Chinese:
				return "zh";
			case SystemLanguage.ChineseTraditional:
				return "zh-trad";
			case SystemLanguage.ChineseSimplified:
				return "zh";
			case SystemLanguage.Dutch:
				return "nl";
		}

		return "en";
	}

	/// <summary>
	/// Looks up the current language first, then English, then returns ifNotFound, which is null by
	/// default.
	/// </summary>
	public string localizedString(string key, string ifNotFound = null)
	{
		string result = currentLocalization.localizedString(key);
		if (result != null) {
			return result;
		}

		result = localizations["en"].localizedString(key);
		if (result != null) {
			return result;
		}

		return ifNotFound;
	}
}

public static class StringExtensions
{
	public static string localized(this string str, string ifNotFound = null)
	{
		return LocalizationManager.get().localizedString(str, ifNotFound);
	}
}
