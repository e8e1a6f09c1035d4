using System;
using System.Collections;
using RENNOVIA.FileStorage;
using UnityEngine;

namespace RENNOVIA.Services.CrossPromotion
{
	/// <summary>
	/// Loads one promo bundle, from the cache or else from the storage. A failed download is
	/// retried after the delay the remote settings give (bundleRequestDelayKey, seconds), up to
	/// maxAttempts; FirstLoadFailed tells of the first failure, LoadCompleted of the bundle or of the
	/// final failure. The loader's object goes away when it is done.
	/// </summary>
	public class CrossBundleLoader : MonoBehaviour
	{
		public const int maxAttempts = 3;
		public const int defaultRequestDelay = 5;

		public event EventHandler<PromoBundleLoadEventArgs> LoadCompleted;
		public event EventHandler<PromoBundleLoadEventArgs> FirstLoadFailed;

		public void LoadAsync(string bundleName)
		{
			StartCoroutine(Load(bundleName));
		}

		private IEnumerator Load(string bundleName)
		{
			string url = Client.CrossPromoContainer + "/" + bundleName + CrossConstants.assetBundleSuffix;
			int version = AppSettings.instance.appInfo.assetBundleCode;
			bool cached = Caching.IsVersionCached(url, version);
			// A bundle from the cache has no storage; the manager then names it "cache".
			string storage = cached ? string.Empty : CrossStorageUtils.GetStorageTypeFromUrl(url);
			if (!cached)
			{
				CPBundleLoadingAnalytics.IncreaseBundlesToLoadCounter();
			}

			for (int attempt = 1; attempt <= maxAttempts; attempt++)
			{
				float startTime = Time.realtimeSinceStartup;
				using (WWW www = WWW.LoadFromCacheOrDownload(url, version))
				{
					yield return www;

					AssetBundle bundle = www.error == null ? www.assetBundle : null;
					if (bundle != null)
					{
						float seconds = Mathf.Max(Time.realtimeSinceStartup - startTime, Time.unscaledDeltaTime);
						string speed = cached ? string.Empty : string.Format("{0:F1} KB/s", www.bytesDownloaded / 1024f / seconds);
						Raise(LoadCompleted, new PromoBundleLoadEventArgs(bundleName, storage, attempt, speed, bundle));
						break;
					}

					string error = www.error ?? "not a bundle";
					CPBundleLoadingAnalytics.SendFailedLoadAnalytics(StringUtils.GetAnalyticsBundleName(bundleName), attempt, storage, error);
					if (attempt == 1)
					{
						Raise(FirstLoadFailed, new PromoBundleLoadEventArgs(bundleName, storage, attempt, error));
					}
					if (attempt == maxAttempts)
					{
						Raise(LoadCompleted, new PromoBundleLoadEventArgs(bundleName, storage, attempt, error));
						break;
					}
				}
				yield return new WaitForSeconds(RemoteSettings.GetInt(CPRemoteSettings.bundleRequestDelayKey, defaultRequestDelay));
			}

			Destroy(gameObject);
		}

		private void Raise(EventHandler<PromoBundleLoadEventArgs> handler, PromoBundleLoadEventArgs args)
		{
			if (handler != null)
			{
				handler(this, args);
			}
		}
	}
}
