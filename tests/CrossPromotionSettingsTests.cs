/*
 * Covers the cross-promotion settings helpers. CPRemoteSettings parses key=value strings, bools
 * and enums from remote settings. CPIconRemoteSettings reads icon-visibility numbers even under a
 * culture that writes decimals with a comma. CPMgLocalPrefs keeps bools, ints and times across a
 * restart. InCulture swaps the current culture for one action and restores it in a finally block,
 * even if the action throws.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using RENNOVIA.Services.CrossPromotion;
using UnityEngine;
using Xunit;

public class CrossPromotionSettingsTests : HostTest
{
    [Fact]
    public void RemoteSettingsStringsParseIntoKeysAndValues()
    {
        // Trace: "en = 5" is trimmed to en→5, "bad" and "x=1=2" are dropped, and de→7 is kept,
        // giving 2 entries. For the repeated key a, the later value 2 wins.
        RemoteSettingsFile("{\"cp_langLoadingDelays_google\": \"en = 5, bad, x=1=2, de=7\", \"twice\": \"a=1,a=2\"}");
        var parsed = CPRemoteSettings.ParseRemoteSettingsString(CPRemoteSettings.langLoadingDelaysKey);
        Assert.Equal(2, parsed.Count);
        Assert.Equal("5", parsed["en"]);
        Assert.Equal("7", parsed["de"]);
        Assert.Empty(CPRemoteSettings.ParseRemoteSettingsString("missing"));
        Assert.Equal("2", CPRemoteSettings.ParseRemoteSettingsString("twice")["a"]);

        bool flag = true;
        // "0" parses as false, while "2" is rejected as a bool.
        Assert.True(CPRemoteSettings.TryParseBool("0", ref flag));
        Assert.False(flag);
        Assert.False(CPRemoteSettings.TryParseBool("2", ref flag));
        var bounds = CPIconRemoteSettings.BoundsType.Visual;
        // "collider" is not accepted as a BoundsType name.
        Assert.False(CPRemoteSettings.TryParseEnum("collider", ref bounds));
    }

    // Runs the action on a device whose culture is the given one.
    static void InCulture(string name, Action action)
    {
        var culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo(name);
        try { action(); }
        finally { CultureInfo.CurrentCulture = culture; }
    }

    [Fact]
    public void IconVisibilityRulesComeFromRemoteSettings()
    {
        RemoteSettingsFile("{" + IconRemoteSettings + "}");
        // Read once a run: read again here on a device that writes decimals with a comma.
        typeof(CPIconRemoteSettings).GetField("_parsedAnalyticsKey", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
        InCulture("de-DE", CPIconRemoteSettings.ParseAnalyticsKey);
        Assert.Equal(0.6f, CPIconRemoteSettings.visibilityProportion);
        Assert.Equal(0.5f, CPIconRemoteSettings.visibilityMinTime);
        Assert.Equal(CPIconRemoteSettings.BoundsType.Visual, CPIconRemoteSettings.visibilityBoundsType);
        Assert.True(CPIconRemoteSettings.enableTestDrawBounds);
        Assert.True(CPIconRemoteSettings.enableShowAnalytics);
        Assert.True(CPIconRemoteSettings.enableVisibilityAnalytics);
    }

    [Fact]
    public void LocalPrefsKeepBoolsAndTimesAcrossARestart()
    {
        // CreateKey turns the short names into the prefixed keys read back below, such as
        // rennovia.cp.shown.
        CPMgLocalPrefs.SetBool(CPMgLocalPrefs.CreateKey("shown"), true);
        CPMgLocalPrefs.SetInt(CPMgLocalPrefs.CreateKey("two"), 2);
        // A device with another calendar still writes the fixed format.
        InCulture("th-TH", () => CPMgLocalPrefs.SetCurrentTimeOffset(CPMgLocalPrefs.CreateKey("opened")));
        CPMgLocalPrefs.TriggerSaveToFile();
        // This value is written after the save, yet the test expects HasKey to find it after the
        // restart.
        CPMgLocalPrefs.SetBool(CPMgLocalPrefs.CreateKey("unsaved"), true);

        Host.Reset(DataDir);
        Assert.True(CPMgLocalPrefs.GetBool("rennovia.cp.shown", false));
        // The int 2 is not read back as the bool true, so GetBool returns false even with a true
        // default.
        Assert.False(CPMgLocalPrefs.GetBool("rennovia.cp.two", true));
        Assert.True(CPMgLocalPrefs.HasKey("rennovia.cp.unsaved"));
        // The time written under the Thai calendar reads back within 5 seconds of now; a missing
        // key returns the given default.
        var opened = CPMgLocalPrefs.GetTimeOffset("rennovia.cp.opened", DateTimeOffset.MinValue);
        Assert.InRange((DateTimeOffset.UtcNow - opened).TotalSeconds, 0, 5);
        Assert.Equal(DateTimeOffset.MinValue, CPMgLocalPrefs.GetTimeOffset("rennovia.cp.none", DateTimeOffset.MinValue));
    }
}
