/*
 * Keeps the cross-promotion configuration for the app. It loads the saved state on awake; then, at
 * startup and on every Remote Settings update, it compares the remote config version with the
 * saved one. When they differ, it downloads the matching config, checks it and saves it before
 * replacing the in-memory state. Promo and in-app banner lists are served per language from that
 * state, filtered and deduplicated by app tag. Each step of the update path reports a
 * loading-config analytics event with a stage and attempt number.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using RESTClient;

using FileLoader = RENNOVIA.FileStorage.FileLoader;

namespace RENNOVIA.Services.CrossPromotion {
    
public class CrossPromoStateController : GlobalSingletonBehaviour<CrossPromoStateController> {
	private CrossPromoState _state;
    private RemoteSettings.UpdatedEventHandler _remoteUpdateHandler;
    
    private Dictionary<MageAppUILang, List<AppBundleInfo>> _requestedPromoTags;
    private Dictionary<MageAppUILang, List<AppBundleInfo>> _requestedInappTags;
    
    /// <summary>
    /// Counts HandleRemoteUpdate calls, including ones that stop early; the value becomes the
    /// attempt number in stage analytics.
    /// </summary>
    private int _attemptsCounter;
    /// <summary>
    /// True from the moment a config download starts until its callback has run, whatever the
    /// outcome.
    /// </summary>
    private bool _waitingForUpdate;
    
    private static AppSettings.PromoSettings.ProcessingAndAnalyticsLog _logSettings {
        get {
            return AppSettings.instance.promo.crossPromoStateLog;
        }
    }

    public static void Log(params object[] text) {
        LogMessage(CrossLogger.MessageType.Info, text);
    }

    public static void LogError(params object[] text) {
        LogMessage(CrossLogger.MessageType.Error, text);
    }

    private static void LogWarning(params object[] text) {
        LogMessage(CrossLogger.MessageType.Warning, text);
    }

    /// <summary>
    /// All three log helpers pass through here, so turning off processing logs silences every
    /// message of this class.
    /// </summary>
    private static void LogMessage(CrossLogger.MessageType msgType, params object[] text) {
        if (!_logSettings.processing.enabled) {
            return;
        }

        CrossLogger.LogMsg(msgType, _logSettings.processing.messageColor, "CrossPromoState", text);
    }

    public bool waitingForUpdate {
        get {
            return _waitingForUpdate;
        }
    }
    
    /// <summary>
    /// The first call for a language builds the list from the current state, caches it, and logs
    /// and reports the config version once. Later calls re-filter the cached list without reading
    /// the state again, so a config swapped in by a later update does not change a language already
    /// requested. Legitimacy is checked again on each call, and GroupBy keeps the first entry per
    /// appTag, so tags A, A, B give A, B.
    /// </summary>
    public List<AppBundleInfo> GetPromoAppList(MageAppUILang lang) {
        if (_requestedPromoTags == null) {
            _requestedPromoTags = new Dictionary<MageAppUILang, List<AppBundleInfo>>();
        }
        
        var list = new List<AppBundleInfo>();
        if (!_requestedPromoTags.ContainsKey(lang)) {
            if (_state != null) {
                var fullList = _state.GetPromoTagsListForLanguage(lang);
                if (fullList != null) {
                    list = fullList.Where(t => t.IsLegit(lang)).GroupBy(x => x.appTag).Select(x => x.First()).ToList();
                }
            }

            // An empty list is cached when there is no state or no tags, so the state is not
            // consulted again for this language.
            _requestedPromoTags.Add(lang, list);

            if (AppSettings.instance.promo.promoUsageLog.processing.enabled) {
                CrossLogger.LogMsg(CrossLogger.MessageType.Info, AppSettings.instance.promo.promoUsageLog.processing.messageColor, "CrossPromoState", "using v ", _state.codeVersion, " in bundle loading.");
            } else {
                Log("using v ", _state.codeVersion, " in bundle loading.");
            }

            SendConfigVersionAnalytics("configUsedVersion");
        } else {
            list = _requestedPromoTags[lang].Where(t => t.IsLegit(lang)).GroupBy(x => x.appTag).Select(x => x.First()).ToList();
        }
        
        return list;
    }

    /// <summary>
    /// Same caching and filtering as GetPromoAppList, using the in-app tag lists and their own
    /// cache.
    /// </summary>
    public List<AppBundleInfo> GetInappAppList(MageAppUILang lang) {
        if (_requestedInappTags == null) {
            _requestedInappTags = new Dictionary<MageAppUILang, List<AppBundleInfo>>();
        }
            
        var list = new List<AppBundleInfo>();
        if (!_requestedInappTags.ContainsKey(lang)) {
            if (_state != null) {
                var fullList = _state.GetInappTagsListForLanguage(lang);
                if (fullList != null) {
                    list = fullList.Where(t => t.IsLegit(lang)).GroupBy(x => x.appTag).Select(x => x.First()).ToList();
                }
            }
                
            _requestedInappTags.Add(lang, list);

            if (AppSettings.instance.promo.inappBannerUsageLog.processing.enabled) {
                CrossLogger.LogMsg(CrossLogger.MessageType.Info, AppSettings.instance.promo.inappBannerUsageLog.processing.messageColor, "CrossPromoState", "using v ", _state.codeVersion, " in in app banner loading.");
            } else {
                Log("using v ", _state.codeVersion, " in in app banner loading.");
            }

            SendConfigVersionAnalytics("configUsedVersion");
        } else {
            list = _requestedInappTags[lang].Where(t => t.IsLegit(lang)).GroupBy(x => x.appTag).Select(x => x.First()).ToList();
        }
        
        return list;
    }
    
    public string GetBannerBundleName(string appTag, MageAppUILang lang) {
        return _state.GetBannerBundleName(appTag, lang);
    }
    
    /// <summary>
    /// Accepts the remote version only when the key exists, its value is above zero and it differs
    /// from the saved state's version. Each rejection sends an rsNoUpdate event with its reason and
    /// stops.
    /// </summary>
    private void HandleRemoteUpdate() {
        _attemptsCounter++;
        
        SendStageAnalytics("rsRequest", _attemptsCounter);

        var configVersionKey = CPRemoteSettings.configVersionKey;
        if (!RemoteSettings.HasKey(configVersionKey)) {
            LogWarning("Remote Settings update failed; can not find key ", configVersionKey, ". No further actions required.");

            SendRSNoUpdateAnalytics("noKey", _attemptsCounter);
            
            return;
        }

        var codeVer = RemoteSettings.GetInt(configVersionKey);
        if (codeVer <= 0) {
            LogWarning("Remote Settings update failed; can not process value. Key = ", configVersionKey, ". No further actions required.");

            SendRSNoUpdateAnalytics("wrongValue", _attemptsCounter);
            
            return;
        }

        if (codeVer == _state.codeVersion) {
            Log("received Remote Settings update. Key = ", configVersionKey, ", value = ", codeVer, ". Value is the same as the one saved previously, no further actions required.");

            SendRSNoUpdateAnalytics("sameValue", _attemptsCounter);

            return;
        }

        Log("received Remote Settings update. Key = ", configVersionKey, ", value = ", codeVer, ". Saved instance is of v ", _state.codeVersion, ", so we'll proceed with config file update.");

        _waitingForUpdate = true;
        
        var withSharedConfig = RemoteSettings.GetBool(CPRemoteSettings.useSharedConfigKey);
        // The shared-config flag picks the path: the app's own tag builds a stand-alone path, and
        // an empty tag builds the shared one.
        var remoteConfigPath = !withSharedConfig ? CrossPromoState.BuildRemoteUri(AppSettings.instance.appInfo.appTag) : CrossPromoState.BuildRemoteUri(string.Empty);

        var storageServer = CrossStorageUtils.GetCurrentStorageType();

        Log("requesting ", !withSharedConfig ? "stand-alone" : "shared", " config from ", storageServer, " server at ", remoteConfigPath);

        SendStageAnalytics("configRequest", _attemptsCounter, codeVer, storageServer);
        
        // Taken now, so a later update that arrives before this one finishes keeps its own number.
        var attempt = _attemptsCounter;
        // The waiting flag is cleared only after processing, so the new state is already in place
        // before anything reading waitingForUpdate sees false.
        FileLoader.GetTextBlob(FileLoader.LoadSet.CROSS_PROMO, response => {
            ProcessRequestResponce(response, attempt, codeVer);

            _waitingForUpdate = false;
        }, remoteConfigPath);
    }
    
    /// <summary>
    /// Checks run in order: network error, unparsable content, a version differing from the one
    /// Remote Settings announced, then failure to save. The first that fails sends a configFailure
    /// event with its reason and leaves the old state in use. The state is replaced only after it
    /// is saved, so memory and disk hold the same version.
    /// </summary>
    private void ProcessRequestResponce(Response response, int attempt, int newCodeVersion) {
        var storageServer = CrossStorageUtils.GetStorageTypeFromUrl(response.Url);
        
        if (response.IsError) {
            LogError("received server responce with error. ", response.ErrorMessage, ". Url: ", response.Url);

            // Without connectivity the reason is NoInternet; otherwise it is the response status
            // code as text.
            if (Application.internetReachability == NetworkReachability.NotReachable) {
                SendConfigFailureEvent("NoInternet", attempt, newCodeVersion, storageServer);
            } else {
                SendConfigFailureEvent(response.StatusCode.ConvertToString(), attempt, newCodeVersion, storageServer);
            }            
            return;
        }

        var newState = CrossPromoState.CreateFromString(response.Content);
        if (newState == null) {
            LogError("received server responce. Can not process file content. Url: ", response.Url);

            SendConfigFailureEvent("parseError", attempt, newCodeVersion, storageServer);
            
            return;
        }

        if (newState.codeVersion != newCodeVersion) {
            LogWarning("received server responce. Version on server (", 
                       newState.codeVersion, ") is different from the requested one (", 
                       newCodeVersion, "). Url: ", response.Url);

            SendConfigFailureEvent("versionMismatch", attempt, newCodeVersion, storageServer);
            
            return;
        }

        if (!newState.SaveToFile()) {
            LogError("failed to save new data to the device. Url: ", response.Url);

            SendConfigFailureEvent("saveError", attempt, newCodeVersion, storageServer);
            
            return;
        }

        _state = newState;

        Log("successfully updated from server (new version is ", newCodeVersion, ")");

        SendStageAnalytics("configUpdate", attempt, newCodeVersion, storageServer);
    }
    
    private void SendConfigVersionAnalytics(string parameter) {
        var eventData = new Dictionary<string, object> {
            {parameter, _state.codeVersion}
        };

        SendAnalytics(eventData);
    }

    private void SendRSNoUpdateAnalytics(string reason, int attempt) {
        var eventData = new Dictionary<string, object> {
            {"rsNoUpdateReason", reason}
        };

        SendStageAnalytics("rsNoUpdate", attempt, eventData);
    }

    private void SendConfigFailureEvent(string reason, int attempt, int version, string server) {
        var eventData = new Dictionary<string, object> {
            {"configFailureReason", reason}
        };

        SendStageAnalytics("configFailure", attempt, version, server, eventData);
    }

    /// <summary>
    /// Dictionary.Add throws on a duplicate key, so otherParams must not already hold version,
    /// server, stage or attempt. A parse failure thus sends configFailureReason, version, server,
    /// stage and attempt together.
    /// </summary>
    private void SendStageAnalytics(string stage, int attempt, int version, string server, Dictionary<string, object> otherParams = null) {
        var eventData = otherParams ?? new Dictionary<string, object>();

        eventData.Add("version", version);
        eventData.Add("server", server);
        
        SendStageAnalytics(stage, attempt, eventData);
    }
    
    private void SendStageAnalytics(string stage, int attempt, Dictionary<string, object> otherParams = null) {
        var eventData = otherParams ?? new Dictionary<string, object>();

        eventData.Add("stage", stage);
        eventData.Add("attempt", attempt);
        
        SendAnalytics(eventData);
    }

    /// <summary>
    /// Every event goes out under the one loading-config event name; only the logging differs with
    /// the analytics log setting.
    /// </summary>
    private void SendAnalytics(Dictionary<string, object> eventData) {
        var evtName = CPAnalytics.loadingConfigEvent;

        if (_logSettings.analytics.enabled) {
            CPAnalytics.SendEventAndLog(evtName, eventData, _logSettings.analytics.messageColor);
        } else {
            CPAnalytics.SendEvent(evtName, eventData);
        }
    }

	/// <summary>
	/// Order matters: the state must be loaded before the saved-version analytics read its
	/// codeVersion. The first update check then runs at once, before the handler is registered for
	/// later updates.
	/// </summary>
	protected override void DoAwake() {
		// create state from disc
        _state = CrossPromoState.CreateInstanceFromSavedData();
        
        // report analytics
        SendConfigVersionAnalytics("configSavedVersion");
        
        // request update
        HandleRemoteUpdate();
        // The delegate is kept so DoDestroy can unsubscribe the same instance.
        _remoteUpdateHandler = new RemoteSettings.UpdatedEventHandler(HandleRemoteUpdate);
        RemoteSettings.Updated += _remoteUpdateHandler;
	}

    protected override void DoDestroy() {
        if (_remoteUpdateHandler != null) {
            RemoteSettings.Updated -= _remoteUpdateHandler;
        }
    }
}
}
