/*
 * Covers the offer to switch to the full version and the push controller. The offer tests install
 * the full app, create the controller through its instance and check the offer view, its analytics
 * and what a tap on or beside its button does. The push tests start the controller, then check the
 * tags it sends, its self-release without settings, and how an opened notification's banner is
 * fetched, shown and closed.
 */
using System.Collections.Generic;
using System.IO;
using DeviceStandIn;
using UnityEngine;
using ZalteRex.Services.Push;
using Xunit;

public class FullVersionAndPushTests : HostTest
{
    const string FullVersion = "com.studio.example.kidsdraw";

    [Fact]
    public void TheFullVersionIsOfferedWhenInstalledAndATapOnTheButtonOpensIt()
    {
        UIScene();
        var scene = new GameObject("sceneObject");
        Device.InstalledApps.Add(FullVersion);
        // ToString only forces the instance into existence.
        FVTSwitchAppController.instance.ToString();
        Host.Run(0.2f);
        // The offer replaces the scene: within 0.2 s the existing sceneObject has been destroyed.
        Assert.True(scene == null);
        var view = GameObject.Find("SwitchAppUIView(Clone)");
        Assert.NotNull(view);
        Assert.Contains("Analytics: FVTSwitchAppController {action=create", string.Join("\n", Host.Log));
        Host.Frame();
        Host.Frame();
        // Tapping world (0, -2), on the offer's button, opens the full app and asks the
        // application to quit.
        Host.Tap(Screen(0f, -2f));
        Assert.Equal(new[] { FullVersion }, Device.OpenedApps);
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void ATapBesideTheButtonClosesTheOfferAndRestartsAtSceneZero()
    {
        // A portrait resolution makes the offer use its _P view.
        UnityEngine.Screen.SetResolution(768, 1024, true);
        UIScene();
        FVTSwitchAppController.instance.ToString();
        Host.Run(0.2f);
        Assert.Null(GameObject.Find("SwitchAppUIView_P(Clone)"));
        Device.InstalledApps.Add(FullVersion);
        // With the app installed after start, a pause and resume makes the controller check again
        // and show the offer.
        Host.Pause(true);
        Host.Pause(false);
        Host.Run(0.2f);
        Assert.NotNull(GameObject.Find("SwitchAppUIView_P(Clone)"));
        Host.Run(0.1f);
        Host.Tap(Screen(3f, 3f));
        Assert.Contains("Analytics: FVTSwitchAppController {action=close", string.Join("\n", Host.Log));
        Assert.Empty(Host.LoadedScenes);
        // After closing, scene 0 loads only once about three seconds have passed, and no app is
        // opened.
        Host.Run(3.1f);
        Assert.Equal(new[] { 0 }, Host.LoadedScenes);
        Assert.Empty(Device.OpenedApps);
    }

    static OneSignalPushController StartPush()
    {
        var push = OneSignalPushController.instance;
        // Waits 2.6 s so the controller has started before the test reads its state.
        Host.Run(2.6f);
        return push;
    }

    [Fact]
    public void PushStartsWithTheAppTypeTagOnceAndTheInstalledAppsTags()
    {
        Device.InstalledApps.Add("com.studio.example.puzzle.free");
        StartPush();
        Assert.Equal("00000000-0000-0000-0000-000000000000", OneSignal.AppId);
        Assert.Equal("free", OneSignal.Tags["appType"]);
        // Installed apps get the tag 1 and other listed apps get 0.
        Assert.Equal("1", OneSignal.Tags["puzzle"]);
        Assert.Equal("0", OneSignal.Tags["colors"]);
        Assert.Equal("0", OneSignal.Tags["music"]);

        PlayerPrefs.Save();
        Host.Reset(DataDir);
        StartPush();
        // After saving and a reset, a second start sends no appType tag, so that tag goes out only
        // once.
        Assert.False(OneSignal.Tags.ContainsKey("appType"));
    }

    [Fact]
    public void WithoutPushSettingsTheControllerReleasesItself()
    {
        Device.IsTV = true;
        var push = OneSignalPushController.instance;
        // The controller still exists at 6.9 s and is gone by 7.1 s, having set no app id.
        Host.Run(6.9f);
        Assert.True(push != null);
        Host.Run(0.2f);
        Assert.True(push == null);
        Assert.Null(OneSignal.AppId);
    }

    static OSNotificationPayload Notification(string bannerKey, int size)
    {
        var png = new byte[size];
        // The fixed header bytes go at the start of an array of the given size; the rest stays
        // zero.
        new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R', 0, 0, 2, 0, 0, 0, 1, 0 }.CopyTo(png, 0);
        var file = Path.Combine(StorageRoot, "push", "banner" + size + ".png");
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        File.WriteAllBytes(file, png);
        // The payload points the chosen banner key at the file just served and names the bundle to
        // offer.
        return new OSNotificationPayload
        {
            title = "New game",
            body = "Try it",
            additionalData = new Dictionary<string, object> { { "bundleID", "com.studio.example.puzzle.free" }, { bannerKey, Storage.Url + "/push/banner" + size + ".png" } }
        };
    }

    [Fact]
    public void AnOpenedNotificationsBannerIsKeptAndItsSceneLoaded()
    {
        var messages = new List<string>();
        RENNOVIA.Messenger.AddListener<string, Dictionary<string, object>>("mg_pnsNotification", (m, d) => messages.Add(m));
        StartPush();
        // Opening the notification hands its body to mg_pnsNotification listeners, loads scene 3
        // once the banner is fetched, and keeps its 512 by 256 texture and bundle id.
        Assert.True(OneSignal.OpenNotification(Notification("banner_en", 20000)));
        Assert.Equal(new[] { "Try it" }, messages);
        RunUntil(() => Host.LoadedScenes.Count == 1);
        Assert.Equal(3, Host.LoadedScenes[0]);
        Assert.Equal(512, PushNotificationState.banner.width);
        Assert.Equal(256, PushNotificationState.banner.height);
        Assert.Equal("com.studio.example.puzzle.free", PushNotificationState.appID);
        Assert.Contains("Analytics: ZalteRex.Services.Push.OneSignalPushController {bundleID=com.studio.example.puzzle.free, state=banner_loaded}", Host.Log);

        var camera = new GameObject("bannerCamera");
        camera.AddComponent<Camera>();
        camera.AddComponent<MagePushAdaptiveSize>();
        // As soon as it is added, the adaptive size gives the banner camera an orthographic size
        // of 550.
        Assert.Equal(550f, camera.GetComponent<Camera>().orthographicSize, 3);
        var bannerView = new GameObject("banner");
        bannerView.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Unlit/Texture"));
        bannerView.AddComponent<MagePushGetTexure>();
        var open = new GameObject("open").AddComponent<MagePushOpenButton>();
        var close = Inactive<MagePushCloseButton>("close");
        close.openButton = open;
        close.gameObject.SetActive(true);
        Host.Frame();
        Assert.Same(PushNotificationState.banner, bannerView.GetComponent<Renderer>().sharedMaterial.mainTexture);
        // Escape logs banner_close, and two frames later scene 0 has loaded after scene 3.
        Host.KeyUp(KeyCode.Escape);
        Host.Frame();
        Host.Frame();
        Assert.Contains("Analytics: ZalteRex.Services.Push.OneSignalPushController {bundleID=com.studio.example.puzzle.free, state=banner_close}", Host.Log);
        Assert.Equal(new[] { 3, 0 }, Host.LoadedScenes);
    }

    [Fact]
    public void ABannerReplyOf16KBOrLessIsRefused()
    {
        StartPush();
        // 0x4000 is 16384 bytes. At that size the banner is refused: no scene loads, the banner
        // falls back to the black texture and the bundle id is emptied.
        OneSignal.OpenNotification(Notification("banner", 0x4000));
        RunUntil(() => LogCount("state=banner_is_null") == 1);
        Assert.Empty(Host.LoadedScenes);
        Assert.Same(Texture2D.blackTexture, PushNotificationState.banner);
        Assert.Equal("", PushNotificationState.appID);
    }
}
