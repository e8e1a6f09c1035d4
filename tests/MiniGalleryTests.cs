using System.Collections.Generic;
using System.Linq;
using RENNOVIA;
using UnityEngine;
using Xunit;

public class MiniGalleryTests : HostTest
{
    // A gallery scene: 10 items in 5 packs of 2 ("ch0.." and "ch1.."), one 400 wide source box per
    // pack, a 1024x768 camera of one unit per pixel.
    static MiniGalleryController Gallery(System.Action beforeStart = null)
    {
        var cam = UIScene().transform.parent.GetComponent<Camera>();
        cam.orthographicSize = 384f;
        beforeStart?.Invoke();
        var sources = new GameObject[5];
        for (int p = 0; p < 5; p++)
        {
            var box = new GameObject("box" + p) { tag = p.ToString() };
            box.transform.position = new Vector3(0f, 0f, 500f);
            box.AddComponent<BoxCollider>().size = new Vector3(400f, 300f, 10f);
            var render = new GameObject("render");
            render.transform.SetParent(box.transform, false);
            render.AddComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new[] { new Vector3(-200, -150), new Vector3(200, 150) } };
            render.AddComponent<MeshRenderer>();
            sources[p] = box;
        }
        var main = new GameObject("MainSceneObject");
        for (int i = 0; i < 10; i++)
        {
            var item = new GameObject("ch" + (i % 2) + "-item" + i);
            item.SetActive(false);
            item.AddComponent<MiniItemController>().packIndex = i / 2;
            item.transform.SetParent(main.transform);
        }
        var gallery = Inactive<MiniGalleryController>("gallery");
        gallery.workCamera = cam;
        gallery.sourceBoxes = sources;
        gallery.lockItem = new GameObject("lock");
        gallery.newAdsPromo = new GameObject("promoBox");
        gallery.gameObject.SetActive(true);
        Host.Frame();
        return gallery;
    }

    static string Character(MiniGalleryController g) { return g.ActiveItem.GetComponentInChildren<MiniItemController>().name; }

    static void Drag(float dx, int frames = 30)
    {
        Host.TouchDown(0, new Vector2(512f, 384f));
        Host.Frame();
        for (int i = 1; i <= frames; i++) { Host.TouchMove(0, new Vector2(512f + dx * i / frames, 384f)); Host.Frame(); }
        Host.TouchUp(0);
        Host.Frame();
        Host.Run(0.7f);
    }

    [Fact]
    public void TheStripStartsOnPackZeroAndStaysEndlessWhileDragged()
    {
        var g = Gallery();
        Assert.Equal(10, g.transform.childCount);
        Assert.Equal("0", g.ActiveItem.tag);
        Assert.Equal(0f, g.ActiveItem.transform.position.x, 1);
        Assert.Equal(1.2f, g.ActiveItem.transform.localScale.x, 3);
        var xs = g.transform.Cast<Transform>().Select(t => Mathf.Round(t.position.x)).OrderBy(x => x).ToArray();
        Assert.Equal(Enumerable.Range(0, 10).Select(i => 640f * i - 640f * xs.Count(x => x < 0)), xs);

        for (int i = 0; i < 12; i++) Drag(-330f);
        Assert.Equal(0f, g.ActiveItem.transform.position.x, 1);
        var near = g.transform.Cast<Transform>().Select(t => Mathf.Round(t.position.x)).ToList();
        Assert.Contains(-640f, near);
        Assert.Contains(640f, near);
        Assert.Equal(10, near.Distinct().Count());
    }

    [Fact]
    public void ASlowDragMovesOneBoxAndAFastFlickSeveral()
    {
        var g = Gallery();
        Host.Run(4.1f);
        var moves = new List<float>();
        foreach (var frames in new[] { 30, 8 })
        {
            float x = g.transform.localPosition.x;
            Drag(-360f, frames);
            moves.Add(Mathf.Round((g.transform.localPosition.x - x) / 640f));
        }
        Assert.Equal(new[] { -1f, -3f }, moves);
    }

    [Fact]
    public void ATapOnALockedBoxAsksForItsPurchaseAndAStoredPurchaseUnlocksIt()
    {
        var g = Gallery();
        var requests = new List<string>();
        var games = new List<string>();
        Messenger.AddListener<string, GameObject>("mg_iapCreateUIView", (p, c) => requests.Add(p));
        Messenger.AddListener<GameObject>("MiniOnStartGame", c => games.Add(c.name));
        Assert.All(g.transform.Cast<Transform>(), t => Assert.NotNull(t.Find("lock")));
        Host.Run(4.1f);
        Host.Tap(new Vector2(512f, 384f));
        Assert.Equal(new[] { "Red" }, requests);
        Assert.Empty(games);

        MgLocalPrefs.instance.SetInt(InAppProducts.purchasePrefsPrefix + "com.studio.example.kidsdraw.red", 1);
        Messenger.Broadcast("mg_iapActionComplete", IAPAction.Restore, "", true, "");
        Host.Frame();
        Assert.Equal(2, g.transform.Cast<Transform>().Count(t => t.Find("lock") == null));
        Host.Tap(new Vector2(512f, 384f));
        Assert.Equal(new[] { "ch0-item0(Clone)" }, games);
    }

    [Fact]
    public void ATapOnANeighbourScrollsToItAndThePackAndBoxComeBackNextTime()
    {
        var g = Gallery();
        Host.Run(4.1f);
        Host.Tap(new Vector2(512f + 640f, 384f));
        Host.Run(0.6f);
        Assert.Equal("0", g.ActiveItem.tag);
        Assert.Equal("ch1-item1(Clone)", Character(g));

        Messenger.Broadcast("MiniOnClickPack", 3, 1);
        Host.Run(1f);
        Assert.Equal("3", g.ActiveItem.tag);
        Assert.Equal(0f, g.ActiveItem.transform.position.x, 1);

        Host.Reset(DataDir);
        g = Gallery();
        Assert.Equal("3", g.ActiveItem.tag);
        Assert.Equal("ch1-item7(Clone)", Character(g));
    }

    [Fact]
    public void APromoBoxMadeAgainForANewLanguageHandsOnItsNewCharacter()
    {
        PlayerPrefs.SetString("PromoPosition", "1,0,0,0,0");
        var g = Gallery(() =>
        {
            RemoteSettingsFile("{" + IconRemoteSettings + "}");
            CrossPromotionTests.ServeBundles("colors", "2");
            CrossPromotionTests.ServeBundles("puzzle", "1");
            RENNOVIA.Services.CrossPromotion.CrossManager.instance.ToString();
            RunUntil(() => Object.FindObjectsOfType<RENNOVIA.Services.CrossPromotion.PromoIconOriginal>().Count(o => o.isReady) == 2);
        });
        Assert.Equal(11, g.transform.childCount);
        AppState.instance.currentLang = MageAppUILang.de;
        Host.Frame();
        AppState.instance.currentLang = MageAppUILang.en;
        Assert.Equal(11, g.transform.childCount);

        var shown = new List<GameObject>();
        Messenger.AddListener<GameObject>("MiniOnActiveItem", c => shown.Add(c));
        Host.Run(4.1f);
        for (int i = 0; i < 2; i++) { Host.Tap(new Vector2(512f + 640f, 384f)); Host.Run(0.6f); }
        Assert.NotNull(g.ActiveItem.GetComponentInChildren<RENNOVIA.Services.CrossPromotion.PromoIconCopy>());
        Assert.True(shown.Last() != null);
    }

    [Fact]
    public void AtStartTheBannerCheckerOffersTheFullGameFromItsCounters()
    {
        PlayerPrefs.SetInt("FerstInit", 0);
        PlayerPrefs.SetFloat("timeBannerInApp", 0f);
        PlayerPrefs.SetInt("CountPers", 3);
        var getFull = Inactive<GetFullBtn>("button_GetFull");
        getFull.gameObject.SetActive(true);
        var requests = new List<string>();
        Messenger.AddListener<string, GameObject>("mg_iapCreateUIView", (p, c) => requests.Add(p));
        Gallery();
        Host.Frame();
        Assert.Equal(new[] { "AllPack" }, requests);
        Assert.Equal(0f, PlayerPrefs.GetFloat("arrowInAppBanCh", -1f));
    }
}
