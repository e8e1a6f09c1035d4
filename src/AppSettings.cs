/*
 * Holds the application's configuration as one ScriptableObject that is loaded lazily from
 * Resources through the static instance property and cached. Nested serializable classes group the
 * settings by concern: app identity and versions, scene indices, push notifications, analytics
 * key, file storage, Firebase, in-app purchases, cross promotion, UI and effects. Much of
 * AppInformation is kept in dictionaries keyed by MageAppType and read through the active app
 * type, so changing that one field changes which product name, version, bundle ids, Google keys
 * and split-binary flag are returned. The promo log classes call back into AppSettings.instance,
 * so they need the singleton to be loadable. FullInspector attributes decide grouping, order and
 * visibility in the editor, and private setters stop outside code from assigning.
 */
using UnityEngine;
using System;
using FullInspector;
using System.Collections.Generic;
using RENNOVIA.FileStorage;

/// <summary>
/// Параметры приложения.
/// 
/// </summary>
public class AppSettings : BaseScriptableObject<FullSerializerSerializer>
{
  private const string appConfigFolderPath = "Assets/AppConfig/";
  /// <summary>
  /// Base name handed to PrjSettings.GetAssetNameToActivePlatform to build assetFullName, the
  /// platform-specific asset name that instance loads.
  /// </summary>
  private const string assetName = "AppSettings";
  /// <summary>
  /// Folder that instance passes to CreateFromResources together with assetFullName and the
  /// ".asset" extension.
  /// </summary>
  private const string subPath = "Settings/";
  private const string bundleVersionPattern = @"^([\d\.]+)$";
  /// <summary>
  /// Cached singleton. It stays null until the first read of instance and is then reused for every
  /// later read.
  /// </summary>
  private static AppSettings _instance = null;

  // Platform restricted settings
  PrjSettings.PrjPlatformSettings _prjActivePlatformSettings = null;

  // property settings =====================
  [InspectorMargin(16)]
  [InspectorHeader("Параметры Application")]
  [ShowInInspector]
  [InspectorOrder(1)]
  [InspectorCategory("App Info")]
  public AppInformation appInfo;

  /// <summary>
  /// Scene build indices. The obsolete Scene property returns this same object.
  /// </summary>
  [InspectorMargin(20)]
  [InspectorDivider]
  [InspectorTooltip("Параметры конфигурации сцен")]
  [InspectorHeader("Конфигурация сцен")]
  [InspectorCategory("Scene")]
  [InspectorOrder(50)]
  [ShowInInspector]
  public SceneSettings scene;

  // private/internal fields =====================
  [InspectorHidePrimary]
  [SerializeField]
  // PNS
  private Dictionary<MageAppType, PNSSettings> _pnsList;

  /// <summary>
  /// Within the Services category, InspectorOrder sorts the entries: IAP 1, PNS list 10, FireBase
  /// 20, AppMetrika 30, file storage 40, promo 50, active platform 100.
  /// </summary>
  [InspectorMargin(20)]
  [InspectorHeader("AppMetrika")]
  [ShowInInspector]
  [InspectorCategory("Services")]
  [InspectorOrder(30)]
  public AppMetrikaSettings appMetrikaSettings;

  [InspectorMargin(20)]
  [InspectorHeader("File storage services")]
  [ShowInInspector]
  [InspectorCategory("Services")]
  [InspectorOrder(40)]
  public FileStorageSettings FileStorage;

  [InspectorMargin(20)]
  [InspectorHeader("FireBase")]
  [ShowInInspector]
  [InspectorCategory("Services")]
  [InspectorOrder(20)]
  public FireBaseSettings fireBaseSettings;

  [InspectorHeader("IAP: in-app purchases")]
  [InspectorMargin(20)]
  [InspectorName("IAP")]
  [InspectorCategory("Services")]
  [InspectorOrder(1)]
  [ShowInInspector]
  public IAPSettings iap;

  // Cross promotion
  [InspectorMargin(20)]
  [InspectorHeader("Cross promotion")]
  [InspectorName("Promo")]
  [InspectorCategory("Services")]
  [InspectorOrder(50)]
  [ShowInInspector]
  public PromoSettings promo;

  // UI
  [InspectorMargin(20)]
  [InspectorHeader("Параметры UI: язык, Resources, UIView")]
  [InspectorName("UI")]
  [InspectorCategory("UI")]
  [InspectorOrder(30)]
  [ShowInInspector]
  public UISettings ui;

  [InspectorMargin(20)]
  [InspectorHeader("Параметры Effects: fading")]
  [InspectorCategory("UI")]
  [InspectorOrder(30.1)]
  [ShowInInspector]
  public EffectSettings effect;

  #region Fields stret class info
  /// <summary>
  /// Passes an empty base name, so the result depends only on what GetAssetNameToActivePlatform
  /// produces for the active platform.
  /// </summary>
  private static string assetNameSuffix
  {
    get { return PrjSettings.GetAssetNameToActivePlatform(string.Empty); }
  }

  /// <summary>
  /// Computed again on every read and never cached, so it follows whichever platform is active at
  /// the time instance loads.
  /// </summary>
  public static string assetFullName
  {
    get { return PrjSettings.GetAssetNameToActivePlatform(AppSettings.assetName); }
  }

  /// <summary>
  /// Lazy singleton accessor. The first read loads the asset from Resources. If loading throws, a
  /// fresh default instance is created and cached instead, so later reads do not retry the load. If
  /// CreateFromResources returns null without throwing, _instance stays null and the next read
  /// tries to load again.
  /// </summary>
  public static AppSettings instance
  {
    get
    {
      try
      {
        if (_instance == null)
        {
          _instance = MgUnityHelper.CreateFromResources<AppSettings>(subPath, assetFullName, ".asset");
        }
      }
      catch
      {
        // Any exception from loading is swallowed by the bare catch, and the empty instance
        // created here carries only the default field values.
        _instance = AppSettings.CreateInstance<AppSettings>();
      }

      return _instance;
    }
  }
  #endregion

  #region Propeties of class
  /// <summary>
  /// Not serialized. It reads MgUnityHelper.platform on each access and is listed under both the
  /// Services and App Info categories.
  /// </summary>
  [NotSerialized]
  [InspectorMargin(12)]
  [InspectorHeader("Active Runtime Platform")]
  [InspectorDivider]
  [InspectorCategory("Services")]
  [InspectorCategory("App Info")]
  [ShowInInspector]
  [InspectorOrder(100)]
  public MageAppPlatform activePlatform
  {
    get { return MgUnityHelper.platform; }
  }

  /// <summary>
  /// Alias that returns the same SceneSettings object as the scene field, so reads through either
  /// name see the same data.
  /// </summary>
  [Obsolete("use field: scene")]
  [InspectorHidePrimary]
  public SceneSettings Scene
  {
    get { return this.scene; }
  }

