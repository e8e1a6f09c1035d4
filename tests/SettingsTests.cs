/*
 * Checks that the shipped Android/Google settings asset loads and that the app identifiers derived
 * from it match the expected values. It also checks a freemium build by switching the active app
 * type through reflection and restoring it afterwards. A second test creates saved-state files and
 * cache folders, runs the platform's three delete actions, and checks that the files are gone and
 * only the unrelated cache folder remains.
 */
using System.IO;
using System.Linq;
using RENNOVIA.Services.CrossPromotion;
using RENNOVIA.Services.DynamicLinks;
using UnityEngine;
using Xunit;

public class SettingsTests : HostTest
{
    [Fact]
    public void ShippedSettingsLoadAndDeriveTheirIds()
    {
        Assert.Equal("AppSettings_android_google", AppSettings.assetFullName);
        var info = AppSettings.instance.appInfo;
        Assert.Equal("com.studio.example.kidsdraw.free", info.bundleIdentifier);
        Assert.Equal("com.studio.example.kidsdraw", info.fullVersionAppId);
        Assert.Equal("com.studio.example.kidsdraw.free", info.liteVersionAppId);
        Assert.Equal("market://details?id=com.studio.example.kidsdraw", info.GetFullVersionUri());
        Assert.True(info.IsCurrentAppProduct("kidsdraw"));

        // A freemium build under the lite/full model has the paid build as its full version.
        var activeAppTypeProperty = typeof(AppSettings.AppInformation).GetProperty("activeAppType");
        // The property is set through reflection on the shared settings instance, so the finally
        // block must restore free or later tests would read the freemium identifiers.
        activeAppTypeProperty.SetValue(info, MageAppType.freemium);
        try
        {
            Assert.Equal("com.studio.example.kidsdraw", info.fullVersionAppId);
            Assert.Equal("kidsdraw", info.fullVersionShortBundleId);
        }
        finally { activeAppTypeProperty.SetValue(info, MageAppType.free); }
    }

    [Fact]
    public void DebugButtonsDeleteTheSavedStatesAndTheCachedBundles()
    {
        // Each state file gets an empty JSON object so there is something to delete, and its
        // directory is created first because File.WriteAllText throws when the directory is
        // missing.
        foreach (var file in new[] { AppsIdentifiersState.localUri, CrossPromoState.localUri })
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, "{}");
        }
        // The first cache folder is named like a cross-promotion bundle and "other" is not, so the
        // last assertion shows that DeleteCPBundles removes only the bundle folder.
        var cache = Caching.GetCacheAt(0).path;
        Directory.CreateDirectory(Path.Combine(cache, "google-prefab-puzzle-ico-1-en"));
        Directory.CreateDirectory(Path.Combine(cache, "other"));

        var platform = PrjSettings.instance.activePlatformSettings;
        platform.DeleteAppsIdentifiersState();
        platform.DeleteCrossPromoState();
        platform.DeleteCPBundles();

        Assert.False(File.Exists(AppsIdentifiersState.localUri));
        Assert.False(File.Exists(CrossPromoState.localUri));
        Assert.Equal(new[] { "other" }, Directory.GetDirectories(cache).Select(Path.GetFileName));
    }
}
