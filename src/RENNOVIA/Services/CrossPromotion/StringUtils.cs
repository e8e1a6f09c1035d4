/*
 * Parses and builds names for cross-promo asset bundles and scene objects. The parsers read a name
 * laid out as "prefab-<app>-<ico|banner>-<version>-<lang>.unity3d", locating parts with
 * case-insensitive searches for the "prefab-" prefix, the "ico" or "banner" type, the last '-' and
 * the ".unity3d" suffix. The builders join an app tag, bundle type and lowercased language into
 * loader and prefab object names, so names built here match names parsed from bundle files.
 */
using System;
using UnityEngine;

// generic
namespace RENNOVIA.Services.CrossPromotion
{
public static class StringUtils
{
	private static string _prefabBundlePrefix
	{
		get
		{
			return CrossConstants.defaultPrefabBundleName + "-";
		}
	}

	// get app tag from full app name
	public static string GetAppTag(string fullBundleName)
	{
		if (string.IsNullOrEmpty(fullBundleName))
		{
			return string.Empty;
		}

		// With "prefab-game-ico-3-en.unity3d" the start is 7, just past "prefab-"; without the
		// prefix the tag starts at 0.
		int index = fullBundleName.LastLetterInWordIndex(_prefabBundlePrefix);
		int startIndex = (index != -1) ? index : 0;

		// get partial until '-'
		index = fullBundleName.IndexOf(CrossConstants.defaultIcoBundleName, StringComparison.OrdinalIgnoreCase) - 1;

		if (index <= -1)
		{
			index = fullBundleName.IndexOf(CrossConstants.defaultBannerBundleName, StringComparison.OrdinalIgnoreCase) - 1;
		}

		// With neither type present the tag runs to the end of the name.
		int endIndex = (index > -1) ? index : fullBundleName.Length;

		return fullBundleName.Substring(startIndex, endIndex - startIndex);
	}

	public static string GetBundleLoaderGObjName(string fullBundleName)
	{
		// The loader name keeps the type: "prefab-game-ico-3-en.unity3d" gives
		// "cp_loader_game-ico-" plus the lowercased language text.
		return GetBundleLoaderGObjName(GetAppTagAndBundleType(fullBundleName), GetLangFromBundleName(fullBundleName));
	}

    public static string GetInappBundleLoaderGObjName(string fullBundleName)
    {
        return GetBundleLoaderGObjName(fullBundleName) + "_inapp";
    }

    public static string GetIconObjName(string appTag, MageAppUILang lang)
	{
		return GetPrefabObjName(appTag, lang, CrossConstants.defaultIcoBundleName);
	}

	public static string GetBannerObjName(string appTag, MageAppUILang lang)
	{
		return GetPrefabObjName(appTag, lang, CrossConstants.defaultBannerBundleName);
	}

    public static string GetInappBannerObjName(string appTag, MageAppUILang lang)
    {
        return GetBannerObjName(appTag, lang) + "_inapp";
    }

	public static MageAppUILang GetLangFromBundleName(string bundleName)
	{
		if (string.IsNullOrEmpty(bundleName))
		{
			return MageAppUILang.none;
		}

		// The language ends at ".unity3d", or at the end of a name without that suffix.
		int index = bundleName.IndexOf(CrossConstants.assetBundleSuffix, StringComparison.OrdinalIgnoreCase);

		if (index == -1)
		{
			index = bundleName.Length;
		}

		int lastIndexOf = bundleName.LastIndexOf("-", StringComparison.OrdinalIgnoreCase);

        if (lastIndexOf == -1)
        {
            return MageAppUILang.none;
        }

        // The language is the text between the last '-' and the suffix: "en" in the example.
        string langString = bundleName.Substring(lastIndexOf + 1, index - lastIndexOf - 1);

		try
		{
			// Parsing ignores case; text matching no MageAppUILang member falls to the catch and
			// gives none.
			return (MageAppUILang) Enum.Parse(typeof(MageAppUILang), langString, true);
		}
		catch
		{
			return MageAppUILang.none;
		}
	}

	public static string GetAnalyticsBundleName(string fullBundleName)
	{
		if (string.IsNullOrEmpty(fullBundleName))
		{
			return string.Empty;
		}
		else
		{
			// Drops everything up to and including "prefab-" and keeps the rest, suffix included:
			// "game-ico-3-en.unity3d".
			int index = fullBundleName.LastLetterInWordIndex(_prefabBundlePrefix);
			int startIndex = (index != -1) ? index : 0;

			return fullBundleName.Substring(startIndex, fullBundleName.Length - startIndex);
		}
	}

	// determine if word is included in sentence
	public static int LastLetterInWordIndex(this string sentence, string word)
	{
		if (string.IsNullOrEmpty(sentence) || string.IsNullOrEmpty(word))
		{
			return -1;
		}

		// Returns the index just past the first case-insensitive match, or -1: "prefab-game" with
		// "prefab-" gives 7.
		int index = sentence.IndexOf(word, StringComparison.OrdinalIgnoreCase);

		return (index != -1) ? index + word.Length : -1;
	}

	public static string GetBundleVersion(string fullBundleName)
	{
		if (string.IsNullOrEmpty(fullBundleName))
		{
			return string.Empty;
		}

		// get starting index from "ico" or "banner" ending
		int index = fullBundleName.LastLetterInWordIndex(CrossConstants.defaultIcoBundleName);

		if (index == -1)
		{
			index = fullBundleName.LastLetterInWordIndex(CrossConstants.defaultBannerBundleName);
		}

		if (index == -1)
		{
			return string.Empty;
		}

		// One is added to skip the '-' after the type, so the version in the example is "3".
		int startIndex = index + 1;

		// get last index from '-' before bundle bundle version
		index = fullBundleName.LastIndexOf("-", StringComparison.OrdinalIgnoreCase);

		// Also covers a name with no version, where the last '-' is the one right after the type.
		if (index < startIndex)
		{
			return string.Empty;
		}

		return fullBundleName.Substring(startIndex, index - startIndex);
	}

	// additional private methods
	private static string GetAppTagAndBundleType(string fullBundleName)
	{
		if (string.IsNullOrEmpty(fullBundleName))
		{
			return string.Empty;
		}

		// Unlike GetAppTag, the end index sits just past "ico" or "banner", so the type stays:
		// "game-ico".
		int index = fullBundleName.LastLetterInWordIndex(_prefabBundlePrefix);
		int startIndex = (index != -1) ? index : 0;

		// get partial until '-'
		index = fullBundleName.LastLetterInWordIndex(CrossConstants.defaultIcoBundleName);

		if (index == -1)
		{
			index = fullBundleName.LastLetterInWordIndex(CrossConstants.defaultBannerBundleName);
		}

		int endIndex = (index != -1) ? index : fullBundleName.Length;

		return fullBundleName.Substring(startIndex, endIndex - startIndex);
	}

	// bundle loader formatted const names generator
	private static string GetBundleLoaderGObjName(string bundleAppAndType, MageAppUILang lang)
	{
		return CrossConstants.bundleLoaderGOName + "_" + bundleAppAndType + "-" + lang.ConvertToString().ToLowerInvariant();
	}

    private static string GetPrefabObjName(string appTag, MageAppUILang lang, string bundleType)
    {
        // App tag "game" with type "ico" gives "game-ico-" plus the lowercased language text.
        return string.Format("{0}-{1}-{2}", appTag, bundleType, lang.ConvertToString().ToLowerInvariant());
    }
}

}
