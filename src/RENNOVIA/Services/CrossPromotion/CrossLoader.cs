using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;

namespace RENNOVIA.Services.CrossPromotion
{
	/// <summary>
	/// Loads promo icons one at a time per language, then a banner for each loaded icon; parents
	/// everything under this object.
	/// </summary>
	public class CrossLoader: MonoBehaviour
	{
		public delegate void IconDownloadEventHandler(PromoIconOriginal iconCtrlComp);
		
		public event IconDownloadEventHandler DownloadedIconEvent;
		
		
		private Dictionary<MageAppUILang, bool> _requestedLangsLoaderState = new Dictionary<MageAppUILang, bool>();
		private Dictionary<MageAppUILang, int> _requestedLangsPlacesState = new Dictionary<MageAppUILang, int>();
		
		
		/// <summary>
		/// Ignored when no slots are requested or the language was already requested; call
		/// ClearLangData first to request it again.
		/// </summary>
		public void RunDownloader(MageAppUILang lang, int numberOfPlaces)
		{
			if ( (numberOfPlaces <= 0) || _requestedLangsLoaderState.ContainsKey(lang) ) {
				return;
			}

			// False means the fetcher for this language is idle; the coroutine sets it true before
			// each request and the download callbacks reset it.
			_requestedLangsLoaderState.Add(lang, false);
			_requestedLangsPlacesState.Add(lang, 0);
			StartCoroutine(LoadAllPromosConsequentially(lang, numberOfPlaces));
		}

		public bool IsLoaderRunning(MageAppUILang lang)
		{
			return
				(_requestedLangsLoaderState != null) &&
				_requestedLangsLoaderState.ContainsKey(lang) &&
				_requestedLangsLoaderState[lang];
		}

		/// <summary>
		/// Removing the entries makes a running loader coroutine stop at its next check, and lets
		/// RunDownloader accept the language again.
		/// </summary>
		public void ClearLangData(MageAppUILang lang)
		{
			if ( _requestedLangsLoaderState.ContainsKey(lang) ) {
				_requestedLangsLoaderState.Remove(lang);
			}

			if ( _requestedLangsPlacesState.ContainsKey(lang) ) {
				_requestedLangsPlacesState.Remove(lang);
			}
		}

		/// <summary>
		/// Walks the app list in order, one request in flight at a time, until numberOfPlaces slots
		/// are counted or the list runs out.
		/// </summary>
		private IEnumerator LoadAllPromosConsequentially(MageAppUILang lang, int numberOfPlaces)
		{
			yield return new WaitUntil(() => (GlobalSingletonBehaviour<CrossManager>.instance.initialized));

			// get list of Cross-Promo enabled apps for current lang
			List<AppBundleInfo> availableTags = GlobalSingletonBehaviour<CrossPromoStateController>.instance.GetPromoAppList(lang);

			// log
			if (AppSettings.instance.promo.promoUsageLog.processing.enabled)
			{
				var sb = new StringBuilder();
			
				sb.Append("building loading sequence for ").Append(lang).Append(" language. Here is the list of available apps: ");
				foreach (var appBundle in availableTags) {
					sb.AppendLine().
						Append("     * ").
						Append(appBundle.appTag);
				}
				CrossLogger.LogMsg(CrossLogger.MessageType.Info, AppSettings.instance.promo.promoUsageLog.processing.messageColor, "CrossLoader", sb);
			}


			for ( int i = 0; i < availableTags.Count; ++i ) {
				// wait until fetcher is free
				yield return new WaitWhile(() => (_requestedLangsLoaderState.ContainsKey(lang) && _requestedLangsLoaderState[lang]));

				// check if we already have enough successfully loaded promo icons for requested language
				if ( !_requestedLangsPlacesState.ContainsKey(lang) || (_requestedLangsPlacesState[lang] >= numberOfPlaces) ) {
					// The places entry is gone when ClearLangData ran during the wait.
					break;
				}
				// even after wait check language request still exists
				if ( !_requestedLangsLoaderState.ContainsKey(lang) ) {
					break;
				}

				// Set before the request so the next iteration waits for this download's callback.
				_requestedLangsLoaderState[lang] = true;
				GlobalSingletonBehaviour<CrossManager>.instance.bundleManager.GetPrefabAsync(availableTags[i].GetIconAssetBundleName(lang), OnIconSuccessfulDownload, OnIconFailedDownload);
			}
		}

