// Stand-in for the OneSignal push SDK (its service can't be reached here), written from the
// callers here: init records the handler, tags are kept, and the host opens a notification with
// OneSignal.OpenNotification.
using System.Collections.Generic;
using UnityEngine;

public class OSNotificationPayload
{
    public string title = string.Empty;
    public string subtitle = string.Empty;
    public string body = string.Empty;
    public string bigPicture = string.Empty;
    public Dictionary<string, object> additionalData;
}

public class OSNotification
{
    public OSNotificationPayload payload = new OSNotificationPayload();
}

public class OSNotificationOpenedResult
{
    public OSNotification notification = new OSNotification();
}

public class OSPermissionStateChanges { }
public class OSSubscriptionStateChanges { }

public static class OneSignal
{
    public enum OSInFocusDisplayOption { None, InAppAlert, Notification }
    public delegate void NotificationOpened(OSNotificationOpenedResult result);
    public delegate void PermissionObservable(OSPermissionStateChanges stateChanges);
    public delegate void SubscriptionObservable(OSSubscriptionStateChanges stateChanges);

    /// <summary>
    /// Setting this changes nothing here, unlike in OneSignal, where it decides how a notification
    /// shows while the app is in focus.
    /// </summary>
    public static OSInFocusDisplayOption inFocusDisplayType = OSInFocusDisplayOption.InAppAlert;
    /// <summary>
    /// Neither observer event is ever raised here; OneSignal raises them when the permission or
    /// subscription state changes.
    /// </summary>
    public static event PermissionObservable permissionObserver;
    public static event SubscriptionObservable subscriptionObserver;

    static NotificationOpened s_Opened;
    public static string AppId { get; private set; }
    public static readonly Dictionary<string, string> Tags = new Dictionary<string, string>();

    public class UnityBuilder
    {
        internal string appId;
        NotificationOpened m_Opened;
        public UnityBuilder HandleNotificationOpened(NotificationOpened handler) { m_Opened = handler; return this; }
        public void EndInit()
        {
            AppId = appId;
            s_Opened = m_Opened;
            Host.Write("OneSignal: started for " + appId);
        }
    }

    public static UnityBuilder StartInit(string appID, string googleProjectNumber = null) { return new UnityBuilder { appId = appID }; }

    public static void SendTag(string key, string value) { Tags[key] = value; Host.Write("OneSignal: tag " + key + "=" + value); }
    public static void SendTags(Dictionary<string, string> tags) { foreach (var t in tags) SendTag(t.Key, t.Value); }
    /// <summary>
    /// Only writes a line here; OneSignal removes the app's notifications from the device.
    /// </summary>
    public static void ClearOneSignalNotifications() { Host.Write("OneSignal: notifications cleared"); }

    // The host's side: the user opens a notification; false when the SDK was not started.
    public static bool OpenNotification(OSNotificationPayload payload)
    {
        if (s_Opened == null) return false;
        var result = new OSNotificationOpenedResult();
        result.notification.payload = payload;
        s_Opened(result);
        return true;
    }

    internal static void Reset()
    {
        s_Opened = null;
        AppId = null;
        Tags.Clear();
        permissionObserver = null;
        subscriptionObserver = null;
    }
}
