using System.Collections.Generic;
using System.IO;
using DeviceStandIn;
using RENNOVIA;
using UnityEngine;
using Xunit;

public class IAPTests : HostTest
{
    [Fact]
    public void TheIAPViewOpensForTheLanguageAndClosesAfterItsWait()
    {
        var container = UIScene();
        var events = new List<string>();
        Messenger.AddListener<bool>("mg_iapShowUIView", ok => events.Add("show " + ok));
        Messenger.AddListener<bool>("mg_iapUIViewBeforeClose", r => events.Add("before " + r));
        Messenger.AddListener<bool>("mg_iapUIViewAfterClose", r => events.Add("after " + r));
        Messenger.AddListener<IAPAction, string, bool, string>("mg_iapActionComplete", (a, p, ok, f) => events.Add(a + " " + ok));
        var iap = IAPProxyController.instance;
        Host.Frame();
        AppState.instance.currentLang = MageAppUILang.de;

        Messenger.Broadcast("mg_iapCreateUIView", "Red", container);
        Messenger.Broadcast("mg_iapCreateUIView", "Red", container);
        Assert.Equal("iapUIView", container.transform.GetChild(0).name);
        Assert.True(AppState.instance.isShowInAppUIView);
        Assert.False(Beldero.Utils.MouseEmulator.Instance.UserInput);
        Messenger.Broadcast("mg_iapAction", IAPAction.Purchase, "Red");
        Assert.False(InAppProducts.instance.GetUnlock("Red"));
        Messenger.Broadcast("mg_iapAction", IAPAction.Restore, "");

        Messenger.Broadcast("mg_iapCloseUIView", true);
        Assert.Equal(new[] { "show True", "show False", "Restore True", "before True" }, events);
        Host.Run(0.25f);
        Assert.Equal("after True", events[events.Count - 1]);
        Assert.Equal(0, container.transform.childCount);
        Assert.False(AppState.instance.isShowUIView);
        Assert.True(Beldero.Utils.MouseEmulator.Instance.UserInput);

        iap.ReceiveMageIAPMetaInfo("0.99@DE");
        Assert.Equal(MageAppCountryCode.DE, InAppProducts.instance.CountryCode);
        Host.Reset(DataDir);
        InAppProducts.instance.DoRunInit();
        Assert.Equal(MageAppCountryCode.DE, InAppProducts.instance.CountryCode);
    }

    [Fact]
    public void TheIAPViewsControlsRestoreBuyAndCloseIt()
    {
        var container = UIScene();
        var done = new List<string>();
        Messenger.AddListener<IAPAction, string, bool, string>("mg_iapActionComplete", (a, p, ok, f) => done.Add(a + " " + ok));
        IAPProxyController.instance.ToString();
        var getFull = Inactive<GetFullBtn>("button_GetFull");
        getFull.transform.position = new Vector3(0f, -3f, 5f);
        getFull.gameObject.AddComponent<BoxCollider>();
        getFull.gameObject.SetActive(true);
        Host.Tap(Screen(0f, -3f));
        Assert.True(AppState.instance.isShowInAppUIView);

        Host.Tap(Screen(-4f, -3.5f));
        Assert.Equal(new[] { "Restore True" }, done);
        Host.Tap(Screen(0f, -1f));
        Assert.False(InAppProducts.instance.GetUnlock("AllPack"));
        Host.Tap(Screen(5f, 3.5f));
        Host.Run(0.25f);
        Assert.Equal(0, container.transform.childCount);
        Assert.False(AppState.instance.isShowUIView);
        Host.Tap(Screen(0f, -3f));
        Assert.Equal(1, container.transform.childCount);
    }

    [Fact]
    public void AFreeBuildWithTheFullVersionInstalledOffersItInstead()
    {
        var container = UIScene();
        Device.InstalledApps.Add("com.studio.example.kidsdraw");
        var actions = new List<FVTAction>();
        Messenger.AddListener<FVTAction>("mg_fvtAction", a => actions.Add(a));
        IAPProxyController.instance.ToString();
        Messenger.Broadcast("mg_iapCreateUIView", "Red", container);
        Assert.Equal(new[] { FVTAction.CreateUIView }, actions);
        Assert.Equal(0, container.transform.childCount);
    }

    [Fact]
    public void OnlyAStoredPurchaseUnlocksAProduct()
    {
        var products = InAppProducts.instance;
        Assert.Equal(new List<string> { "Red", "Orange", "Green", "Purple", "AllPack" }, products.GetAllProductNames(true));
        Assert.Empty(products.GetAllBoughtProductNames(true));
        MgLocalPrefs.instance.SetInt(InAppProducts.purchasePrefsPrefix + "com.studio.example.kidsdraw.green", 1);
        Assert.True(products.GetUnlock("Green"));
        Assert.True(products.GetUnlock("com.studio.example.kidsdraw.green"));
        Assert.Equal(new List<string> { "com.studio.example.kidsdraw.green" }, products.GetAllBoughtProductNames(false));
        Assert.False(products.GetUnlock("Nothing"));
    }
}
