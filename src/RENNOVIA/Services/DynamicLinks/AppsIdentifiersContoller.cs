/*
 * Singleton that holds the cross-promotion app table and a cache of which tagged apps are
 * installed, and opens those apps or their store pages. On awake it loads the saved table, builds
 * the cache, reports any pending come-back and subscribes to Remote Settings updates. When the
 * remote config version differs from the loaded one, it downloads a new table, checks it, saves it
 * and rebuilds the cache. Opening an app or store saves the event, app, tag and time in local
 * prefs, so a later resume or restart inside the remote come-back window sends a comeBack event.
 */
using System.Collections.Generic;
using UnityEngine;
using RESTClient;
using RENNOVIA.FileStorage;
using RENNOVIA.Services.CrossPromotion;
using Services.Analytics;

namespace RENNOVIA.Services.DynamicLinks
{
	public class AppsIdentifiersContoller : GlobalSingletonBehaviour<AppsIdentifiersContoller>
	{
		/// <summary>
		/// Marks the paid variant of a tag; lookups try the tag with this suffix first.
		/// </summary>
		private const string _paidAppSufix = "-paid";

		private AppsIdentifiersState _state = null;
		/// <summary>
		/// Install cache keyed by tag. UpdateAppLinks fills it from the state's identifiers, and
		/// IsInstalled and RefreshAppLinks update it.
		/// </summary>
		private Dictionary<string, bool> _appLinksInDevice = new Dictionary<string, bool>();
		/// <summary>
		/// After UpdateAppLinks this is the same dictionary instance as _state.tagIdentifiers, not
		/// a copy.
		/// </summary>
		private Dictionary<string, AppIdentifierInfo> _tagAppsInfo = new Dictionary<string, AppIdentifierInfo>();
		/// <summary>
		/// Kept so DoDestroy can remove the same delegate it added.
		/// </summary>
		private RemoteSettings.UpdatedEventHandler _remoteUpdateHandler = null;

		/// <summary>
		/// These stay empty until DoAwake builds them with CPMgLocalPrefs.CreateKey.
		/// </summary>
		private string _openLinkEventPrefsKey = string.Empty;
		private string _openLinkAppPrefsKey = string.Empty;
		private string _openLinkTagPrefsKey = string.Empty;
		private string _openLinkTimePrefsKey = string.Empty;


		//===log
		
		public static void Log(params object[] text)
		{
			LogMessage(CrossLogger.MessageType.Info, text);
		}

		public static void LogError(params object[] text)
		{
			LogMessage(CrossLogger.MessageType.Error, text);
		}

		private static void LogWarning(params object[] text)
		{
			LogMessage(CrossLogger.MessageType.Warning, text);
		}

		private static void LogMessage(CrossLogger.MessageType msgType, params object[] text)
		{
			if (!AppSettings.instance.promo.appIdentifiersStateLog.enabled)
			{
				return;
			}
			CrossLogger.LogMsg(msgType, AppSettings.instance.promo.appIdentifiersStateLog.messageColor, typeof(AppsIdentifiersState).Name, text);
		}
		
		
		//===public methods
		
		public bool HasCurrentPlatformEntry(string tag)
		{
			// Returns false for unknown tags instead of throwing.
			return (_tagAppsInfo.ContainsKey(tag) && _tagAppsInfo[tag].hasCurrentPlatformEntry);
		}
		
		/// <summary>
		/// Checks the paid variant first, then the plain tag. With forceCheck it asks the device
		/// again and writes the result to the cache; otherwise it reads only the cache. Tags that
		/// are not already in the cache report false either way. Example: "foo" checks "foo-paid"
		/// and then "foo", while "foo-paid" checks only itself.
		/// </summary>
		public bool IsInstalled(string tag, bool forceCheck = true)
		{
			if (_state == null) return false;
			
			var key = !tag.EndsWith(_paidAppSufix) ? tag + _paidAppSufix : tag;

			bool state = false;
			if (forceCheck)
			{
				if (_appLinksInDevice.ContainsKey(key))
				{
					state = CheckAppLinkInDevice(key);
					_appLinksInDevice[key] = state;
					// A hit on the paid variant wins; a miss falls through to the plain tag.
					if (state) return state;
				}
				if (key != tag && _appLinksInDevice.ContainsKey(tag))
				{
					state = CheckAppLinkInDevice(tag);
					_appLinksInDevice[tag] = state;
					return state;
				}
				return false;
			}

			if (_appLinksInDevice.TryGetValue(key, out state))
			{
				if (state) return true;
			}
			if (key != tag && _appLinksInDevice.TryGetValue(tag, out state))
			{
				return state;
			}

			return false;
		}
		
