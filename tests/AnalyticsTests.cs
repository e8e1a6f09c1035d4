/*
 * Checks launch counting, event tracking and cross-promotion event guards by reading the strings
 * in Host.Log. Launch counters are read from RennoviaSomeAnalytics statics after each component
 * add. Host.Reset(DataDir) acts as a restart that keeps the data directory, so stored counters
 * carry over to the next start.
 */
using System.Collections.Generic;
using RENNOVIA.Services.CrossPromotion;
using UnityEngine;
using Xunit;

public class AnalyticsTests : HostTest
{
    [Fact]
    public void LaunchesAreCountedAcrossStarts()
    {
        // Adding the component is what records a launch, so the first add in this data directory
        // gives a count of 1.
        new GameObject("analytics").AddComponent<RennoviaSomeAnalytics>();
        Assert.Equal(1, RennoviaSomeAnalytics.currentGameLaunchCount);
        int firstLaunch = RennoviaSomeAnalytics.timeFirstLaunchInMinutes;
        Host.Pause(true);

        // The restart keeps the data directory, so the second add reads the stored count and
        // raises it to 2 while the first-launch time is kept.
        Host.Reset(DataDir);
        new GameObject("analytics").AddComponent<RennoviaSomeAnalytics>();
        Assert.Equal(2, RennoviaSomeAnalytics.currentGameLaunchCount);
        Assert.Equal(firstLaunch, RennoviaSomeAnalytics.timeFirstLaunchInMinutes);
        // The test runs far less than a minute, so the stored total play time is expected to be 0.
        Assert.Equal(0, RennoviaSomeAnalytics.totalGameTimeInMinutes);
    }

    [Fact]
    public void TrackedEventsReachTheLog()
    {
        var analytics = AnalyticsService.instance;
        analytics.TrackScreen("Menu");
        analytics.TrackEvent("tap", 3);
        analytics.TrackEvent("cat", "open", new Dictionary<string, object> { { "id", "a" } });
        Assert.Contains("Analytics: Location {value=Menu}", Host.Log);
        Assert.Contains("Analytics: tap {value=3}", Host.Log);
        Assert.Contains("Analytics: open {id=a}", Host.Log);
    }

    [Fact]
    public void CrossPromotionEventsNeedANameAndParameters()
    {
        CPAnalytics.SendEventAndLog(CPAnalytics.iconEvent, new Dictionary<string, object> { { "action", "show" } }, Color.cyan);
        // This second send has an empty dictionary, so it should produce only the no-parameters
        // message; this is why each expected line appears exactly once.
        CPAnalytics.SendEventAndLog(CPAnalytics.iconEvent, new Dictionary<string, object>(), Color.cyan);
        Assert.Equal(1, LogCount("Analytics: cp_icon_google {action=show}"));
        Assert.Equal(1, LogCount("CP analytics: custom event = 'cp_icon_google'"));
        Assert.Equal(1, LogCount("can't send anything, because there are no parameters"));
    }
}
