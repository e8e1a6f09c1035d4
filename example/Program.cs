// The host's part of a run, in place of the Unity player: it builds the logo scene (or a shipped
// prefab under a UIContainer), plays the taps and keys it is given, runs the frames and prints the log.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// Drives a whole run from the command line and returns 2 for a bad argument, 1 for a prefab not
/// found in Resources and 0 after the frames have run.
/// </summary>
static class Program
{
    static int Main(string[] args)
    {
        string prefab = null;
        float seconds = 3f;
        var taps = new List<KeyValuePair<float, Vector2>>();
        var keys = new List<KeyValuePair<float, KeyCode>>();
        // Arguments are read as flag and value pairs, so a trailing flag with no value is skipped
        // rather than rejected.
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            string value = args[i + 1];
            switch (args[i])
            {
                case "--prefab": prefab = value; break;
                case "--seconds": seconds = Number(value); break;
                case "--tap":
                    var at = value.Split('@');
                    var xy = at[0].Split(',');
                    taps.Add(new KeyValuePair<float, Vector2>(Number(at[1]), new Vector2(Number(xy[0]), Number(xy[1]))));
                    break;
                case "--key":
                    var k = value.Split('@');
                    // Key names are matched to KeyCode ignoring case, so "escape@2" releases
                    // Escape at 2 seconds.
                    keys.Add(new KeyValuePair<float, KeyCode>(Number(k[1]), (KeyCode)Enum.Parse(typeof(KeyCode), k[0], true)));
                    break;
                default:
                    Console.Error.WriteLine("usage: example [--prefab PATH] [--tap X,Y@T]... [--key NAME@T]... [--seconds S]");
                    return 2;
            }
        }

        Host.Reset(Directory.CreateTempSubdirectory("game-example-").FullName);
        Host.SceneLoaded = index => Console.WriteLine("[host] scene " + index + " loaded");

        // The MainCamera tag lets Camera.main find this camera, which the touch raycasts depend
        // on.
        var camera = new GameObject("Main Camera") { tag = "MainCamera" };
        camera.transform.position = new Vector3(0f, 0f, -10f);
        camera.AddComponent<Camera>().orthographicSize = 5f;

        if (prefab != null)
        {
            // The logo scene, skipped here, would have started the touch input.
            Beldero.Utils.InputMT.Instance.enabled = true;
            var container = new GameObject("UIContainer");
            container.transform.SetParent(camera.transform, false);
            // With the camera at z -10 and unrotated, a local z of 10 puts the container's content
            // at world z 0.
            container.transform.localPosition = new Vector3(0f, 0f, 10f);
            var asset = Resources.Load<GameObject>(prefab);
            if (asset == null)
            {
                Console.Error.WriteLine("no prefab in Resources: " + prefab);
                return 1;
            }
            UnityEngine.Object.Instantiate(asset, container.transform);
        }
        else
        {
            var logo = new GameObject("logo");
            // The box collider gives the camera's ray something to hit at screen centre.
            logo.AddComponent<BoxCollider>().size = new Vector3(4f, 2f, 1f);
            logo.AddComponent<LogoTap>();
            new GameObject("SceneFader").AddComponent<Beldero.Utils.SceneFader>();
            // Without a given tap, the logo scene gets one at the screen centre at 1.5 seconds.
            if (taps.Count == 0) taps.Add(new KeyValuePair<float, Vector2>(1.5f, new Vector2(Screen.width / 2f, Screen.height / 2f)));
        }

        while (Time.time < seconds)
        {
            // Iterating over a copy allows due entries to be removed inside the loop, so each tap
            // or key fires once, in list order.
            foreach (var tap in taps.ToArray())
                if (tap.Key <= Time.time) { taps.Remove(tap); Console.WriteLine("[host] tap at " + tap.Value + ", t=" + Time.time.ToString("F2", CultureInfo.InvariantCulture)); Host.Tap(tap.Value); }
            foreach (var key in keys.ToArray())
                if (key.Key <= Time.time) { keys.Remove(key); Console.WriteLine("[host] key " + key.Value + ", t=" + Time.time.ToString("F2", CultureInfo.InvariantCulture)); Host.KeyUp(key.Value); }
            Host.Frame();
        }
        Console.WriteLine("[host] stopped at t=" + Time.time.ToString("F2", CultureInfo.InvariantCulture) + " after " + Time.frameCount + " frames");
        return 0;
    }

    /// <summary>
    /// The invariant culture parses "1.5" the same whatever the machine's locale.
    /// </summary>
    static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }
}