		/// <summary>
		/// Launches the installed paid variant, else the installed plain app, else the plain app's
		/// store page. It returns false when no state is loaded or the plain tag is unknown. Once
		/// the state check passes, a request event is sent first, followed by open, openStore or
		/// requestFailed.
		/// </summary>
		public bool OpenApp(string tag, string analyticsEventName, MageAppReferalsSource referalsSource)
		{
			if (_state == null) return false;
			
			var key = !tag.EndsWith(_paidAppSufix) ? tag + _paidAppSufix : tag;

			AppIdentifierInfo appInfo;
			string launcherUri = null;

			SendAnalytics(analyticsEventName, "request", tag, tag);

			if (_tagAppsInfo.TryGetValue(key, out appInfo) && MgCommonUtils.IsAppInstalled(appInfo.appId))
			{
				launcherUri = MgCommonUtils.GetAppLocalUri(appInfo.appId);
				SendAnalytics(analyticsEventName, "open", key, tag);
				SysUtilsProxy.OpenApp(launcherUri, false);
				return true;
			}
			
			if (_tagAppsInfo.TryGetValue(tag, out appInfo))
			{
				if (MgCommonUtils.IsAppInstalled(appInfo.appId))
				{
					launcherUri = MgCommonUtils.GetAppLocalUri(appInfo.appId);
					SendAnalytics(analyticsEventName, "open", tag, tag);
					SysUtilsProxy.OpenApp(launcherUri, false);
					return true;
				}
				MgCommonUtils.GetAppInStore(appInfo.appId, referalsSource);
				SendAnalytics(analyticsEventName, "openStore", tag, tag);
				// After sending the user to the store, the cached entry for the tag is set to not
				// installed.
				if (_appLinksInDevice.ContainsKey(tag))
				{
					_appLinksInDevice[tag] = false;
				}
				return true;
			}

			SendAnalytics(analyticsEventName, "requestFailed", tag, tag);
			return false;
		}
		
		public AppIdentifierInfo GetAppIdentifierInfoByTag(string app_tag)
		{
			// Unknown tags yield the SafeGet default given here, null.
			return _state.tagIdentifiers.SafeGet(app_tag, null);
		}
		
		public AppIdentifierInfo GetAppIdentifierInfoByID(string app_ID)
		{
			// Returns the first identifier whose appId compares equal, or null when none does.
			return _state.identifiers.Find(x => string.Compare(x.appId, app_ID) == 0);
		}
		
		public List<AppIdentifierInfo> GetAppIdentifiers()
		{
			// Returns the state's live list, so changes made by callers change the state.
			return _state.identifiers;
		}
		
		/// <summary>
		/// The returned dictionary is the live cache, not a snapshot.
		/// </summary>
		public Dictionary<string, bool> GetAllAppsInstallationState(bool forceCheck)
		{
			if (forceCheck)
			{
				RefreshAppLinks();
			}
			return _appLinksInDevice;
		}


		/// <summary>
		/// Sends the event with action, app and tag. It logs with the in-app banner colour for the
		/// banner event when that log is enabled, else with the promo colour when that log is
		/// enabled, else sends without logging. Actions containing "open" (open and openStore) also
		/// save a pending come-back record; comeBack does not match, so reporting a return never
		/// re-saves it.
		/// </summary>
		public void SendAnalytics(string eventName, string action, string appKey, string tagKey)
		{
			var analyticsParams = new Dictionary<string, object>
			{
				{"action", action},
				{"app", appKey},
				{"tag", tagKey}
			};

			//send event

			if (eventName == CPAnalytics.bannerInappEvent && AppSettings.instance.promo.inappBannerUsageLog.analytics.enabled)
			{
				CPAnalytics.SendEventAndLog(eventName, analyticsParams, AppSettings.instance.promo.inappBannerUsageLog.analytics.messageColor);
			}
			else if (AppSettings.instance.promo.promoUsageLog.analytics.enabled)
			{
				CPAnalytics.SendEventAndLog(eventName, analyticsParams, AppSettings.instance.promo.promoUsageLog.analytics.messageColor);
			}
			else
			{
				CPAnalytics.SendEvent(eventName, analyticsParams);
			}


			//save data to send comback event later

			if (!action.Contains("open")) return;

			// Overwrites any earlier pending record, so only the latest open is tracked.
			CPMgLocalPrefs.SetString(_openLinkEventPrefsKey, eventName, false);
			CPMgLocalPrefs.SetString(_openLinkAppPrefsKey, appKey, false);
			CPMgLocalPrefs.SetString(_openLinkTagPrefsKey, tagKey, false);
			CPMgLocalPrefs.SetCurrentTimeOffset(_openLinkTimePrefsKey, false);
			// Written to file so the record survives a restart and DoAwake can report it.
			CPMgLocalPrefs.TriggerSaveToFile();
		}
		
		
		//===private methods
		
