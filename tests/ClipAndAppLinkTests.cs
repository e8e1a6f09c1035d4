/*
 * Covers two tap-driven UI controls. RunClip plays an Animation clip forwards and then backwards,
 * and it keeps a close control disabled while the clip stands open. OpenAppLinkButton launches an
 * installed app directly, and otherwise opens a store page behind a parental gate unless the
 * device is a TV. Device records which apps are installed and which apps or store pages were
 * opened.
 */
using DeviceStandIn;
using UnityEngine;
using Xunit;

public class ClipAndAppLinkTests : HostTest
{
    [Fact]
    public void RunClipPlaysForwardThenBackwardAndHoldsTheCloseButtonMeanwhile()
    {
        UIScene();
        var clip = new AnimationClip { name = "open", length = 1f };
        var target = new GameObject("panel").AddComponent<Animation>();
        target.playAutomatically = false;
        target.AddClip(clip, "open");
        var view = new GameObject("view");
        var close = new GameObject("close");
        close.transform.SetParent(view.transform);
        close.AddComponent<CloseUIView>();
        // The control is configured while inactive and activated afterwards, so its startup runs
        // with every field already assigned.
        var run = Inactive<RunClip>("clipButton");
        run.gameObject.AddComponent<BoxCollider>();
        run.animClip = clip;
        run.playGameObject = target.gameObject;
        run.closeUIView = close;
        run.gameObject.SetActive(true);

        Host.Tap(Screen(0f, 0f));
        Assert.True(target.IsPlaying("open"));
        Assert.Equal(1f, target["open"].speed);
        // A tap during forward playback does not reverse the clip, and the close control stays
        // disabled.
        Host.Tap(Screen(0f, 0f));
        Assert.False(close.GetComponent<CloseUIView>().enabled);
        Host.Run(1f);
        Assert.False(target.isPlaying);

        // Once the forward run has ended, the next tap re-enables the close control and plays the
        // clip backwards from its end, with time just under 1.
        Host.Tap(Screen(0f, 0f));
        Assert.True(close.GetComponent<CloseUIView>().enabled);
        Assert.Equal(-1f, target["open"].speed);
        Assert.InRange(target["open"].time, 0.9f, 1f);
        Host.Run(1f);
        Assert.False(target.isPlaying);
    }

    /// <summary>
    /// Builds a link button for the app key with the parental gate on, then runs one frame so the
    /// button can choose which of its two link objects to show.
    /// </summary>
    static OpenAppLinkButton LinkButton(string app)
    {
        var button = Inactive<OpenAppLinkButton>("link");
        button.appKey = app;
        button.widgetSettings.parentalGate = true;
        button.localAppLink = new GameObject("local");
        button.storeAppLink = new GameObject("store");
        button.gameObject.SetActive(true);
        Host.Frame();
        return button;
    }

    [Fact]
    public void AnAppLinkOpensTheInstalledAppOrTheStoreBehindTheGate()
    {
        UIScene();
        Device.InstalledApps.Add("com.studio.example.puzzle");
        var installed = LinkButton("puzzle");
        Assert.True(installed.localAppLink.activeSelf);
        Assert.False(installed.storeAppLink.activeSelf);
        // Installed app: the tap opens its package directly and logs a show event carrying the app
        // and tag.
        installed.Touch();
        Assert.Equal(new[] { "com.studio.example.puzzle" }, Device.OpenedApps);
        Assert.Contains("Analytics: cp_appLinkButton_google {action=show, app=puzzle, tag=puzzle}", Host.Log);

        var store = LinkButton("colors");
        Assert.True(store.storeAppLink.activeSelf);
        // App not installed: the tap raises the parental gate instead of opening a store page.
        store.Touch();
        Assert.Empty(Device.OpenedStorePages);
        Assert.True(AppState.instance.isShowParentalGate);

        // On a TV device the same tap goes straight to the store page without the gate.
        Device.IsTV = true;
        var tv = LinkButton("colors");
        tv.Touch();
        Assert.Single(Device.OpenedStorePages);
    }
}
