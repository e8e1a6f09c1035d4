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

  /// <summary>
  /// The camera's aspect bucket, the longer side over the shorter: 4:3, 3:2, 16:10, 16:9 or 19:9
  /// (2 and wider), each within 0.05.
  /// </summary>
  public static MageAppAspectRatio GetAspectRatio(Camera camera)
  {
    float aspect = camera.aspect >= 1f ? camera.aspect : 1f / camera.aspect;
    if (aspect >= 1.95f) return MageAppAspectRatio.Aspect19by9;
    float[] ratios = { 4f / 3f, 1.5f, 1.6f, 16f / 9f };
    for (int i = 0; i < ratios.Length; i++)
    {
      if (Mathf.Abs(aspect - ratios[i]) <= 0.05f) return (MageAppAspectRatio)i;
    }
    return MageAppAspectRatio.AspectOthers;
  }
}
