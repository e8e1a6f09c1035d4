/*
 * Runs the cross-promotion flow end to end against generated bundles. CrossManager loads icon and
 * banner originals for the current language and hands out icon copies. Tapping a copy opens a
 * banner copy, visibility is tracked while copies are on screen, and unused originals are unloaded
 * after a delay. ServeBundles writes minimal bundle JSON to the host storage. LoadIcons applies
 * the remote settings, sets up the UI camera and waits until the expected originals report
 * isReady. Place then puts a copy where taps and visibility checks hit known points, and analytics
 * lines in Host.Log confirm each step.
 */
using System.Collections.Generic;
using System.Linq;
using RENNOVIA;
using RENNOVIA.Services.CrossPromotion;
using UnityEngine;
using Xunit;

public class CrossPromotionTests : HostTest
{
    const string Bundles = "v1/AUTH_studio/crosspromo/google-prefab-";
    /// <summary>
    /// An Animation component with two half-second clips, intro and background, that do not play
    /// automatically; both icon and banner bundles include it.
    /// </summary>
    const string Clips = "{\"type\": \"Animation\", \"fields\": {\"playAutomatically\": false, \"m_Animations\": [{\"name\": \"intro\", \"length\": 0.5}, {\"name\": \"background\", \"length\": 0.5}]}}";

    // Promo bundles with blank art: an icon 200 wide between its bound anchors, a banner with its
    // app-link button.
    internal static void ServeBundles(string tag, string icoCode, string lang = "en", string bannerPart = "")
    {
        Serve(Bundles + tag + "-ico-" + icoCode + "-" + lang + ".unity3d", "{\"assets\": {\"" + tag + "\": {\"name\": \"" + tag + "\", \"components\": [" + Clips + "], \"children\": [{\"name\": \"CTRL\", \"children\": ["
            + "{\"name\": \"Bounds\", \"children\": [{\"name\": \"left_top\", \"position\": [-100, 100, 0]}, {\"name\": \"right_bottom\", \"position\": [100, -100, 0]}]},"
            + "{\"name\": \"art\", \"components\": [{\"type\": \"MeshFilter\", \"fields\": {\"sharedMesh\": {\"quad\": [200, 200]}}}, {\"type\": \"MeshRenderer\"}]}]}]}}}");
        // Banner: a 1000×600 art quad, the app-link button 250 units below centre, and an 80-unit
        // close collider at the top right, slightly in front. bannerPart appends extra children.
        Serve(Bundles + tag + "-banner-1-" + lang + ".unity3d", "{\"assets\": {\"" + tag + "\": {\"name\": \"" + tag + "\", \"components\": [" + Clips + "], \"children\": ["
            + "{\"name\": \"CTRL\", \"children\": [{\"name\": \"art\", \"components\": [{\"type\": \"MeshFilter\", \"fields\": {\"sharedMesh\": {\"quad\": [1000, 600]}}}, {\"type\": \"MeshRenderer\"}]}]},"
            + "{\"name\": \"button_open_app_link\", \"position\": [0, -250, 0], \"components\": [{\"type\": \"MeshFilter\", \"fields\": {\"sharedMesh\": {\"quad\": [300, 100]}}}, {\"type\": \"MeshRenderer\"}]},"
            + "{\"name\": \"close_comp\", \"position\": [450, 250, -1], \"components\": [{\"type\": \"BoxCollider\", \"fields\": {\"size\": [80, 80, 1]}}]}" + bannerPart + "]}}}");
    }

