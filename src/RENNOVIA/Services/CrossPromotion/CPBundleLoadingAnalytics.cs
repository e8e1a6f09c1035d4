/*
 * Keeps two counters in local prefs, one for bundles queued for loading and one for bundles loaded
 * successfully, and turns them into one success-rate event. IncreaseBundlesToLoadCounter and
 * SendSuccessfulLoadAnalytics each add one to a counter and save the prefs file at once, so the
 * counts persist to disk as they change. SendAnalyticsFromPreviousSession reads both counters,
 * buckets their ratio, zeroes them, saves, and then sends. The per-bundle success, failure and
 * stage events all pass through SendStageAnalytics, which adds the shared fields. Every event
 * leaves through SendAnalytics under a single event name, with logging decided by app settings.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RENNOVIA.Services.CrossPromotion
{
	public static class CPBundleLoadingAnalytics
	{
		private static AppSettings.PromoSettings.LogOptions _logSettings
		{
			get
			{
				return AppSettings.instance.promo.loadingBundlesLog.analytics;
			}
		}

		/// <summary>
		/// The key is built on first read and cached in the backing field. The empty-string start
		/// value of the field means the key has not been built yet.
		/// </summary>
		private static string _bundlesToLoadCounterKey
		{
			get
			{
				if (string.IsNullOrEmpty(__bundlesToLoadCounterKey))
				{
					__bundlesToLoadCounterKey = CPMgLocalPrefs.CreateKey("bundlesToLoadCounter");
				}

				return __bundlesToLoadCounterKey;
			}
		}

		private static string _downloadedBundlesCounterKey
		{
			get
			{
				if (string.IsNullOrEmpty(__downloadedBundlesCounterKey))
				{
					__downloadedBundlesCounterKey = CPMgLocalPrefs.CreateKey("loadedBundlesCounter");
				}

				return __downloadedBundlesCounterKey;
			}
		}

		private static string __bundlesToLoadCounterKey = string.Empty;
		private static string __downloadedBundlesCounterKey = string.Empty;

		public static void SendAnalyticsFromPreviousSession()
		{
			// Presence is read separately from the values so that keys which never existed are
			// neither created nor reset below.
			bool bundleCounterHasKey = CPMgLocalPrefs.HasKey(_bundlesToLoadCounterKey);
			bool loadedBundleCounterHasKey = CPMgLocalPrefs.HasKey(_downloadedBundlesCounterKey);

			if (!bundleCounterHasKey && !loadedBundleCounterHasKey)
			{
				return;
			}

			int bundlesToLoad = CPMgLocalPrefs.GetInt(_bundlesToLoadCounterKey, 0);
			int loadedBundles = CPMgLocalPrefs.GetInt(_downloadedBundlesCounterKey, 0);

			// Both zero means nothing was recorded since the last reset, so no event is sent and
			// the prefs file is not rewritten.
			if (bundlesToLoad == 0 && loadedBundles == 0)
			{
				return;
			}

			string loadSuccessRate = "unknown";

			// If loads were recorded but no queued count exists, for example loaded 3 and to-load
			// 0, the rate stays "unknown".
			if (bundlesToLoad > 0 && loadedBundles >= 0)
			{
				if (loadedBundles == 0)
				{
					loadSuccessRate = "0%";
				}
				else if (loadedBundles == bundlesToLoad)
				{
					loadSuccessRate = "100%";
				}
				else
				{
					// Example: 3 loaded of 7 gives 42.86, floored to 42, then 40 after the integer
					// /10*10, so the label is "[40, 50)%". 1 of 20 gives 5, then 0, so the label
					// is "(0, 10)%"; it is open because exactly 0% has its own label. 12 of 10
					// gives 120, which is clamped to 90 and reported as "[90, 100)%".
					float floatRate = ((float)loadedBundles / bundlesToLoad * 100f);
					int rangeBottom = Mathf.Clamp(Mathf.FloorToInt(floatRate) / 10 * 10, 0, 90);
					int rangeTop = rangeBottom + 10;
					char startBracket = rangeBottom != 0 ? '[' : '(';
					loadSuccessRate = string.Format("{0}{1}, {2})%", startBracket, rangeBottom, rangeTop);
				}
			}

			if (bundleCounterHasKey)
			{
				CPMgLocalPrefs.SetInt(_bundlesToLoadCounterKey, 0);
			}

			if (loadedBundleCounterHasKey)
			{
				CPMgLocalPrefs.SetInt(_downloadedBundlesCounterKey, 0);
			}

			// The zeroed counters are written to disk before the event is sent.
			CPMgLocalPrefs.TriggerSaveToFile();

			SendAnalytics(new Dictionary<string, object>
			{
				{ "successRate", loadSuccessRate }
			});
		}

		public static void IncreaseBundlesToLoadCounter()
		{
			int counterValue = CPMgLocalPrefs.GetInt(_bundlesToLoadCounterKey, 0) + 1;
			CPMgLocalPrefs.SetInt(_bundlesToLoadCounterKey, counterValue);
			CPMgLocalPrefs.TriggerSaveToFile();
		}

		private static void IncreaseLoadedBundlesCounter()
		{
			int counterValue = CPMgLocalPrefs.GetInt(_downloadedBundlesCounterKey, 0) + 1;
			CPMgLocalPrefs.SetInt(_downloadedBundlesCounterKey, counterValue);
			CPMgLocalPrefs.TriggerSaveToFile();
		}

		/// <summary>
		/// The loaded counter grows before the stage event is built, so it matches the number of
		/// "success" events sent.
		/// </summary>
		public static void SendSuccessfulLoadAnalytics(string fullBundleName, int attempt, string server, string downloadSpeed)
		{
			IncreaseLoadedBundlesCounter();

			Dictionary<string,object> otherParams = new Dictionary<string,object>();
			otherParams.Add("downloadSpeed", downloadSpeed);

			SendStageAnalytics(StringUtils.GetAnalyticsBundleName(fullBundleName), "success", attempt, server, otherParams);
		}

		/// <summary>
		/// Processing failures always carry the reason "unusable", and the full bundle name is
		/// converted to its analytics name first.
		/// </summary>
		public static void SendFailedProcessingAnalytics(string fullBundleName, int attempt, string server)
		{
			SendFailedLoadAnalytics(StringUtils.GetAnalyticsBundleName(fullBundleName), attempt, server, "unusable");
		}

		/// <summary>
		/// Unlike the two methods above, this takes a name that is already in analytics form.
		/// </summary>
		public static void SendFailedLoadAnalytics(string analyticsBundleName, int attempt, string server, string failureReason)
		{
			Dictionary<string,object> otherParams = new Dictionary<string,object>();
			otherParams.Add("failureReason", failureReason);

			SendStageAnalytics(analyticsBundleName, "failure", attempt, server, otherParams);
		}

		/// <summary>
		/// A dictionary passed in is filled in place. Dictionary.Add throws if the caller already
		/// set "bundle", "stage", "attempt" or "server".
		/// </summary>
		public static void SendStageAnalytics(string analyticsBundleName, string stage, int attempt, string server, Dictionary<string, object> otherParams = null)
		{
			if (otherParams == null)
			{
				otherParams = new Dictionary<string, object>();
			}

			otherParams.Add("bundle", analyticsBundleName);
			otherParams.Add("stage", stage);
			otherParams.Add("attempt", attempt);
			otherParams.Add("server", server);

			SendAnalytics(otherParams);
		}

		/// <summary>
		/// The log settings are read from AppSettings on every send, so a change to them applies to
		/// the next event.
		/// </summary>
		private static void SendAnalytics(Dictionary<string, object> eventData)
		{
			string loadingBundlesEvent = CPAnalytics.loadingBundlesEvent;

			if (_logSettings.enabled)
			{
				CPAnalytics.SendEventAndLog(loadingBundlesEvent, eventData, _logSettings.messageColor);
			}
			else
			{
				CPAnalytics.SendEvent(loadingBundlesEvent, eventData);
			}
		}
	}
}