  /// <summary>
  /// Looks up _pnsList under appInfo.activeAppType. appInfo and the dictionary must be non-null and
  /// must hold an entry for the active type, otherwise the dictionary indexer throws
  /// KeyNotFoundException or a NullReferenceException occurs.
  /// </summary>
  public PNSSettings pns
  {
    get { return _pnsList[appInfo.activeAppType]; }
  }

  /// <summary>
  /// Returns the serialized dictionary itself, so callers that mutate the returned object change
  /// the stored push settings directly. Only this class can replace it.
  /// </summary>
  [InspectorOrder(10)]
  [InspectorHeader("Push Notification Service")]
  [InspectorMargin(20)]
  [ShowInInspector]
  [InspectorName("PNSList")]
  [InspectorCategory("Services")]
  public Dictionary<MageAppType, PNSSettings> pnsList
  {
    get { return _pnsList; }
    private set { _pnsList = value; }
  }

  /// <summary>
  /// Alias that returns the same IAPSettings object as the iap field.
  /// </summary>
  [Obsolete("use field: iap")]
  [InspectorHidePrimary]
  public IAPSettings IAP
  {
    get { return this.iap; }
  }

  /// <summary>
  /// Alias that returns the same UISettings object as the ui field.
  /// </summary>
  [Obsolete("use field: ui")]
  [InspectorHidePrimary]
  public UISettings UI
  {
    get { return this.ui; }
  }

  /// <summary>
  /// Alias that returns the same EffectSettings object as the effect field.
  /// </summary>
  [Obsolete("use field: effect")]
  [InspectorHidePrimary]
  public EffectSettings Effect
  {
    get { return this.effect; }
  }
  #endregion

  /// <summary>
  /// Информационные данные
  /// </summary>
  [Serializable]
  public class AppInformation
  {
    //************************************
    // Application information
    //************************************
    /// <summary>
    /// Параметры приложения. Фирма.
    /// </summary>
    /// <value>Product name.</value>
    [InspectorOrder(1.1)]
    [ShowInInspector]
    public string companyName
    {
      // Returns a fixed literal, so neither the asset nor the inspector can change it.
      get { return "Sample Studio Ltd."; }
    }

    /// <summary>
    /// Product names per app type. The productName accessors create it on demand when it
    /// deserializes as null.
    /// </summary>
    [SerializeField]
    [InspectorHidePrimary]
    [InspectorOrder(1.1)]
    // product name
    private Dictionary<MageAppType, string> _productNames;

    /// <summary>
    /// Параметры приложения. Наименование продукта.
    /// </summary>
    /// <value>Product name.</value>
    [InspectorOrder(1.11)]
    [ShowInInspector]
    public string productName
    {
      // Creates the dictionary if it is missing, then reads the entry for _activeAppType. It falls
      // back to a fixed placeholder string when that type has no name.
      get
      {
        if (_productNames == null)
        {
          _productNames = new Dictionary<MageAppType, string>();
        }

        return _productNames.SafeGet(_activeAppType, "dummy");
      }
      // Writes only the active type's entry. With the type set to paid, for example, editing the
      // name leaves the free and freemium names untouched.
      set
      {
        if (_productNames == null)
        {
          _productNames = new Dictionary<MageAppType, string>();
        }

        _productNames.SafeSet(_activeAppType, value);
      }
    }

    /// <summary>
    /// Параметры приложения. Тип приложения.
    /// </summary>
    /// <value>Parameters your application type.</value>
    [InspectorHidePrimary]
    [SerializeField]
    [InspectorOrder(1.2)]
    private MageAppType _activeAppType = MageAppType.paid;

    /// <summary>
    /// Selects the entry read by every per-type dictionary in this class: product names, versions,
    /// short and prefix bundle ids, Google keys and split binary. Switching it in the inspector
    /// changes all of these at once.
    /// </summary>
    [InspectorMargin(12)]
    [ShowInInspector]
    [InspectorOrder(1.21)]
    public MageAppType activeAppType
    {
      get { return _activeAppType; }
      private set
      {
        _activeAppType = value;
      }
    }

    /// <summary>
    /// Version strings per app type, written by the bundleVersion setter in four-part dotted form.
    /// </summary>
    [SerializeField]
    [InspectorOrder(1.3)]
    [InspectorHidePrimary]
    private Dictionary<MageAppType, string> _bundleVersions;

    /// <summary>
    /// Parses a version string through MgCommonUtils.GetAppVersion. Both assetBundleCode and the
    /// bundleVersion setter depend on it.
    /// </summary>
    private System.Version GetVersion(string ver)
    {
      return MgCommonUtils.GetAppVersion(ver);
    }

    private int GetBundleCode(System.Version version)
    {
      return MgCommonUtils.GetAppBundleCode(version);
    }

    public int assetBundleCode
    {
      get
      {
        if (_bundleVersions == null)
        {
          _bundleVersions = new Dictionary<MageAppType, string>();
        }

        var version = GetVersion(_bundleVersions.SafeGet(_activeAppType, "1.0.0.0"));
        return MgCommonUtils.GetAssetBundleCode(version);
      }
    }

    /// <summary>
    /// Параметры приложения. Версия приложения.
    /// </summary>
    /// <value> version of bundle application</value>
    [InspectorOrder(1.31)]
    [ShowInInspector]
    public string bundleVersion
    {
      get
      {
        if (_bundleVersions == null)
        {
          _bundleVersions = new Dictionary<MageAppType, string>();
        }

        return _bundleVersions.SafeGet(_activeAppType, "1.0.0.0");
      }
      private set
      {
        if (_bundleVersions == null)
        {
          _bundleVersions = new Dictionary<MageAppType, string>();
        }

        System.Version _version = GetVersion(value);
        string _bundleVersion = _version.Major.ToString() + '.' + _version.Minor.ToString()
          + '.' + _version.Build.ToString() + '.' + _version.Revision.ToString();
        _bundleVersions.SafeSet(_activeAppType, _bundleVersion);
      }
    }

    /// <summary>
    /// Assigns through the bundleVersion setter, so the new value is parsed, normalized and stored
    /// only for the active app type.
    /// </summary>
    public void UpdateBuildVersion(string newVersion, bool updatePlayerSetings = true)
    {
      bundleVersion = newVersion;
    }

    //-------------------------
    // IOS
    //-------------------------
    [InspectorOrder(2.11)]
    [InspectorDivider]
    [InspectorMargin(12)]
    [ShowInInspector]
    public bool prerenderedIcon
    {
      // One flag shared by every app type, unlike most settings here, which are kept per type.
      get { return _prerenderedIcon; }
      private set { _prerenderedIcon = value; }
    }

    [SerializeField]
    [InspectorOrder(2.1)]
    [InspectorHidePrimary]
    private bool _prerenderedIcon = true;

