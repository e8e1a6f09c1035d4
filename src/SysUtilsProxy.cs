using DeviceStandIn;

/// <summary>
/// What the device reports about itself and its other apps.
/// </summary>
public static class SysUtilsProxy
{
  /// <summary>
  /// The screen's diagonal in inches.
  /// </summary>
  public static float screenSize
  {
    get { return Device.ScreenSizeInches; }
  }

  public static float dpi
  {
    get { return Device.Dpi; }
  }

  public static bool isTV
  {
    get { return Device.IsTV; }
  }

  public static int apiLevel
  {
    get { return Device.ApiLevel; }
  }

  public static bool AppIsInstalled(string appId)
  {
    return !string.IsNullOrEmpty(appId) && Device.InstalledApps.Contains(appId);
  }

  /// <summary>
  /// Launches an installed app; with quitAfterOpen this app closes behind it.
  /// </summary>
  public static void OpenApp(string appUri, bool quitAfterOpen)
  {
    Device.OpenApp(appUri);
    if (quitAfterOpen)
    {
      UnityEngine.Application.Quit();
    }
  }

  /// <summary>
  /// Opens a page of the store (a market:// address).
  /// </summary>
  public static void OpenStore(string storeUri)
  {
    Device.OpenStorePage(storeUri);
  }

  /// <summary>
  /// Starts the store's in-app review of the app.
  /// </summary>
  public static void RequestReview(string appId)
  {
    Device.RequestReview(appId);
  }
}