    static List<PromoIconCopy> LoadIcons(int count, bool bannerOfColors = true, string remote = "", string bannerPart = "")
    {
        RemoteSettingsFile("{" + IconRemoteSettings + remote + "}");
        // An orthographic size of 384 maps world units to screen pixels for the taps used here, so
        // world x=0 is the screen point (512, 384).
        UIScene().transform.parent.GetComponent<Camera>().orthographicSize = 384f;
        // The touch lock is static, so it is cleared before each load.
        OpenUIViewPromo.lockPromoTouches = false;
        ServeBundles("colors", "2");
        ServeBundles("puzzle", "1", bannerPart: bannerPart);
        // Deleting the colors banner file makes that download fail, so one fewer banner original
        // becomes ready.
        if (!bannerOfColors) System.IO.File.Delete(System.IO.Path.Combine(StorageRoot, Bundles + "colors-banner-1-en.unity3d"));
        var manager = CrossManager.instance;
        // Trace: count 2 without the colors banner waits for 2 icon originals and 1 banner
        // original.
        int banners = bannerOfColors ? count : count - 1;
        RunUntil(() => Object.FindObjectsOfType<PromoIconOriginal>().Count(o => o.isReady) == count && Object.FindObjectsOfType<PromoBannerOriginal>().Count(o => o.isReady) == banners);
        return manager.GetIconCopiesForCurrentLanguage();
    }

    // Puts an icon copy 200 wide at the world point, under the UIContainer.
    static void Place(PromoIconCopy copy, float x)
    {
        copy.SetParent(GameObject.Find("UIContainer").transform, new Vector3(x, 0f, 0f), Vector3.one);
        copy.SetSize(new Vector3(200f, 200f, 10f));
    }

    static Vector2 ScreenOf(Component c)
    {
        // Uses the screen point of the collider's centre, so the tap lands on that control
        // wherever it sits.
        return Camera.main.WorldToScreenPoint(c.GetComponent<Collider>().bounds.center);
    }

    [Fact]
    public void IconsLoadForTheLanguageAndACopyIsShownThenVisible()
    {
        // Copies come in the config's English order, and each banner original hangs under the
        // manager until it is shown.
        var copies = LoadIcons(2);
        Assert.Equal(new[] { "colors", "puzzle" }, copies.Select(c => c.appTag));
        Assert.Same(CrossManager.instance.transform, copies[0].banner.transform.parent);
        Host.Frame();
        Assert.Contains("Analytics: cp_icon_google {action=show, tag=colors}", Host.Log);
        // 0.6 s is longer than the 0.5 s minimum visible time from the remote settings, so the
        // visible event follows the show event.
        Host.Run(0.6f);
        Assert.Contains("Analytics: cp_icon_google {action=visible, tag=puzzle}", Host.Log);
    }

    [Fact]
    public void ATapOnAnIconOpensItsBannerAndTheCloseButtonReleasesIt()
    {
        var copies = LoadIcons(2);
        var copy = copies[1];
        // The first copy is moved far off screen so the centre tap can only hit puzzle.
        Place(copies[0], 3000f);
        Place(copy, 0f);
        Host.Frame();
        Host.Tap(new Vector2(512f, 384f));
        var banner = Object.FindObjectOfType<PromoBannerCopy>();
        Assert.NotNull(banner);
        Assert.Same(GameObject.Find("UIContainer").transform, banner.transform.parent);
        Assert.Contains("Analytics: cp_icon_google {action=touch, tag=puzzle}", Host.Log);
        // Opening a banner sets the UI-view state, and the close button clears it again.
        Assert.True(AppState.instance.isShowUIView);
        Host.Frame();

        var animation = banner.GetComponentInChildren<PromoAnimationBehaviour>().mainAnimation;
        Assert.True(animation.IsPlaying("intro"));
        // By 0.6 s the 0.5 s intro has ended; the loop below then waits up to 360 frames for the
        // background clip to start.
        Host.Run(0.6f);
        Assert.False(animation.isPlaying);
        bool background = false;
        for (int i = 0; i < 360; i++) { Host.Frame(); background |= animation.IsPlaying("background"); }
        Assert.True(background);

        var link = banner.GetComponentInChildren<OpenAppLinkButton>();
        Assert.Equal("puzzle", link.appKey);
        Assert.Equal(CPAnalytics.bannerCustomEvent, link.uaEvent);
        // Closing destroys the shown banner copy. The icon copy keeps its banner original, so it
        // is not the same object as the one just closed.
        Host.Tap(ScreenOf(banner.GetComponentInChildren<CloseUIViewBanner>()));
        Host.Frame();
        Assert.True(banner == null);
        Assert.False(AppState.instance.isShowUIView);
        Assert.NotNull(copy.banner);
        Assert.NotSame(banner, copy.banner.GetComponentInChildren<PromoBannerCopy>());
    }

