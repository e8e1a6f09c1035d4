using System.Linq;
using DeviceStandIn;
using Mage.Effects;
using TMPro;
using UnityEngine;
using Xunit;

public class ReviewAndLanguageTests : HostTest
{
    const string StorePage = "market://details?id=com.studio.example.kidsdraw.free";

    [Fact]
    public void RatingThroughTheGateStoresItOpensTheStoreClosesAndOutlivesAQuit()
    {
        UIScene();
        var view = Object.Instantiate(Resources.Load<GameObject>("UI/RateUsUIView"));
        Host.Frame();
        Assert.True((AppState.instance.uiViewMode & MageAppUIViewMode.ReviewView) != 0);
        Host.Tap(Screen(0f, -2f));
        Assert.Empty(Device.OpenedStorePages);
        PassGate();
        Assert.Equal("True", PlayerPrefs.GetString("Total/RENNOVIA/AppRated"));
        Assert.Equal(new[] { StorePage }, Device.OpenedStorePages);
        Assert.Contains("Analytics: rw_request_google {action=good_answer}", Host.Log);
        Host.Frame();
        Assert.True(view == null);
        Assert.Equal(MageAppUIViewMode.none, AppState.instance.uiViewMode);

        Object.Instantiate(Resources.Load<GameObject>("UI/ExitFormUIView"));
        Host.Frame();
        Host.Tap(Screen(2f, -2f));
        Assert.True(Application.quitRequested);
        Host.Reset(DataDir);
        Assert.Equal("True", PlayerPrefs.GetString("Total/RENNOVIA/AppRated"));
    }

    [Fact]
    public void ReviewButtonsOpenTheReviewWithOrWithoutTheGate()
    {
        UIScene();
        var review = Inactive<ReviewButton>("review");
        review.gameObject.SetActive(true);
        review.Touch();
        Assert.Equal(new[] { StorePage }, Device.OpenedStorePages);
        Assert.Contains("Analytics: ReviewButton {action=open}", Host.Log);

        PlayerPrefs.SetInt("RateType", 2);
        var ios = Inactive<ReviewButtonIOS>("reviewIOS");
        ios.gameObject.SetActive(true);
        ios.Touch();
        Assert.Equal(new[] { "com.studio.example.kidsdraw.free" }, Device.ReviewRequests);

        var mage = Inactive<MageReviewButton>("mageReview");
        mage.widgetSettings.parentalGate = true;
        mage.uiView = new GameObject("rateView");
        mage.gameObject.SetActive(true);
        mage.Touch();
        PassGate();
        Assert.Equal(2, Device.OpenedStorePages.Count);
        Assert.Contains("Analytics: MageReviewButton {action=open}", Host.Log);
        // While the review is pending a tap is ignored; its view goes a second later.
        mage.Touch();
        Assert.Equal(1, LogCount("Analytics: MageReviewButton {action=touch}"));
        Host.Run(1.1f);
        Assert.Null(GameObject.Find("rateView"));
    }

    [Fact]
    public void AFadeMovesItsColourOverTheDuration()
    {
        MgScreenFaderController.Run(new FadingParams { duration = 1f, mode = MageAppFadingMode.Out, color = Color.black });
        var texture = Object.FindObjectOfType<GUITexture>();
        Host.Frame();
        Host.Run(0.5f);
        Assert.InRange(texture.color.a, 0.45f, 0.55f);
        Assert.True((AppState.instance.uiViewMode & MageAppUIViewMode.FadingView) != 0);
        Host.Run(0.6f);
        Assert.Equal(1f, texture.color.a);
        Assert.False(texture.enabled);
        Assert.Equal(MageAppUIViewMode.none, AppState.instance.uiViewMode);

        MgScreenFaderController.Run(MageAppFadingMode.In, 0.2f);
        Host.Run(0.1f);
        Assert.InRange(texture.color.a, 0.3f, 0.7f);
        MgScreenFaderController.Stop();
        Host.Frame();
        Assert.Null(Object.FindObjectOfType<MgScreenFaderController>());
    }

    static string TextureOf(string objectName)
    {
        return GameObject.Find(objectName).GetComponent<Renderer>().material.mainTexture.name;
    }

    [Fact]
    public void TheStartLanguageIsTheDevicesWhenSupported()
    {
        Host.SystemLanguage = SystemLanguage.Russian;
        Assert.Equal(MageAppUILang.ru, AppState.instance.currentLang);
        Host.Reset(DataDir);
        Host.SystemLanguage = SystemLanguage.Japanese;
        Assert.Equal(MageAppUILang.en, AppState.instance.currentLang);
    }

    [Fact]
    public void LanguageTexturesFallBackToUniThenToTheDefaultLanguage()
    {
        AppState.instance.currentLang = MageAppUILang.ru;
        UIScene();
        Object.Instantiate(Resources.Load<GameObject>("UI/RateUsUIView"));
        Object.Instantiate(Resources.Load<GameObject>("UI/ExitFormUIView"));
        Host.Frame();
        Assert.Equal("exitTitle_ru", TextureOf("exitTitle"));
        Assert.Equal("rateTitle_en", TextureOf("rateTitle"));
        Assert.Equal("rateTitle_en_Alpha", GameObject.Find("rateTitle").GetComponent<Renderer>().material.GetTexture("_AlphaTex").name);

        AppState.instance.currentLang = MageAppUILang.de;
        Assert.Equal("exitTitle_uni", TextureOf("exitTitle"));
    }

    [Fact]
    public void TextSizesFollowTheLanguageAndTheSmallestText()
    {
        AppState.instance.currentLang = MageAppUILang.ja;
        var banner = Inactive<TextMeshPro>("banner");
        banner.enableAutoSizing = true;
        banner.gameObject.AddComponent<BannerTextMeshProLangAdaptator>();
        var other = new GameObject("other").AddComponent<TextMeshPro>();
        other.fontSize = 20f;
        var adaptive = Inactive<UniversalTMPAdaptiveSize>("adaptive");
        adaptive.TMP_GameObjects_Array = new[] { banner.gameObject, other.gameObject };
        banner.gameObject.SetActive(true);
        Host.Frame();
        adaptive.gameObject.SetActive(true);
        Host.Frame();
        Assert.False(banner.enableAutoSizing);
        Assert.Equal(502f, banner.fontSize);
        Assert.Equal(20f, banner.fontSizeMax);
        Assert.Equal(20f, other.fontSizeMax);
    }

    [Fact]
    public void BrandStylesShowTheirOwnParts()
    {
        UIScene();
        var mage = Object.Instantiate(Resources.Load<GameObject>("UI/RateUsUIView"));
        Host.Frame();
        Assert.True(mage.transform.Find("additional/ribbonMage").gameObject.activeSelf);
        Assert.False(mage.transform.Find("bodyStroke").gameObject.activeSelf);

        var brand = typeof(PrjSettings).GetField("_brand", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
        brand.SetValue(PrjSettings.instance, MageAppBrand.BINI);
        try
        {
            var bini = Object.Instantiate(Resources.Load<GameObject>("UI/RateUsUIView"));
            Host.Frame();
            Assert.True(bini.transform.Find("bodyStroke").gameObject.activeSelf);
            Assert.True(bini.transform.Find("closeButton/crossBini").gameObject.activeSelf);
            Assert.False(bini.transform.Find("additional/starsMage").gameObject.activeSelf);
            Assert.Equal(new Vector2(850f, 650f), bini.transform.Find("body").GetComponent<Bini.Utils.RoundRectMesh>().size);
        }
        finally { brand.SetValue(PrjSettings.instance, MageAppBrand.MAGE); }
    }
}
