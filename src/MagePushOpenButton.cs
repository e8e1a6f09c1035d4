using System.Collections.Generic;
using ZalteRex.Services.Push;

/// <summary>
/// The push banner's open button: it opens the pushed app (its paid edition if that is installed),
/// or else the app's store page, then goes back to the first scene. inProcess is set from the first
/// touch on, so the banner's buttons act once.
/// </summary>
public class MagePushOpenButton : ButtonWidget
{
	public bool inProcess;

	protected override bool DoBreakTouch()
	{
		return inProcess;
	}

	protected override void DoTouch()
	{
		inProcess = true;

		string bundleID = MgCommonUtils.IsAppInstalled(PushNotificationState.paidAppID) ? PushNotificationState.paidAppID : PushNotificationState.appID;
		GlobalSingletonBehaviour<AnalyticsService>.instance.TrackEvent(OneSignalPushController.eventPushName, new Dictionary<string, object> {
			{"bundleID", bundleID},
			{"state", "banner_open"}
		});

		if (MgCommonUtils.IsAppInstalled(bundleID))
		{
			SysUtilsProxy.OpenApp(MgCommonUtils.GetAppLocalUri(bundleID), false);
		}
		else
		{
			MgCommonUtils.GetAppInStore(bundleID, MageAppReferalsSource.Other);
		}

		GlobalSingletonBehaviour<AppState>.instance.LoadScene(0);
	}
}
