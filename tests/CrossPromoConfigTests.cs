/*
 * Checks CrossPromoStateController, which fetches the cross-promotion config whose version remote
 * settings name, saves it, and answers bundle-name and app-list queries from it. Each stage of a
 * config load writes a loading-config line with a running attempt number. This lets the tests
 * follow the request, download and update stages, the no-update reasons and the failure reasons.
 * CrossStorageUtils turns storage URLs into server labels.
 */
using System.Linq;
using DeviceStandIn;
using RENNOVIA.Services.CrossPromotion;
using RENNOVIA.Services.DynamicLinks;
using UnityEngine;
using Xunit;

public class CrossPromoConfigTests : HostTest
{
    const string Release = "v1/AUTH_studio/appconfig/release/";
    const string Config = "Analytics: cp_loadingConfig_google ";

    /// <summary>
    /// A minimal config whose only priority list and only bundle entry are for colors, with icon
    /// and banner code 7; its code version is the argument.
    /// </summary>
    static string State(int version) { return "{\"_codeVersion\": " + version + ", \"_priorities\": [{\"_lang\": 1, \"_tags\": [\"colors\"]}], \"_bundles\": [{\"_appTag\": \"colors\", \"_languages\": [1], \"_icoBundleCode\": \"7\", \"_bannerBundleCode\": \"7\"}]}"; }

    /// <summary>
    /// Waits until the log holds count lines containing " answered ", one per finished config
    /// download.
    /// </summary>
    static void Answered(int count) { RunUntil(() => LogCount(" answered ") == count); }

    [Fact]
    public void ANewerConfigIsDownloadedSavedAndUsed()
    {
        AppsIdentifiersContoller.instance.ToString();
        Serve(Release + "kidsdraw/google-crosspromostate-1.json", State(2));
        RemoteSettingsFile("{\"cp_configVersion_google\": 2}");
        var config = CrossPromoStateController.instance;
        Answered(1);
        // Before the download the saved version is 1 and remote settings ask for 2, so the file is
        // requested and then applied.
        Assert.Contains(Config + "{configSavedVersion=1}", Host.Log);
        Assert.Contains(Config + "{stage=rsRequest, attempt=1}", Host.Log);
        Assert.Contains(Config + "{version=2, server=OVH_127.0_studi, stage=configRequest, attempt=1}", Host.Log);
        Assert.Contains(Config + "{version=2, server=OVH_127.0_studi, stage=configUpdate, attempt=1}", Host.Log);
        // The bundle code 7 from the new config now appears in the banner bundle name.
        Assert.Equal("google-prefab-colors-banner-7-en", config.GetBannerBundleName("colors", MageAppUILang.en));

        // A forced refresh with the same version is a sameValue no-update, and the attempt counter
        // is now 2.
        RemoteSettings.ForceUpdate();
        Assert.Contains(Config + "{rsNoUpdateReason=sameValue, stage=rsNoUpdate, attempt=2}", Host.Log);
        // After a restart the saved version-2 config is loaded from disk without another download.
        Host.Reset(DataDir);
        Assert.Equal("google-prefab-colors-banner-7-en", CrossPromoStateController.instance.GetBannerBundleName("colors", MageAppUILang.en));
    }

    [Fact]
    public void EachFailureReportsItsReasonAndKeepsTheOldConfig()
    {
        var config = CrossPromoStateController.instance;
        Assert.Contains(Config + "{rsNoUpdateReason=noKey, stage=rsNoUpdate, attempt=1}", Host.Log);
        // A negative version counts as wrongValue.
        RemoteSettingsFile("{\"cp_configVersion_google\": -1}");
        Assert.Contains(Config + "{rsNoUpdateReason=wrongValue, stage=rsNoUpdate, attempt=2}", Host.Log);

        // With the shared-config flag set, the file is fetched from the shared path. The steps
        // that follow each give one failure: no file, unparsable text, code version 4 against the
        // requested 5, and no network.
        RemoteSettingsFile("{\"cp_configVersion_google\": 5, \"cp_useSharedConfig_google\": true}");
        Answered(1);
        Serve(Release + "google-crosspromostate-1.json", "not json");
        RemoteSettings.ForceUpdate();
        Answered(2);
        Serve(Release + "google-crosspromostate-1.json", State(4));
        RemoteSettings.ForceUpdate();
        Answered(3);
        Host.InternetReachability = NetworkReachability.NotReachable;
        RemoteSettings.ForceUpdate();
        Answered(4);
        foreach (var reason in new[] { "NotFound", "parseError", "versionMismatch", "NoInternet" })
            Assert.Equal(1, LogCount("{configFailureReason=" + reason + ", version=5"));
        // After all four failures the previous config is still in use, so puzzle keeps its banner
        // code 1.
        Assert.Equal("google-prefab-puzzle-banner-1-en", config.GetBannerBundleName("puzzle", MageAppUILang.en));
    }

    [Fact]
    public void PromoListsKeepOtherKnownUninstalledAppsOfTheLanguage()
    {
        AppsIdentifiersContoller.instance.ToString();
        var config = CrossPromoStateController.instance;
        // English lists colors before puzzle, Russian lists them in reverse, and German lists only
        // puzzle. The in-app list for English holds just puzzle.
        Assert.Equal(new[] { "colors", "puzzle" }, config.GetPromoAppList(MageAppUILang.en).Select(b => b.appTag));
        Assert.Contains(Config + "{configUsedVersion=1}", Host.Log);
        Assert.Equal(new[] { "puzzle", "colors" }, config.GetPromoAppList(MageAppUILang.ru).Select(b => b.appTag));
        Assert.Equal(new[] { "puzzle" }, config.GetPromoAppList(MageAppUILang.de).Select(b => b.appTag));
        Assert.Equal(new[] { "puzzle" }, config.GetInappAppList(MageAppUILang.en).Select(b => b.appTag));

        // Once puzzle is installed it drops out of the promo list.
        Device.InstalledApps.Add("com.studio.example.puzzle");
        Assert.Equal(new[] { "colors" }, config.GetPromoAppList(MageAppUILang.en).Select(b => b.appTag));
    }

    [Fact]
    public void StorageIsNamedFromItsUrl()
    {
        Assert.Equal("Azure", CrossStorageUtils.GetStorageTypeFromUrl("https://promo-storage.example/crosspromo/a.unity3d"));
        Assert.Equal("OVH_gra_01234", CrossStorageUtils.GetStorageTypeFromUrl("https://storage.gra.cloud.ovh.net/v1/AUTH_0123456789/crosspromo/a.unity3d"));
        // The current storage label comes from the host's local server address.
        Assert.Equal("OVH_127.0_studi", CrossStorageUtils.GetCurrentStorageType());
        // A URL matching no known storage pattern, including one whose account segment contains a
        // space, is labelled Unknown.
        Assert.Equal("Unknown", CrossStorageUtils.GetStorageTypeFromUrl("http://example.com/crosspromo/a.unity3d"));
        Assert.Equal("Unknown", CrossStorageUtils.GetStorageTypeFromUrl("https://storage.gra.cloud.ovh.net/v1/AUTH_a b/x"));
    }
}
