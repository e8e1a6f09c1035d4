/*
 * Exercises CrossBundleManager's prefab loading against bundle files served by the test host. The
 * tests cover shared downloads, reuse of the cache after a restart, retry and failure callbacks,
 * and the bundle success-rate report. Storage.RequestsFor counts requests per path. The loading
 * analytics lines in Host.Log show each stage, attempt and server label.
 */
using System.Collections.Generic;
using System.Linq;
using RENNOVIA.Services.CrossPromotion;
using UnityEngine;
using Xunit;

public class BundleLoadingTests : HostTest
{
    const string Bundles = "v1/AUTH_studio/crosspromo/";
    const string Loading = "Analytics: cp_loadingBundles_google ";

    /// <summary>
    /// Each call makes a new manager on its own GameObject, and loaded prefabs are expected under
    /// that manager's transform.
    /// </summary>
    static CrossBundleManager Manager() { return new GameObject("manager").AddComponent<CrossBundleManager>(); }

    [Fact]
    public void CallersOfOneBundleShareOneDownloadAndALaterOneGetsAFreshPrefab()
    {
        const string name = "google-prefab-shared-ico-1-en";
        Serve(Bundles + name + ".unity3d", "{\"assets\": {\"shared\": {\"name\": \"shared\", \"children\": [{\"name\": \"TOUCH_CTRL\"}]}}}");
        var manager = Manager();
        var prefabs = new List<GameObject>();
        string path = "/" + Bundles + name + ".unity3d";
        // Both requests are made before any download finishes, so they are expected to get the
        // same prefab from one request. The third request comes after that and gets a new
        // instance, still with no second request.
        manager.GetPrefabAsync(name, a => prefabs.Add(a.prefab), null);
        manager.GetPrefabAsync(name, a => prefabs.Add(a.prefab), null);
        RunUntil(() => prefabs.Count == 2);
        manager.GetPrefabAsync(name, a => prefabs.Add(a.prefab), null);
        RunUntil(() => prefabs.Count == 3);

        Assert.Equal(1, Storage.RequestsFor(path));
        Assert.Same(prefabs[0], prefabs[1]);
        Assert.NotSame(prefabs[0], prefabs[2]);
        Assert.All(prefabs, p => Assert.Same(manager.transform, p.transform.parent));
        Assert.NotNull(prefabs[0].transform.Find("TOUCH_CTRL"));
        Assert.Equal(1, LogCount("stage=success, attempt=1, server=OVH_127.0_studi}"));
        // For the served name the version read back is "1"; a name with no version segment gives
        // an empty string.
        Assert.Equal("1", StringUtils.GetBundleVersion(name));
        Assert.Equal("", StringUtils.GetBundleVersion("prefab-game-ico-en"));

        // After the restart the bundle should come from the cache, so the request count stays at 1
        // and no success stage is logged.
        Host.Reset(DataDir);
        GameObject cached = null;
        Manager().GetPrefabAsync(name, a => cached = a.prefab, null);
        RunUntil(() => cached != null);
        Assert.Equal(1, Storage.RequestsFor(path));
        Assert.Equal(0, LogCount("stage=success"));
    }

    [Fact]
    public void AMissingBundleReportsAFirstFailureThenAFinalOne()
    {
        // A one-second request delay spaces the retries, which lets the test observe the state
        // between the first failure and the last.
        RemoteSettingsFile("{\"cp_bundleRequestDelay_google\": 1}");
        const string name = "google-prefab-nothing-ico-1-en";
        var manager = Manager();
        var failures = new List<bool>();
        // The completed flag of the fail callback is false on an interim failure. A second caller
        // that joins while retries are pending is told of the first failure at once.
        manager.GetPrefabAsync(name, a => failures.Add(false), a => failures.Add(a.completed));
        RunUntil(() => failures.Count == 1);
        manager.GetPrefabAsync(name, null, a => failures.Add(a.completed));
        Assert.Equal(new[] { false, false }, failures);

        // Attempt 3 is the last one, so a request made after it fails at once with completed set
        // to true.
        RunUntil(() => LogCount("stage=failure, attempt=3") == 1);
        manager.GetPrefabAsync(name, null, a => failures.Add(a.completed));
        Assert.Equal(new[] { false, false, true }, failures);
        Assert.Equal(1, LogCount(Loading + "{failureReason=404 Not Found, bundle=nothing-ico-1-en, stage=failure, attempt=1, server=OVH_127.0_studi}"));
    }

    [Fact]
    public void LastSessionsSuccessRateIsSentOnceInBuckets()
    {
        // Trace: 7 bundles counted as needed and 3 loaded successfully give about 43%, which is
        // reported as the [40, 50)% bucket. The second send finds nothing left to report, so
        // successRate appears only once.
        for (int i = 0; i < 7; i++) CPBundleLoadingAnalytics.IncreaseBundlesToLoadCounter();
        for (int i = 0; i < 3; i++) CPBundleLoadingAnalytics.SendSuccessfulLoadAnalytics("google-prefab-a-ico-1-en", 1, "cache", "1 KB/s");
        CPBundleLoadingAnalytics.SendAnalyticsFromPreviousSession();
        CPBundleLoadingAnalytics.SendAnalyticsFromPreviousSession();
        Assert.Equal(1, LogCount(Loading + "{successRate=[40, 50)%}"));
        Assert.Equal(1, LogCount("successRate"));
    }
}