		private void HandleRemoteUpdate()
		{
			// Runs on every Remote Settings update. Only a positive config version that differs
			// from the loaded one triggers a download.
			string remoteCodeVer_key = AnalyticsKey.Create(new RennoviaAnalyticsKey("ai", "configVersion"));
			if (!RemoteSettings.HasKey(remoteCodeVer_key))
			{
				LogWarning("Remote Settings update failed; can not find key ", remoteCodeVer_key, ". No further actions required.");
				return;
			}
			int codeVer = RemoteSettings.GetInt(remoteCodeVer_key);
			if (codeVer <= 0)
			{
				LogWarning("Remote Settings update failed; can not process value. Key = ", remoteCodeVer_key, ". No further actions required.");
				return;
			}
			if (codeVer == _state.codeVersion)
			{
				Log("received Remote Settings update. Key = ", remoteCodeVer_key, ", value = ", codeVer, ". Value is the same as the one saved previously, no further actions required.");
				return;
			}

			Log("received Remote Settings update. Key = ", remoteCodeVer_key, ", value = ", codeVer, ". Saved instance is of v ", _state.codeVersion, ", so we'll proceed with config file update.");
			Log("requesting config from ", CrossStorageUtils.GetCurrentStorageType(), " server at ", AppsIdentifiersState.remoteUri);
			
			// The announced version is captured so the response can be checked against it.
			FileLoader.GetTextBlob(FileLoader.LoadSet.CROSS_PROMO, (response) => {
				ProcessRequestResponce(response, codeVer);
			}, AppsIdentifiersState.remoteUri);
		}

		/// <summary>
		/// Accepts the download only if it has no error, parses, carries exactly the announced
		/// version and saves to disk. Only then does it replace _state, rebuild the tag map and
		/// reset the install cache; any failure keeps the previous state.
		/// </summary>
		private void ProcessRequestResponce(RestResponse response, int newCodeVersion)
		{
			if (response.IsError)
			{
				LogError("received server responce with error. ", response.ErrorMessage, ". Url: ", response.Url);
				return;
			}
			
			AppsIdentifiersState data = AppsIdentifiersState.CreateFromString(response.Content);
			if (data == null)
			{
				LogError("received server responce. Can not process file content. Url: ", response.Url);
				return;
			}

			if (data.codeVersion != newCodeVersion)
			{
				LogWarning("received server responce. Version on server (", data.codeVersion, ") is different from the requested one (", newCodeVersion, "). Url: ", response.Url);
				return;
			}
			
			if (!data.SaveToFile())
			{
				LogError("failed to save new data to the device. Url: ", response.Url);
				return;
			}
			
			_state = data;
			_state.RefreshTags();
			UpdateAppLinks();

			Log("successfully updated from server (new version is ", newCodeVersion, ")");
		}
		
		/// <summary>
		/// Returns false for empty or unknown tags; otherwise asks the device whether the tag's app
		/// ID is installed.
		/// </summary>
		private bool CheckAppLinkInDevice(string tag)
		{
			if (string.IsNullOrEmpty(tag)) return false;
			AppIdentifierInfo appInfo;
			return (_tagAppsInfo.TryGetValue(tag, out appInfo) && MgCommonUtils.IsAppInstalled(appInfo.appId));
		}
		
		/// <summary>
		/// Rebuilds the install cache from the state's identifiers, keeping the first entry for
		/// each tag. When the app settings hold no tag for this app, it also assigns the tag of the
		/// first identifier whose appId matches this app's ID.
		/// </summary>
		private void UpdateAppLinks()
		{
			// Cleared before the null check, so a missing state leaves an empty cache.
			_appLinksInDevice.Clear();
			if (_state == null) return;

			AppSettings.AppInformation curAppInfo = AppSettings.instance.appInfo;
			
			_tagAppsInfo = _state.tagIdentifiers;

			List<AppIdentifierInfo> appsInfo = _state.identifiers;
			
			bool hasNoAppTag = string.IsNullOrEmpty(curAppInfo.appTag);
			string apptag = null;
			string foundAppTag = null;
			if (appsInfo != null)
			{
				for (int i = 0; i < appsInfo.Count; i++)
				{
					apptag = appsInfo[i].tag;
					// Dictionary.Add throws on a duplicate key, hence the check.
					if (!_appLinksInDevice.ContainsKey(apptag))
					{
						_appLinksInDevice.Add(apptag, CheckAppLinkInDevice(apptag));
					}
					if (hasNoAppTag && foundAppTag == null && appsInfo[i].appId == curAppInfo.appId)
					{
						foundAppTag = appsInfo[i].tag;
						curAppInfo.UpdateAppTag(foundAppTag);
					}
				}
			}
		}