    [Fact]
    public void WithoutItsOwnBannerTheDefaultBannerOpensForTheApp()
    {
        // Without the colors banner, a tap on colors opens the default banner. Its link opens the
        // store page with a cross-promotion referrer and logs an openStore event.
        var copies = LoadIcons(2, bannerOfColors: false);
        Place(copies[1], 3000f);
        Place(copies[0], 0f);
        Host.Frame();
        Host.Tap(new Vector2(512f, 384f));
        var banner = Object.FindObjectOfType<DefaultBannerBehaviour>();
        Assert.NotNull(banner);
        var link = banner.GetComponentInChildren<OpenAppLinkButton>();
        Assert.Equal("colors", link.appKey);
        Host.Frame();
        link.Touch();
        Assert.Equal(new[] { "market://details?id=com.studio.example.colors.free&referrer=utm_source%3DCross" }, DeviceStandIn.Device.OpenedStorePages);
        Assert.Contains("Analytics: cp_bannerDefault_google {action=openStore, app=colors, tag=colors}", Host.Log);
    }

    [Fact]
    public void AnUnusedOriginalUnloadsAfterTheDelayUnlessAskedForAgain()
    {
        // Trace: 100 s after removal, asking again reuses both originals. After a further 119 s
        // they still exist, and 2 s later they are gone, so the unload delay lies between 119 and
        // 121 s and restarts on each new request.
        LoadIcons(2);
        var manager = CrossManager.instance;
        manager.RemoveAllActiveIcons();
        Host.Run(100f);
        Assert.Equal(2, manager.GetIconCopiesForCurrentLanguage().Count);
        manager.RemoveAllActiveIcons();
        Host.Run(119f);
        Assert.Equal(2, Object.FindObjectsOfType<PromoIconOriginal>().Length);
        Host.Run(2f);
        Assert.Empty(Object.FindObjectsOfType<PromoIconOriginal>());
        Assert.Empty(manager.GetIconCopiesForCurrentLanguage());
    }

    [Fact]
    public void AnIconIsVisibleInsideTheCameraAndHiddenUnderAnOverlap()
    {
        var copies = LoadIcons(2);
        foreach (var c in copies) c.SetMovementType(IconMovementType.Moving);
        Place(copies[0], 0f);
        Place(copies[1], 300f);
        // The static overlap covers puzzle exactly, so only colors is reported visible and is
        // drawn in the visible colour.
        copies[1].AddStaticOverlappingArea(new Bounds(new Vector3(300f, 0f, 0f), new Vector3(200f, 200f, 10f)));
        Host.Run(1f);
        Assert.Contains("Analytics: cp_icon_google {action=visible, tag=colors}", Host.Log);
        Assert.DoesNotContain("Analytics: cp_icon_google {action=visible, tag=puzzle}", Host.Log);
        Assert.Contains(GL.Lines, l => l.Key == AppSettings.instance.promo.promoUsageLog.analytics.iconIsVisibleColor);


        // A copy handed out again after removal does not repeat the visible event for colors.
        CrossManager.instance.RemoveAllActiveIcons();
        Host.Frame();
        Place(CrossManager.instance.GetIconCopiesForCurrentLanguage()[0], 0f);
        Host.Run(1f);
        Assert.Equal(1, LogCount("action=visible, tag=colors"));
    }