		/// <summary>
		/// Builds an icon container from the downloaded prefab, notifies listeners, counts the
		/// slot, frees the fetcher, then asks for the matching banner.
		/// </summary>
		private void OnIconSuccessfulDownload(PromoPrefabLoadEventArgs args)
		{
			string appTag = StringUtils.GetAppTag(args.bundleName);
			MageAppUILang lang = StringUtils.GetLangFromBundleName(args.bundleName);
			string newName = StringUtils.GetIconObjName(appTag, lang);

			// rename prefab obj
			args.prefab.name = newName;

			// create object container and setup it's name
			GameObject iconContainerObj = new GameObject(newName);

			// setup parents
			CrossUtils.SetParent(iconContainerObj.transform, transform);
			CrossUtils.SetParent(args.prefab.transform, iconContainerObj.transform);
			
			// create component to control this particular icon
			PromoIconOriginal iconCtrlComp = CrossUtils.SafeAddComponent<PromoIconOriginal>(iconContainerObj);
			// Listeners receive the component after Init, so appTag and lang are already set.
			iconCtrlComp.Init(appTag, lang);
			
			// notify about success for all listeners
			DownloadedIconEvent(iconCtrlComp);

			// The language may have been cleared while the icon was downloading.
			if ( _requestedLangsPlacesState.ContainsKey(lang) ) {
				// update loaded icons counter
				_requestedLangsPlacesState[lang]++;

				// you can go on, load other icon
				_requestedLangsLoaderState[lang] = false;
			}
			
			// load relevant banner asset
			LoadBanner(lang, appTag);
		}

		/// <summary>
		/// Frees the fetcher of a language still requested, so the loop moves on; counts a slot only
		/// when the load did not complete.
		/// </summary>
		private void OnIconFailedDownload(PromoPrefabLoadEventArgs args)
		{
			MageAppUILang lang = StringUtils.GetLangFromBundleName(args.bundleName);
			// The language may have been cleared while the icon was downloading.
			if ( !_requestedLangsPlacesState.ContainsKey(lang) ) {
				return;
			}

			// update loaded icons counter, if loaded prefab is null (load exception accured). Otherwise we just have an empty object with no connectors for it. But that's Ok.
			if ( !args.completed ) {
				_requestedLangsPlacesState[lang]++;
			}

			// you can go on, load other icon
			_requestedLangsLoaderState[lang] = false;
		}

		/// <summary>
		/// Banner load has no failure handler, so a missing banner leaves the icon without one.
		/// </summary>
		private void LoadBanner(MageAppUILang lang, string appTag)
		{
			GlobalSingletonBehaviour<CrossManager>.instance.bundleManager.GetPrefabAsync
			(
				GlobalSingletonBehaviour<CrossPromoStateController>.instance.GetBannerBundleName(appTag, lang),
				OnBannerSuccessfulDownload,
				null
			);
		}

		/// <summary>
		/// Keeps the banner as a hidden original that copies are made from; appTag ties it back to
		/// its icon.
		/// </summary>
		private void OnBannerSuccessfulDownload(PromoPrefabLoadEventArgs args)
		{
			string appTag = StringUtils.GetAppTag(args.bundleName);
			MageAppUILang lang = StringUtils.GetLangFromBundleName(args.bundleName);
			string newName = StringUtils.GetBannerObjName(appTag, lang);

			// rename prefab obj
			args.prefab.name = newName;

			// create object container and setup it's name
			GameObject bannerContObj = new GameObject(newName);

			// setup parents
			CrossUtils.SetParent(bannerContObj.transform, transform);
			CrossUtils.SetParent(args.prefab.transform, bannerContObj.transform);

			// we need to use this value to create banner copy for showing
			PromoBannerOriginal bannerCtrlComp = CrossUtils.SafeAddComponent<PromoBannerOriginal>(bannerContObj);
			bannerCtrlComp.appTag = appTag;
		}
	}
}
