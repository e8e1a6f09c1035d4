/*
 * Sets up OneSignal push and turns an opened notification into an in-app banner. Start initializes
 * OneSignal after an optional delay, registers the static open handler, and sends the app type tag
 * plus one tag per cross-promo app set to 1 or 0 for installed. An opened notification is logged
 * and broadcast, and the live instance downloads its banner image. On success the shared
 * PushNotificationState is filled for the banner components and a scene loads. Each outcome is
 * tracked under one push event name with a state string.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Services.Analytics;

using RENNOVIA.Services.DynamicLinks;

namespace ZalteRex.Services.Push
{
	/// <summary>
	/// Static data shared between the download coroutine and the banner scene; ClearData resets it
	/// to empty strings and the black texture.
	/// </summary>
	public static class PushNotificationState
	{
		public static string bundleID = string.Empty;
		public static string paidBundleID = string.Empty;

		public static string appleID = string.Empty;
		public static string paidAppleID = string.Empty;
		
		/// <summary>
		/// appID and paidAppID just return the bundle IDs.
		/// </summary>
		public static string appID	{ get { return bundleID; } }
		public static string paidAppID { get { return paidBundleID; } }
		public static string body = string.Empty;
		public static string title = string.Empty;
		public static string subtitle = string.Empty;
		/// <summary>
		/// The black texture serves as the no-banner marker checked after a download.
		/// </summary>
		public static Texture2D banner = Texture2D.blackTexture;

		public static void ClearData()
		{
			bundleID = string.Empty;
			paidBundleID = string.Empty;

			appleID = string.Empty;
			paidAppleID = string.Empty;
			
			body = string.Empty;
			title = string.Empty;
			subtitle = string.Empty;
			banner = Texture2D.blackTexture;
		}
	}

	public class OneSignalPushController : GlobalSingletonBehaviour<OneSignalPushController>
	{
		/// <summary>
		/// PlayerPrefs key that remembers the last appType tag sent, so the tag is resent only when
		/// it changes.
		/// </summary>
		public const string tagAppTypeKey = "rennovia_push_tag_apptype";

		private const string prefixBannerKey = "banner_";

		private static string _eventPushName = null;

		public static string eventPushName
		{
			get
			{
				if (_eventPushName == null)
				{
					// Computed on first read and cached.
					_eventPushName = typeof (OneSignalPushController).FullName;
				}
				return _eventPushName;
			}
		}

		/// <summary>
		/// Set while a banner download runs; notifications arriving meanwhile are rejected.
		/// </summary>
		private bool _bannerInProcess = false;
		private bool __pushInit = false;


		private static string GetAppIdToUA(Dictionary<string, object> data)
		{
			// Same as GetAppId for the bundleID key, passed through ToUnityAnalytics for event
			// parameters.
			return GetAppId("bundleID", data).ToUnityAnalytics();
		}
		/// <summary>
		/// Returns empty when the data is null or lacks the key; otherwise returns the value's
		/// ToString.
		/// </summary>
		private static string GetAppId(string key, Dictionary<string, object> data)
		{
			string appId = string.Empty;
			object value;
			if (data != null && data.TryGetValue(key, out value))
			{
				appId = value.ToString();
			}
			return appId;
		}


		/// <summary>
		/// Static so OneSignal can call it without an instance. The open event is always tracked,
		/// but the broadcast and banner run only while the singleton exists.
		/// </summary>
		public static void HandleNotificationOpened(OSNotificationOpenedResult result)
		{
			OSNotificationPayload payload = result.notification.payload;

			GlobalSingletonBehaviour<AnalyticsService>.instance.TrackEvent(eventPushName, new Dictionary<string, object> {
				{"bundleID", GetAppIdToUA (payload.additionalData)},
				{"state", "push_opened"}
			});
			
			if(_instance != null)
			{
				_instance.OnNotificationOpened(payload.body, payload.additionalData);
				_instance.OnShowBanner(payload);
			}
		}

		protected void OnNotificationOpened(string message, Dictionary<string, object> additionalData)
		{
			Messenger.Broadcast("mg_pnsNotification", message, additionalData);
		}

		/// <summary>
		/// Picks a banner URL from the current-language key, then the none-language key, then
		/// "banner" with the payload's big picture as default. It then downloads the image and
		/// fills PushNotificationState only if an image loaded and a bundleID is present.
		/// </summary>
		private IEnumerator ShowBannerAsync(OSNotificationPayload payload)
		{
			// Gives up if another download is running or in-app UI is showing.
			if (_bannerInProcess) { yield break; }

			if (GlobalSingletonBehaviour<AppState>.instance.isShowInAppUIView) { yield break; }

			string appIdUA = GetAppIdToUA(payload.additionalData);
			if (payload.additionalData == null)
			{
				PushNotificationState.ClearData();

				GlobalSingletonBehaviour<AnalyticsService>.instance.TrackEvent(eventPushName, new Dictionary<string, object> {
						{"bundleID", appIdUA},
						{"state", "data_is_null"}
					});
				yield break;
			}

			string bannerUri = payload.additionalData.SafeGet(prefixBannerKey +
														GlobalSingletonBehaviour<AppState>.instance.currentLang.ToISO639_1(), string.Empty).ToString();
			if (string.IsNullOrEmpty(bannerUri))
			{
				bannerUri = payload.additionalData.SafeGet(prefixBannerKey + MageAppUILang.none.ToISO639_1(), string.Empty).ToString();
			}
			if (string.IsNullOrEmpty(bannerUri))
			{
				bannerUri = payload.additionalData.SafeGet("banner", payload.bigPicture).ToString();
			}
			if (string.IsNullOrEmpty(bannerUri))
			{
				GlobalSingletonBehaviour<AnalyticsService>.instance.TrackEvent(eventPushName, new Dictionary<string, object> {
						{"bundleID", appIdUA},
						{"state", "banner_path_is_null"}
					});
				yield break;
			}
			
			// Set only once a URL exists, and cleared at the end of every path that follows.
			_bannerInProcess = true;
			using (WWW www = new WWW(bannerUri))
			{
				yield return www;
				// Errors, and downloads no larger than the 0x4000-byte threshold, leave the banner
				// texture unchanged.
				if (string.IsNullOrEmpty (www.error) && www.bytesDownloaded > 0x4000) 
				{
					Texture2D img = new Texture2D (4, 4, TextureFormat.RGBA32, false);
					www.LoadImageIntoTexture (img);
					PushNotificationState.banner = (img != null) ? img : Texture2D.blackTexture;
				}
			}
			// Success is judged by the banner no longer being the black placeholder.
			if (PushNotificationState.banner != null && PushNotificationState.banner != Texture2D.blackTexture)
			{
				PushNotificationState.title = payload.title;
				PushNotificationState.subtitle = payload.subtitle;
				PushNotificationState.body = payload.body;
				PushNotificationState.bundleID = GetAppId("bundleID", payload.additionalData);
				PushNotificationState.paidBundleID = GetAppId("bundleID_paid", payload.additionalData);

				// Without a bundleID the banner is discarded and the state cleared.
				if (string.IsNullOrEmpty (PushNotificationState.appID))
				{
					PushNotificationState.ClearData();

					GlobalSingletonBehaviour<AnalyticsService>.instance.TrackEvent(eventPushName, new Dictionary<string, object> {
						{"bundleID", appIdUA},
						{"state", "appID_is_null"}
					});
				}
				else
				{
					// Clears displayed OneSignal notifications before switching to the banner
					// scene.
					OneSignal.ClearOneSignalNotifications();

					GlobalSingletonBehaviour<AnalyticsService>.instance.TrackEvent(eventPushName, new Dictionary<string, object> {
						{"bundleID", PushNotificationState.appID},
						{"state", "banner_loaded"}
					});

					// Checked again because in-app UI may have opened during the download.
					if (!GlobalSingletonBehaviour<AppState>.instance.isShowInAppUIView)
					{
						GlobalSingletonBehaviour<AppState>.instance.LoadScene (true);
					}
				}
			}
			else
			{
				PushNotificationState.ClearData();
				
				GlobalSingletonBehaviour<AnalyticsService>.instance.TrackEvent(eventPushName, new Dictionary<string, object> {
						{"bundleID", appIdUA},
						{"state", "banner_is_null"}
					});
			}
			_bannerInProcess = false;

			yield break;
		}

		/// <summary>
		/// While a download is running, logs push_rejected and returns; otherwise starts the
		/// coroutine, which checks the flag again.
		/// </summary>
		public void OnShowBanner(OSNotificationPayload payload)
		{
			if (_bannerInProcess)
			{
				GlobalSingletonBehaviour<AnalyticsService>.instance.TrackEvent(eventPushName, new Dictionary<string, object> {
						{"bundleID", GetAppIdToUA (payload.additionalData)},
						{"state", "push_rejected"}
					});
				return;
			}
			StartCoroutine(ShowBannerAsync(payload));
		}

		/// <summary>
		/// Called by name from Start seven seconds after push is found disabled or missing an app
		/// ID.
		/// </summary>
		private void Shutdown()
		{
			Release(false);
		}

		/// <summary>
		/// OneSignal is initialized only when push is enabled and a OneSignal app ID is set.
		/// </summary>
		private IEnumerator Start()
		{
			_eventPushName = eventPushName;
			
			AppSettings.PNSSettings pnsSettings = AppSettings.instance.pns;

			if (pnsSettings.enabled && !string.IsNullOrEmpty(pnsSettings.oneSignalAppId))
			{
				// Delays of 0.05 s or less are skipped.
				if (pnsSettings.timeWaitPushInit > 0.05f)
				{
					yield return new WaitForSeconds(pnsSettings.timeWaitPushInit);
				}

				OneSignal.UnityBuilder build = OneSignal.StartInit(pnsSettings.oneSignalAppId, AppSettings.instance.appInfo.googleProjectNumber);
				
				//HandleNotificationOpened
				if (notificationOpenedHandler == null)
				{
					notificationOpenedHandler = new OneSignal.NotificationOpened(HandleNotificationOpened);
				}
				build.HandleNotificationOpened(notificationOpenedHandler).EndInit();
				
				OneSignal.inFocusDisplayType = OneSignal.OSInFocusDisplayOption.Notification;
				OneSignal.permissionObserver += OneSignal_permissionObserver;
				OneSignal.subscriptionObserver += OneSignal_subscriptionObserver;

				// Waits one frame after init before sending tags.
				yield return null;
				__pushInit = true;
				{
					// Resends appType when nothing is stored or the stored value differs from the
					// active app type.
					bool updatingTag = !PlayerPrefs.HasKey(tagAppTypeKey);
					if (!updatingTag)
					{
						updatingTag = (PlayerPrefs.GetString(tagAppTypeKey, string.Empty) != AppSettings.instance.appInfo.activeAppTypeStr);
					}
					if (updatingTag)
					{
						PlayerPrefs.SetString(tagAppTypeKey, AppSettings.instance.appInfo.activeAppTypeStr);
						OneSignal.SendTag("appType", AppSettings.instance.appInfo.activeAppTypeStr);
					}
				}

				yield return null;

				//Cross promo tags
				List<AppIdentifierInfo> identifiers = AppsIdentifiersContoller.instance.GetAppIdentifiers();
				Dictionary<string, string> tags = new Dictionary<string, string>();
				int isInstall = 0;
				if (identifiers != null)
				{
					for (int i = 0; i < identifiers.Count; i++)
					{
						var tagName = identifiers[i].tag;
						if (string.IsNullOrEmpty(tagName)) continue;
						var appId = identifiers[i].appId;
						if (string.IsNullOrEmpty(appId))
						{
							isInstall = 0;
						}
						else
						{
							isInstall = MgCommonUtils.IsAppInstalled(appId) ? 1 : 0;
						}
						if (!tags.ContainsKey(tagName))
						{
							tags.Add(tagName, isInstall.ToString());
						}
					}	
					if (tags.Count > 0)
					{
						OneSignal.SendTags(tags);
					}
				}
			}
			else
			{
				Invoke("Shutdown", 7.0f);
			}
			yield break;
		}

		/// <summary>
		/// Static and created once, so every Start reuses the same delegate.
		/// </summary>
		static OneSignal.NotificationOpened notificationOpenedHandler = null;

		// Gets called when the player's subscription state changes.
		private void OneSignal_subscriptionObserver(OSSubscriptionStateChanges stateChanges) 
		{
		}

		// (Android Only) Gets called when the player's permission state changes.
		private void OneSignal_permissionObserver(OSPermissionStateChanges stateChanges) 
		{
			
		}
	}
}
