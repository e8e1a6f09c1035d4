// Stand-in for Unity's WWW, AssetBundle and Caching (Unity cannot run here): WWW does a real HTTP
// GET; a downloaded AssetBundle is DESIGN.md's JSON {"assets": {"name": <prefab>}}; the bundle
// cache is a folder per bundle name under persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient s_Http = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };
        readonly Task m_Task;
        byte[] m_Bytes = new byte[0];
        string m_Error;
        string m_Status;
        AssetBundle m_Bundle;

        public WWW(string url)
        {
            this.url = url;
            m_Task = Download(url, null);
        }
        WWW(string url, string cacheFile)
        {
            this.url = url;
            if (File.Exists(cacheFile)) { m_Bytes = File.ReadAllBytes(cacheFile); m_Task = Task.CompletedTask; }
            else m_Task = Download(url, cacheFile);
        }

        // A bundle already in the cache is read from disk; otherwise it is downloaded and cached.
        public static WWW LoadFromCacheOrDownload(string url, int version)
        {
            return new WWW(url, Path.Combine(Caching.BundleFolder(url), version.ToString(), "__data"));
        }

        async Task Download(string address, string cacheFile)
        {
            try
            {
                if (Application.internetReachability == NetworkReachability.NotReachable) throw new HttpRequestException("Cannot resolve destination host");
                using (var response = await s_Http.GetAsync(address).ConfigureAwait(false))
                {
                    m_Bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    m_Status = "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase;
                    if (!response.IsSuccessStatusCode) { m_Error = (int)response.StatusCode + " " + response.ReasonPhrase; return; }
                }
                if (cacheFile != null)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(cacheFile));
                    File.WriteAllBytes(cacheFile, m_Bytes);
                }
            }
            catch (Exception e) { m_Error = e.InnerException?.Message ?? e.Message; }
        }

        public string url { get; private set; }
        public bool isDone { get { return m_Task.IsCompleted; } }
        public override bool keepWaiting { get { return !isDone; } }
        public string error { get { return isDone ? m_Error : null; } }
        public Dictionary<string, string> responseHeaders
        {
            // Only the STATUS entry is given, where Unity also gives every header of the response.
            get { return isDone && m_Status != null ? new Dictionary<string, string> { { "STATUS", m_Status } } : new Dictionary<string, string>(); }
        }
        public byte[] bytes { get { return isDone ? m_Bytes : new byte[0]; } }
        public int bytesDownloaded { get { return bytes.Length; } }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
        public AssetBundle assetBundle { get { return m_Bundle ?? (m_Bundle = isDone && m_Error == null ? AssetBundle.LoadFromMemory(m_Bytes) : null); } }
        public void LoadImageIntoTexture(Texture2D texture) { texture.LoadImage(bytes); }
        /// <summary>
        /// An empty body, where Unity aborts the download and frees it.
        /// </summary>
        public void Dispose() { }
    }

    public class AssetBundle : Object
    {
        JObject m_Assets;

        // Null when the bytes are not a bundle.
        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            try
            {
                var assets = JObject.Parse(Encoding.UTF8.GetString(binary))["assets"] as JObject;
                return assets == null ? null : new AssetBundle { m_Assets = assets };
            }
            catch (Newtonsoft.Json.JsonException) { return null; }
        }

        public Object LoadAsset(string name, Type type)
        {
            if (m_Destroyed || !(m_Assets[name] is JObject json)) return null;
            var go = Resources.Prefab(json);
            return typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : go;
        }
        public T LoadAsset<T>(string name) where T : Object { return LoadAsset(name, typeof(T)) as T; }
        /// <summary>
        /// The asset is loaded before the request is returned, so it is already there, where Unity
        /// loads over later frames.
        /// </summary>
        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object { return new AssetBundleRequest { asset = LoadAsset<T>(name) }; }
        public void Unload(bool unloadAllLoadedObjects) { m_Destroyed = true; }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public struct Cache
    {
        public string path { get; internal set; }
    }

    public static class Caching
    {
        /// <summary>
        /// The index is ignored and every index gives the same folder, where Unity picks from its
        /// list of caches.
        /// </summary>
        public static Cache GetCacheAt(int cacheIndex) { return new Cache { path = Path.Combine(Application.persistentDataPath, "UnityCache") }; }
        internal static string BundleFolder(string url) { return Path.Combine(GetCacheAt(0).path, Path.GetFileNameWithoutExtension(new Uri(url).AbsolutePath)); }
        public static bool IsVersionCached(string url, int version) { return File.Exists(Path.Combine(BundleFolder(url), version.ToString(), "__data")); }
    }

    public static class ColorUtility
    {
        static readonly Dictionary<string, Color> Named = new Dictionary<string, Color>(StringComparer.OrdinalIgnoreCase)
        {
            { "red", Color.red }, { "green", Color.green }, { "blue", Color.blue }, { "white", Color.white }, { "black", Color.black },
            { "yellow", Color.yellow }, { "cyan", Color.cyan }, { "magenta", Color.magenta }, { "gray", Color.gray }, { "grey", Color.gray },
        };

        // "#RGB", "#RRGGBB", "#RRGGBBAA" or a colour name.
        public static bool TryParseHtmlString(string htmlString, out Color color)
        {
            color = Color.black;
            if (string.IsNullOrEmpty(htmlString)) return false;
            if (Named.TryGetValue(htmlString, out color)) return true;
            var hex = htmlString.StartsWith("#") ? htmlString.Substring(1) : null;
            // Four hex digits ("#RGBA") are refused here, but Unity accepts them.
            if (hex == null || !(hex.Length == 3 || hex.Length == 6 || hex.Length == 8) || !hex.All(Uri.IsHexDigit)) { color = Color.black; return false; }
            if (hex.Length == 3) hex = string.Concat(hex.Select(c => new string(c, 2)));
            if (hex.Length == 6) hex += "FF";
            Func<int, float> at = i => Convert.ToInt32(hex.Substring(i * 2, 2), 16) / 255f;
            color = new Color(at(0), at(1), at(2), at(3));
            return true;
        }
    }

    // Immediate-mode lines: nothing is drawn; each frame's lines are kept for the host to read.
    public static class GL
    {
        public const int LINES = 1;
        static UnityEngine.Color s_Color = UnityEngine.Color.white;
        static readonly List<Vector3> s_Pending = new List<Vector3>();
        public static readonly List<KeyValuePair<UnityEngine.Color, Vector3[]>> Lines = new List<KeyValuePair<UnityEngine.Color, Vector3[]>>();

        /// <summary>
        /// The mode is ignored, so each two vertices form a line, where Unity also draws triangles
        /// and quads.
        /// </summary>
        public static void Begin(int mode) { s_Pending.Clear(); }
        public static void Color(UnityEngine.Color c) { s_Color = c; }
        public static void Vertex(Vector3 v)
        {
            s_Pending.Add(v);
            if (s_Pending.Count == 2) { Lines.Add(new KeyValuePair<UnityEngine.Color, Vector3[]>(s_Color, s_Pending.ToArray())); s_Pending.Clear(); }
        }
        public static void End() { s_Pending.Clear(); }
    }
}