    [Fact]
    public void ANewLanguagesIconsLoadAfterItsDelayOrTheSettingsWhenItIsBad()
    {
        // German waits 2 s. Russian's value is not a number, and the test expects Russian icons
        // not to load within the roughly 120 frames waited below.
        LoadIcons(2, remote: ", \"cp_langLoadingDelays_google\": \"de=2, ru=later\"");
        ServeBundles("puzzle", "1", "de");
        ServeBundles("puzzle", "1", "ru");
        var manager = CrossManager.instance;
        manager.RemoveAllActiveIcons();
        AppState.instance.currentLang = MageAppUILang.de;
        manager.ChangedLanguage();
        // Nothing has loaded at 1.5 s; once 2.1 s have passed the German puzzle icon follows.
        Host.Run(1.5f);
        Assert.Empty(manager.GetIconCopiesForCurrentLanguage());
        Host.Run(0.6f);
        RunUntil(() => Object.FindObjectsOfType<PromoIconOriginal>().Any(o => o.language == MageAppUILang.de && o.isReady));
        Assert.Equal(new[] { "puzzle" }, manager.GetIconCopiesForCurrentLanguage().Select(c => c.appTag));

        manager.RemoveAllActiveIcons();
        AppState.instance.currentLang = MageAppUILang.ru;
        manager.ChangedLanguage();
        for (int i = 0; i < 120; i++) { Host.Frame(); System.Threading.Thread.Sleep(5); }
        Assert.Empty(manager.GetIconCopiesForCurrentLanguage());
    }

    [Fact]
    public void IconsInFlightWhenTheLanguageChangesFinishAndTheLanguageLoadsAgainLater()
    {
        // German is held back by a 1000 s delay and English has none; a zero request delay lets
        // retries follow at once.
        RemoteSettingsFile("{" + IconRemoteSettings + ", \"cp_langLoadingDelays_google\": \"de=1000, en=0\", \"cp_bundleRequestDelay_google\": 0}");
        UIScene().transform.parent.GetComponent<Camera>().orthographicSize = 384f;
        ServeBundles("puzzle", "1");
        System.IO.File.Delete(System.IO.Path.Combine(StorageRoot, Bundles + "colors-ico-2-en.unity3d"));
        var manager = CrossManager.instance;
        var loader = manager.GetComponent<CrossLoader>();
        // Switch waits until the English loader is running, so the language changes while
        // downloads are in flight.
        void Switch(MageAppUILang lang)
        {
            RunUntil(() => loader.IsLoaderRunning(MageAppUILang.en));
            AppState.instance.currentLang = lang;
            manager.ChangedLanguage();
        }
        // The colors icon is missing: its download fails, is retried and fails for good after the switch.
        Switch(MageAppUILang.de);
        RunUntil(() => LogCount("bundle=colors-ico-2-en, stage=failure, attempt=3") == 1);
        // Switching back to English starts its loading again.
        AppState.instance.currentLang = MageAppUILang.en;
        manager.ChangedLanguage();
        // English loads again; the puzzle icon arrives after the next switch and gets its banner.
        Switch(MageAppUILang.de);
        RunUntil(() => Object.FindObjectsOfType<PromoIconOriginal>().Any(o => o.appTag == "puzzle" && o.isReady) && Object.FindObjectsOfType<PromoBannerOriginal>().Any(o => o.isReady));
    }

    [Fact]
    public void ABannerWithoutItsClipsIsReadyAtOnceAndItsResetCallbackRuns()
    {
        var banner = new GameObject("banner").AddComponent<PromoAnimationBehaviour>();
        Assert.Null(banner.mainAnimation);
        // With no Animation component, configuring completes at once and Reset's callback runs by
        // the next frame.
        banner.ConfigureAsync(true, true, 1f, 2f, true);
        Assert.True(banner.isReady);
        bool reset = false;
        banner.Reset(() => reset = true);
        Host.Frame();
        Assert.True(reset && banner.isReady);
    }

