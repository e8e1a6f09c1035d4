/*
 * Loads cross-promotion prefabs from asset bundles and hands them to requesters through success
 * and failure handlers. GetPrefabAsync is the entry point. The first request for a bundle name
 * registers it, queues the handlers and starts a CrossBundleLoader on a new GameObject; later
 * requests are answered from the bundle's current state. The loader's FirstLoadFailed and
 * LoadCompleted events move a bundle to RepeatedDownload or Unavailable, or into
 * GetPrefabFromBundleAsync. That coroutine loads the asset named by the app tag, instantiates it
 * under this manager and marks the bundle Available. _bundles and _prefabsRequestCallbacks are
 * both keyed by bundle name, and queued handlers are answered through PrefabRequestCallbacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;

namespace RENNOVIA.Services.CrossPromotion
{
	public class CrossBundleManager : MonoBehaviour
	{
		/// <summary>
		/// A new BundleData starts in InitialDownload because that is the enum's first member,
		/// value 0.
		/// </summary>
		private enum BundleState
		{
			InitialDownload,
			RepeatedDownload,
			Processing,
			Unavailable,
			Available,
		}

		/// <summary>
		/// Pending handlers for one bundle; each list is cleared after it fires, and a success
		/// clears both, so every handler is called at most once.
		/// </summary>
		private class PrefabRequestCallbacks
		{
			private string _bundleName;

			private List<Action<PromoPrefabLoadEventArgs>> _success = new List<Action<PromoPrefabLoadEventArgs>>();
			private List<Action<PromoPrefabLoadEventArgs>> _failure = new List<Action<PromoPrefabLoadEventArgs>>();

			public PrefabRequestCallbacks(string bundleName)
			{
				_bundleName = bundleName;
			}

			public void AddCallbacks(Action<PromoPrefabLoadEventArgs> successCallback, Action<PromoPrefabLoadEventArgs> failureCallback)
			{
				if (successCallback != null)
				{
					_success.Add(successCallback);
				}
				if (failureCallback != null)
				{
					_failure.Add(failureCallback);
				}
			}

			public void RemoveCallbacks(Action<PromoPrefabLoadEventArgs> successCallback, Action<PromoPrefabLoadEventArgs> failureCallback)
			{
				// List.Remove deletes only the first match, so a handler added twice must be
				// removed twice.
				if (successCallback != null &&  _success.Contains(successCallback))
				{
					_success.Remove(successCallback);
				}
				if (failureCallback != null && _failure.Contains(failureCallback))
				{
					_failure.Remove(failureCallback);
				}
			}

			/// <summary>
			/// Each handler gets its own event args, marked final, with the same prefab instance.
			/// </summary>
			public void PerformSuccessCallbacks(GameObject prefabObj)
			{
				foreach (Action<PromoPrefabLoadEventArgs> callback in _success)
				{
					if (callback != null)
					{
						callback(new PromoPrefabLoadEventArgs(_bundleName, true, prefabObj));
					}
				}
				_success.Clear();
				// The requests are answered, so their failure handlers are dropped too.
				_failure.Clear();
			}

			/// <summary>
			/// The args' flag is the inverse of willbeReloaded. A first failure, which will be
			/// retried, sends false; a failure with no retry sends true. Only the failure list is
			/// cleared here, so queued success handlers can still fire if a retry succeeds.
			/// </summary>
			public void PerformFailureCallbacks(bool willbeReloaded)
			{
				foreach (Action<PromoPrefabLoadEventArgs> callback in _failure)
				{
					if (callback != null)
					{
						callback(new PromoPrefabLoadEventArgs(_bundleName, !willbeReloaded, null));
					}
				}
				_failure.Clear();
			}
		}

		private class BundleData
		{
			public BundleState state;
			public AssetBundle bundle;
			/// <summary>
			/// Names where the bundle came from; OnLoadCompleted sets "cache" when the loader
			/// reports no storage. Analytics and debug markers both read this value.
			/// </summary>
			public string storage = string.Empty;
		}

		private Dictionary<string, BundleData> _bundles = new Dictionary<string, BundleData>();
		private Dictionary<string, PrefabRequestCallbacks> _prefabsRequestCallbacks = new Dictionary<string, PrefabRequestCallbacks>(); 

		public const string markerObjName = "(tech)serverMarker";

		private const string _cacheStorageName = "cache";
		
		/// <summary>
		/// Built once per manager from the show-bundle-storage remote string, mapping storage names
		/// to colors. Entries whose value ColorUtility cannot parse, such as a bad hex code, are
		/// left out.
		/// </summary>
		private Dictionary<string, Color> __bundleStorageMarkersColors;
		private Dictionary<string, Color> _bundleStorageMarkersColors
		{
			get
			{
				if (__bundleStorageMarkersColors == null)
				{
					__bundleStorageMarkersColors = new Dictionary<string, Color>();

					// should not be used in release build
					Dictionary<string, string> bundleStorageData = CPRemoteSettings.ParseRemoteSettingsString(CPRemoteSettings.showBundleStorageKey);

					foreach (KeyValuePair<string, string> dataEntry in bundleStorageData)
					{
						// remote config is broken if duplicate keys with different values are used
						if (__bundleStorageMarkersColors.ContainsKey(dataEntry.Key))
						{
							continue;
						}

						Color parsedColor;
						if (ColorUtility.TryParseHtmlString(dataEntry.Value, out parsedColor))
						{
							__bundleStorageMarkersColors.Add(dataEntry.Key, parsedColor);
						}
					}
				}

				return __bundleStorageMarkersColors;
			}
		}

		/// <summary>
		/// In the RepeatedDownload and Unavailable states the failure handler runs synchronously,
		/// inside this call.
		/// </summary>
		public void GetPrefabAsync(string bundleName, Action<PromoPrefabLoadEventArgs> successHandler, Action<PromoPrefabLoadEventArgs> failureHandler)
		{
			// no bundle was requested so far
			if (!_bundles.ContainsKey(bundleName))
			{
				// Handlers are queued before the loader starts, so events the loader raises can
				// already reach them.
				AddCallbacks(bundleName, successHandler, failureHandler);

				_bundles.Add(bundleName, new BundleData());

				// initialize bundle loading
				GameObject bundleLoaderObj = new GameObject(StringUtils.GetBundleLoaderGObjName(bundleName));

				CrossBundleLoader bundleLoader = bundleLoaderObj.AddComponent<CrossBundleLoader>();
				bundleLoader.LoadCompleted += OnLoadCompleted;
				bundleLoader.FirstLoadFailed += OnFirstLoadFailed;
				bundleLoader.LoadAsync(bundleName);

				return;
			}

			switch(_bundles[bundleName].state)
			{
				// While a download or processing is running, handlers are only queued; the running
				// step answers all of them.
				case BundleState.InitialDownload:
				case BundleState.Processing:
					AddCallbacks(bundleName, successHandler, failureHandler);
					break;
				// The first download already failed and its failure list has fired, so this
				// requester gets that non-final failure directly and only its success handler is
				// queued for the retry.
				case BundleState.RepeatedDownload:
					// pass data about first failure
					if (failureHandler != null)
					{
						failureHandler(new PromoPrefabLoadEventArgs(bundleName, false, null));
					}

					AddCallbacks(bundleName, successHandler, null);
					break;
				// An unavailable bundle gets a final failure right away, and nothing is queued.
				case BundleState.Unavailable:
					// this bundle is unavailable, sending info about it
					if (failureHandler != null)
					{
						failureHandler(new PromoPrefabLoadEventArgs(bundleName, true, null));
					}
					break;
				// Every request for an Available bundle runs the coroutine again and gets a new
				// instance of the prefab. While it runs, the state becomes Processing, so
				// concurrent requests join the queue.
				case BundleState.Available:
					AddCallbacks(bundleName, successHandler, failureHandler);
					StartCoroutine(GetPrefabFromBundleAsync(bundleName, _bundles[bundleName].bundle));
					break;
			}
		}

		/// <summary>
		/// Handlers that already fired were cleared from their lists, so removing them does
		/// nothing.
		/// </summary>
		public void RemoveCallbacks(string bundleName, Action<PromoPrefabLoadEventArgs> successHandler, Action<PromoPrefabLoadEventArgs> failureHandler)
		{
			if (!_prefabsRequestCallbacks.ContainsKey(bundleName))
			{
				return;
			}

			_prefabsRequestCallbacks[bundleName].RemoveCallbacks(successHandler, failureHandler);
		}

		private void OnLoadCompleted(object sender, PromoBundleLoadEventArgs eventArgs)
		{
			if (!_bundles.ContainsKey(eventArgs.bundleName))
			{	// failsafe solution, that only triggers if something went wrong
				LogError("Bundle ", eventArgs.bundleName, " supposed to be registered, but it is not! Registering it now.");
				_bundles.Add(eventArgs.bundleName, new BundleData());
			}

			// Storage must be set before the coroutine starts, because analytics and the debug
			// marker read it.
			_bundles[eventArgs.bundleName].storage = (string.IsNullOrEmpty(eventArgs.storage)) ? _cacheStorageName : eventArgs.storage;

			// If the loader finished without a bundle, the bundle becomes Unavailable and the
			// queued failure handlers receive a final failure.
			if (eventArgs.bundle != null)
			{
				StartCoroutine(GetPrefabFromBundleAsync(eventArgs.bundleName, eventArgs.bundle, true, eventArgs.attempt, eventArgs.downloadSpeed));
			}
			else
			{
				_bundles[eventArgs.bundleName].state = BundleState.Unavailable;
				// Reported as final, as GetPrefabAsync reports an Unavailable bundle.
				SendFailureEventsToSubscribers(eventArgs.bundleName, false);
			}
		}

		private void OnFirstLoadFailed(object sender, PromoBundleLoadEventArgs eventArgs)
		{
			if (!_bundles.ContainsKey(eventArgs.bundleName))
			{	// failsafe solution, that only triggers if something went wrong
				LogError("Bundle ", eventArgs.bundleName, " supposed to be registered, but it is not! Registering it now.");
				_bundles.Add(eventArgs.bundleName, new BundleData());
			}

			// Queued failure handlers receive a non-final failure, and success handlers stay
			// queued for the retry.
			_bundles[eventArgs.bundleName].state = BundleState.RepeatedDownload;
			SendFailureEventsToSubscribers(eventArgs.bundleName, true);
		}

		private void AddCallbacks(string bundleName, Action<PromoPrefabLoadEventArgs> successHandler, Action<PromoPrefabLoadEventArgs> failureHandler)
		{
			if (!_prefabsRequestCallbacks.ContainsKey(bundleName))
			{
				_prefabsRequestCallbacks.Add(bundleName, new PrefabRequestCallbacks(bundleName));
			}

			_prefabsRequestCallbacks[bundleName].AddCallbacks(successHandler, failureHandler);
		}

		/// <summary>
		/// initialTest is true only when this runs from OnLoadCompleted, and only then are
		/// processing analytics sent. Requests for an Available bundle use the defaults -1 and "".
		/// </summary>
		private IEnumerator GetPrefabFromBundleAsync(string bundleName, AssetBundle bundle, bool initialTest = false, int downloadAttempt = -1, string downloadSpeed = "")
		{
			// Setting Processing first makes requests that arrive during the asynchronous load
			// queue up instead of starting another run.
			_bundles[bundleName].state = BundleState.Processing;

			if (bundle == null)
			{
				LogError("Lost bundle ", bundleName, " somewhere. Does not suppose to happen.");
				BundleProcessingFailed(bundleName, bundle);
				yield break;
			}

			// The prefab asset inside the bundle must carry the name StringUtils.GetAppTag
			// returns; any other name makes the bundle fail as unusable.
			AssetBundleRequest request = bundle.LoadAssetAsync<GameObject>(StringUtils.GetAppTag(bundleName));
			yield return request;
			if (request.asset == null)
			{
				if (initialTest)
				{	// 'unusable' bundles are not saved in local prefs and should not be redownloaded
					LogError("Bundle ", bundleName, " suppose to have asset named", StringUtils.GetAppTag(bundleName), "so we can process it, but it does not. Bundle is unusable and won't be reloaded.");
					CPBundleLoadingAnalytics.SendFailedProcessingAnalytics(bundleName, downloadAttempt, _bundles[bundleName].storage);
				}
				else
				{
					LogError("Bundle", bundleName, "somehow lost its content even though it was fine previously. Does not suppose to happen.");
				}

				BundleProcessingFailed(bundleName, bundle);

				yield break;
			}

			GameObject prefab = Instantiate(request.asset) as GameObject;

			if (prefab == null)
			{
				if (initialTest)
				{   // 'unusable' bundles are not saved in local prefs file saying, that bundle is good to download
					LogError("Can not instantiate bundle's", bundleName, "content. Bundle is unusable and won't be reloaded.");
					CPBundleLoadingAnalytics.SendFailedProcessingAnalytics(bundleName, downloadAttempt, _bundles[bundleName].storage);
				}
				else
				{
					LogError("Can not instantiate bundle's", bundleName, "content even though it was fine previously. Does not suppose to happen.");
				}

				BundleProcessingFailed(bundleName, bundle);

				yield break;
			}

			// 'usable bundle' event is sent only if it is loaded. Cache is loaded briefly after we check it is usable.
			if (initialTest && _bundles[bundleName].storage != _cacheStorageName)
			{
				// Loads from "cache" are not counted as successful downloads, so the
				// loaded-bundles counter only grows for other storages.
				CPBundleLoadingAnalytics.SendSuccessfulLoadAnalytics(bundleName, downloadAttempt, _bundles[bundleName].storage, downloadSpeed);
			}

			// The bundle is kept, so later requests instantiate from it without downloading again.
			_bundles[bundleName].bundle = bundle;
			_bundles[bundleName].state = BundleState.Available;

			PreparePrefabForUse(bundleName, prefab);
			SendSuccessEventToSubscribers(bundleName, prefab);
		}

		private void PreparePrefabForUse(string bundleName, GameObject prefabObj)
		{
			CrossUtils.SetParent(prefabObj.transform, transform, true);
			CrossUtils.SafeAddComponent<ReApplyShadersBehaviour>(prefabObj);

			// should not be used in release build
			if (_bundleStorageMarkersColors.Count == 0)
			{
				return;
			}

			// A marker is added only if the remote settings give a color for this bundle's
			// storage.
			if (!_bundleStorageMarkersColors.ContainsKey(_bundles[bundleName].storage))
			{
				return;
			}

			Color markerColor = _bundleStorageMarkersColors[_bundles[bundleName].storage];

			GameObject markerPrefab = Resources.Load<GameObject>("UI/bundleServerMark");

			if (markerPrefab == null)
			{
				return;
			}

			markerPrefab = Instantiate(markerPrefab);

			if (markerPrefab == null)
			{
				return;
			}

			markerPrefab.name = markerObjName;
			Renderer markerRenderer = markerPrefab.GetComponent<Renderer>();

			// The marker needs a Renderer whose material has _Color; if it lacks one, the new
			// instance is destroyed and the prefab goes without a marker.
			if (markerRenderer == null || markerRenderer.material == null || !markerRenderer.material.HasProperty("_Color"))
			{
				Destroy(markerPrefab);
				return;
			}

			markerRenderer.material.SetColor("_Color", markerColor);

			markerPrefab.transform.parent = prefabObj.transform;
			markerPrefab.transform.localPosition = Vector3.zero;

			// The marker is attached inactive, under the name in markerObjName.
			markerPrefab.SetActive(false);
		}

		/// <summary>
		/// AssetBundle.Unload(true) also unloads assets already loaded from the bundle. The bundle
		/// then becomes Unavailable for good, and queued failure handlers receive a final failure.
		/// </summary>
		private void BundleProcessingFailed(string bundleName, AssetBundle bundle)
		{
			if (bundle != null)
			{
				bundle.Unload(true);
				bundle = null;
			}

			_bundles[bundleName].state = BundleState.Unavailable;
			_bundles[bundleName].bundle = null;

			SendFailureEventsToSubscribers(bundleName, false);
		}

		private void LogError(params object[] text)
		{
			CrossLogger.LogErrorMsg("CrossBundleManager", text);
		}

		private void SendSuccessEventToSubscribers(string bundleName, GameObject prefabObj)
		{
			if (_prefabsRequestCallbacks.ContainsKey(bundleName))
			{
				_prefabsRequestCallbacks[bundleName].PerformSuccessCallbacks(prefabObj);
			}
		}

		private void SendFailureEventsToSubscribers(string bundleName, bool willbeReloaded)
		{
			if (_prefabsRequestCallbacks.ContainsKey(bundleName))
			{
				_prefabsRequestCallbacks[bundleName].PerformFailureCallbacks(willbeReloaded);
			}
		}

		/// <summary>
		/// Runs independently of any manager instance. Any exception ends the loop and is logged
		/// rather than thrown, so folders after a failing one stay in place.
		/// </summary>
		public static void DeleteCachedBundles()
		{
			string className = "CrossBundleManager";

			try
			{
				// Only the first cache that Unity's Caching API reports is searched.
				string cacheDirStr = Caching.GetCacheAt(0).path;

				DirectoryInfo cacheDirInfo = new DirectoryInfo(cacheDirStr);

				// The pattern needs the detected store prefix, "-prefab-", and then "-ico-" or
				// "-banner-". Regex.Match is not anchored, so the match can start anywhere in a
				// folder name.
				string searchPattern = string.Format("{0}-prefab-.*-(ico|banner)-.*", MageAppStore.std.AutoDetect());

				Regex cpBundleRegex = new Regex(searchPattern);

				CrossLogger.LogInfoMsg(className, "Deleting cp bundles at ", cacheDirInfo.FullName, ":");

				foreach (DirectoryInfo bundle in cacheDirInfo.GetDirectories())
				{
					if (cpBundleRegex.Match(bundle.Name).Success)
					{
						Directory.Delete(bundle.FullName, true);
						CrossLogger.LogInfoMsg(className, "Deleted bundle named ", bundle.Name, ";");
					}
				}

				CrossLogger.LogInfoMsg(className, "Finished deleting cp bundles.");
			}
			catch(Exception e)
			{
				CrossLogger.LogErrorMsg(className, "Failed to delete cp bundles:", e.Message, ".");
			}
		}
	}
}
