// Stand-in for Unity's RemoteSettings, a cloud service (unreachable here): its keys are read from
// the JSON file named by Host.RemoteSettingsFile; ForceUpdate() reads the file again and raises Updated.
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class RemoteSettings
    {
        public delegate void UpdatedEventHandler();
        public static event UpdatedEventHandler Updated;
        static JObject s_Values;

        static JObject Values { get { return s_Values ?? (s_Values = Read()); } }
        static JObject Read()
        {
            var file = Host.RemoteSettingsFile;
            return file != null && File.Exists(file) ? JObject.Parse(File.ReadAllText(file)) : new JObject();
        }
        internal static void Reset() { s_Values = null; Updated = null; }

        public static void ForceUpdate()
        {
            s_Values = Read();
            // Updated is raised synchronously, before ForceUpdate returns; Unity fetches the
            // settings over the network and raises Updated later.
            Updated?.Invoke();
        }

        public static bool HasKey(string key) { return Values[key] != null; }
        public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
        public static float GetFloat(string key, float defaultValue = 0f) { return Get(key, defaultValue); }
        public static bool GetBool(string key, bool defaultValue = false) { return Get(key, defaultValue); }
        public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }

        static T Get<T>(string key, T defaultValue)
        {
            var v = Values[key];
            if (v == null) return defaultValue;
            try { return v.ToObject<T>(); }
            catch (System.Exception) { return defaultValue; }
        }
    }
}