    /// <summary>
    /// Replaces _shortBundleIds with default entries for freemium, paid and free, each built from a
    /// fixed prefix plus the type's ConvertToString text. Callers run it only when the dictionary
    /// is null, so it never overwrites existing entries.
    /// </summary>
    private void __InitShortBundlesId()
    {
      _shortBundleIds = new Dictionary<MageAppType, string>()
        {
          { MageAppType.freemium, "dummy" + MageAppType.freemium.ConvertToString() },
          { MageAppType.paid, "dummy" + MageAppType.paid.ConvertToString() },
          { MageAppType.free, "dummy" + MageAppType.free.ConvertToString() }
        };
    }

    [InspectorOrder(2.31)]
    [InspectorMargin(8)]
    [InspectorDivider]
    [ShowInInspector]
    public string shortBundleId
    {
      // Uses the indexer directly without lazy initialization. The dictionary must already exist
      // and hold the active type, otherwise reading throws.
      get { return _shortBundleIds[_activeAppType]; }
      private set { _shortBundleIds[_activeAppType] = value; }
    }

    [InspectorOrder(2.3)]
    [InspectorHidePrimary]
    [SerializeField]
    private Dictionary<MageAppType, string> _shortBundleIds;

    [InspectorOrder(2.36)]
    [ShowInInspector]
    public string prefixBundleId
    {
      // Same direct indexer access as shortBundleId. _prefixBundleId must contain an entry for the
      // active type.
      get { return _prefixBundleId[this.activeAppType]; }
      private set { _prefixBundleId[this.activeAppType] = value; }
    }

    /// <summary>
    /// Reads the prefix for any app type, not only the active one. GetBundleIdentifier uses it to
    /// build ids for the other types.
    /// </summary>
    public string GetPrefixBundleId(MageAppType appType)
    {
      return _prefixBundleId[appType];
    }

    /// <summary>
    /// Uses invariant-culture lowercasing, so the result does not depend on the device locale.
    /// </summary>
    public string GetLowerInvariantPrefixBundleId()
    {
      return _prefixBundleId[this.activeAppType].ToLowerInvariant();
    }

    [SerializeField]
    [InspectorOrder(2.35)]
    [InspectorHidePrimary]
    private Dictionary<MageAppType, string> _prefixBundleId;

    /// <summary>
    /// Joins the prefix and the short id with a dot, or appends ".*" when the short id is null or
    /// empty. For example, prefix "a.b" with short id "c" gives "a.b.c", and with an empty short id
    /// gives "a.b.*".
    /// </summary>
    [InspectorDivider]
    [InspectorMargin(12)]
    [InspectorIndent]
    [InspectorTooltip("!C BundleIdentifier = prefixBundleId + shortBundleId")]
    [ShowInInspector]
    [NotSerialized]
    [InspectorOrder(2.4)]
    [InspectorHeader("Application Bundle Identifier:")]
    public string bundleIdentifier
    {
      get
      {
        string _shortId = this.shortBundleId;
        _shortId = string.IsNullOrEmpty(_shortId) ? this.prefixBundleId + ".*" : this.prefixBundleId + "." + _shortId;

        return _shortId;
      }
    }

    /// <summary>
    /// Backing value for appTag. After UpdateAppTag stores a non-empty tag, that method no longer
    /// replaces it.
    /// </summary>
    [SerializeField]
    [InspectorOrder(2.42)]
    [InspectorHidePrimary]
    private string _appTag;

    [InspectorOrder(2.425)]
    [ShowInInspector]
    [InspectorHeader("Application tag")]
    [InspectorIndent]
    [NotSerialized]
    public string appTag
    {
      get { return _appTag; }
      private set
      {
        _appTag = value;
      }
    }

    /// <summary>
    /// Write-once update. A null or empty tag is ignored, and so is any call made after a non-empty
    /// tag is already stored. If "x" is passed first and "y" later, the tag stays "x".
    /// </summary>
    public void UpdateAppTag(string tag)
    {
      if (string.IsNullOrEmpty(tag) || !string.IsNullOrEmpty(_appTag))
      {
        return;
      }

      _appTag = tag;
    }

    /// <summary>
    /// Builds the identifier for any app type using the same rule as bundleIdentifier. A null
    /// short-id dictionary or a missing entry falls back to the prefix plus ".*". The prefix
    /// dictionary must still contain appType.
    /// </summary>
    public string GetBundleIdentifier(MageAppType appType)
    {
      if (_shortBundleIds == null)
      {
        return GetPrefixBundleId(appType) + ".*";
      }

      string _shortId = _shortBundleIds.SafeGet(appType, string.Empty);

      // !C BundleIdentifier = prefixBundleId + shortBundleId
      return !string.IsNullOrEmpty(_shortId) ? GetPrefixBundleId(appType) + "." + _shortId : GetPrefixBundleId(appType) + ".*";
    }

    //-------------------------
    // APP ID
    //-------------------------
    [SerializeField]
    [InspectorOrder(3.1)]
    [InspectorHidePrimary]
    private Dictionary<MageAppType, string> _appIds;

    /// <summary>
    /// Derived entirely from bundleIdentifier, so any value assigned to it is discarded.
    /// appUrlScheme returns the same string.
    /// </summary>
    [InspectorOrder(3.11)]
    [InspectorIndent]
    [InspectorDivider]
    [InspectorTooltip("App ID приложения используется при поиске в AppStore, etc.")]
    [InspectorHeader("Application ID:")]
    [InspectorMargin(12)]
    [ShowInInspector]
    public string appId
    {
      get { return bundleIdentifier; }
      private set
      {
        // private set - for skip exceptions: Failed resurrecting setter using FullInspector.NonpublicSettableAttribute!
      }
    }

    /// <summary>
    /// Read by trackFullVersion and fullVersionAppId. It also controls, through InspectorShowIf,
    /// whether the full/lite fields are visible.
    /// </summary>
    [InspectorOrder(3.16)]
    [InspectorMargin(12)]
    [InspectorName("Using Lite-Full Model")]
    [InspectorIndent]
    [InspectorDivider]
    [ShowInInspector]
    // set true - if used Lite and Full versions app
    public bool usingLiteFullModel
    {
      get { return _usingLiteFullModel; }
      private set { _usingLiteFullModel = value; }
    }
    [InspectorHidePrimary]
    [SerializeField]
    [InspectorOrder(3.15)]
    private bool _usingLiteFullModel = true;

    /// <summary>
    /// True only when the stored flag is set, the lite/full model is on and the active type is not
    /// paid. The setter stores the same conjunction, so assigning true while the type is paid
    /// stores false.
    /// </summary>
    [InspectorMargin(12)]
    [InspectorIndent]
    [InspectorShowIf("usingLiteFullModel")]
    [ShowInInspector]
    [InspectorOrder(3.18)]
    [InspectorHeader("Отслеживать наличие полной врсии на устройстве")]
    public bool trackFullVersion
    {
      get { return _trackFullVersion && _usingLiteFullModel && _activeAppType != MageAppType.paid; }
      private set { _trackFullVersion = value && _usingLiteFullModel && _activeAppType != MageAppType.paid; }
    }
    [SerializeField]
    [InspectorHidePrimary]
    [InspectorOrder(3.17)]
    private bool _trackFullVersion = false;

