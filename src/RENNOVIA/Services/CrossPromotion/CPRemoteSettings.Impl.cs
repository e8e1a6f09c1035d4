/*
 * Provides the remote-settings key names used by cross-promotion and parses the values stored
 * under them. Each key property builds its name through a store-specific or test-store-specific
 * helper in CPAnalytics on first read, then caches it. ParseRemoteSettingsString turns a value
 * such as "percents=30, minTime=1.5" into a dictionary. TryParseEnum and TryParseBool then convert
 * single values, and they write the ref argument only on success, so the caller's default survives
 * bad input.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RENNOVIA.Services.CrossPromotion
{
	public static class CPRemoteSettings
	{
		/// <summary>
		/// Unlike the other backing fields, this one starts as null. IsNullOrEmpty treats null and
		/// empty the same way.
		/// </summary>
		private static string _configVersionKey;
		public static string configVersionKey
		{
			get
			{
				if (string.IsNullOrEmpty(_configVersionKey))
				{
					_configVersionKey = CPAnalytics.CreateStoreSpecificKey("configVersion");
				}

				return _configVersionKey;
			}
		}

		private static string _useSharedConfigKey = string.Empty;
		public static string useSharedConfigKey
		{
			get
			{
				if (string.IsNullOrEmpty(_useSharedConfigKey))
				{
					_useSharedConfigKey = CPAnalytics.CreateStoreSpecificKey("useSharedConfig");
				}

				return _useSharedConfigKey;
			}
		}

		private static string _bundleRequestDelayKey = string.Empty;
		public static string bundleRequestDelayKey
		{
			get
			{
				if (string.IsNullOrEmpty(_bundleRequestDelayKey))
				{
					_bundleRequestDelayKey = CPAnalytics.CreateStoreSpecificKey("bundleRequestDelay");
				}

				return _bundleRequestDelayKey;
			}
		}

		private static string _extendedBundleAnalyticsKey = string.Empty;
		public static string extendedBundleAnalyticsKey
		{
			get
			{
				if (string.IsNullOrEmpty(_extendedBundleAnalyticsKey))
				{
					_extendedBundleAnalyticsKey = CPAnalytics.CreateStoreSpecificKey("fullBundleAnalytics");
				}

				return _extendedBundleAnalyticsKey;
			}
		}

		/// <summary>
		/// This key and the delete-cached-bundles key use the test-store helper, unlike the other
		/// keys.
		/// </summary>
		private static string _showBundleStorageKey = string.Empty;
		public static string showBundleStorageKey
		{
			get
			{
				if (string.IsNullOrEmpty(_showBundleStorageKey))
				{
					_showBundleStorageKey = CPAnalytics.CreateTestStoreSpecificKey("showBundleStorage");
				}

				return _showBundleStorageKey;
			}
		}

		private static string _deleteCachedBundlesKey = string.Empty;
		public static string deleteCachedBundlesKey
		{
			get
			{
				if (string.IsNullOrEmpty(_deleteCachedBundlesKey))
				{
					_deleteCachedBundlesKey = CPAnalytics.CreateTestStoreSpecificKey("deleteCachedBundles");
				}

				return _deleteCachedBundlesKey;
			}
		}

		private static string _langLoadingDelaysKey = string.Empty;
		public static string langLoadingDelaysKey
		{
			get
			{
				if (string.IsNullOrEmpty(_langLoadingDelaysKey))
				{
					_langLoadingDelaysKey = CPAnalytics.CreateStoreSpecificKey("langLoadingDelays");
				}

				return _langLoadingDelaysKey;
			}
		}

		private static string _iconAnalyticsKey = string.Empty;
		public static string iconAnalyticsKey
		{
			get
			{
				if (string.IsNullOrEmpty(_iconAnalyticsKey))
				{
					_iconAnalyticsKey = CPAnalytics.CreateStoreSpecificKey("iconAnalytics");
				}

				return _iconAnalyticsKey;
			}
		}

		private static string _bannerComeBackTimeKey = string.Empty;
		public static string bannerComeBackTimeKey
		{
			get
			{
				if (string.IsNullOrEmpty(_bannerComeBackTimeKey))
				{
					_bannerComeBackTimeKey = CPAnalytics.CreateStoreSpecificKey("bannerComeBackTime");
				}

				return _bannerComeBackTimeKey;
			}
		}

		/// <summary>
		/// The result is never null. If the key is missing or its value is empty, the dictionary
		/// comes back empty.
		/// </summary>
		public static Dictionary<string,string> ParseRemoteSettingsString(string remoteSettingsKey)
		{
			Dictionary<string,string> result = new Dictionary<string, string>();

			if (!RemoteSettings.HasKey(remoteSettingsKey))
			{
				return result;
			}

			string remoteSettingsString = RemoteSettings.GetString(remoteSettingsKey, string.Empty);

			if (string.IsNullOrEmpty(remoteSettingsString))
			{
				return result;
			}

			// Empty pieces are dropped, so "percents=30,,minTime = 1.5,bounds" gives the three
			// pieces "percents=30", "minTime = 1.5" and "bounds".
			string[] argumentsString = remoteSettingsString.SplitWithoutEmptyEntries(',');

			foreach (string singleArgumentString in argumentsString)
			{
				string[] keyAndValueStrings = singleArgumentString.SplitWithoutEmptyEntries('=');

				// A piece must split into exactly two parts. "bounds" has one and "a=b=c" has
				// three, so both are skipped. "a==b" loses its empty middle entry and is read as
				// a=b. All spaces are then stripped from both parts, so "minTime = 1.5" becomes
				// minTime and 1.5.
				if (keyAndValueStrings.Length != 2)
				{
					continue;
				}

				// A key named twice keeps its last value.
				result[keyAndValueStrings[0].Replace(" ", string.Empty)] = keyAndValueStrings[1].Replace(" ", string.Empty);
			}

			return result;
		}

		/// <summary>
		/// Enum.Parse is case-sensitive in this overload and also accepts numeric strings. Any
		/// exception it throws becomes a false return with parsedValue unchanged.
		/// </summary>
		public static bool TryParseEnum<T>(string inputValue, ref T parsedValue)
		{
			if (string.IsNullOrEmpty(inputValue))
			{
				return false;
			}

			try
			{
				parsedValue = (T)Enum.Parse(typeof(T), inputValue);

				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Accepts "true" or "false" in any letter case, or the integers 1 and 0. Input such as "2"
		/// or "yes" returns false and leaves parsedValue unchanged.
		/// </summary>
		public static bool TryParseBool(string inputValue, ref bool parsedValue)
		{
			if (string.IsNullOrEmpty(inputValue))
			{
				return false;
			}
			else if (inputValue.Equals("true", StringComparison.OrdinalIgnoreCase))
			{
				parsedValue = true;
				return true;
			}
			else if (inputValue.Equals("false", StringComparison.OrdinalIgnoreCase))
			{
				parsedValue = false;
				return true;
			}

			int intValue = -1;
			if (int.TryParse(inputValue, out intValue))
			{
				if (intValue == 1)
				{
					parsedValue = true;
					return true;
				}
				else if (intValue == 0)
				{
					parsedValue = false;
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// An extension method used only inside this class. Its RemoveEmptyEntries option drives
		/// the skipping rules in ParseRemoteSettingsString.
		/// </summary>
		private static string[] SplitWithoutEmptyEntries(this string inputString, char separator)
		{
			return inputString.Split(new[] { separator }, StringSplitOptions.RemoveEmptyEntries);
		}
	}
}
