using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from an empty scene; the run keeps one persistent data path and empties it.
/// </summary>
public abstract class HostTest
{
    protected static readonly string DataDir = Path.Combine(Path.GetTempPath(), "game-tests-" + System.Environment.ProcessId);

    protected HostTest()
    {
        if (Directory.Exists(DataDir)) Directory.Delete(DataDir, true);
        Host.Quiet = true;
        Host.Reset(DataDir);
    }

    protected static Camera MainCamera(float size = 5f)
    {
        var go = new GameObject("Main Camera") { tag = "MainCamera" };
        go.transform.position = new Vector3(0f, 0f, -10f);
        var cam = go.AddComponent<Camera>();
        cam.orthographicSize = size;
        return cam;
    }

    // Adds a component to an inactive object, so the test can set its fields before Awake.
    protected static T Inactive<T>(string name) where T : Component
    {
        var go = new GameObject(name);
        go.SetActive(false);
        return go.AddComponent<T>();
    }

    protected static int LogCount(string part) { return Host.Log.FindAll(l => l.Contains(part)).Count; }
}