    /// <summary>
    /// Gives the freemium identifier only when the lite/full model is off and the active type is
    /// freemium. Every other case gives the paid identifier. With the model on and type free, for
    /// example, the result is the paid id.
    /// </summary>
    [InspectorMargin(12)]
    [ShowInInspector]
    [InspectorOrder(3.2)]
    [InspectorIndent]
    [InspectorTooltip("Используется в Lite версии: GetFullVersion, etc.!")]
    [InspectorShowIf("usingLiteFullModel")]
    [InspectorComment(CommentType.Warning, "App ID полной версии приложения!")]
    public string fullVersionAppId
    {
      get
      {
        if (usingLiteFullModel || activeAppType != MageAppType.freemium)
        {
          return GetBundleIdentifier(MageAppType.paid);
        }
        return GetBundleIdentifier(MageAppType.freemium);
      }
      private set
      {
        // private set - for skip exceptions
      }
    }

    /// <summary>
    /// Ignores usingLiteFullModel. It gives the freemium identifier when the active type is
    /// freemium and the free identifier for any other type.
    /// </summary>
    [InspectorOrder(3.21)]
    [InspectorMargin(12)]
    [ShowInInspector]
    [InspectorIndent]
    [InspectorShowIf("usingLiteFullModel")]
    [InspectorComment(CommentType.Warning, "App ID лайт версии приложения!")]
    public string liteVersionAppId
    {
      get
      {
        if (activeAppType != MageAppType.freemium)
        {
          return GetBundleIdentifier(MageAppType.free);
        }
        return GetBundleIdentifier(MageAppType.freemium);
      }
      private set
      {
        // private set - for skip exceptions
      }
    }

    /// <summary>
    /// Always uses the paid identifier, whatever the active type or lite/full setting, then passes
    /// it to MgCommonUtils.GetAppStoreUriWithoutRef.
    /// </summary>
    public string GetFullVersionUri()
    {
      return MgCommonUtils.GetAppStoreUriWithoutRef(GetBundleIdentifier(MageAppType.paid));
    }

    /// <summary>
    /// Устанавливает для полной версии приложения Url Scheme для запуска приложения после перехода
    /// </summary>
    [NonSerialized]
    private string _fullVersionAppUrlScheme = string.Empty;

    /// <summary>
    /// On the first read it fills the non-serialized cache from fullVersionAppId, then keeps that
    /// value for the rest of the object's lifetime unless the cache is still empty.
    /// </summary>
    [NotSerialized]
    public string fullVersionAppUrlScheme
    {
      get
      {
        if (string.IsNullOrEmpty(_fullVersionAppUrlScheme))
        { 
          _fullVersionAppUrlScheme = fullVersionAppId;
        }

        return _fullVersionAppUrlScheme;
      }
    }

    /// <summary>
    /// Returns the same cached string as fullVersionAppUrlScheme.
    /// </summary>
    public string GetFullVersionAppUrl()
    {
      return fullVersionAppUrlScheme;
    }

    /// <summary>
    /// Creates the default short ids if none exist, so this getter works even before any short ids
    /// have been configured.
    /// </summary>
    public string fullVersionShortBundleId
    {
      get
      {
        if (_shortBundleIds == null)
        {
          __InitShortBundlesId();
        }

        // Resolves the same way as fullVersionAppId: freemium outside the lite/full model maps to
        // its own id, and everything else maps to the paid id.
        return !_usingLiteFullModel && _activeAppType == MageAppType.freemium ? _shortBundleIds[MageAppType.freemium] : _shortBundleIds[MageAppType.paid];
      }
    }

    /// <summary>
    /// Creates the default short ids when needed, then always returns the free entry, whatever the
    /// active type.
    /// </summary>
    public string liteVersionShortBundleId
    {
      get
      {
        if (_shortBundleIds == null)
        {
          __InitShortBundlesId();
        }

        return _shortBundleIds[MageAppType.free];
      }
    }

    /// <summary>
    /// Lazily initializes the short ids like the other readers, but the dictionary must still
    /// contain appType for the indexer to succeed.
    /// </summary>
    private string GetShortBundleId(MageAppType appType)
    {
      if (_shortBundleIds == null)
      {
        __InitShortBundlesId();
      }

      return _shortBundleIds[appType];
    }

    /// <summary>
    /// Compares the argument with the free, freemium and paid short ids, in that order, using
    /// ordinal string equality, and returns true on the first match. All three keys must exist,
    /// which is always true after __InitShortBundlesId but depends on the serialized data
    /// otherwise.
    /// </summary>
    public bool IsCurrentAppProduct(string shortBundleId)
    {
      if (_shortBundleIds == null)
      {
        __InitShortBundlesId();
      }

      string _shortId = _shortBundleIds[MageAppType.free];
      if (_shortId == shortBundleId)
      {
        return true;
      }

      // Вариант: App - freemium
      _shortId = _shortBundleIds[MageAppType.freemium];
      if (_shortId == shortBundleId)
      {
        return true;
      }

      // Вариант: App - premium - paid
      _shortId = _shortBundleIds[MageAppType.paid];
      if (_shortId == shortBundleId)
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// Converts _activeAppType to its string form on the first read and keeps that string in
    /// _activeAppTypeStr.
    /// </summary>
    public string activeAppTypeStr
    {
      get
      {
        if (_activeAppTypeStr == null)
        {
          _activeAppTypeStr = this._activeAppType.ConvertToString();
        }

        return _activeAppTypeStr;
      }
    }
    private string _activeAppTypeStr;

    /// <summary>
    /// Resolves through appId to bundleIdentifier, so the URL scheme equals the active bundle
    /// identifier.
    /// </summary>
    public string appUrlScheme
    {
      get { return appId; }
    }

    /// <summary>
    /// Constant true, so every field marked InspectorShowIf("isAndroid") is always shown.
    /// </summary>
    [NotSerialized]
    public bool isAndroid
    {
      get { return true; }
    }

    // googleProjectNumber
    [SerializeField]
    [InspectorHidePrimary]
    private Dictionary<MageAppType, string> _googleProjectNumber;

    /// <summary>
    /// Per-type value read through the indexer, so the active type must have an entry.
    /// InspectorDisabled makes it read-only in the inspector.
    /// </summary>
    [InspectorTooltip("Project number from the Google cloud service")]
    [InspectorShowIf("isAndroid")]
    [InspectorDisabled]
    [ShowInInspector]
    [InspectorDivider]
    [InspectorMargin(12)]
    [InspectorOrder(7.1)]
    public string googleProjectNumber
    {
      get { return _googleProjectNumber[_activeAppType]; }
      private set { _googleProjectNumber[_activeAppType] = value; }
    }

    [SerializeField]
    [InspectorHidePrimary]
    private Dictionary<MageAppType, string> _googlePublicKey;

    /// <summary>
    /// Same per-type indexer access as googleProjectNumber. The dictionary must hold the active
    /// type.
    /// </summary>
    [InspectorDisabled]
    [InspectorOrder(7.2)]
    [ShowInInspector]
    [InspectorShowIf("isAndroid")]
    [InspectorTooltip("public key from the Android developer portal")]
    public string googlePublicKey
    {
      get { return _googlePublicKey[_activeAppType]; }
      private set { _googlePublicKey[_activeAppType] = value; }
    }

    //SPLIT APK
    [InspectorHeader("APK Expansion")]
    [ShowInInspector]
    [InspectorOrder(7.5)]
    [InspectorMargin(10)]
    [InspectorShowIf("isAndroid")]
    public bool splitBinary
    {
      // Creates the dictionary through DefValueForEnumKey(false) when it is missing, then returns
      // false for a type that has no entry.
      get
      {
        if (_splitBinary == null)
        {
          _splitBinary = new Dictionary<MageAppType, bool>().DefValueForEnumKey(false);
        }

        return _splitBinary.SafeGet(_activeAppType, false);
      }
      // Ensures the dictionary exists the same way as the getter, then stores the flag only for
      // the active app type.
      private set
      {
        if (_splitBinary == null)
        {
          _splitBinary = new Dictionary<MageAppType, bool>().DefValueForEnumKey(false);
        }

        _splitBinary.SafeSet(_activeAppType, value);
      }
    }

    [SerializeField]
    [InspectorHidePrimary]
    private Dictionary<MageAppType, bool> _splitBinary;
  }

