/*
 * On touch it records a "touch" analytics event. Then, either directly or after the parental gate
 * is passed, it records "open", requests the review dialog and increments a stored counter.
 */
using UnityEngine;

/// <summary>
/// Виджет по клику открывает диалог фидбака
/// </summary>
[DisallowMultipleComponent]
public class ReviewButton : BaseOpenUrlButton
{
	protected override void DoTouch()
	{
		uaData["action"] = "touch";
		AnalyticsService.instance.TrackEvent(_uaOpenUrlEvent, uaData);

		if (widgetSettings.parentalGate)
		{
			AppState.instance.parentalGateSvc.CreateUIView((p) =>
			{
				uaData["action"] = "open";
				AnalyticsService.instance.TrackEvent(_uaOpenUrlEvent, uaData);

				ReviewRequestProxy.OpenReview();
				// PlayerPrefs.GetInt returns 0 for a missing key, so the first successful open
				// stores 1.
				PlayerPrefs.SetInt("rennovia_" + _uaOpenUrlEvent, PlayerPrefs.GetInt("rennovia_" + _uaOpenUrlEvent) + 1);
			});
		}
		else
		{
			uaData["action"] = "open";
			AnalyticsService.instance.TrackEvent(_uaOpenUrlEvent, uaData);

			ReviewRequestProxy.OpenReview();
			PlayerPrefs.SetInt("rennovia_" + _uaOpenUrlEvent, PlayerPrefs.GetInt("rennovia_" + _uaOpenUrlEvent) + 1);
		}
	}
}
