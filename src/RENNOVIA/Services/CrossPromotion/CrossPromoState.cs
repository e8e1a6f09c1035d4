/*
 * JSON-backed cross-promotion configuration. It holds per-language priority lists of app tags, one
 * for promo banners and one for in-app placements, plus the AppBundleInfo entries those tags refer
 * to. CreateInstanceFromSavedData reads the cached copy in persistentDataPath first, then a
 * Resources text asset, and otherwise returns an empty instance with codeVersion 0. SaveToFile
 * writes back to the same cached path. The asset name is built lazily from the detected store and
 * a revision number and kept in static fields, so the local path, the resource path and the remote
 * URI all share it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace RENNOVIA.Services.CrossPromotion
{
    public class CrossPromoState : MgBaseJSONData<CrossPromoState>
    {
        /// <summary>
        /// These lazy caches are filled on first access and keep that value for the rest of the
        /// process.
        /// </summary>
        private static string __localUri = null;

		 /// <summary>
		 /// The revision is part of the asset name, so changing it makes files saved under the old
		 /// name no longer found.
		 /// </summary>
		 private const int _revision = 1;

		 private const string _nestedFolder = "svc-cross-promotion";

		 private static string __assetName = null;

		 private static string __assetNameWithExtension = null;

        [Serializable]
        public class PriorityListEntry
        {
            /// <summary>
            /// Language of this priority list; an entry with MageAppUILang.none serves as the
            /// fallback for languages that have no list of their own.
            /// </summary>
            [SerializeField] private MageAppUILang _lang;

            /// <summary>
            /// App tags in priority order; GetTagsListForLanguage removes repeats when it reads
            /// them.
            /// </summary>
            [SerializeField] private string[] _tags;

            public MageAppUILang lang { get { return this._lang; } }

            public string[] tags { get { return this._tags; } }
        }

        public static string localUri
        {
            get
            {
                if ( __localUri == null ) 
				{
					// Resolves to
					// <persistentDataPath>/svc-cross-promotion/<store>-crosspromostate-1.json.
					__localUri = Application.persistentDataPath + "/" + _nestedFolder + "/" + _assetNameWithExtension;
				}
				
				return __localUri;
            }
        }

        [SerializeField] private string _schemaVersion = "20170725";

        /// <summary>
        /// Only reported in the load log; a freshly constructed empty instance leaves it at 0.
        /// </summary>
        [SerializeField] private int _codeVersion;

        [SerializeField] private PriorityListEntry[] _priorities;

        [SerializeField] private PriorityListEntry[] _inappPriorities;

        [SerializeField] private AppBundleInfo[] _bundles;

        private static string _assetName
		{
			get
			{
				if ( __assetName == null ) 
				{
					// Gives names like "<store>-crosspromostate-1", with no extension, which is
					// the form Resources.Load expects.
					__assetName = MgUnityExtension.ConvertToString(MageAppStore.std.AutoDetect()) + "-crosspromostate-" + _revision;
				}
				
				return __assetName;
			}
		}

		private static string _assetNameWithExtension
		{
			get
			{
				if ( __assetNameWithExtension == null )
				{
					__assetNameWithExtension = _assetName + ".json";
				}

				return __assetNameWithExtension;
			}
		}

        /// <summary>
        /// Возвращает путь по которой можно скачать JSON-файл cross-promo state.
        /// </summary>
        public static string BuildRemoteUri(string appTag = "")
        {
            // With appTag "gamex" the result is
            // <container>/release/gamex/<store>-crosspromostate-1.json; a null or empty tag drops
            // the tag folder.
            string uri = RENNOVIA.FileStorage.Client.AppConfigContainer + "/release/";
            if ( !string.IsNullOrEmpty(appTag) )
            {
                return uri + appTag + "/" + _assetNameWithExtension;
            }
            else
            {
                return uri + _assetNameWithExtension;
            }
        }

        public static CrossPromoState CreateInstanceFromSavedData()
        {
            CrossPromoState result = null;

            string entryUri = localUri;
            // A previously saved download takes precedence over the copy built into the app.
            if (!String.IsNullOrEmpty(entryUri) && File.Exists(entryUri))
            {
                result = CreateFromFile(entryUri);
            }

            // Also reached when the cached file exists but CreateFromFile yields null.
            if (result == null)
            {
                // Resources paths omit the extension, so the bare asset name is used; entryUri is
                // updated only so the log names the source.
                string asset = _nestedFolder + "/" + _assetName;
                entryUri = asset;

                TextAsset localFile = Resources.Load<TextAsset>(asset);
                if (localFile != null && !String.IsNullOrEmpty(localFile.text))
                {
                    result = CreateFromString(localFile.text);
                }
            }

            if (result == null)
            {
                CrossLogger.LogErrorMsg("CrossPromoState", "can not find source file; init empty instance, v 0");

                // The empty instance has no priority arrays, so both GetTagsListForLanguage paths
                // return empty lists.
                return new CrossPromoState();
            }
            else
            {
                CrossPromoStateController.Log("init v ", result.codeVersion, " from ", entryUri);
                return result;
            }
        }

        public int codeVersion { get { return this._codeVersion; } }

        /// <summary>
        /// Возвращает массив баннеров по приоритетам, для указаного языка
        /// </summary>
        public List<AppBundleInfo> GetPromoTagsListForLanguage(MageAppUILang lang)
        {
            return GetTagsListForLanguage(lang, this._priorities);
        }

        public List<AppBundleInfo> GetInappTagsListForLanguage(MageAppUILang lang)
        {
            return GetTagsListForLanguage(lang, this._inappPriorities);
        }

        /// <summary>
        /// Возвращает закешированое имя AssetBundle для банера с указанным тэгом и языком.
        /// </summary>
        public string GetBannerBundleName(string appTag, MageAppUILang lang)
        {
            // The first bundle with a matching tag wins; an unknown tag gives an empty string
            // rather than null.
            AppBundleInfo bundle = this._bundles.FirstOrDefault(app => app.appTag == appTag);
            if (bundle != null)
            {
                return bundle.GetBannerAssetBundleName(lang);
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Saves JSON data to the localUri file.
        /// </summary>
        public bool SaveToFile()
        {
            // The folder must exist before the file inside it can be written.
            string dirPath = Application.persistentDataPath + "/" + _nestedFolder;
			if ( !Directory.Exists( dirPath ) )
			{
				Directory.CreateDirectory( dirPath );
			}

            return this.SaveToFile(CrossPromoState.localUri, true);
        }

        /// <summary>
        /// Выбирает из конфига массив баннеров по приоритетам и языку, отсеивает валидные баннеры
        /// </summary>
        private List<AppBundleInfo> GetTagsListForLanguage(MageAppUILang lang, PriorityListEntry[] inputArray)
        {
            var result = new List<AppBundleInfo>();

            // A missing or empty priority array yields an empty list rather than null.
            if (inputArray == null || inputArray.Length == 0)
            {
                return result;
            }

            // Looks for an exact language match first, then falls back to the entry marked none as
            // the default for every language.
            PriorityListEntry source = inputArray.FirstOrDefault(item => item.lang == lang);
            if (source == null)
            {
                source = inputArray.FirstOrDefault(item => item.lang == MageAppUILang.none);
            }

            if (source == null || source.tags == null || source.tags.Length == 0)
            {
                return result;
            }

            // Removes repeated tags so each app can be added at most once.
            var sourceTags = source.tags.Distinct().ToList();
            foreach (var elem in sourceTags)
            {
                AppBundleInfo app = this._bundles.FirstOrDefault(item => item.appTag == elem);

                // For example, tags ["a", "b", "a"], where "b" has no bundle, give [a].
                // Installation and platform checks (IsLegit) are not applied here.
                if (app != null && app.itemIsValid && app.IsLanguageAvailable(lang))
                {
                    result.Add(app);
                }
            }

            return result;
        }
    }
}