  /// <summary>
  /// Scene setting, details.
  /// </summary>
  [Serializable]
  public class SceneSettings
  {
    /// <summary>
    /// Build index of the main scene, 1 by default.
    /// </summary>
    [SerializeField]
    [InspectorHidePrimary]
    private int _mainIndex = 1;

    /// <summary>
    /// Default of -1 for the banner scene index, used when nothing else has been serialized.
    /// </summary>
    [SerializeField]
    [InspectorHidePrimary]
    private int _bannerIndex = -1;

    [ShowInInspector]
    public int logoIndex
    {
      // Constant 0, so the logo scene index cannot be configured.
      get { return 0; }
    }

    [ShowInInspector]
    public int mainIndex
    {
      get { return _mainIndex; }
      // The only scene index with a public setter, so code can change it at runtime.
      set { _mainIndex = value; }
    }

    [InspectorHeader("It is index for scene with banner to Push-Cross Service")]
    [ShowInInspector]
    [InspectorMargin(16)]
    public int bannerIndex
    {
      // The setter discards its value, so bannerIndex comes only from the serialized _bannerIndex.
      get { return _bannerIndex; }
      private set
      {
      }
    }
  }

  /// <summary>
  /// Настройки Push Notification для приложения.
  /// </summary>
  [Serializable]
  public class PNSSettings
  {
    [InspectorHidePrimary]
    public bool enabled
    {
      // Computed at runtime rather than configured. It is false on TV devices or when
      // SysUtilsProxy.apiLevel is below 16, and true otherwise.
      get { return !SysUtilsProxy.isTV && SysUtilsProxy.apiLevel >= 16; }
    }

    /// <summary>
    /// Shown disabled in the inspector, so the value comes from the serialized asset.
    /// </summary>
    [InspectorMargin(1)]
    [InspectorDisabled]
    // Уникальный Id приложения для той платформы, для какой используется значение
    public string oneSignalAppId;

    /// <summary>
    /// The 0–10 range limits only the inspector slider. Code can still assign values outside it.
    /// </summary>
    [InspectorRange(0f, 10f)]
    [InspectorHeader("Время ожидания Push инициализации (в сек.)")]
    // Время ожидания PNS ответа от сервера.( в сек)
    // !- float для возможности сказать 2,5 сек.
    [InspectorMargin(2)]
    public float timeWaitPushInit;
  }

  /// <summary>
  /// Настройки AppMetrika
  /// </summary>
  [Serializable]
  public class AppMetrikaSettings
  {
    /// <summary>
    /// Empty by default. It is filled in on the asset.
    /// </summary>
    [InspectorOrder(1)]
    [InspectorComment(CommentType.None, "Application KEY")]
    public string key = string.Empty;
  }

  /// <summary>
  /// Параметры File Storage
  /// </summary>
  [Serializable]
  public class FileStorageSettings
  {
    /// <summary>
    /// All four storage choices default to the OVH value and can be set independently of each
    /// other.
    /// </summary>
    [ShowInInspector]
    [InspectorComment(CommentType.None, "Выбор сервиса хранения файлов по умолчанию")]
    public MageAppStorageServices defaultStorage = MageAppStorageServices.OVH;

    [ShowInInspector]
    [InspectorComment(CommentType.None, "Выбор сервиса хранения файлов оболочки")]
    public MageAppStorageServices StorageForShell = MageAppStorageServices.OVH;

    [InspectorComment(CommentType.None, "Выбор сервиса хранения файлов для звуков")]
    [ShowInInspector]
    public MageAppStorageServices StorageForAudioLoader = MageAppStorageServices.OVH;

    [InspectorComment(CommentType.None, "Выбор сервиса хранения файлов для Cross promotion")]
    [ShowInInspector]
    public MageAppStorageServices StorageForCrossPromo = MageAppStorageServices.OVH;
  }

  /// <summary>
  /// Настройки сервиса FireBase
  /// </summary>
  [Serializable]
  public class FireBaseSettings
  {
    /// <summary>
    /// Both Firebase strings default to empty and are set on the asset.
    /// </summary>
    [InspectorOrder(1)]
    [InspectorComment(CommentType.None, "Домен для DynamicLinks")]
    public string dynamicLinksDomain = string.Empty;

    [InspectorOrder(2)]
    [InspectorComment(CommentType.None, "ProviderToken для DynamicLinks")]
    public string ProviderToken = string.Empty;
  }

  /// <summary>
  /// Настойки применения встроенных покупок
  /// </summary>
  [Serializable]
  public class IAPSettings
  {
    /// <summary>
    /// Switches between two inspector layouts. When true, uiViewMode and uriPrefabs are shown. When
    /// false, getFullVersionViewMode and getFullVersionUriPrefabs are shown instead.
    /// </summary>
    [InspectorOrder(1)]
    public bool enabled;

    [InspectorOrder(2)]
    [InspectorShowIf("enabled")]
    [InspectorName("UIView Mode")]
    public MageAppUIViewMode uiViewMode = MageAppUIViewMode.InAppView;

