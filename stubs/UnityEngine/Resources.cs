// Stand-in for UnityEngine.Resources (Unity cannot run here): loads the shipped assets of the
// game's Resources folder in DESIGN.md's formats (.prefab and .asset JSON, .json/.txt/.bytes text,
// .png textures, .mat materials, .wav sounds). Loaded prefabs are inactive templates outside the scene.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;
        public TextAsset() : this(string.Empty) { }
        public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text); }
        internal TextAsset(byte[] bytes) { m_Bytes = bytes; }
        public string text { get { return Encoding.UTF8.GetString(m_Bytes); } }
        public byte[] bytes { get { return (byte[])m_Bytes.Clone(); } }
        public override string ToString() { return text; }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();
        static readonly string[] Texts = { ".json", ".txt", ".bytes", ".xml", ".csv", ".html" };

        internal static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }
        internal static void ClearCache() { s_Cache.Clear(); }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (string.IsNullOrEmpty(path)) return null;
            string key = path + "|" + systemTypeInstance.FullName;
            if (s_Cache.TryGetValue(key, out var cached) && cached) return cached;
            var dir = Path.GetDirectoryName(Path.Combine(Root, path));
            if (!Directory.Exists(dir)) return null;
            var name = Path.GetFileName(path);
            foreach (var file in Directory.GetFiles(dir, name + ".*").Where(f => Path.GetFileNameWithoutExtension(f) == name).OrderBy(f => f))
            {
                var asset = LoadFile(file, systemTypeInstance);
                if (asset == null) continue;
                asset.name = name;
                return s_Cache[key] = asset;
            }
            return null;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            var dir = Path.Combine(Root, path);
            // A path that names a single asset rather than a folder gives an empty array in this
            // stub, whereas Unity returns that one asset.
            if (!Directory.Exists(dir)) return new T[0];
            return Directory.GetFiles(dir).Where(f => !f.EndsWith(".meta")).Select(f => Path.GetFileNameWithoutExtension(f)).Distinct()
                .Select(n => Load<T>(path.TrimEnd('/') + "/" + n)).Where(o => o != null).ToArray();
        }

        static Object LoadFile(string file, Type type)
        {
            var ext = Path.GetExtension(file).ToLowerInvariant();
            if (ext == ".prefab" && (type.IsAssignableFrom(typeof(GameObject)) || typeof(Component).IsAssignableFrom(type)))
            {
                var go = Prefab(JObject.Parse(File.ReadAllText(file)));
                return typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : go;
            }
            if (ext == ".asset" && typeof(ScriptableObject).IsAssignableFrom(type) && type != typeof(ScriptableObject))
            {
                var so = ScriptableObject.CreateInstance(type);
                Serialization.Populate(so, JObject.Parse(File.ReadAllText(file)), null);
                Serialization.FillNulls(so);
                return so;
            }
            if (Texts.Contains(ext) && type.IsAssignableFrom(typeof(TextAsset))) return new TextAsset(File.ReadAllBytes(file));
            // Only .png and .jpg files become a Texture2D here, while Unity's Resources also
            // serves the other image formats it imports.
            if ((ext == ".png" || ext == ".jpg") && type.IsAssignableFrom(typeof(Texture2D)))
            {
                var tex = new Texture2D(2, 2);
                tex.LoadImage(File.ReadAllBytes(file));
                return tex;
            }
            if (ext == ".mat" && type.IsAssignableFrom(typeof(Material))) return Material.FromJson(JObject.Parse(File.ReadAllText(file)));
            if (ext == ".wav" && type.IsAssignableFrom(typeof(AudioClip))) return AudioClip.FromWav(File.ReadAllBytes(file));
            return null;
        }

        // A prefab: the objects first, then the fields, so references inside it resolve.
        internal static GameObject Prefab(JObject json)
        {
            var fills = new List<KeyValuePair<object, JObject>>();
            var root = Build(json, null, fills);
            foreach (var f in fills) { Serialization.Populate(f.Key, f.Value, root); Serialization.FillNulls(f.Key); }
            return root;
        }

        static GameObject Build(JObject j, Transform parent, List<KeyValuePair<object, JObject>> fills)
        {
            var go = new GameObject((string)j["name"] ?? "GameObject", false);
            go.tag = (string)j["tag"] ?? "Untagged";
            go.layer = (int?)j["layer"] ?? 0;
            go.m_ActiveSelf = (bool?)j["active"] ?? true;
            var t = go.transform;
            if (j["position"] != null) t.m_LocalPosition = (Vector3)Serialization.FromJson(j["position"], typeof(Vector3), null);
            if (j["rotation"] != null) t.m_LocalRotation = (Quaternion)Serialization.FromJson(j["rotation"], typeof(Quaternion), null);
            if (j["scale"] != null) t.m_LocalScale = (Vector3)Serialization.FromJson(j["scale"], typeof(Vector3), null);
            if (parent != null) { t.m_Parent = parent; parent.m_Children.Add(t); }
            foreach (JObject c in (JArray)j["components"] ?? new JArray())
            {
                var comp = Engine.AddComponent(go, Serialization.FindType((string)c["type"]), false);
                if (c["fields"] is JObject fields) fills.Add(new KeyValuePair<object, JObject>(comp, fields));
            }
            foreach (JObject child in (JArray)j["children"] ?? new JArray()) Build(child, t, fills);
            return go;
        }

        /// <summary>
        /// Nothing is unloaded in this stub, and Load's cache keeps every asset it has returned,
        /// unlike Unity, which frees loaded assets that nothing references any more.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
    }
}
