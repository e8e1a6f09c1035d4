/*
 * Close button for the push banner. A touch, or the Escape key while the linked open button is
 * idle, logs a banner_close event under the push event name, marks the open button as in process
 * and loads scene 0. Touches are blocked while no open button is linked or it is already busy.
 */
using UnityEngine;
using ZalteRex.Services.Push;
using Services.Analytics;

[DisallowMultipleComponent]
public class MagePushCloseButton : ButtonWidget 
{
	[FullInspector.InspectorCategory("Action")]
	public MagePushOpenButton openButton;

	protected override bool DoBreakTouch()
	{
		return (openButton == null || openButton.inProcess);
	}

	protected override void DoTouch()
	{
		if (openButton == null) return;

		// Reports the paid app ID when that app is installed, and otherwise the free one.
		string bundleID = MgCommonUtils.IsAppInstalled(PushNotificationState.paidAppID) ? PushNotificationState.paidAppID : PushNotificationState.appID;

		GlobalSingletonBehaviour<AnalyticsService>.instance.TrackEvent(OneSignalPushController.eventPushName, new System.Collections.Generic.Dictionary<string, object> {
			{"bundleID", bundleID},
			{"state", "banner_close"}
		});

		openButton.inProcess = true;

		GlobalSingletonBehaviour<AppState>.instance.LoadScene(0);
	}

	void Update ()
	{
		if (openButton == null) return;

		if (openButton.inProcess) return;

		if (Input.GetKeyUp(KeyCode.Escape))
		{
			Input.ResetInputAxes();
			Touch();
		}
	}
}