    /// <summary>
    /// Not tied to enabled, so it stays visible and set in both modes.
    /// </summary>
    [InspectorOrder(2.1)]
    [InspectorName("Broadcast PlayMaker Events")]
    public bool broadcastPMEvents = true;

    [InspectorOrder(2.05)]
    [InspectorHideIf("enabled")]
    public MageAppUIViewMode getFullVersionViewMode = MageAppUIViewMode.BuyFullVersionView;

    /// <summary>
    /// Путь к сценам и префабам
    /// </summary>
    /// <value></value>
    [InspectorOrder(3)]
    [InspectorHidePrimary]
    [SerializeField]
    private Dictionary<MageAppUILang, string> _uriPrefabs;
    /// <summary>
    /// Returns the serialized per-language dictionary itself rather than a copy, so changes to the
    /// returned object change the stored paths.
    /// </summary>
    [InspectorShowIf("enabled")]
    [InspectorOrder(3.1)]
    [ShowInInspector]
    public Dictionary<MageAppUILang, string> uriPrefabs
    {
      get { return _uriPrefabs; }
      private set { _uriPrefabs = value; }
    }

    /// <summary>
    /// Путь к сценам и префабам
    /// </summary>
    /// <value></value>
    [InspectorOrder(3.05)]
    [SerializeField]
    [InspectorHidePrimary]
    private Dictionary<MageAppUILang, string> _uriGfVPrefabs;
    /// <summary>
    /// Returns the per-language paths used when in-app purchases are disabled, exposing the stored
    /// dictionary directly.
    /// </summary>
    [InspectorHideIf("enabled")]
    [InspectorOrder(3.15)]
    [ShowInInspector]
    public Dictionary<MageAppUILang, string> getFullVersionUriPrefabs
    {
      get { return _uriGfVPrefabs; }
      private set { _uriGfVPrefabs = value; }
    }


    /// <summary>
    /// The 0.2–2.5 bounds apply only to the inspector slider, and the default sits at the lower
    /// bound.
    /// </summary>
    [InspectorTooltip("Задержка перед закрытием UIView InApp/GetFullVersion для создания эффектов")]
    [InspectorRange(0.2f, 2.5f)]
    [InspectorOrder(4.1)]
    public float timeWaitBeforeClose = 0.2f;
  }

  /// <summary>
  /// Параметры Cross promotion
  /// </summary>
  [Serializable]
  public class PromoSettings
  {
    /// <summary>
    /// Default icon behaviour for cross promotion.
    /// </summary>
    [InspectorComment(CommentType.None, "Настройки поведения иконки по умолчанию.")]
    [InspectorCollapsedFoldout]
    [InspectorMargin(20)]
    [InspectorOrder(1.4)]
    [ShowInInspector]
    public PromoIconSettings iconSettings;

    [Serializable]
    public class PromoIconSettings
    {
      [ShowInInspector]
      [InspectorMargin(5)]
      [InspectorComment(CommentType.None, "Характер движения иконок по сцене.")]
      public RENNOVIA.Services.CrossPromotion.IconMovementType movementType;

      [ShowInInspector]
      [InspectorComment(CommentType.None, "Настройки анимации префаба по умолчанию.")]
      [InspectorCollapsedFoldout]
      [InspectorMargin(20)]
      public RENNOVIA.Services.CrossPromotion.PromoPrefabAnimationSettings animation;

      [InspectorCollapsedFoldout]
      [InspectorComment(CommentType.None, "Параметры эффекта нажатия на иконку.")]
      [ShowInInspector]
      [InspectorMargin(20)]
      public TouchEffectParameters touchEffect;

      [InspectorMargin(5)]
      [ShowInInspector]
      [InspectorComment(CommentType.None, "Создавать копии иконок во включенном состоянии.")]
      public bool autoEnable = true;

      [InspectorComment(CommentType.None, "Автоматически запускать анимацию при создании иконки.")]
      [InspectorMargin(5)]
      [ShowInInspector]
      public bool autoRunAnimation = true;
    }
    //< - class PromoIconSettings

    [InspectorCollapsedFoldout]
    [InspectorOrder(1.5)]
    [ShowInInspector]
    [InspectorComment(CommentType.None, "Настройки поведения баннера.")]
    [InspectorMargin(20)]
    public PromoBannerSettings bannerSettings;

    [Serializable]
    public class PromoBannerSettings
    {
      [ShowInInspector]
      [InspectorOrder(0.1)]
      [InspectorComment(CommentType.None, "Путь к баннеру по умолчанию в Resources.")]
      public string uriDefaultBanner
      {
        // Fixed path relative to Resources, so it cannot be changed from the asset.
        get { return "UI/cp_default_banner"; }
      }

      [InspectorMargin(10)]
      [ShowInInspector]
      [InspectorOrder(0.3)]
      [InspectorComment(CommentType.None, "Тип баннера в системе менюшек.")]
      public MageAppUIViewMode uiViewMode = MageAppUIViewMode.CrossPromotionView;

      [ShowInInspector]
      [InspectorComment(CommentType.None, "Использовать стандартный UI Container для баннеров.")]
      [InspectorOrder(0.3)]
      public bool useDefaultUIContainer = true;

      [ShowInInspector]
      [InspectorCollapsedFoldout]
      [InspectorComment(CommentType.None, "Настройки анимации баннера.")]
      [InspectorMargin(20)]
      public RENNOVIA.Services.CrossPromotion.PromoPrefabAnimationSettings animation;

      /// <summary>
      /// Vector3.one by default, which leaves the banner's scale unchanged.
      /// </summary>
      [ShowInInspector]
      [InspectorOrder(0.3)]
      [InspectorComment(CommentType.None, "Применить дополнительный скейл к баннеру.")]
      public Vector3 additionalScale = Vector3.one;

      [InspectorCollapsedFoldout]
      [InspectorComment(CommentType.None, "Параметры эффекта нажатия на кнопку перехода.")]
      [ShowInInspector]
      [InspectorMargin(20)]
      public TouchEffectParameters appLinkBtnTouchEffect;

      [InspectorCollapsedFoldout]
      [InspectorComment(CommentType.None, "Параметры эффекта нажатия на кнопку закрытия менюхи.")]
      [InspectorMargin(20)]
      [ShowInInspector]
      public TouchEffectParameters closeBtnTouchEffect;
    }
    //< - class PromoBannerSettings


    [InspectorOrder(1.51)]
    [ShowInInspector]
    [InspectorComment(CommentType.None, "Включить отправку аналитики при работе в редакторе.")]
    [InspectorMargin(5)]
    public bool sendAnalyticsInEditor = false;

