/*
 * A ScriptableObject singleton that holds project settings. It is loaded from the resources asset
 * "PrjSettings" under "Settings/", or created empty if loading throws. Per-platform settings live
 * in a dictionary keyed by MageAppPlatform, and activePlatformSettings reads and writes the entry
 * for the platform reported by MgUnityHelper.platform. The nested PrjPlatformSettings class groups
 * store, package and debug flags for FullInspector. It also provides inspector buttons that delete
 * the cross-promo state files and cached bundles.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using FullInspector;
using RENNOVIA;
using RENNOVIA.Services.DynamicLinks;
using RENNOVIA.Services.CrossPromotion;

public class PrjSettings : BaseScriptableObject< FullInspector.FullSerializerSerializer >
{
  const string assetName = "PrjSettings";
  const string subPath = "Settings/";
  /// <summary>
  /// This cache is filled on first access and then returned on every later access.
  /// </summary>
  private static PrjSettings _instance;

  /// <summary>
  /// Singleton Accessor
  /// </summary>
  public static PrjSettings instance { get {
      // A null _instance triggers a new load attempt. If the load returns null without throwing,
      // _instance stays null and the next access tries again.
      try {
        if ( _instance == null ) {
          _instance = MgUnityHelper.CreateFromResources< PrjSettings >( subPath, assetName, ".asset" );
        }
      } catch {
        // Any exception from the load falls back to a new in-memory instance with default values,
        // not backed by the asset. It is cached, so later accesses reuse it.
        _instance = ScriptableObject.CreateInstance< PrjSettings >();
      }
      return _instance;
    }
  }

  /// <summary>
  /// The result is assetName, then the runtime platform, then the active store, joined with
  /// underscores. For "Icons" that gives "Icons_P_S", where P and S are the ConvertToString forms
  /// of the platform and store.
  /// </summary>
  public static string GetAssetNameToActivePlatform( string assetName )
  {
    var appstore = instance.activePlatformSettings.appStore;
    var runtimePlatform = MgUnityHelper.platform.ConvertToString();
    return assetName + "_" + runtimePlatform + "_" + appstore.ConvertToString();
  }

#region Mage Build Settings
  [SerializeField, InspectorOrder(2), InspectorHidePrimary]
  Dictionary< MageAppPlatform, PrjPlatformSettings > _platformSettings;

  [SerializeField, InspectorOrder(1), InspectorHidePrimary]
  MageAppBrand _brand = MageAppBrand.MAGE;

  [SerializeField, InspectorOrder(0.05), InspectorMargin(16), InspectorHidePrimary]
  PrjPlatformSettings _defaultSettings = new PrjPlatformSettings();

  [ 
    ShowInInspector, 
    InspectorOrder(1.1) ]
  public MageAppBrand brand
  {
    // The setter is private, so only code inside PrjSettings can change the brand; it defaults to
    // MageAppBrand.MAGE.
    get { return _brand; }
    private set { _brand = value; }
  }

  [
    ShowInInspector, 
    NotSerialized, 
    InspectorOrder(1.2) ]
  public MageAppPlatform activeRuntimePlatform {
    // Marked NotSerialized and read live from MgUnityHelper.platform, so the value is never stored
    // in the asset.
    get { return MgUnityHelper.platform; }
  }
  
  [
    ShowInInspector, 
    InspectorOrder(2.1),
    InspectorHeader( "Platform dependency settings" ),
    InspectorDivider,
    InspectorMargin(16) ]
  public PrjPlatformSettings activePlatformSettings {
    get { 
      var platform = MgUnityHelper.platform;
      // The Dictionary indexer throws KeyNotFoundException when the current platform has no entry.
      // This getter does not fall back to _defaultSettings.
      return _platformSettings[platform];
    }
    private set { 
      var platform = MgUnityHelper.platform;
      // Writes go to the entry for the platform MgUnityHelper reports at the moment of the write.
      _platformSettings.SafeSet( platform, value );
    }
  }

  [System.Serializable]
  public class PrjPlatformSettings
  {
    /// <summary>
    /// MemberwiseClone copies every field. All fields of this class are an enum or bools, so the
    /// copy is fully independent of the original.
    /// </summary>
    public PrjPlatformSettings ShallowCopy() { return (PrjPlatformSettings) this.MemberwiseClone(); }
    
    [ShowInInspector, InspectorOrder(1.1)]
    public MageAppStore appStore {
      get { return _appStore; }
      // The store setter is public, unlike most flags in this class; GetAssetNameToActivePlatform
      // reads this value.
      set { _appStore = value; }
    }
    [SerializeField, InspectorOrder(1), InspectorHidePrimary]
    MageAppStore _appStore = MageAppStore.std;

    [InspectorOrder(3.11), ShowInInspector]
    public bool usingPush {
      get { return _usingPush; }
      // Each flag pairs a serialized backing field with a shown property whose order value sorts
      // right after it, for example 3.1 and 3.11.
      private set { _usingPush = value; }
    }
    [SerializeField, InspectorOrder(3.1), InspectorHeader( "Mage packages" ), InspectorMargin(8), InspectorHidePrimary]
    bool _usingPush;

    [InspectorOrder(3.21), ShowInInspector, InspectorTooltip( "MAGE_ADS - On/off Ads"  )]
    public bool usingAds {
      get { return _usingAds; }
      private set { _usingAds = value; }
    }
    [SerializeField, InspectorOrder(3.2),  InspectorHidePrimary]
    bool _usingAds;

    [InspectorHeader("3rd party packages"), InspectorMargin(8), InspectorName("using IAP"), InspectorOrder(6.11), ShowInInspector]
    public bool usingIAP {
      get { return _usingIAP; }
      private set { _usingIAP = value; }
    }
    [SerializeField, InspectorOrder(6.1), InspectorHidePrimary]
    bool _usingIAP;

    [InspectorName("using Play Maker"), InspectorOrder(6.21), ShowInInspector]
    public bool usingPlayMaker {
      get { return _usingPlayMaker; }
      private set { _usingPlayMaker = value; }
    }
    /// <summary>
    /// Play Maker, Anima 2d and Uni 2d default to true; every other flag in this class defaults to
    /// false.
    /// </summary>
    [SerializeField, InspectorOrder(6.2), InspectorHidePrimary]
    bool _usingPlayMaker = true;

    [InspectorName( "using Anima 2d" ), InspectorOrder(6.31), ShowInInspector]
    public bool usingAnima2d {
      get { return _usingAnima2d; }
      private set { _usingAnima2d = value; }
    }
    [SerializeField, InspectorOrder(6.3), InspectorHidePrimary]
    bool _usingAnima2d = true;

    [InspectorName( "using Uni 2d" ), InspectorOrder(6.41), ShowInInspector]
    public bool usingUni2d {
      get { return _usingUni2d; }
      private set { _usingUni2d = value; }
    }
    [SerializeField, InspectorOrder(6.4), InspectorHidePrimary]
    bool _usingUni2d = true;

    [InspectorOrder(6.51), ShowInInspector]
    public bool usingGalleryScreenshot {
      get { return _usingGalleryScreenshot; }
      private set { _usingGalleryScreenshot = value; }
    }
    [SerializeField, InspectorOrder(6.5), InspectorHidePrimary]
    bool _usingGalleryScreenshot;

    [InspectorName( "using FireBase Analytics" ), InspectorOrder(6.71), ShowInInspector]
    public bool usingFBA {
      get { return _usingFBA; }
      // usingFBA, usingFBDL and usingYAM have public setters, so code outside this class can
      // change them; the other package and debug properties have private setters.
      set { _usingFBA = value; }
    }
    [SerializeField, InspectorOrder(6.7), InspectorHidePrimary]
    bool _usingFBA;

    [InspectorName( "using FireBase Dynamic Links" ), InspectorOrder(6.81), ShowInInspector]
    public bool usingFBDL {
      get { return _usingFBDL; }
      set { _usingFBDL = value; }
    }
    [SerializeField, InspectorOrder(6.8), InspectorHidePrimary]
    bool _usingFBDL;

    [InspectorName( "using AppMetrika" ), InspectorOrder(6.91), ShowInInspector]
    public bool usingYAM {
      // usingYAM reads and writes the field _usingYAP.
      get { return _usingYAP; }
      set { _usingYAP = value; }
    }
    [SerializeField, InspectorOrder(6.9), InspectorHidePrimary]
    bool _usingYAP;

    [InspectorOrder(20.11), ShowInInspector]
    [InspectorTooltip( "MAGE_DEBUG - расширенный вывод сообщений в консоль"  )]
    public bool mageDebug {
      get { return _mageDebug; }
      private set { _mageDebug = value; }
    }
    [SerializeField, InspectorHeader( "Debug settings" ), InspectorOrder(20.1), InspectorMargin(8), InspectorHidePrimary]
    bool _mageDebug;

    [InspectorName( "IAP Debug" ), InspectorOrder(20.21), ShowInInspector]
    [InspectorTooltip( "MAGE_IAP_DEBUG - тестовый режим для проверки IAP"  )]
    public bool iapDebug {
      get { return _iapDebug; }
      private set { _iapDebug = value; }
    }
    [SerializeField, InspectorOrder(20.2), InspectorHidePrimary]
    bool _iapDebug;

    [InspectorOrder(20.41), ShowInInspector]
    [InspectorTooltip( "MAGE_PUSH_DEBUG - тестовый режим для проверки push notification"  )]
    public bool pushDebug {
      get { return _pushDebug; }
      private set { _pushDebug = value; }
    }
    [SerializeField, InspectorOrder(20.4), InspectorHidePrimary]
    bool _pushDebug;

    [InspectorOrder(20.51), ShowInInspector]
    [InspectorTooltip( "MAGE_FS_DEBUG - тестовый режим для проверки file starage"  )]
    public bool fileStorageDebug {
      get { return _fileStorageDebug; }
      private set { _fileStorageDebug = value; }
    }
    [SerializeField, InspectorOrder(20.5), InspectorHidePrimary]
    bool _fileStorageDebug;

    [InspectorName( "TV Debug" ), InspectorOrder(20.61), ShowInInspector]
    [InspectorTooltip( "MAGE_TV_DEBUG - test mode for TV"  )]
    public bool tvDebug {
      get { return _tvDebug; }
      private set { _tvDebug = value; }
    }
    [SerializeField, InspectorOrder(20.6), InspectorHidePrimary]
    bool _tvDebug;

    [InspectorName( "Prefs Debug" ), InspectorOrder(20.73), ShowInInspector]
    [InspectorTooltip( "MAGE_PREFS_DEBUG - test mode for local prefs"  ), InspectorMargin(4)]
    public bool prefsDebug {
      get { return _prefsDebug; }
      private set { _prefsDebug = value; }
    }
    [SerializeField, InspectorOrder(20.72), InspectorHidePrimary]
    bool _prefsDebug;

    [ShowInInspector, InspectorName("CP Debug"), InspectorTooltip( "Test tools for cross promo" ), InspectorOrder(20.8), InspectorMargin(4)]
    public bool cpDebug;
    
    [InspectorButton, InspectorName("Delete appsidentifiersstate.json"), InspectorTooltip( "Удалить загруженный с сервера файл" ), InspectorOrder(20.81), InspectorShowIf("cpDebug")]
    public void DeleteAppsIdentifiersState() {
      // Deletes the file at AppsIdentifiersState.localUri through DeleteFile, which logs the
      // outcome.
      DeleteFile(AppsIdentifiersState.localUri);
    }

    [InspectorButton, InspectorName("Delete crosspromostate.json"), InspectorTooltip( "Удалить загруженный с сервера файл для текущего стора" ), InspectorOrder(20.82), InspectorShowIf("cpDebug")]
    public void DeleteCrossPromoState() {
      DeleteFile(CrossPromoState.localUri);
    }

    [InspectorButton, InspectorName("Delete cp bundles"), InspectorTooltip( "Удалить загруженные с сервера бандлы для текущего стора" ), InspectorOrder(20.83), InspectorShowIf("cpDebug")]
    public void DeleteCPBundles() {
      // Cached bundle removal is left entirely to CrossBundleManager; this button does no file
      // checks of its own.
      CrossBundleManager.DeleteCachedBundles();
    }

    void DeleteFile(string path) {
      // The constant "PrjSettings" serves as the log tag for every message below.
      string assetName = PrjSettings.assetName;

      try {
        // A missing file is logged as information, not as an error.
        if (File.Exists(path)) {
          File.Delete(path);
          CrossLogger.LogInfoMsg(assetName, "Deleted file at ", path, ".");
        }
        else {
          CrossLogger.LogInfoMsg(assetName, "No file to delete at ", path, ".");
        }
      } 
      catch (Exception e) {
        CrossLogger.LogErrorMsg(assetName, "Failed to delete file:", e.Message, ". Path = ", path, ".");
      }
    }
  }
#endregion
}
