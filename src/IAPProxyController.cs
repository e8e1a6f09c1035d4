/*
 * Routes in-app purchase commands and purchase-screen requests that arrive over the Messenger
 * event bus, works out the player's country, and sorts the player into a paying category.
 * IAPProxyController registers its bus listeners in DoAwake and removes them in DoDestroy. It
 * builds the purchase view from a prefab chosen by language and sets that view's mode bits in
 * AppState. On close it broadcasts one event at once and another after a delay, releasing the view
 * in between. CountryAnalyzer takes the country from a stored value, from remote settings, or from
 * matching currency, system language and UTC offset against a JSON config. That config is kept in
 * local prefs and downloaded again when the remote version number is higher. MonetisationService
 * combines shared info, a monetisation config, that country and total play time into a UserType,
 * which it raises as an event, tracks and saves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Beldero.Utils;
using RENNOVIA.Services.IAP;
using UnityEngine;
using UnityEngine.Analytics;

/// <summary>
/// In Application Purchase (IAP) Controller class.
/// Перехватывает команды на совершение покупок.
/// </summary>

public class IAPProxyController : GlobalSingletonBehaviour<IAPProxyController> {
  // Purchase already in process
  private bool __purchaseInProcess = false;
  /// <summary>
  /// Filled on first read of localPrefs from MgLocalPrefs.instance and reused after that.
  /// </summary>
  private static MgLocalPrefs _localPrefs;
  private static MgLocalPrefs localPrefs {
    get {
      if (_localPrefs == null) {
        _localPrefs = MgLocalPrefs.instance;
      }

      return _localPrefs;
    }
  }

  // Use validation
  private bool _useValidation = false;
  // Info already shared
  private bool _isInfoShared = false;
  private const string _useValidationKey = "IAPProxyController_useValidation";
  private const string _lastCountryCodeKey = "IAPProxyController_lastCountryCode";

  /// <summary>
  /// Set in DoAwake; Start and ReceiveMageIAPMetaInfo use it, so they must not run before DoAwake.
  /// </summary>
  private InAppProducts _InAppProducts = null;
  /// <summary>
  /// Kept in a field so DoDestroy removes the same delegate that DoAwake added to
  /// RemoteSettings.Updated.
  /// </summary>
  private RemoteSettings.UpdatedEventHandler remoteUpdateHandler;

  // UI
  private MageAppUIViewMode _iapUIViewMode = MageAppUIViewMode.none; // Modes for all UI
  private GameObject _iapUIViewInstance = null; // View Object.

  /// <summary>
  /// True from the start of CloseInAppUIView until its delayed callback runs; close requests
  /// arriving in that window are ignored.
  /// </summary>
  bool __isclosing = false;

  private bool __requestUpdatePurchase = true;

  /// <summary>
  /// Product remembered when the view opens; IAPAction.Purchase buys this one rather than the id
  /// sent with the command.
  /// </summary>
  private string __activeProductName = string.Empty;

  // Is Initialized
  public bool IsInitialized { get { return false; } }
  /// <summary>
  /// MonetisationService subscribes here in its static constructor.
  /// </summary>
  public event Action OnInitializedComplite;

  /// <summary>
  /// Gets the iso currency code.
  /// Возвращает Код валюты на разных языках
  /// </summary>
  /// <returns>The iso currency code.</returns>
  public string getIsoCurrencyCode() {
    return string.Empty;
  }

  /// <summary>
  /// Initialize
  /// </summary>
  public void Initialize(List<IAPProduct> products, string store_name = null) {}
  /// <summary>
  /// Восстановление покупок и обработка состояния
  /// </summary>
  public void RestoreProducts() {
    // The Restore result is sent only when the event table holds the key, that is, after some
    // listener has registered it. The result is always reported as successful and carries
    // "forceFlag" as its last argument.
    if (Messenger.eventTable.ContainsKey("mg_iapActionComplete")) {
      Messenger.Broadcast<IAPAction, string, bool, string>("mg_iapActionComplete", IAPAction.Restore, string.Empty, true, "forceFlag");
    }
  }

  /// <summary>
  /// Производит покупку Объекта в магазине.
  /// </summary>
  public void DoPurchase(string productName) {}

  /// <summary>
  /// Сообщает о готовности данных продуктов.
  /// </summary>
  void OnRequestProductData() {
    // Answers each mg_iapReqProduct request with the current IsInitialized value.
    Messenger.Broadcast<bool>("mg_iapReqProductComplete", IsInitialized);
  }


  /// <summary>
  /// Создает и отображает экран(версию) IAP  по кнопке:
  /// 1) Получит выбранную версию языка ( если нет, то берется язык по умолчанию)
  /// 2) Загружает префаб с заданным языком
  /// 3) Создает в текущей сцене экземпляр префаба
  /// </summary>
  private void OnCreateUIView(string activeProductName, GameObject parentUIView) {
    // mg_iapShowUIView reports false when CreateInAppUIView declines: the free app redirects to
    // the full version, a view is already open, or the prefab fails to load.
    bool viewCreated = false;

    if (CreateInAppUIView(activeProductName, parentUIView)) {
      __activeProductName = activeProductName;
      viewCreated = true;
    }

    Messenger.Broadcast<bool>("mg_iapShowUIView", viewCreated);
  }

  /// <summary>
  /// Закрывает экран(версию) IAP и отображает прежний экран.
  /// </summary>
  void OnCloseUIView(bool refreshBoughtProducts) {
    CloseInAppUIView(refreshBoughtProducts);
  }

  /// <summary>
  /// Purchase uses the product stored when the view opened, PurchasePick uses productId, and any
  /// other action value is ignored.
  /// </summary>
  public void OnAction(IAPAction cmd, string productId) {
    switch (cmd) {
      case IAPAction.Restore:
        RestoreProducts();
        break;
      case IAPAction.Purchase:
        DoPurchase(__activeProductName);
        break;
      case IAPAction.PurchasePick:
        DoPurchase(productId);
        break;
    }
  }

  /// <summary>
  /// Инициализация значений и состояний
  /// </summary>
  void ResetState() {
    __purchaseInProcess = false;
  }

  /// <summary>
  /// Order: clear state, take the InAppProducts singleton, start CountryAnalyzer, register the four
  /// bus listeners, then apply remote settings once now and subscribe for later updates.
  /// </summary>
  protected override void DoAwake() {
    base.DoAwake();
    ResetState();

    _InAppProducts = InAppProducts.instance;
    CountryAnalyzer.Init();

    // App Controler From Mage
    Messenger.AddListener("mg_iapReqProduct", OnRequestProductData);
    // Request form InAppBuyButton:
    Messenger.AddListener<string, GameObject>("mg_iapCreateUIView", OnCreateUIView);
    Messenger.AddListener<bool>("mg_iapCloseUIView", OnCloseUIView);
    Messenger.AddListener<IAPAction, string>("mg_iapAction", OnAction);


    HandleRemoteUpdate();
    remoteUpdateHandler = HandleRemoteUpdate;
    RemoteSettings.Updated += remoteUpdateHandler;
  }

  /// <summary>
  /// Each listener is removed only when its event key is still in the event table.
  /// </summary>
  protected override void DoDestroy() {
    if (remoteUpdateHandler != null) {
      RemoteSettings.Updated -= remoteUpdateHandler;
    }

    if (Messenger.eventTable.ContainsKey("mg_iapReqProduct")) {
      Messenger.RemoveListener("mg_iapReqProduct", OnRequestProductData);
    }

    if (Messenger.eventTable.ContainsKey("mg_iapCreateUIView")) {
      Messenger.RemoveListener<string, GameObject>("mg_iapCreateUIView", OnCreateUIView);
    }

    if (Messenger.eventTable.ContainsKey("mg_iapCloseUIView")) {
      Messenger.RemoveListener<bool>("mg_iapCloseUIView", OnCloseUIView);
    }

    if (Messenger.eventTable.ContainsKey("mg_iapAction")) {
      Messenger.RemoveListener<IAPAction, string>("mg_iapAction", OnAction);
    }

    base.DoDestroy();
  }

  // Handle remote settings updates
  void HandleRemoteUpdate() {
  }

  /// <summary>
  /// Extracts country code from iap metainfo
  /// Metainfo contained in string of the follow format: "1.00_US" or "1.00@US", other types of string can lead to undefined behaviour
  /// </summary>
  /// <param name="info"> IAP meta info in string format "1.00_XX" or "1.00@XX"</param>
  /// <returns>two letter country code</returns>
  private string IAPMetaInfoToCodeCountry(string info) {
    // Splits on either separator and drops empty pieces, then returns the second piece. "1.00_US"
    // gives ["1.00","US"] and so "US". "1.00" gives one piece and returns an empty string, and
    // "1.00_US_X" still returns "US".
    char[] sep = new char[2] {'_', '@'};
    string[] unityMetaInfoArray = info.Split(sep, StringSplitOptions.RemoveEmptyEntries);

    if (unityMetaInfoArray != null &&
        unityMetaInfoArray.Length >= 2) {
      return unityMetaInfoArray[1];
    }

    return string.Empty;
  }


  /// <summary>
  /// Called with an IAP meta info string; a null or empty string, or one with no country part,
  /// changes nothing.
  /// </summary>
  public void ReceiveMageIAPMetaInfo(string info) {
    if (string.IsNullOrEmpty(info)) return;

    string codeCountry = IAPMetaInfoToCodeCountry(info);
    DebugUILog(
      new string[] {
        "IAPProxyController: Received IAP info:",
        info,
        "  Country: ",
        codeCountry
      }
    );

    if (string.IsNullOrEmpty(codeCountry)) {
      DebugUILog(
        new string[] {"IAPProxyController: ReceiveMageIAPMetaInfo: county string is empty."}
      );
      return;
    }

    // The code is converted with UN passed as the fallback. Its int value is written under
    // _lastCountryCodeKey and the prefs are saved at once.
    _InAppProducts.CountryCode = codeCountry.ConvertToEnum<MageAppCountryCode>(MageAppCountryCode.UN);
    localPrefs.SetInt(_lastCountryCodeKey, (int)_InAppProducts.CountryCode);
    localPrefs.Save(true);
    DebugUILog("IAPProxyController: Saved Country Code:", _InAppProducts.CountryCode.ToString());
  }

  /// <summary>
  /// ApplicationController Start is called at end of all Start.
  /// </summary>
  void Start() {
    // Start runs after every Awake, so _InAppProducts is already set; DoRunInit is called before
    // the product list is read and passed on.
    _InAppProducts.DoRunInit();
    Initialize(_InAppProducts.GetInAppProducts());
  }

  // UI
  public MageAppUIViewMode iapUIViewMode { get { return _iapUIViewMode; } }

  // Create the view and active
  bool CreateInAppUIView(string productId, GameObject parentUIView) {

    AppSettings appSettings = AppSettings.instance;

    // For the free build, if the full-version app is installed, the full-version screen is
    // requested instead and no purchase view is created.
    if (appSettings.appInfo.activeAppType == MageAppType.free
      && SysUtilsProxy.AppIsInstalled(appSettings.appInfo.GetFullVersionAppUrl())) {
      Messenger.Broadcast<FVTAction>("mg_fvtAction", FVTAction.CreateUIView);
      return false;
    }

    // Check is not creating
    if (_iapUIViewInstance != null || _iapUIViewMode != MageAppUIViewMode.none) {
      return false;
    }

    // Load all
    var dicIAPs = AppSettings.instance.iap.uriPrefabs;
    // The prefab path is chosen from the language-keyed map by the current language, with the
    // default UI language passed as the fallback key.
    string uriPrefab = dicIAPs.SafeGetByDefKey(GlobalSingletonBehaviour<AppState>.instance.currentLang, AppSettings.instance.ui.defaultLang);
    // Resources.Load returns null for a missing path, and the as cast yields null for a
    // non-GameObject asset; either case aborts before any state changes.
    GameObject iapGameObj = Resources.Load(uriPrefab) as GameObject;

    if (iapGameObj == null)
      return false;

    // User input stays off while the view is open; CloseInAppUIView turns it back on.
    MouseEmulator.Instance.UserInput = false;
    _iapUIViewInstance = UnityEngine.Object.Instantiate(iapGameObj);
    _iapUIViewMode = AppSettings.instance.iap.uiViewMode;
    // The IAP mode bits are ORed into the app-wide flags so that other modes already set remain;
    // RealaseInAppUIView clears only these bits with &= ~.
    GlobalSingletonBehaviour<AppState>.instance.uiViewMode |= _iapUIViewMode;
    _iapUIViewInstance.name = iapGameObj.name;

    // Setting transform.parent keeps the world position, so the prefab's local position and scale
    // are copied afterwards to place the view relative to its parent as the prefab defines.
    if (parentUIView) {
      _iapUIViewInstance.transform.parent = parentUIView.transform;
      _iapUIViewInstance.transform.localPosition = iapGameObj.transform.localPosition;
      _iapUIViewInstance.transform.localScale = iapGameObj.transform.localScale;
    }

    __activeProductName = productId;

    return true;
  }

  // by button.
  void CloseInAppUIView(bool refreshedPurchases) {
    if (__isclosing) {
      return;
    }
    __isclosing = true;

    // Just active parent game object.
    if (!gameObject.activeSelf)
      gameObject.SetActive(true);

    MouseEmulator.Instance.UserInput = true;

    // Send message before close on Monetizer and Ads controllers
    Messenger.Broadcast<bool>("mg_iapUIViewBeforeClose", refreshedPurchases);

    var settings = AppSettings.instance.iap;

    StartCoroutine(MgCoroutineHelper.WaitThenCallback(settings.timeWaitBeforeClose, () => {
      RealaseInAppUIView();
      Messenger.Broadcast<bool>("mg_iapUIViewAfterClose", refreshedPurchases);
      __isclosing = false;
    }));
  }

  /// <summary>
  /// Clears purchase state, removes the IAP bits from AppState and destroys the view. It returns
  /// true when no IAP mode was set, which it checks before resetting the mode.
  /// </summary>
  public bool RealaseInAppUIView() {
    ResetState();
    var appState = GlobalSingletonBehaviour<AppState>.instance;
    appState.uiViewMode &= ~_iapUIViewMode;

    bool isblock = (_iapUIViewMode == MageAppUIViewMode.none);
    _iapUIViewMode = MageAppUIViewMode.none;

    if (_iapUIViewInstance != null) {
      UnityEngine.Object.Destroy(_iapUIViewInstance);
      _iapUIViewInstance = null;
    }

    return isblock;
  }

  private static void DebugUILog(params string[] text) {
  }

  private void TryShareInfo() {
    if (_isInfoShared) return;
    ShareInfo();
    _isInfoShared = true;
  }

  static void ShareInfo() {
    string sharedstring = AppSettings.instance.appInfo.appTag;
    RENNOVIA.Services.Android.AndroidMessages.SendMessage(RENNOVIA.Services.Android.AndroidMessages.SendAction.IAPShares, sharedstring);
  }

  /// <summary>
  /// Reads messages stored under the IAPShares action; MonetisationService treats any non-empty
  /// result as a paying user.
  /// </summary>
  public static string[] GetSharedInfo() {
    return RENNOVIA.Services.Android.AndroidMessages.ReadMessages(RENNOVIA.Services.Android.AndroidMessages.SendAction.IAPShares);
  }

  /// <summary>
  /// Request other apps with same products for share product info.
  /// </summary>
  public static void RequestSharedInfo() {
    // The request is sent only when the launch count is exactly 1.
    if (RennoviaSomeAnalytics.currentGameLaunchCount == 1) {
      RENNOVIA.Services.Android.AndroidMessages.SendMessage(RENNOVIA.Services.Android.AndroidMessages.SendAction.IAPShareRequest, "=)");
    }
  }
}

public static class CountryAnalyzer
{
  /// <summary>
  /// Shape of the country config JSON read with JsonUtility: version is compared with the remote
  /// version, and each Country entry is matched in checkCountry.
  /// </summary>
  public class CountryChecker
  {
    public int version;
    public Country[] countries;

    [Serializable]
    public struct Country
    {
      /// <summary>
      /// Must equal a MageAppCountryCode name for Enum.Parse to succeed; otherwise the result is
      /// UN.
      /// </summary>
      public string code;
      public string[] systemLanguage;
      /// <summary>
      /// Compared with TimeSpan.ToString output, for example "03:00:00" or "-05:00:00", so entries
      /// need that exact form.
      /// </summary>
      public string[] utcOffset;
      public string[] currencyName;
    }
  }


  public const string CONFIG_FILENAME = "country_config.json";
  private const string RESOURCE_CONFIG_NAME = "ad/country_config";

  private static readonly string RS_USER_COUNTRY_CONFIG_VERSION = AnalyticsKey.Create(new RennoviaAnalyticsKey("ad", "configCountryVersion"));
  public static readonly string RS_USER_COUNTRY = AnalyticsKey.Create(new RennoviaAnalyticsKey("ad", KEY_USER_COUNTRY));
  /// <summary>
  /// Being a const, it is fixed at compile time, so RS_USER_COUNTRY can use it even though it is
  /// declared above.
  /// </summary>
  private const string KEY_USER_COUNTRY = "userCountry";
  private const string KEY_USER_COUNTRY_CONFIG = "userCountryJson";

  /// <summary>
  /// Holds the result of the stored value or of checkCountry; userCountry returns it.
  /// </summary>
  private static MageAppCountryCode country;
  private static bool countryWasChecked = false;

  private static bool rsWasUpdated = false;
  private static bool appstateWasInited = false;
  private static Dictionary<string, object> paramsForAnalytics = new Dictionary<string, object>();

  public static MageAppCountryCode userCountry
  {
    get
    {
      // A stored value exists only when remote settings once gave a parseable country (see
      // checkCountry), and it skips the guess entirely.
      if (MgLocalPrefs.instance.GetValue<MageAppCountryCode>(KEY_USER_COUNTRY, ref country))
      {
        countryWasChecked = true;
      }

      // Guesses are not stored, so the check and its event run once a session.
      if (!countryWasChecked)
      {
        // Cleared first because checkCountry adds its own keys, and Dictionary.Add throws on a
        // duplicate key.
        paramsForAnalytics.Clear();
        checkCountry();
        countryWasChecked = true;

        paramsForAnalytics.Add("game_launch_number", RennoviaSomeAnalytics.currentGameLaunchCount);
        paramsForAnalytics.Add("minutes_after_first_launch", RennoviaSomeAnalytics.timeAfterFirstLaunchInMinutes);
        paramsForAnalytics.Add("conclusion", country.ToString());

        var key = AnalyticsKey.Create(new RennoviaAnalyticsKey("ads", KEY_USER_COUNTRY).SetStore());

        GlobalSingletonBehaviour<AnalyticsService>.instance.TrackEvent(key, paramsForAnalytics);
      }

      return country;
    }
  }

  /// <summary>
  /// Does nothing once a country is stored. Otherwise it seeds the config from the bundled resource
  /// if prefs hold none, then waits until both RemoteSettings has updated and AppState has
  /// initialized, in either order, before startLoadFile.
  /// </summary>
  public static void Init()
  {
    if (MgLocalPrefs.instance.HasKey(KEY_USER_COUNTRY)) return;
    if (!MgLocalPrefs.instance.HasKey(KEY_USER_COUNTRY_CONFIG))
      MgLocalPrefs.instance.SetValue<string>(KEY_USER_COUNTRY_CONFIG, Resources.Load<TextAsset>(RESOURCE_CONFIG_NAME).text);
    RemoteSettings.Updated += rsUpdated;
    AppState.OnInited += appstateInited;
  }

  private static void rsUpdated()
  {
    // Unsubscribes itself so that only the first remote update counts.
    RemoteSettings.Updated -= rsUpdated;
    rsWasUpdated = true;
    if (appstateWasInited)
    {
      startLoadFile();
    }
  }

  private static void appstateInited()
  {
    appstateWasInited = true;
    if (rsWasUpdated)
    {
      startLoadFile();
    }
  }

  private static void startLoadFile()
  {
    int serverVersion = RemoteSettings.GetInt(RS_USER_COUNTRY_CONFIG_VERSION, -1);
    // -1 is the fallback for a missing key, and in that case nothing is downloaded.
    if (serverVersion == -1) return;

    string json = null;
    MgLocalPrefs.instance.GetValue<string>(KEY_USER_COUNTRY_CONFIG, ref json);
    var config = JsonUtility.FromJson<CountryChecker>(json);
    // For example, a server version of 3 against a stored config version of 2 triggers a download;
    // an equal or lower server version keeps the stored config.
    if (serverVersion > config.version)
    {
      string url = RENNOVIA.FileStorage.Client.AppConfigContainer + "/release/" + CONFIG_FILENAME;
      RENNOVIA.FileStorage.FileLoader.GetTextBlob(RENNOVIA.FileStorage.FileLoader.LoadSet.ProtoApp, loaderCallback, url);
    }
  }

  /// <summary>
  /// The download replaces the stored config only if it parses to a non-null object; a bad response
  /// leaves the previous config in place.
  /// </summary>
  private static void loaderCallback(RESTClient.RestResponse response)
  {
    if (response.IsError || response.Content == null)
    {
      return;
    }

    // Everything before the first '{' in the response is dropped, so a prefix in front of the JSON
    // body does not stop parsing; a body with no '{' is kept whole and fails to parse below.
    var jsonContent = response.Content.Substring(Math.Max(0, response.Content.IndexOf('{')));
    try
    {
      var cc = JsonUtility.FromJson<CountryChecker>(jsonContent);
      if (cc == null) { throw new Exception(); }
    }
    catch (Exception)
    {
      Debug.LogError("Bad json for CountryAnalyther");
      return;
    }

    // Only the stored JSON changes; a country already worked out this session is not recalculated.
    MgLocalPrefs.instance.SetValue<string>(KEY_USER_COUNTRY_CONFIG, jsonContent);
    MgLocalPrefs.instance.Save(true);
  }

  /// <summary>
  /// Tries in order: the remote country value; a currency used by exactly one country; the
  /// currency's countries filtered by language and offset; all countries filtered by language and
  /// offset; and finally UN. Only the remote value is persisted.
  /// </summary>
  private static void checkCountry()
  {
    string rsResult = RemoteSettings.GetString(RS_USER_COUNTRY, "no_connection");
    paramsForAnalytics.Add("rs_result", rsResult);
    // "no_connection" is the fallback for a missing key; it and the two group names fall through
    // to the local guess.
    if (rsResult != "no_connection" && rsResult != "RestOfWorld" && rsResult != "AllCurrentUsers")
    {
      try
      {
        country = (MageAppCountryCode)System.Enum.Parse(typeof(MageAppCountryCode), rsResult);
      }
      catch (Exception)
      {
        // An unparseable remote value gives UN without storing it, so the check runs again next
        // session.
        country = MageAppCountryCode.UN; return;
      }
      MgLocalPrefs.instance.SetValue(KEY_USER_COUNTRY, country);
      return;
    }

    string json = null;
    MgLocalPrefs.instance.GetValue<string>(KEY_USER_COUNTRY_CONFIG, ref json);
    var config = JsonUtility.FromJson<CountryChecker>(json);

    // One code is listed under each currency its entry names. If a code appears twice, the later
    // entry wins in countryNameToCountry.
    var currencyToCountries = new Dictionary<string, List<string>>();
    var countryNameToCountry = new Dictionary<string, CountryChecker.Country>();

    foreach (var c in config.countries)
    {
      foreach (var n in c.currencyName)
      {
        if (!currencyToCountries.ContainsKey(n)) { currencyToCountries[n] = new List<string>(); }
        currencyToCountries[n].Add(c.code);
      }
      countryNameToCountry[c.code] = c;
    }

    // The currency code is taken from the IAPProxyController singleton and also recorded for
    // analytics.
    var isoCode = GlobalSingletonBehaviour<IAPProxyController>.instance.getIsoCurrencyCode();
    paramsForAnalytics.Add("user_currency", isoCode);
    if (currencyToCountries.ContainsKey(isoCode))
    {
      var fromCountries = currencyToCountries[isoCode];
      // For example, a currency listed by a single country picks that country without looking at
      // language or offset.
      if (fromCountries.Count == 1)
      {
        try
        {
          country = (MageAppCountryCode)System.Enum.Parse(typeof(MageAppCountryCode), fromCountries[0]);
        }
        catch (Exception)
        {
          country = MageAppCountryCode.UN; return;
        }
        return;
      }

      var sysLang = Application.systemLanguage.ToString();
      var utcOffset = System.TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now).ToString();
      paramsForAnalytics.Add("user_language", sysLang);
      paramsForAnalytics.Add("user_utc_offset", utcOffset);
      foreach (var cc in fromCountries)
      {
        var cData = countryNameToCountry[cc];
        // Both the system language name and the offset string must be listed; the first match in
        // config order wins.
        if (cData.systemLanguage.Contains(sysLang) && cData.utcOffset.Contains(utcOffset))
        {
          try
          {
            country = (MageAppCountryCode)System.Enum.Parse(typeof(MageAppCountryCode), cData.code);
          }
          catch (Exception)
          {
            country = MageAppCountryCode.UN; return;
          }
          return;
        }
      }
    }
    else
    {
      // Used when the currency is not in the config at all: every country is scanned by language
      // and offset instead.
      var sysLang = Application.systemLanguage.ToString();
      var utcOffset = System.TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now).ToString();
      paramsForAnalytics.Add("user_language", sysLang);
      paramsForAnalytics.Add("user_utc_offset", utcOffset);
      foreach (var cc in config.countries)
      {
        if (cc.systemLanguage.Contains(sysLang) && cc.utcOffset.Contains(utcOffset))
        {
          try
          {
            country = (MageAppCountryCode)System.Enum.Parse(typeof(MageAppCountryCode), cc.code);
          }
          catch (Exception)
          {
            country = MageAppCountryCode.UN; return;
          }
          return;
        }
      }
    }

    // No rule matched, so the country is UN.
    country = MageAppCountryCode.UN; return;
  }
}

public static class MonetisationService
{
  /// <summary>
  /// The time fields are minutes compared with total play time, and the three country lists choose
  /// which pair of thresholds applies.
  /// </summary>
  public class MonetisationConfig
  {
    public int timeX;
    public int timeY1;
    public int timeY2;
    public int timeZ1;
    public int timeZ2;
    public int timeW1;
    public int timeW2;
    public string[] countriesConditionallyPoor;
    public string[] countriesConditionallyRich;
    public string[] countriesRich;
  }
  public class UserCategoryEventArgs : EventArgs
  {
    public UserType userType;
    public UserCategoryEventArgs(UserType userType) { this.userType = userType; }
  }
  /// <summary>
  /// The int values 0, 1 and 2 are what KEY_USER_LAST_CATEGORY stores.
  /// </summary>
  public enum UserType
  {
    free, possiblyPaying, paying
  }



  public const string CONFIG_FILENAME = "monetisation_config.json";
  private const string RESOURCE_CONFIG_NAME = "ad/monetisation_config";

  public static readonly string RS_MONETISATION_CONFIG = AnalyticsKey.Create(new RennoviaAnalyticsKey("ad", "configMonetisation"));
  private static readonly string AK_USER_CATEGORY_SET = AnalyticsKey.Create(new RennoviaAnalyticsKey("ad", "userCategory").SetStore());
  private static readonly string AK_USER_CATEGORY_CHANGEED = AnalyticsKey.Create(new RennoviaAnalyticsKey("ad", "userCategoryChanged").SetStore());

  private const string KEY_USER_LAST_CATEGORY = "userLastCategory";

  public static int _void;
  /// <summary>
  /// Runs on first use of MonetisationService and obtains the IAPProxyController singleton at that
  /// point to subscribe to its event.
  /// </summary>
  static MonetisationService()
  {
    var inapInit = GlobalSingletonBehaviour<IAPProxyController>.instance;
    inapInit.OnInitializedComplite += OnInappinitialized;
  }

  public static event EventHandler<UserCategoryEventArgs> UserCategoryChanged;

  static bool wasInited = false;

  /// <summary>
  /// wasInited is set before the calculation, so at most one calculation runs per session from
  /// either entry point.
  /// </summary>
  public static void ManualInit()
  {
    if (!wasInited)
    {
      wasInited = true;
      calcUserCategory();
    }
  }

  private static void OnInappinitialized()
  {
    // ManualInit is passed to WaitThenCallback with 2 rather than called directly from the event.
    MgCoroutineHelper.StartCoroutine(MgCoroutineHelper.WaitThenCallback(2, () =>
    {
      ManualInit();
    }));
  }

  private static void SendUserCategoryChanged(UserType userType)
  {
    // The event is raised with a null sender.
    if (UserCategoryChanged != null) { UserCategoryChanged(null, new UserCategoryEventArgs(userType)); }

    GlobalSingletonBehaviour<AnalyticsService>.instance.TrackEvent(AK_USER_CATEGORY_SET, new Dictionary<string, object>() {
      { "category", userType.ToString() },
      });

    // lastCategory starts as the new value, so if nothing is stored no change event is tracked. If
    // stored 0 meets a new paying result, the transition is "from_free_to_paying".
    int lastCategory = (int)userType;
    MgLocalPrefs.instance.GetInt(KEY_USER_LAST_CATEGORY, ref lastCategory);
    if (lastCategory != (int)userType)
    {
      GlobalSingletonBehaviour<AnalyticsService>.instance.TrackEvent(AK_USER_CATEGORY_CHANGEED, new Dictionary<string, object>() {
        { "transition", string.Format("from_{0}_to_{1}", ((UserType)lastCategory).ToString(), userType.ToString()) },
        });
    }
    MgLocalPrefs.instance.SetInt(KEY_USER_LAST_CATEGORY, (int)userType);
    MgLocalPrefs.instance.Save(true);
  }

  private static void calcUserCategory()
  {

    // Any non-empty shared info makes the user paying before config, country or play time are
    // checked.
    var sharedInfo = IAPProxyController.GetSharedInfo();
    Debug.LogWarning("sharedInfo = " + sharedInfo);
    if (sharedInfo != null)
    {
      Debug.LogWarning("sharedInfo.Length = " + sharedInfo.Length);
      foreach (var item in sharedInfo)
      {
        Debug.LogWarning("sharedInfo item = " + item);
      }
    }


    if (sharedInfo != null && sharedInfo.Length > 0)
    {
      SendUserCategoryChanged(UserType.paying);
      return;
    }

    MonetisationConfig config = null;
    try
    {

      // A missing, empty or unparseable remote config falls back to the bundled resource.
      var json = RemoteSettings.GetString(RS_MONETISATION_CONFIG, null);
      if (string.IsNullOrEmpty(json)) { throw new Exception(); }

      config = JsonUtility.FromJson<MonetisationConfig>(json);
      if (config == null) { throw new Exception(); }
    }
    catch (Exception)
    {
      config = JsonUtility.FromJson<MonetisationConfig>(Resources.Load<TextAsset>(RESOURCE_CONFIG_NAME).text);
    }

    // Reading userCountry runs the country check if it has not been done this session.
    var userCountry = CountryAnalyzer.userCountry.ToString();

    int timePoor;
    int timeRich;
    // For example, with Y1=30 and Y2=120 for a conditionally poor country: 150 minutes gives free,
    // 60 gives possiblyPaying and 10 gives paying. For a country in no list timePoor is 0, so any
    // non-negative time below timeX gives possiblyPaying.
    if (config.countriesConditionallyPoor.Contains(userCountry)) { timePoor = config.timeY1; timeRich = config.timeY2; }
    else if (config.countriesConditionallyRich.Contains(userCountry)) { timePoor = config.timeZ1; timeRich = config.timeZ2; }
    else if (config.countriesRich.Contains(userCountry)) { timePoor = config.timeW1; timeRich = config.timeW2; }
    else { timeRich = config.timeX; timePoor = 0; }

    if (RennoviaSomeAnalytics.totalGameTimeInMinutes >= timeRich) { SendUserCategoryChanged(UserType.free); }
    else if (RennoviaSomeAnalytics.totalGameTimeInMinutes >= timePoor) { SendUserCategoryChanged(UserType.possiblyPaying); }
    else { SendUserCategoryChanged(UserType.paying); }
  }
}