    /// <summary>
    /// Master switch for promo logging. LogOptions.enabled and PromoUsageAnalyticsLog.enabled both
    /// read it through AppSettings.instance, and the log sections below are shown only while it is
    /// set.
    /// </summary>
    [InspectorOrder(1.6)]
    [ShowInInspector]
    [InspectorComment(CommentType.None, "Вывод в консольку сообщений о процессе работы со встречкой.")]
    [InspectorMargin(5)]
    public bool logMessages = false;

    /// <summary>
    /// Per-section log switch combined with the master logMessages flag.
    /// </summary>
    [Serializable]
    public class LogOptions
    {
      [SerializeField]
      private bool _enabled;

      #region IsEnabled()
      [NotSerialized]
      public bool enabled
      {
        // True only when both the master flag and this section's own flag are set. Because it
        // reads AppSettings.instance, the first read can trigger loading of the asset.
        get { return AppSettings.instance.promo.logMessages && _enabled; }
      }
      #endregion

      [InspectorShowIf("enabled")]
      public Color messageColor = Color.cyan;
    }

    /// <summary>
    /// Pairs two independent switches: one for processing messages and one for analytics messages.
    /// </summary>
    [Serializable]
    public class ProcessingAndAnalyticsLog
    {
      public LogOptions processing;
      public LogOptions analytics;
    }

    [InspectorOrder(1.61)]
    [InspectorComment(CommentType.None, "Вывод сообщений о работе с конфигурационным файлом appsidentifiersstate.")]
    [InspectorShowIf("logMessages")]
    public LogOptions appIdentifiersStateLog;

    [InspectorShowIf("logMessages")]
    [InspectorOrder(1.62)]
    [InspectorComment(CommentType.None, "Вывод сообщений о работе с конфигурационным файлом crosspromostate. Processing - загрузка и использование, analytics - сообщения аналитики.")]
    public ProcessingAndAnalyticsLog crossPromoStateLog;

    [Serializable]
    public class PromoUsageAnalyticsLog
    {
      #region IsEnabled()
      [NotSerialized]
      public bool enabled
      {
        // Same rule as LogOptions.enabled: the master logMessages flag and the local flag must
        // both be set.
        get { return AppSettings.instance.promo.logMessages && _enabled; }
      }
      #endregion

      public bool drawIconBoundingBox
      {
        // Needs the master flag, the local enabled flag and _drawIconBoundingBox all set. The
        // color fields below appear only when all three hold.
        get { return enabled && _drawIconBoundingBox; }
      }

      [SerializeField]
      private bool _enabled;

      [InspectorComment(CommentType.None, "Отрисовка границ иконки, и цветовая сигнализация смены ее состояния видимости.")]
      [InspectorShowIf("enabled")]
      [SerializeField]
      private bool _drawIconBoundingBox;

      [InspectorShowIf("enabled")]
      public Color messageColor = Color.cyan;

      [InspectorComment(CommentType.None, "Иконка видна пользователю.")]
      [InspectorShowIf("drawIconBoundingBox")]
      public Color iconIsVisibleColor = Color.green;

      [InspectorComment(CommentType.None, "Осуществляется переключение иконки между состояниями видимости.")]
      [InspectorShowIf("drawIconBoundingBox")]
      public Color iconIsChangingStateColor = Color.gray;

      [InspectorShowIf("drawIconBoundingBox")]
      [InspectorComment(CommentType.None, "Иконка не видна пользователю.")]
      public Color iconIsHiddenColor = Color.red;

      [InspectorComment(CommentType.None, "Цвет границ камеры.")]
      [InspectorShowIf("drawIconBoundingBox")]
      public Color cameraColor = Color.cyan;

      [InspectorComment(CommentType.None, "Цвет границ объектов, за которые иконка может спрятаться.")]
      [InspectorShowIf("drawIconBoundingBox")]
      public Color iconOverlappingObjectsColor = Color.magenta;
    }
    //< - class PromoUsageAnalyticsLog

    [Serializable]
    public class PromoUsageLog
    {
      public LogOptions processing;
      public PromoUsageAnalyticsLog analytics;
    }

    [InspectorComment(CommentType.None, "Вывод сообщений о работе с иконками и баннерами. Processing - использование, analytics - сообщения аналитики.")]
    [InspectorOrder(1.63)]
    [InspectorShowIf("logMessages")]
    public PromoUsageLog promoUsageLog;

    [InspectorOrder(1.636)]
    [InspectorShowIf("logMessages")]
    [InspectorComment(CommentType.None, "Вывод сообщений о работе с баннером после покупки. Processing - использование, analytics - сообщения аналитики.")]
    public ProcessingAndAnalyticsLog inappBannerUsageLog;

    [InspectorComment(CommentType.None, "Загрузка бандлов встречки. Processing - загрузка и использование, analytics - сообщения аналитики.")]
    [InspectorOrder(1.64)]
    [InspectorShowIf("logMessages")]
    public ProcessingAndAnalyticsLog loadingBundlesLog;

    /// <summary>
    /// Seconds to wait before loading bundles for a new language. The value is an int, so
    /// fractional delays cannot be set.
    /// </summary>
    [InspectorMargin(5)]
    [InspectorComment(CommentType.None, "(сек) Время ожидания перед загрузкой бандлов нового языка.")]
    [SerializeField]
    [ShowInInspector]
    [InspectorOrder(0.2)]
    public int loadNewLangDelay = 60;

    /// <summary>
    /// Seconds to wait before unloading unused promo bundles, 120 by default.
    /// </summary>
    [InspectorComment(CommentType.None, "(сек) Время ожидания перед удалением неиспользуемых бандлов.")]
    [InspectorMargin(5)]
    [SerializeField]
    [ShowInInspector]
    [InspectorOrder(0.3)]
    public int unloadUnusedPromoDelay = 120;

    /// <summary>
    /// The default places the container far from the origin on every axis. Promo objects are also
    /// unloaded to this position.
    /// </summary>
    [InspectorComment(CommentType.None, "Позиция контейнера, в котором хранится встречка. В эту же позицию встречка выгружается по умолчанию.")]
    [ShowInInspector]
    [InspectorOrder(0.1)]
    [InspectorMargin(5)]
    public Vector3 containerPosition = new Vector3(-10000.0f, -10000.0f, 10000.0f);
  }
  //< !- class PromoSettings

  /// <summary>
  /// Параметры UI
  /// </summary>
  [Serializable]
  public class UISettings
  {
    /// <summary>
    /// supportedLang fills in missing entries when the stored dictionary holds fewer than this
    /// many, and its setter accepts only a dictionary of exactly this size.
    /// </summary>
    private const int langCount = 19;

    [InspectorHidePrimary]
    [SerializeField]
    private Dictionary<MageAppUILang, bool> _supportedLang;

    [InspectorHidePrimary]
    [SerializeField]
    // Локализация/мультиязычность -- only not Premium
    private bool _isMultiLang = true;

