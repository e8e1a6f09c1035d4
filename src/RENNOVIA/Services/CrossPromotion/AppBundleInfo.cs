/*
 * Serialized description of one cross-promoted app: its tag, the UI languages it supports, and the
 * codes of its icon and banner asset bundles. itemIsValid and IsLegit decide whether an entry may
 * be offered. The two Get*AssetBundleName methods build lowercase bundle names from the detected
 * store, the prefab bundle prefix, the tag, the bundle type, the code and the language.
 */
using System.Linq;
using UnityEngine;

namespace RENNOVIA.Services.CrossPromotion
{
    [System.Serializable]
    public class AppBundleInfo
    {
        [SerializeField] private string _appTag;

        [SerializeField] private MageAppUILang[] _languages;

        [SerializeField] private string _icoBundleCode = string.Empty;

        [SerializeField] private string _bannerBundleCode = string.Empty;

        public string appTag { get { return this._appTag; } }

        /// <summary>
        /// Проверка на то, что данные в класса валидны.
        /// </summary>
        public bool itemIsValid
        {
            get
            {
                // All three strings must be non-empty and at least one language must be listed;
                // CrossPromoState skips entries that fail this before listing them.
                return !string.IsNullOrEmpty(this._icoBundleCode)
                                   && !string.IsNullOrEmpty(this._bannerBundleCode)
                                   && !string.IsNullOrEmpty(this._appTag)
                                   && this._languages != null
                                   && this._languages.Length != 0;
            }
        }

        public bool IsLanguageAvailable(MageAppUILang lang)
        {
            // Expects _languages to be non-null, because LINQ Any on a null array throws
            // ArgumentNullException; itemIsValid is what guarantees that.
            return this._languages.Any(supportedLang => supportedLang == lang);
        }

        /// <summary>
        /// Проверяет пригодноссти кросс-банера к показу в момент проверки: валидность текущего TAG, 
        /// если банер тот же как и текущий, возвращает отрицательный результат; 
        /// в случае доступности банера и не доступности приложения на устройстве, возвращает положительный результат.
        /// </summary>
        public bool IsLegit(MageAppUILang lang)
        {
            // The running app is never promoted to itself.
            if (appTag == AppSettings.instance.appInfo.appTag)
            {
                return false;
            }

            // All three must hold: the tag has an identifier for the current platform, that app is
            // not installed, and the requested language is supported.
            return RENNOVIA.Services.DynamicLinks.AppsIdentifiersContoller.instance.HasCurrentPlatformEntry(appTag)
                   && !RENNOVIA.Services.DynamicLinks.AppsIdentifiersContoller.instance.IsInstalled(appTag, true)
                   && this.IsLanguageAvailable(lang);
        }

        public string GetIconAssetBundleName(MageAppUILang lang)
        {
            return GetAssetBundleName(CrossConstants.defaultIcoBundleName, this._icoBundleCode, lang);
        }

        public string GetBannerAssetBundleName(MageAppUILang lang)
        {
            return GetAssetBundleName(CrossConstants.defaultBannerBundleName, this._bannerBundleCode, lang);
        }

        private string GetAssetBundleName(string bundleType, string bundleCode, MageAppUILang lang)
        {
            // Six segments are joined by hyphens and the whole name is lowercased, so a tag
            // "GameX" and a code "B2" appear in the bundle name as "gamex" and "b2".
            return string.Format("{0}-{1}-{2}-{3}-{4}-{5}", 
                                 MageAppStore.std.AutoDetect(), 
                                 RENNOVIA.Services.CrossPromotion.CrossConstants.defaultPrefabBundleName,
                                 this.appTag,
                                 bundleType,
                                 bundleCode,
                                 lang.ToString()).ToLowerInvariant();
        }
    }
}
