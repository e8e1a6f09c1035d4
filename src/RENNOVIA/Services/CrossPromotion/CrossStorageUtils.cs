/*
 * Produces a short label for the storage backend that serves cross-promo content: "Azure",
 * "Unknown", or "OVH_<storage>_<account>". One path inspects the configured storage client and its
 * endpoint; the other reads the same facts out of a download URL. Both run the raw text through
 * the same account and storage parsers, and an empty result from either parser yields "Unknown".
 */
using System;
using RENNOVIA.FileStorage;

namespace RENNOVIA.Services.CrossPromotion
{
public static class CrossStorageUtils
{
	private const string _unknownStorage = "Unknown";
	private const string _azureStorage = "Azure";
	private const string _ovhStoragePrefix = "OVH";

	public static string GetCurrentStorageType()
	{
		var storageService = Client.StorageServiceForCrossPromo;

		// The type check is exact, so a subclass of BlobService does not count as Azure and falls
		// through to the OVH client.
		if (storageService.GetType() == typeof(global::Azure.StorageServices.BlobService))
		{
			return _azureStorage;
		}

		string account = ParseOVHAccount(Client.ovhClient.Account);

		if (string.IsNullOrEmpty(account))
		{
			return _unknownStorage;
		}

		string storage = ParseOVHStorage(Client.ovhClient.PrimaryEndpoint());

        if (string.IsNullOrEmpty(storage))
        {
            return _unknownStorage;
        }

        return BuildOVHString(storage, account);
	}

	public static string GetStorageTypeFromUrl(string url)
	{
		if (string.IsNullOrEmpty(url))
		{
			return _unknownStorage;
		}

		// A case-insensitive prefix match settles Azure without any parsing.
		if (url.StartsWith("https://promo-storage.example/", StringComparison.OrdinalIgnoreCase) == true)
		{
			return _azureStorage;
		}

		string account = string.Empty;

		// The index points just past "AUTH_", so the account is the text from there to the next
		// '/'. For ".../AUTH_abcdef12/container" the slice is "abcdef12", which ParseOVHAccount
		// cuts to "abcde".
		int index = url.LastLetterInWordIndex("AUTH_");

		if (index == -1)
		{
			return _unknownStorage;
		}
		else
		{
			int lastIndex = url.IndexOf("/", index, StringComparison.OrdinalIgnoreCase);

			// A '/' right after "AUTH_" gives an empty slice, and a missing '/' gives -1; both end
			// as "Unknown".
			if (lastIndex > index)
			{
				account = ParseOVHAccount(url.Substring(index, lastIndex - index));
			}
			else
			{
				return _unknownStorage;
			}
		}

		if (string.IsNullOrEmpty(account))
		{
			return _unknownStorage;
		}

		string storage = ParseOVHStorage(url);

		if (string.IsNullOrEmpty(storage))
		{
			return _unknownStorage;
		}

		return BuildOVHString(storage, account);
	}

	static string ParseOVHAccount(string inputString)
	{
		// Splitting on a null separator splits on whitespace, so the join removes every space; a
		// length change then rejects any input that held whitespace.
		string noSpacesString = String.Join(string.Empty, inputString.Split((string[]) null, StringSplitOptions.RemoveEmptyEntries));

		if (string.IsNullOrEmpty(noSpacesString) == true || noSpacesString.Length != inputString.Length)
		{
			return string.Empty;
		}

		// Values of five characters or fewer come back whole, the two listed IDs map to fixed
		// names, and anything else is cut to its first five characters.
		if (noSpacesString.Length <= 5)
		{
			return noSpacesString;
		}

		if (noSpacesString == "<OVH_ACCOUNT_ID_PRIMARY>")
		{
			return "PrimaryStudio";
		}

		if (noSpacesString == "<OVH_ACCOUNT_ID_PARTNER>")
		{
			return "PartnerStudio";
		}

		return noSpacesString.Substring(0, 5);
	}

	/// <summary>
	/// Reads the storage part from the text before "AUTH_". It starts after "//", or after
	/// "storage." when present, and stops at ".cloud." or at the end, keeping at most five
	/// characters. For a host "storage.abc.cloud.net" this gives "abc".
	/// </summary>
	static string ParseOVHStorage(string inputString)
	{
		string noSpacesString = String.Join(string.Empty, inputString.Split((string[]) null, StringSplitOptions.RemoveEmptyEntries));

		if (string.IsNullOrEmpty(noSpacesString) == true || noSpacesString.Length != inputString.Length)
		{
			return string.Empty;
		}

		string result = string.Empty;

		try
		{
			const string storagePrefix = "storage.";

			int index = noSpacesString.IndexOf("AUTH_", StringComparison.OrdinalIgnoreCase);

			// Zero is rejected as well, since "AUTH_" at the very start leaves no host to read.
			if (index <= 0)
			{
				return string.Empty;
			}

			noSpacesString = noSpacesString.Substring(0, index);

			int lastIndex = noSpacesString.LastLetterInWordIndex("//");

			// "//" at the very end leaves nothing to read.
			if (lastIndex == -1 || lastIndex >= noSpacesString.Length)
			{
				return string.Empty;
			}

			int startingPrefixIndex = noSpacesString.IndexOf(storagePrefix, StringComparison.OrdinalIgnoreCase);

			if (startingPrefixIndex != -1)
			{
				lastIndex = startingPrefixIndex + storagePrefix.Length;
			}

			int finalIndex = noSpacesString.IndexOf(".cloud.", StringComparison.OrdinalIgnoreCase);

			if (finalIndex > lastIndex)
			{
				if (finalIndex - lastIndex > 5)
				{
					result = noSpacesString.Substring(lastIndex, 5);
				}
				else
				{
					result = noSpacesString.Substring(lastIndex, finalIndex - lastIndex);
				}
			}
			else
			{
				if (noSpacesString.Length - lastIndex > 5)
				{
					result = noSpacesString.Substring(lastIndex, 5);
				}
				else
				{
					result = noSpacesString.Substring(lastIndex, noSpacesString.Length - lastIndex);
				}
			}
		}
		catch
		{
			result = string.Empty;
		}

		return result;
	}

	/// <summary>
	/// Storage "abc" and account "abcde" give "OVH_abc_abcde".
	/// </summary>
	static string BuildOVHString(string storage, string account)
	{
        return String.Format("{0}_{1}_{2}", _ovhStoragePrefix, storage, account);
	}
}

}