    [InspectorHidePrimary]
    [SerializeField]
    private MageAppUILang _defaultLang = MageAppUILang.en;

    [ShowInInspector]
    [InspectorComment(CommentType.None, "!R")]
    public bool isMultiLang
    {
      get { return _isMultiLang; }
      // Turning multi-language on resets the default language to en and clears the cached string.
      // Turning it off keeps the current default.
      private set
      {
        _isMultiLang = value;

        if (_isMultiLang == true)
        {
          _defaultLang = MageAppUILang.en;
          _defaultLangStr = string.Empty;
        }
      }
    }

    /// <summary>
    /// Cache for defaultLangStr. Both setters clear it, so the next read recomputes the string.
    /// </summary>
    private string _defaultLangStr = string.Empty;

    [ShowInInspector]
    [InspectorComment(CommentType.None, "!R")]
    public MageAppUILang defaultLang
    {
      get { return _defaultLang; }
      // Clears the cached string first. In multi-language mode it accepts only a value other than
      // none whose supportedLang entry is true, and otherwise logs an error and keeps the old
      // value. In single-language mode it accepts any value except none, which is dropped without
      // a message.
      private set
      {
        _defaultLangStr = string.Empty;

        if (_isMultiLang)
        {
          if (value != MageAppUILang.none && supportedLang[value])
          {
            _defaultLang = value;
          }
          else
          {
            Debug.LogError("AppSettings:DefaultLang: '".AddTime() + value + "' is not suppoerted lang!");
          }
        }
        else if (value != MageAppUILang.none)
        {
          _defaultLang = value;
        }
      }
    }

    public string defaultLangStr
    {
      get
      {
        // An empty cache means it was reset by a setter or never filled, so the string is rebuilt
        // from defaultLang.
        if (string.IsNullOrEmpty(_defaultLangStr))
        {
          _defaultLangStr = defaultLang.ConvertToString();
        }

        return _defaultLangStr;
      }
    }

    [InspectorShowIf("_isMultiLang")]
    [ShowInInspector]
    public Dictionary<MageAppUILang, bool> supportedLang
    {
      // Rebuilds only when the dictionary is null or has fewer than langCount entries. It then
      // adds false for every enum value missing from the dictionary, keeps existing entries, and
      // forces en to true. A stored dictionary that is already complete is returned as is, without
      // forcing en.
      get
      {
        if (_supportedLang == null || _supportedLang.Count < langCount)
        {
          if (_supportedLang == null)
          {
            _supportedLang = new Dictionary<MageAppUILang, bool>();
          }

          Array languages = Enum.GetValues(typeof(MageAppUILang));
          foreach (MageAppUILang item in languages)
          {
            if (!_supportedLang.ContainsKey(item))
            {
              _supportedLang.Add(item, false);
            }
          }

          _supportedLang[MageAppUILang.en] = true;
        }

        return _supportedLang;
      }

      // Silently ignores a null dictionary or one whose count is not exactly langCount, keeping
      // the previous one.
      private set
      {
        if (value != null && value.Count == langCount)
        {
          _supportedLang = value;
        }
      }
    }
    #region Url
    [ShowInInspector]
    [InspectorComment(CommentType.None, "Сайт: домашняя страница")]
    [InspectorMargin(12)]
    public string uriHome
    {
      // Fixed site address returned as a literal.
      get { return "http://studio.example"; }
    }

    /// <summary>
    /// Obsolete alias that returns uriHome.
    /// </summary>
    [Obsolete("AppSettings.UI.Nested.cs - use property uriHome")]
    public string UrlHome
    {
      get { return this.uriHome; }
    }
    #endregion

    #region Resources&Files
    [InspectorComment(CommentType.None, "Путь к текстовым assets в Resources")]
    [ShowInInspector]
    public string uriTexts
    {
      // Resource paths end with a slash, so file names can be appended directly. uriClick relies
      // on this.
      get { return "UI/Texts/"; }
    }

    [Obsolete("AppSettings.UI.Nested.cs - use property uriTexts")]
    public string UriTexts
    {
      get { return this.uriTexts; }
    }

    [ShowInInspector]
    [InspectorComment(CommentType.None, "Путь к текстурам в Resources")]
    public string uriTextures
    {
      get { return "UI/Textures/"; }
    }

    [Obsolete("AppSettings.UI.Nested.cs - use property uriTextures")]
    public string UriTextures
    {
      get { return this.uriTextures; }
    }

    [ShowInInspector]
    [InspectorComment(CommentType.None, "Путь к звуковым эффектам в Resources")]
    public string uriSounds
    {
      get { return "UI/Sounds/"; }
    }

    [Obsolete("AppSettings.UI.Nested.cs - use property uriSounds")]
    public string UriSounds
    {
      get { return this.uriSounds; }
    }

    /// <summary>
    /// Not serialized, so every load starts from "SingleClick" whatever was set before.
    /// </summary>
    [NonSerialized]
    private string _clickName = "SingleClick";

    /// <summary>
    /// Имя аудио-файла с звуком клика
    /// </summary>
    [InspectorComment(CommentType.None, "Имя аудиофайла клика")]
    [ShowInInspector]
    public string clickName
    {
      get { return _clickName; }
      // Null or empty input restores "SingleClick", so clickName is never empty.
      private set
      {
        if (!string.IsNullOrEmpty(value))
        {
          _clickName = value;
        }
        else
        {
          _clickName = "SingleClick";
        }
      }
    }

    [ShowInInspector]
    public string uriClick
    {
      // Concatenates the sounds folder and the click name. With the defaults this gives
      // "UI/Sounds/SingleClick".
      get { return uriSounds + clickName; }
    }
    #endregion
    //< - Resources&Files

    [InspectorComment(CommentType.None, "Screen SleepTimeout.NeverSleep = -1 or SleepTimeout.SystemSetting = -2")]
    [InspectorRange(-2f, 300f)]
    public int sleepTimeout = SleepTimeout.NeverSleep;
  }
  //< !- class UISettings

  /// <summary>
  /// Параметры Effects
  /// </summary>
  [Serializable]
  public class EffectSettings
  {

    /// <summary>
    /// Default parameters for screen fading.
    /// </summary>
    [InspectorTooltip("Параметры по умолчанию для ScreenFading")]
    public Mage.Effects.FadingParams fading;

    /// <summary>
    /// Default backdrop parameters for the parental gate.
    /// </summary>
    [InspectorTooltip("Параметры по умолчанию для фона затемнения Parental Gate")]
    public Mage.Effects.BackScreenParams parentalGateBackScreen;

    /// <summary>
    /// Default backdrop parameters for the cross-promotion banner.
    /// </summary>
    [InspectorTooltip("Параметры по умолчанию для фона затемнения банера Cross Promotion")]
    public Mage.Effects.BackScreenParams crossPromoBannerBackScreen;
  }
  //< - class EffectSettings
}
//< !- class AppSettings