    [Fact]
    public void AfterAPurchaseTheInappBannerShowsAndHoldsItsViewMode()
    {
        LoadIcons(2);
        var manager = CrossManager.instance;
        Assert.False(manager.isInappBannerEnabled);
        Assert.Null(manager.GetInappBannerCopy());
        // A purchase enables the in-app banner. Its copy arrives asynchronously and carries the
        // purchase-events component and the in-app link event.
        manager.RegisterInappPurchase("AllPack");
        Assert.True(manager.isInappBannerEnabled);
        PromoBannerCopy banner = null;
        RunUntil(() => (banner = manager.GetInappBannerCopy()) != null);
        Host.Frame();
        Assert.NotNull(banner.GetComponent<PromoBannerRennoviaEvents>());
        Assert.True((AppState.instance.uiViewMode & MageAppUIViewMode.CrossPromotionView) != 0);
        Assert.Equal(CPAnalytics.bannerInappEvent, banner.GetComponentInChildren<OpenAppLinkButton>().uaEvent);
        // Destroying the banner clears the cross-promotion view mode.
        Object.Destroy(banner.gameObject);
        Host.Frame();
        Assert.Equal(MageAppUIViewMode.none, AppState.instance.uiViewMode);
    }

    [Fact]
    public void AtStartTheLastSessionsRateIsSentAndTheCacheClearedWhenAsked()
    {
        CPBundleLoadingAnalytics.IncreaseBundlesToLoadCounter();
        // A directory named like an old bundle in the first cache; the test flag in remote
        // settings has it removed at start.
        var old = System.IO.Path.Combine(Caching.GetCacheAt(0).path, "google-prefab-old-ico-1-en");
        System.IO.Directory.CreateDirectory(old);
        LoadIcons(2, remote: ", \"cp_deleteCachedBundles_google_test\": true");
        // One bundle was counted last session and none were loaded, which gives 0%.
        Assert.Contains("Analytics: cp_loadingBundles_google {successRate=0%}", Host.Log);
        Assert.False(System.IO.Directory.Exists(old));
    }

    [Theory]
    [InlineData(2048, 768, 0.8f)]
    [InlineData(768, 1024, 1f)]
    public void TheBannerFitsTheCameraOnWideAndNarrowScreens(int width, int height, float shrink)
    {
        UnityEngine.Screen.SetResolution(width, height, true);
        var copy = LoadIcons(2)[1];
        copy.banner.ShowCustomBanner();
        var banner = Object.FindObjectOfType<PromoBannerCopy>();
        var cam = Camera.main;
        var box = CrossUtils.GetBoundsOfObjectGroupInWorldSpace(banner.gameObject);
        Assert.InRange(box.size.x, 0f, shrink * 2f * cam.orthographicSize * cam.aspect + 0.01f);
        Assert.InRange(box.size.y, 0f, 2f * cam.orthographicSize);
        Assert.True(box.min.x >= -cam.orthographicSize * cam.aspect - 0.01f && box.max.x <= cam.orthographicSize * cam.aspect + 0.01f);
    }

    [Fact]
    public void AShownCustomBannerCoversTheScreenAndPlacesItsCloseButton()
    {
        // The lockScreen child is a 100×100 quad with AdaptToScreenSize, expected to grow to 1074
        // by 818 world units once the banner is shown.
        var copy = LoadIcons(2, bannerPart: ", {\"name\": \"lockScreen\", \"components\": [{\"type\": \"MeshFilter\", \"fields\": {\"sharedMesh\": {\"quad\": [100, 100]}}}, {\"type\": \"MeshRenderer\"}, {\"type\": \"RENNOVIA.Services.CrossPromotion.AdaptToScreenSize\"}]}")[1];
        copy.banner.ShowCustomBanner();
        var banner = Object.FindObjectOfType<PromoBannerCopy>();
        var size = banner.transform.Find("lockScreen").GetComponent<Renderer>().bounds.size;
        Assert.Equal(1074f, size.x, 1);
        Assert.Equal(818f, size.y, 1);
        // Showing the banner rescales the close button and moves it to the upper left of the view.
        var close = banner.GetComponentInChildren<PromoBannerCloseBtn>().transform;
        Assert.NotEqual(Vector3.one, close.localScale);
        Assert.True(close.position.x < -300f && close.position.y > 100f);
    }
}
