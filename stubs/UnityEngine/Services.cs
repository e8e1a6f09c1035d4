// Stand-in for Unity's runtime services (Unity cannot run here): Time and Input as the host feeds
// them, PlayerPrefs in a file under persistentDataPath, Application, Debug, SceneManager,
// RemoteSettings (a cloud service, here read from a JSON file the host names) and Analytics
// (written to the host's log), animation events and the attributes the scripts use.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : Attribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute { public Type m_Type0; public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float smoothDeltaTime { get; internal set; }
        /// <summary>
        /// Here it moves forward only by the frame time the host passes to Advance, unlike Unity,
        /// where it reads the real clock and changes even within a frame.
        /// </summary>
        public static float realtimeSinceStartup { get; internal set; }
        public static int frameCount { get; internal set; }
        public static int renderedFrameCount { get { return frameCount; } }
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
        public static float maximumDeltaTime = 0.3333333f;

        internal static void Advance(float dt)
        {
            frameCount++;
            realtimeSinceStartup += dt;
            unscaledTime += dt;
            unscaledDeltaTime = dt;
            deltaTime = Mathf.Min(dt, maximumDeltaTime) * timeScale;
            smoothDeltaTime = frameCount == 1 ? deltaTime : smoothDeltaTime * 0.8f + deltaTime * 0.2f;
            time += deltaTime;
        }
        internal static void Reset() { time = unscaledTime = deltaTime = unscaledDeltaTime = smoothDeltaTime = realtimeSinceStartup = 0f; frameCount = 0; timeScale = 1f; }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Menu = 319, Mouse0 = 323 }

    // Fed by the host (Host.TouchDown/TouchMove/TouchUp/KeyUp); each frame takes what was queued.
    public static class Input
    {
        static readonly List<Touch> s_Touches = new List<Touch>();
        static readonly List<Action> s_Queue = new List<Action>();
        static readonly HashSet<KeyCode> s_KeysUp = new HashSet<KeyCode>(), s_QueuedKeysUp = new HashSet<KeyCode>();
        static bool s_MouseDown, s_MouseUp, s_MouseHeld;
        static Vector3 s_MousePosition;

        public static bool multiTouchEnabled = true;
        public static Touch[] touches { get { return multiTouchEnabled ? s_Touches.ToArray() : s_Touches.Take(1).ToArray(); } }
        public static int touchCount { get { return touches.Length; } }
        public static Touch GetTouch(int index) { return touches[index]; }
        public static Vector3 mousePosition { get { return s_MousePosition; } }
        public static bool GetMouseButtonDown(int button) { return button == 0 && s_MouseDown; }
        public static bool GetKeyUp(KeyCode key) { return s_KeysUp.Contains(key); }
        public static void ResetInputAxes() { s_KeysUp.Clear(); s_MouseDown = s_MouseUp = false; }

        internal static void TouchDown(int finger, Vector2 pos) { s_Queue.Add(() => Set(finger, pos, TouchPhase.Began)); }
        internal static void TouchMove(int finger, Vector2 pos) { s_Queue.Add(() => Set(finger, pos, TouchPhase.Moved)); }
        internal static void TouchUp(int finger) { s_Queue.Add(() => { int i = s_Touches.FindIndex(t => t.fingerId == finger); if (i >= 0) Set(finger, s_Touches[i].position, TouchPhase.Ended); }); }
        internal static void KeyUp(KeyCode key) { s_QueuedKeysUp.Add(key); }

        static void Set(int finger, Vector2 pos, TouchPhase phase)
        {
            int i = s_Touches.FindIndex(t => t.fingerId == finger);
            var t = i >= 0 ? s_Touches[i] : new Touch { fingerId = finger, position = pos, tapCount = 1 };
            t.deltaPosition = pos - t.position;
            t.position = pos;
            t.phase = t.phase == TouchPhase.Began && i >= 0 && phase == TouchPhase.Moved ? TouchPhase.Began : phase;
            if (i >= 0) s_Touches[i] = t; else s_Touches.Add(t);
        }

        internal static void BeginFrame(float dt)
        {
            s_Touches.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
            for (int i = 0; i < s_Touches.Count; i++)
            {
                var t = s_Touches[i];
                t.phase = TouchPhase.Stationary;
                t.deltaPosition = Vector2.zero;
                t.deltaTime = dt;
                s_Touches[i] = t;
            }
            foreach (var a in s_Queue.ToList()) a();
            s_Queue.Clear();
            s_KeysUp.Clear();
            s_KeysUp.UnionWith(s_QueuedKeysUp);
            s_QueuedKeysUp.Clear();
            bool wasHeld = s_MouseHeld;
            s_MouseHeld = s_Touches.Any(t => t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled);
            if (s_Touches.Count > 0) s_MousePosition = s_Touches[0].position;
            s_MouseDown = !wasHeld && s_MouseHeld;
            s_MouseUp = wasHeld && !s_MouseHeld;
        }

        internal static void Reset()
        {
            s_Touches.Clear(); s_Queue.Clear(); s_KeysUp.Clear(); s_QueuedKeysUp.Clear();
            s_MouseDown = s_MouseUp = s_MouseHeld = false;
            s_MousePosition = Vector3.zero;
            multiTouchEnabled = true;
        }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_Values;
        /// <summary>
        /// Prefs live in one JSON file here, read on first use and written only by Save, whereas
        /// Unity keeps them in the platform's own store, such as SharedPreferences on Android.
        /// </summary>
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }
        static Dictionary<string, object> Values
        {
            get
            {
                if (s_Values != null) return s_Values;
                s_Values = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                    foreach (var p in JObject.Parse(File.ReadAllText(FilePath)).Properties())
                        s_Values[p.Name] = p.Value.Type == JTokenType.Integer ? (object)(int)p.Value : p.Value.Type == JTokenType.Float ? (object)(float)p.Value : (string)p.Value;
                return s_Values;
            }
        }
        internal static void Reset() { s_Values = null; }

        public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { return Values.TryGetValue(key, out var v) && v is float f ? f : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue; }
        public static void SetInt(string key, int value) { Values[key] = value; }
        public static void SetFloat(string key, float value) { Values[key] = value; }
        public static void SetString(string key, string value) { Values[key] = value; }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { Values.Remove(key); }
        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values));
        }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
        Finnish, French, German, Greek, Hebrew, Icelandic = 19, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
        Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
        Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown, Hungarian = 18
    }

    public static class Application
    {
        public static SystemLanguage systemLanguage { get { return Host.SystemLanguage; } }
        public static string persistentDataPath { get; internal set; } = Path.Combine(Path.GetTempPath(), "game-data");
        public static string dataPath { get { return AppContext.BaseDirectory; } }
        /// <summary>
        /// Always Android here, whatever machine runs the code, whereas Unity reports the platform
        /// the player actually runs on.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        /// <summary>
        /// Setting it has no effect in this stub, whereas in Unity it sets the frame rate the
        /// player aims for.
        /// </summary>
        public static int targetFrameRate = -1;
        public static NetworkReachability internetReachability { get { return Host.InternetReachability; } }
        public static bool quitRequested { get; internal set; }

        /// <summary>
        /// Quit here only raises quitRequested, saves PlayerPrefs and logs a line; it does not stop
        /// the program, unlike Unity, which shuts the player down.
        /// </summary>
        public static void Quit() { quitRequested = true; PlayerPrefs.Save(); Host.Write("Application.Quit"); }
    }

    public static class Debug
    {
        /// <summary>
        /// A settable field that starts true here, whereas in Unity it is read-only and true only
        /// for development builds.
        /// </summary>
        public static bool isDebugBuild = true;
        public static void Log(object message) { Host.Write(Text(message)); }
        /// <summary>
        /// The context object is ignored here, whereas Unity uses it to point at that object in the
        /// editor.
        /// </summary>
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { Host.Write("Warning: " + Text(message)); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Host.Write("Error: " + Text(message)); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogException(Exception exception) { Host.Write("Exception: " + exception); }
        public static void LogException(Exception exception, Object context) { LogException(exception); }
        static string Text(object message) { return message == null ? "Null" : message.ToString(); }
    }

    public class AnimationEvent
    {
        public string stringParameter = string.Empty;
        public float floatParameter;
        public int intParameter;
        public float time;
    }

    public class AnimationClip : Object
    {
        public float length;
        public WrapMode wrapMode;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }
        /// <summary>
        /// A name made up from the build index, whereas Unity returns the scene's real name.
        /// </summary>
        public string name { get { return "Scene" + buildIndex; } }
    }


    // Scenes are the host's: loading one clears the scene's roots (not those kept by
    // DontDestroyOnLoad) at the end of the frame and calls Host.SceneLoaded to build the new one.
    public static class SceneManager
    {
        internal static int s_Active;
        public static Scene GetActiveScene() { return new Scene { buildIndex = s_Active }; }
        public static void LoadScene(int sceneBuildIndex) { Host.Write("SceneManager.LoadScene: " + sceneBuildIndex); Engine.s_PendingScene = sceneBuildIndex; }
        internal static void Loaded(int index)
        {
            s_Active = index;
            Host.LoadedScenes.Add(index);
            Host.SceneLoaded?.Invoke(index);
        }
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok, NotInitialized, AnalyticsDisabled, TooManyItems, SizeLimitReached, TooManyRequests, InvalidData, UnsupportedPlatform }

    // A cloud service: here each event is one line of the host's log.
    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName) { return CustomEvent(customEventName, new Dictionary<string, object>()); }
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            var pairs = eventData == null ? "" : string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value));
            Host.Write("Analytics: " + customEventName + " {" + pairs + "}");
            // Every call reports Ok here, whereas Unity's service can also return the other
            // results, for example when analytics is disabled or a limit is hit.
            return AnalyticsResult.Ok;
        }
        public static AnalyticsResult SetUserId(string userId) { Host.Write("Analytics: user " + userId); return AnalyticsResult.Ok; }
    }
}
