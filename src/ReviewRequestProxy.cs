/// <summary>
/// Asks the user for a review: the store's in-app review where the device has it (and the old mode
/// is off), else the app's page in the store.
/// </summary>
public static class ReviewRequestProxy
{
  private static bool _oldMode = true;

  public static void SetOldMode(bool oldMode)
  {
    _oldMode = oldMode;
  }

  /// <summary>
  /// The in-app review needs Android 5 (API 21) and isn't offered on TV.
  /// </summary>
  public static bool CanRequestReview()
  {
    return !SysUtilsProxy.isTV && SysUtilsProxy.apiLevel >= 21;
  }

  public static void RequestReview()
  {
    if (_oldMode || !CanRequestReview())
    {
      OpenReview();
      return;
    }
    SysUtilsProxy.RequestReview(AppSettings.instance.appInfo.bundleIdentifier);
  }

  /// <summary>
  /// Opens this app's page in the store.
  /// </summary>
  public static void OpenReview()
  {
    SysUtilsProxy.OpenStore(MgCommonUtils.GetAppStoreUriWithoutRef(AppSettings.instance.appInfo.bundleIdentifier));
  }
}