		/// <summary>
		/// Rechecks every cached tag against the device. The keys are copied into a list first so
		/// values are not reassigned while the key collection is being enumerated.
		/// </summary>
		private void RefreshAppLinks()
		{
			if (_appLinksInDevice == null) return;
			List<string> tags = new List<string>(_appLinksInDevice.Keys);
			foreach (string tag in tags)
			{
				_appLinksInDevice[tag] = CheckAppLinkInDevice(tag);
			}
		}

		/// <summary>
		/// If an open record is pending, sends comeBack when fewer seconds than the remote
		/// bannerComeBackTimeKey value (default 600) have passed since the open. The record is then
		/// deleted either way, so it is reported at most once. Example: an open 300 s ago sends
		/// comeBack; 900 s ago sends nothing but still clears the record.
		/// </summary>
		private void SendComeBackAnalytics()
		{
			if (CPMgLocalPrefs.HasKey(_openLinkEventPrefsKey, false))
			{
				string eventName = CPMgLocalPrefs.GetString(_openLinkEventPrefsKey, string.Empty, false);
				string appKey = CPMgLocalPrefs.GetString(_openLinkAppPrefsKey, string.Empty, false);
				string tagKey = CPMgLocalPrefs.GetString(_openLinkTagPrefsKey, string.Empty, false);
				// A missing time defaults to now, which gives about zero elapsed seconds.
				System.DateTimeOffset lastTime = CPMgLocalPrefs.GetTimeOffset(_openLinkTimePrefsKey, System.DateTimeOffset.Now, false);
				double spentTime = (System.DateTimeOffset.UtcNow.Subtract(lastTime)).TotalSeconds;
				
				if (spentTime < RemoteSettings.GetInt(CPRemoteSettings.bannerComeBackTimeKey, 600))
				{
					SendAnalytics(eventName, "comeBack", appKey, tagKey);
				}

				CPMgLocalPrefs.DeleteKey(_openLinkEventPrefsKey, false);
				CPMgLocalPrefs.DeleteKey(_openLinkAppPrefsKey, false);
				CPMgLocalPrefs.DeleteKey(_openLinkTagPrefsKey, false);
				CPMgLocalPrefs.DeleteKey(_openLinkTimePrefsKey, false);
				CPMgLocalPrefs.TriggerSaveToFile();
			}
		}

		
		//===singleton methods
		
		protected override void DoAwake()
		{
			// The state and cache are loaded first, and the prefs keys must exist before
			// SendComeBackAnalytics reads them.
			_state = AppsIdentifiersState.CreateInstanceFromSavedData();
			UpdateAppLinks();

			//Analytics control
			string keyPrefix = "openLink";
			_openLinkEventPrefsKey = CPMgLocalPrefs.CreateKey(keyPrefix + "Event");
			_openLinkAppPrefsKey = CPMgLocalPrefs.CreateKey(keyPrefix + "App");
			_openLinkTagPrefsKey = CPMgLocalPrefs.CreateKey(keyPrefix + "Tag");
			_openLinkTimePrefsKey = CPMgLocalPrefs.CreateKey(keyPrefix + "Time");
			SendComeBackAnalytics();

			//Listen Remote Settings update
			_remoteUpdateHandler = new RemoteSettings.UpdatedEventHandler(HandleRemoteUpdate);
			// Removed again in DoDestroy.
			RemoteSettings.Updated += _remoteUpdateHandler;
		}

		/// <summary>
		/// Resuming (pause is false) reports a pending come-back, which covers returning from a
		/// launched app without a restart.
		/// </summary>
		private void OnApplicationPause(bool pause)
		{
			if (!pause)
			{
				SendComeBackAnalytics();
			}
		}
		
		protected override void DoDestroy()
		{
			if (_remoteUpdateHandler != null)
			{
				RemoteSettings.Updated -= _remoteUpdateHandler;
			}
		}
	}
}
