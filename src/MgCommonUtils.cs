using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Versions, store addresses and installed apps.
/// </summary>
public static class MgCommonUtils
{
  /// <summary>
  /// Up to four dot-separated numbers, missing ones 0; text that isn't such a version gives 0.0.0.0.
  /// </summary>
  public static Version GetAppVersion(string version)
  {
    int[] parts = new int[4];
    string[] items = (version ?? string.Empty).Split('.');
    if (items.Length > 4 || items.Any(p => !int.TryParse(p, out _)))
    {
      return new Version(0, 0, 0, 0);
    }
    for (int i = 0; i < items.Length; i++)
    {
      parts[i] = Math.Max(0, int.Parse(items[i]));
    }
    return new Version(parts[0], parts[1], parts[2], parts[3]);
  }

  /// <summary>
  /// The store's build number: 1.2.3.4 gives 1020304.
  /// </summary>
  public static int GetAppBundleCode(Version version)
  {
    return version.Major * 1000000 + version.Minor * 10000 + Math.Max(0, version.Build) * 100 + Math.Max(0, version.Revision);
  }

  /// <summary>
  /// The version of cached asset bundles, shared by all builds of one major.minor: 1.2.3.4 gives 102.
  /// </summary>
  public static int GetAssetBundleCode(Version version)
  {
    return version.Major * 100 + version.Minor;
  }

  /// <summary>
  /// The app's page in the store the build is for.
  /// </summary>
  public static string GetAppStoreUriWithoutRef(string appId)
  {
    switch (MageAppStore.std.AutoDetect())
    {
      case MageAppStore.amazon: return "amzn://apps/android?p=" + appId;
      case MageAppStore.apple: return "itms-apps://itunes.apple.com/app/" + appId;
      default: return "market://details?id=" + appId;
    }
  }

  /// <summary>
  /// Opens the app's store page, telling the store where the visit came from.
  /// </summary>
  public static void GetAppInStore(string appId, MageAppReferalsSource referalsSource)
  {
    SysUtilsProxy.OpenStore(GetAppStoreUriWithoutRef(appId) + "&referrer=utm_source%3D" + referalsSource.ConvertToString());
  }

  public static bool IsAppInstalled(string appId)
  {
    return SysUtilsProxy.AppIsInstalled(appId);
  }

  /// <summary>
  /// What SysUtilsProxy.OpenApp takes to launch an installed app: its package name.
  /// </summary>
  public static string GetAppLocalUri(string appId)
  {
    return appId;
  }
}
