// Stand-in for the Android device the game runs on (no device here): the host sets what the
// device reports (installed apps, screen density and size, TV, API level, messages from other
// apps) and it records the apps, store pages and in-app reviews it is asked to open and the
// messages this app sends.
using System.Collections.Generic;

namespace DeviceStandIn
{
    public static class Device
    {
        public static readonly HashSet<string> InstalledApps = new HashSet<string>();
        public static float Dpi = 160f;
        public static float ScreenSizeInches = 5f;
        public static bool IsTV;
        public static int ApiLevel = 26;
        public static readonly List<string> OpenedApps = new List<string>();
        public static readonly List<string> OpenedStorePages = new List<string>();
        public static readonly List<string> ReviewRequests = new List<string>();
        // Messages other apps sent to this one, by action.
        public static readonly Dictionary<string, List<string>> Inbox = new Dictionary<string, List<string>>();

        public static void SendMessage(string action, string message)
        {
            UnityEngine.Host.Write("Device: message " + action + ": " + message);
        }

        public static string[] ReadMessages(string action)
        {
            return Inbox.TryGetValue(action, out var messages) && messages.Count > 0 ? messages.ToArray() : null;
        }

        public static void OpenStorePage(string storeUri)
        {
            OpenedStorePages.Add(storeUri);
            UnityEngine.Host.Write("Device: open store page " + storeUri);
        }

        // The store's in-app review sheet for an app.
        public static void RequestReview(string appId)
        {
            ReviewRequests.Add(appId);
            UnityEngine.Host.Write("Device: in-app review of " + appId);
        }

        public static void OpenApp(string appUri)
        {
            OpenedApps.Add(appUri);
            UnityEngine.Host.Write("Device: open app " + appUri);
        }

        public static void Reset()
        {
            InstalledApps.Clear();
            OpenedApps.Clear();
            OpenedStorePages.Clear();
            ReviewRequests.Clear();
            Inbox.Clear();
            Dpi = 160f;
            ScreenSizeInches = 5f;
            IsTV = false;
            ApiLevel = 26;
        }
    }
}
