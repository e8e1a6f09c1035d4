using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from an empty scene; the run keeps one persistent data path and empties it.
/// </summary>
public abstract class HostTest : System.IDisposable
{
    protected static readonly string DataDir = Path.Combine(Path.GetTempPath(), "game-tests-" + System.Environment.ProcessId);
    // One storage server for the run, over StorageRoot; the storage settings point at it.
    protected static readonly string StorageRoot = Path.Combine(Path.GetTempPath(), "game-storage-" + System.Environment.ProcessId);
    protected static readonly StorageServer.FileServer Storage = StartStorage();

    static StorageServer.FileServer StartStorage()
    {
        Directory.CreateDirectory(StorageRoot);
        var server = new StorageServer.FileServer(StorageRoot);
        RENNOVIA.FileStorage.Client.settings.ovhEndpoint = server.Url + "/v1";
        return server;
    }

    // Puts a file on the storage server at a path under its root, such as "v1/AUTH_studio/appconfig/x.json".
    protected static void Serve(string path, string content)
    {
        var file = Path.Combine(StorageRoot, path);
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        File.WriteAllText(file, content);
    }

    // The icons' remote visibility rules: CPIconRemoteSettings reads them once a run, so every test
    // that makes it read them writes these same ones first.
    protected const string IconRemoteSettings = "\"cp_iconAnalytics_google\": \"percents=60, minTime=0.5, bounds=Visual, testDrawBounds=true, showEvent=true\"";

    protected static void RemoteSettingsFile(string json)
    {
        var file = Path.Combine(DataDir, "remote-settings.json");
        File.WriteAllText(file, json);
        Host.RemoteSettingsFile = file;
        RemoteSettings.ForceUpdate();
    }

    // Runs frames until the condition holds (downloads finish in real time), at most ten seconds.
    protected static void RunUntil(System.Func<bool> done)
    {
        var watch = System.Diagnostics.Stopwatch.StartNew();
        while (!done() && watch.Elapsed.TotalSeconds < 10) { Host.Frame(); System.Threading.Thread.Sleep(1); }
        Assert.True(done(), "timed out");
    }

    protected HostTest()
    {
        Host.Quiet = true;
        Host.Reset(DataDir);
        // The last test's objects save their state as they go, so the data is wiped after them;
        // a download still finishing may write into the bundle cache meanwhile.
        for (int attempt = 0; Directory.Exists(DataDir); attempt++)
        {
            try { Directory.Delete(DataDir, true); }
            catch (IOException) when (attempt < 10) { System.Threading.Thread.Sleep(20); }
        }
        Host.Reset(DataDir);
        RENNOVIA.Messenger.eventTable.Clear();
    }

    protected static Camera MainCamera(float size = 5f)
    {
        var go = new GameObject("Main Camera") { tag = "MainCamera" };
        go.transform.position = new Vector3(0f, 0f, -10f);
        var cam = go.AddComponent<Camera>();
        cam.orthographicSize = size;
        return cam;
    }

    // The screen point over a world point, for the default main camera on the 1024x768 screen.
    protected static Vector2 Screen(float x, float y) { return new Vector2(512f + x * 76.8f, 384f + y * 76.8f); }

    // A camera with a UIContainer in front of it at the world origin, as the game's scenes have, and
    // the touch input that the logo scene starts.
    protected static GameObject UIScene()
    {
        Beldero.Utils.InputMT.Instance.enabled = true;
        var container = new GameObject("UIContainer");
        container.transform.SetParent(MainCamera().transform, false);
        container.transform.localPosition = new Vector3(0f, 0f, 10f);
        return container;
    }

    // Adds a component to an inactive object, so the test can set its fields before Awake.
    protected static T Inactive<T>(string name) where T : Component
    {
        var go = new GameObject(name);
        go.SetActive(false);
        return go.AddComponent<T>();
    }

    protected static int LogCount(string part) { return Host.Log.FindAll(l => l.Contains(part)).Count; }

    // The sum gate's answers as shown, and the right one, read from its question ("3+4=?").
    protected static string[] Answers() { return Object.FindObjectsOfType<TextMeshPro>().Where(t => t.name == "text").Select(t => t.text).ToArray(); }

    protected static int RightAnswer()
    {
        var q = Object.FindObjectOfType<ParentalGateControllerUni>().question.GetComponent<TextMeshPro>().text;
        var parts = q.TrimEnd('=', '?').Split('+', '-');
        int a = int.Parse(parts[0]), b = int.Parse(parts[1]);
        return q.Contains("+") ? a + b : a - b;
    }

    protected static void PassGate() { Host.Tap(Screen(-3f + 3f * System.Array.IndexOf(Answers(), RightAnswer().ToString()), -1f)); }

    // A handler's exception is only logged, as in Unity; no test expects one.
    public void Dispose() { Assert.DoesNotContain(Host.Log, l => l.StartsWith("Exception: ")); }
}
