/*
 * Asks the platform for an app review when touched, logging the touch and open actions to Unity
 * Analytics. Whether a parental gate comes first is decided on each touch from the RateType
 * preference.
 */
using UnityEngine;
using UnityEngine.Analytics;

[DisallowMultipleComponent]
public class ReviewButtonIOS : BaseOpenUrlButton
{
    protected override void DoTouch()
    {
        uaData["action"] = "touch";
        Analytics.CustomEvent(_uaOpenUrlEvent, uaData);

        // RateType 2 skips the gate; any other value, including the default 1 when the key is
        // absent, requires it.
        if (PlayerPrefs.GetInt("RateType", 1) == 2)
        {
            widgetSettings.parentalGate = false;
        }
        else
        {
            widgetSettings.parentalGate = true;
        }

        if (widgetSettings.parentalGate)
        {
            GlobalSingletonBehaviour<AppState>.instance.parentalGateSvc.CreateUIView(
                (view) =>
                {
                    // set UA
                    uaData["action"] = "open";
                    Analytics.CustomEvent(_uaOpenUrlEvent, uaData);

                    ReviewRequestProxy.SetOldMode(false);
                    ReviewRequestProxy.RequestReview();

                    // Rate_App_Close is broadcast only when some listener is registered for it.
                    if (Messenger.eventTable.ContainsKey("Rate_App_Close"))
                    {
                        Messenger.Broadcast("Rate_App_Close");
                    }
                });            
        }
        else
        {
            // set UA
            uaData["action"] = "open";
            Analytics.CustomEvent(_uaOpenUrlEvent, uaData);

            ReviewRequestProxy.SetOldMode(false);
            ReviewRequestProxy.RequestReview();

            if (Messenger.eventTable.ContainsKey("Rate_App_Close"))
            {
                Messenger.Broadcast("Rate_App_Close");
            }
        }
    }
}
