using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace RENNOVIA.Services.CrossPromotion
{
	/// <summary>
	/// Owns the cross promotion: it starts the config controller, the bundle manager and the loader
	/// on its own object, where the loaded icons and banners wait as hidden (inactive) originals;
	/// scenes ask it for icon copies and for the in-app banner.
	/// </summary>
	public class CrossManager : GlobalSingletonBehaviour<CrossManager>
	{
		/// <summary>
		/// How many icons are loaded for a language.
		/// </summary>
		public int numberOfPlaces = 3;

		private const string inappPurchasesPrefsKey = "inappPurchases";

		private CrossBundleManager _bundleManager;
		private CrossLoader _loader;
		private readonly List<PromoIconOriginal> _icons = new List<PromoIconOriginal>();
		private readonly List<PromoIconCopy> _activeCopies = new List<PromoIconCopy>();
		private MageAppUILang _lang;
		private bool _inappBannerRequested;

		public bool initialized { get; private set; }

		public CrossBundleManager bundleManager
		{
			get { return _bundleManager; }
		}

		/// <summary>
		/// Seconds an original waits unused before it unloads.
		/// </summary>
		public float unloadUnusedPromoDelay
		{
			get { return AppSettings.instance.promo.unloadUnusedPromoDelay; }
		}

		/// <summary>
		/// The in-app banner is shown once a purchase was made.
		/// </summary>
		public bool isInappBannerEnabled
		{
			get { return !string.IsNullOrEmpty(CPMgLocalPrefs.GetString(CPMgLocalPrefs.CreateKey(inappPurchasesPrefsKey), string.Empty)); }
		}

		/// <summary>
		/// Records a purchase (kept across runs) and gets the in-app banner ready.
		/// </summary>
		public void RegisterInappPurchase(string productId)
		{
			string key = CPMgLocalPrefs.CreateKey(inappPurchasesPrefsKey);
			List<string> purchases = CPMgLocalPrefs.GetString(key, string.Empty).Split(',').Where(p => p.Length > 0).ToList();
			if (!purchases.Contains(productId))
			{
				purchases.Add(productId);
				CPMgLocalPrefs.SetString(key, string.Join(",", purchases.ToArray()));
				CPMgLocalPrefs.TriggerSaveToFile();
			}
			LoadInappBanner();
		}

		/// <summary>
		/// Shows the in-app banner of the current language; null while it is disabled or not loaded
		/// yet (its loading then starts).
		/// </summary>
		public PromoBannerCopy GetInappBannerCopy()
		{
			if (!isInappBannerEnabled) return null;

			string suffix = "-" + CurrentLang().ConvertToString().ToLowerInvariant() + "_inapp";
			PromoBannerOriginal original = GetComponentsInChildren<PromoBannerOriginal>().FirstOrDefault(b => b.isReady && b.name.EndsWith(suffix));
			if (original == null)
			{
				LoadInappBanner();
				return null;
			}
			return original.ShowInAppBanner();
		}

		/// <summary>
		/// A copy of each ready icon of the current language.
		/// </summary>
		public List<PromoIconCopy> GetIconCopiesForCurrentLanguage()
		{
			MageAppUILang lang = CurrentLang();
			var copies = new List<PromoIconCopy>();
			foreach (PromoIconOriginal icon in _icons.Where(i => i != null && i.language == lang && i.isReady))
			{
				PromoIconCopy copy = icon.RequestCopy();
				if (copy == null) continue;
				copies.Add(copy);
				if (!_activeCopies.Contains(copy)) _activeCopies.Add(copy);
			}
			return copies;
		}

		/// <summary>
		/// Takes every icon copy out of the scenes; their originals unload if nobody asks for them
		/// again within unloadUnusedPromoDelay.
		/// </summary>
		public void RemoveAllActiveIcons()
		{
			foreach (PromoIconCopy copy in _activeCopies.Where(c => c != null))
			{
				copy.DestroyThisCopy();
			}
			_activeCopies.Clear();
			foreach (PromoIconOriginal icon in _icons.Where(i => i != null))
			{
				icon.MarkAsUnused();
			}
		}

		/// <summary>
		/// Loads the icons of the new UI language after its delay: the remote setting's seconds for
		/// that language (langLoadingDelaysKey, "en=5, de=10") when it parses, else promo.loadNewLangDelay.
		/// </summary>
		public void ChangedLanguage()
		{
			MageAppUILang lang = CurrentLang();
			if (lang == _lang) return;

			_loader.ClearLangData(_lang);
			foreach (PromoIconOriginal icon in _icons.Where(i => i != null && i.language == _lang))
			{
				icon.MarkAsUnused();
			}
			_lang = lang;

			float delay = AppSettings.instance.promo.loadNewLangDelay;
			string remoteDelay;
			float parsedDelay;
			if (CPRemoteSettings.ParseRemoteSettingsString(CPRemoteSettings.langLoadingDelaysKey).TryGetValue(lang.ConvertToString(), out remoteDelay)
				&& float.TryParse(remoteDelay, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out parsedDelay))
			{
				delay = parsedDelay;
			}
			StartCoroutine(MgCoroutineHelper.WaitThenCallback(delay, () => {
				if (_lang == lang) _loader.RunDownloader(lang, numberOfPlaces);
			}));
		}

		private static MageAppUILang CurrentLang()
		{
			return GlobalSingletonBehaviour<AppState>.instance.currentLang;
		}

		private void OnIconDownloaded(PromoIconOriginal icon)
		{
			_icons.RemoveAll(i => i == null);
			_icons.Add(icon);
		}

		/// <summary>
		/// Loads the banner of the first app of the in-app list for the current language, once.
		/// </summary>
		private void LoadInappBanner()
		{
			if (!initialized || _inappBannerRequested) return;

			MageAppUILang lang = CurrentLang();
			AppBundleInfo app = GlobalSingletonBehaviour<CrossPromoStateController>.instance.GetInappAppList(lang).FirstOrDefault();
			if (app == null) return;

			_inappBannerRequested = true;
			_bundleManager.GetPrefabAsync(app.GetBannerAssetBundleName(lang), args => {
				string appTag = StringUtils.GetAppTag(args.bundleName);
				string name = StringUtils.GetInappBannerObjName(appTag, StringUtils.GetLangFromBundleName(args.bundleName));
				args.prefab.name = name;
				GameObject containerObj = new GameObject(name);
				CrossUtils.SetParent(containerObj.transform, transform);
				CrossUtils.SetParent(args.prefab.transform, containerObj.transform);
				CrossUtils.SafeAddComponent<PromoBannerOriginal>(containerObj).appTag = appTag;
			}, args => {
				if (args.completed) _inappBannerRequested = false;
			});
		}

		private IEnumerator Initialize()
		{
			CrossPromoStateController config = GlobalSingletonBehaviour<CrossPromoStateController>.instance;
			yield return new WaitWhile(() => config.waitingForUpdate);

			initialized = true;
			_lang = CurrentLang();
			_loader.RunDownloader(_lang, numberOfPlaces);
			if (isInappBannerEnabled) LoadInappBanner();
		}

		protected override void DoAwake()
		{
			CPBundleLoadingAnalytics.SendAnalyticsFromPreviousSession();
			if (RemoteSettings.GetBool(CPRemoteSettings.deleteCachedBundlesKey, false))
			{
				CrossBundleManager.DeleteCachedBundles();
			}

			_bundleManager = gameObject.AddComponent<CrossBundleManager>();
			_loader = gameObject.AddComponent<CrossLoader>();
			_loader.DownloadedIconEvent += OnIconDownloaded;

			StartCoroutine(Initialize());
		}
	}
}
