// The host's part, standing in for the Unity player that runs the game (Unity cannot run here):
// the example program and the tests reset the engine, feed input, run frames and read the log.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Host
    {
        public const float FrameTime = 1f / 60f;
        public static readonly List<string> Log = new List<string>();
        public static readonly List<int> LoadedScenes = new List<int>();
        // Called after a scene load has cleared the old scene, with the new scene's build index.
        public static Action<int> SceneLoaded;
        // The JSON file that RemoteSettings reads ({"key": value, ...}); null means no remote settings.
        public static string RemoteSettingsFile;
        public static bool Quiet;
        public static NetworkReachability InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static SystemLanguage SystemLanguage = SystemLanguage.English;

        internal static void Write(string line)
        {
            Log.Add(line);
            if (!Quiet) Console.WriteLine(line);
        }

        // An empty scene at time 0 with no input, logs or loaded prefs; persistent data lives in dataDir.
        public static void Reset(string dataDir)
        {
            Engine.Clear();
            Time.Reset();
            Input.Reset();
            Log.Clear();
            LoadedScenes.Clear();
            SceneLoaded = null;
            RemoteSettingsFile = null;
            InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            GL.Lines.Clear();
            UnityEngine.SceneManagement.SceneManager.s_Active = 0;
            Application.persistentDataPath = dataDir;
            Application.quitRequested = false;
            Application.targetFrameRate = -1;
            Directory.CreateDirectory(dataDir);
            PlayerPrefs.Reset();
            RemoteSettings.Reset();
            Resources.ClearCache();
            Screen.SetResolution(1024, 768, true);
            DeviceStandIn.Device.Reset();
            OneSignal.Reset();
            SystemLanguage = SystemLanguage.English;
        }

        public static void Frame(float dt = FrameTime)
        {
            GL.Lines.Clear();
            Time.Advance(dt);
            Input.BeginFrame(dt);
            Engine.Frame();
        }

        public static void Run(float seconds)
        {
            float end = Time.unscaledTime + seconds - FrameTime / 2f;
            do Frame(); while (Time.unscaledTime < end);
        }

        public static void TouchDown(int finger, Vector2 pos) { Input.TouchDown(finger, pos); }
        public static void TouchMove(int finger, Vector2 pos) { Input.TouchMove(finger, pos); }
        public static void TouchUp(int finger) { Input.TouchUp(finger); }
        public static void KeyUp(KeyCode key) { Input.KeyUp(key); }

        // A one-finger tap: down in one frame, up in the next.
        public static void Tap(Vector2 pos)
        {
            TouchDown(0, pos);
            Frame();
            TouchUp(0);
            Frame();
        }

        // The application goes to the background (true) or comes back (false).
        public static void Pause(bool paused) { Engine.Broadcast("OnApplicationPause", paused); }
    }
}
