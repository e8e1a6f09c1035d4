/*
 * Tests the app-identifier controller: whether an entry exists, opening an installed app or its
 * store page with analytics, reporting a return after leaving, and accepting a remote list only
 * when its code version matches the announced one, then keeping it on disk.
 */
using System.IO;
using DeviceStandIn;
using RENNOVIA.Services.CrossPromotion;
using RENNOVIA.Services.DynamicLinks;
using UnityEngine;
using Xunit;

public class DynamicLinksTests : HostTest
{
    const string Event = "cp_bannerCustom_google";
    const string Release = "v1/AUTH_studio/appconfig/release/";

    static string List(int version, string tag)
    {
        // List(2, "garden") gives _codeVersion 2 and one entry tagged garden with package
        // com.studio.example.garden.
        return "{\"_codeVersion\": " + version + ", \"_identifiers\": [{\"_tag\": \"" + tag + "\", \"_googlePackageName\": \"com.studio.example." + tag + "\"}]}";
    }

    [Fact]
    public void InstalledAppsOpenAndOthersGoToTheStore()
    {
        Device.InstalledApps.Add("com.studio.example.puzzle");
        var links = AppsIdentifiersContoller.instance;
        Assert.True(links.HasCurrentPlatformEntry("colors"));
        Assert.False(links.HasCurrentPlatformEntry("music"));
        Assert.True(links.IsInstalled("puzzle"));
        Assert.False(links.IsInstalled("colors"));
        Assert.Equal("kidsdraw", AppSettings.instance.appInfo.appTag);

        // An installed app opens directly and is logged with action=open, under the app name
        // puzzle-paid.
        Assert.True(links.OpenApp("puzzle", Event, MageAppReferalsSource.Cross));
        Assert.Equal(new[] { "com.studio.example.puzzle" }, Device.OpenedApps);
        Assert.Contains("Analytics: " + Event + " {action=open, app=puzzle-paid, tag=puzzle}", Host.Log);

        Assert.True(links.OpenApp("colors", Event, MageAppReferalsSource.Cross));
        // An app that is not installed goes to its store page, with .free appended to the package
        // and the referral source in the referrer.
        Assert.Equal(new[] { "market://details?id=com.studio.example.colors.free&referrer=utm_source%3DCross" }, Device.OpenedStorePages);
        Assert.Contains("Analytics: " + Event + " {action=openStore, app=colors, tag=colors}", Host.Log);

        Assert.False(links.OpenApp("nothing", Event, MageAppReferalsSource.Cross));
        Assert.Contains("Analytics: " + Event + " {action=requestFailed, app=nothing, tag=nothing}", Host.Log);
    }

    [Fact]
    public void ComingBackWithinTheTimeLimitIsReported()
    {
        var links = AppsIdentifiersContoller.instance;
        links.OpenApp("colors", Event, MageAppReferalsSource.Cross);
        Host.Pause(true);
        Host.Pause(false);
        // Only the first resume after leaving reports comeBack; a second resume adds nothing.
        Assert.Equal(1, LogCount("{action=comeBack, app=colors, tag=colors}"));
        Host.Pause(false);
        Assert.Equal(1, LogCount("action=comeBack"));

        // With the come-back time set to 0, a later resume reports no return.
        RemoteSettingsFile("{\"cp_bannerComeBackTime_google\": 0}");
        links.OpenApp("colors", Event, MageAppReferalsSource.Cross);
        Host.Pause(false);
        Assert.Equal(1, LogCount("action=comeBack"));
    }

    [Fact]
    public void AnnouncedListVersionIsTakenFromStorageAndOthersRefused()
    {
        var links = AppsIdentifiersContoller.instance;
        Serve(Release + "appsidentifiersstate-2.json", List(3, "garden"));
        RemoteSettingsFile("{\"ai_configVersion\": 2}");
        // Announced version 2 names the file appsidentifiersstate-2.json. A list in it with
        // _codeVersion 3 gets answered but is not taken, so colors stays.
        RunUntil(() => LogCount(" answered ") == 1);
        Assert.False(links.HasCurrentPlatformEntry("garden"));
        Assert.True(links.HasCurrentPlatformEntry("colors"));

        Serve(Release + "appsidentifiersstate-2.json", List(2, "garden"));
        RemoteSettings.ForceUpdate();
        RunUntil(() => links.HasCurrentPlatformEntry("garden"));
        Assert.False(links.HasCurrentPlatformEntry("colors"));
        Assert.Contains("com.studio.example.garden", File.ReadAllText(AppsIdentifiersState.localUri));

        // After a reset, the list is read back from the local file.
        Host.Reset(DataDir);
        Assert.True(AppsIdentifiersContoller.instance.HasCurrentPlatformEntry("garden"));
    }
}
