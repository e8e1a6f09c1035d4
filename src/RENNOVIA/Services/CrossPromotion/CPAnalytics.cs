using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace RENNOVIA.Services.CrossPromotion {

public static class CPAnalytics {
	#region private fields

	private static string _iconEvent = string.Empty;
	private static string _defaultAppLinkEvent = string.Empty;
	private static string _bannerDefaultEvent = string.Empty;
	private static string _bannerCustomEvent = string.Empty;
	private static string _bannerInappEvent = string.Empty;
	private static string _loadingConfigEvent = string.Empty;
	private static string _loadingBundlesEvent = string.Empty;

	private const string _serviceTopic = "cp";

	#endregion


	#region public properties

	/// <summary>
	/// Cached event key for icon event with in-graph "store" parameter and without "test" tag
	/// </summary>
	public static string iconEvent {
		get {
			// Each key is built lazily on first access and cached; an empty result would be
			// rebuilt on every access.
			if (string.IsNullOrEmpty(_iconEvent)) {
				_iconEvent = CreateStoreSpecificKey("icon");
			}
			return _iconEvent;
		}
	}


	/// <summary>
	/// Cached event key for app link event with in-graph "store" parameter and without "test" tag
	/// </summary>
	public static string defaultAppLinkEvent {
		get {
			if (string.IsNullOrEmpty(_defaultAppLinkEvent)) {
				_defaultAppLinkEvent = CreateStoreSpecificKey("appLinkButton");
			}
			return _defaultAppLinkEvent;
		}
	}


	/// <summary>
	/// Cached event key default banner usage event with in-graph "store" parameter and without "test" tag
	/// </summary>
	public static string bannerDefaultEvent {
		get {
			if (string.IsNullOrEmpty(_bannerDefaultEvent)) {
				_bannerDefaultEvent = CreateStoreSpecificKey("bannerDefault");
			}
			return _bannerDefaultEvent;
		}
	}


	/// <summary>
	/// Cached event key custom banner usage event with in-graph "store" parameter and without "test" tag
	/// </summary>
	public static string bannerCustomEvent {
		get {
			if (string.IsNullOrEmpty(_bannerCustomEvent)) {
				_bannerCustomEvent = CreateStoreSpecificKey("bannerCustom");
			}
			return _bannerCustomEvent;
		}
	}


	/// <summary>
	/// Cached event key in-app banner usage event with in-graph "store" parameter and without "test" tag
	/// </summary>
	public static string bannerInappEvent {
		get {
			if (string.IsNullOrEmpty(_bannerInappEvent)) {
				_bannerInappEvent = CreateStoreSpecificKey("bannerInapp");
			}
			return _bannerInappEvent;
		}
	}


	/// <summary>
	/// Cached event key for config loading with in-graph "store" & "duration" parameters and without "test" tag
	/// </summary>
	public static string loadingConfigEvent {
		get {
			if (string.IsNullOrEmpty(_loadingConfigEvent)) {
				_loadingConfigEvent = CreateStoreSpecificKey("loadingConfig");
			}
			return _loadingConfigEvent;
		}
	}


	/// <summary>
	/// Cached event key for bundles loading with in-graph "store" & "duration" parameters and without "test" tag
	/// </summary>
	public static string loadingBundlesEvent {
		get {
			if (string.IsNullOrEmpty(_loadingBundlesEvent)) {
				_loadingBundlesEvent = CreateStoreSpecificKey("loadingBundles");
			}
			return _loadingBundlesEvent;
		}
	}

	#endregion


	#region public methods

	/// <summary>
	/// Keys carry the "cp" topic and a store marker; the Test variant also marks the key as test.
	/// </summary>
	public static string CreateStoreSpecificKey(string key) {
		return AnalyticsKey.Create(new RennoviaAnalyticsKey(_serviceTopic, key).SetStore());
	}
	public static string CreateTestStoreSpecificKey(string key) {
		return AnalyticsKey.Create(new RennoviaAnalyticsKey(_serviceTopic, key).SetStore().MarkAsTest());
	}

	public static void SendEvent(string eventName, Dictionary<string, object> eventData) {
		TryToSendEvent(eventName, eventData);
	}

	public static void SendEventAndLog(string eventName, Dictionary<string, object> eventData, Color color) {
		var message = "CP analytics";
		// The event is logged only if it was actually passed on to the analytics service.
		if (TryToSendEvent(eventName, eventData)) {
			var builder = new StringBuilder();
			builder.Append("custom event = '").Append(eventName).Append("', ").Append(eventData.Count).Append(" parameter(s): ");
			foreach (KeyValuePair<string, object> param in eventData) {
				builder.AppendLine().Append("     * parameter = '").Append(param.Key).Append("', value = '").Append(param.Value).Append("'");
			}
			CrossLogger.LogMsg(CrossLogger.MessageType.Info, color, message, builder);
		}
		else {
			if (string.IsNullOrEmpty(eventName)) {
				CrossLogger.LogMsg(CrossLogger.MessageType.Error, color, message, "can't send anything, because event name is empty.");
			}
			else {
				CrossLogger.LogMsg(CrossLogger.MessageType.Error, color, message, "can't send anything, because there are no parameters to work with. Event name: ", eventName);
			}
		}
	}

	#endregion


	private static bool TryToSendEvent(string eventName, Dictionary<string, object> eventData) {
		// An empty name, null data or no parameters drops the event without calling the service.
		if (string.IsNullOrEmpty(eventName) || eventData == null || eventData.Count == 0) {
			return false;
		}
		GlobalSingletonBehaviour<AnalyticsService>.instance.TrackEvent(eventName, eventData);
		return true;
	}
}

}
