/*
 * Tests how CountryAnalyzer settles on the user's country and how MonetisationService turns
 * country and play data into a user category. The analyzer guesses only once per session, guarded
 * by the private static countryWasChecked, so the tests clear that flag by reflection to force a
 * new guess. The country config is stored in MgLocalPrefs under userCountryJson, and a country
 * named in remote settings overrides any guess.
 */
using System;
using System.Reflection;
using DeviceStandIn;
using UnityEngine;
using Xunit;

public class CountryTests : HostTest
{
    /// <summary>
    /// This machine's current UTC offset as TimeSpan text, used so the CH entry matches the test
    /// host's time zone.
    /// </summary>
    static readonly string Offset = TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now).ToString();

    // A country config where Austria alone pays in "" (the currency the proxy reports), and German
    // speakers in this machine's time zone are in Switzerland.
    static string Config(int version, string firstCurrency)
    {
        return "{\"version\": " + version + ", \"countries\": ["
            + "{\"code\": \"AT\", \"systemLanguage\": [\"German\"], \"utcOffset\": [\"12:00:00\"], \"currencyName\": [\"" + firstCurrency + "\"]},"
            + "{\"code\": \"CH\", \"systemLanguage\": [\"German\"], \"utcOffset\": [\"" + Offset + "\"], \"currencyName\": [\"CHF\"]}]}";
    }

    /// <summary>
    /// Sets a private static field by reflection; if the named field is not found, GetField returns
    /// null and SetValue throws.
    /// </summary>
    static void ResetStatic(Type type, string field, object value)
    {
        type.GetField(field, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, value);
    }

    [Fact]
    public void TheCountryComesFromRemoteSettingsElseAOneCountryCurrencyElseLanguageAndOffset()
    {
        ResetStatic(typeof(CountryAnalyzer), "countryWasChecked", false);
        Host.SystemLanguage = SystemLanguage.German;
        MgLocalPrefs.instance.SetValue("userCountryJson", Config(1, "EUR"));
        // The reported currency does not match AT's EUR, so German plus this machine's offset
        // picks CH. The guess is logged with rs_result=no_connection.
        Assert.Equal(MageAppCountryCode.CH, CountryAnalyzer.userCountry);
        Assert.Contains("Analytics: ads_userCountry_google {rs_result=no_connection, user_currency=, user_language=German, user_utc_offset=" + Offset, string.Join("\n", Host.Log));

        // A guess is made once a session; each reset of the flag below starts a new session.
        MgLocalPrefs.instance.SetValue("userCountryJson", Config(1, ""));
        // Still CH, because the flag was not cleared; the earlier guess stands and no second log
        // line is written.
        Assert.Equal(MageAppCountryCode.CH, CountryAnalyzer.userCountry);
        Assert.Equal(1, LogCount("Analytics: ads_userCountry_google"));
        ResetStatic(typeof(CountryAnalyzer), "countryWasChecked", false);
        // After the reset, AT's currency list matches the reported currency, and that single
        // currency match wins over language and offset.
        Assert.Equal(MageAppCountryCode.AT, CountryAnalyzer.userCountry);
        Host.SystemLanguage = SystemLanguage.French;
        MgLocalPrefs.instance.SetValue("userCountryJson", Config(1, "EUR"));
        ResetStatic(typeof(CountryAnalyzer), "countryWasChecked", false);
        // French matches no entry and EUR does not match the reported currency, so the result is
        // UN.
        Assert.Equal(MageAppCountryCode.UN, CountryAnalyzer.userCountry);

        // A country set in remote settings beats every guess and is expected to survive a restart
        // without any new log lines.
        RemoteSettingsFile("{\"ad_userCountry\": \"FR\"}");
        ResetStatic(typeof(CountryAnalyzer), "countryWasChecked", false);
        Assert.Equal(MageAppCountryCode.FR, CountryAnalyzer.userCountry);
        Host.Reset(DataDir);
        Assert.Equal(MageAppCountryCode.FR, CountryAnalyzer.userCountry);
        Assert.True(Host.Log.Count == 0, string.Join("\n", Host.Log));
    }

    [Fact]
    public void ANewerCountryConfigIsDownloadedOnceRemoteSettingsAndTheAppAreReady()
    {
        // The served copy begins with a byte-order mark, and the test still expects it to be read
        // as version 2.
        Serve("v1/AUTH_studio/appconfig/release/country_config.json", "\ufeff" + Config(2, "EUR"));
        // Creating both singletons starts the country setup; the stored config stays at version 1
        // until remote settings ask for version 2.
        IAPProxyController.instance.ToString();
        AppState.instance.ToString();
        string json = null;
        MgLocalPrefs.instance.GetValue("userCountryJson", ref json);
        Assert.Contains("\"version\": 1", json);
        RemoteSettingsFile("{\"ad_configCountryVersion\": 2}");
        // Waits for the log line that reports the server's answer before reading the saved JSON
        // again.
        RunUntil(() => LogCount(" answered ") == 1);
        MgLocalPrefs.instance.GetValue("userCountryJson", ref json);
        Assert.StartsWith("{\"version\": 2", json);
    }

    /// <summary>
    /// Rows: 10 minutes gives paying, 40 gives possiblyPaying and 100 gives free; 100 minutes with
    /// a purchase shared from another app gives paying.
    /// </summary>
    [Theory]
    [InlineData(10, null, "paying")]
    [InlineData(40, null, "possiblyPaying")]
    [InlineData(100, null, "free")]
    [InlineData(100, "puzzle", "paying")]
    public void TheUserCategoryFollowsSharedPurchasesCountryAndPlayTime(int minutes, string shared, string category)
    {
        RemoteSettingsFile("{\"ad_userCountry\": \"FR\"}");
        if (shared != null) Device.Inbox["IAPShares"] = new System.Collections.Generic.List<string> { shared };
        MgLocalPrefs.instance.SetInt("TotalGameTimeInMinutes", minutes);
        // Starting from free means any other category is a transition, which is logged as
        // from_free_to_<category>; staying free logs no transition.
        MgLocalPrefs.instance.SetInt("userLastCategory", (int)MonetisationService.UserType.free);
        new GameObject("analytics").AddComponent<RennoviaSomeAnalytics>();
        string raised = null;
        EventHandler<MonetisationService.UserCategoryEventArgs> handler = (s, e) => raised = e.userType.ToString();
        MonetisationService.UserCategoryChanged += handler;
        // Both once-only flags are cleared so that ManualInit reruns initialisation and country
        // detection inside this test.
        ResetStatic(typeof(MonetisationService), "wasInited", false);
        ResetStatic(typeof(CountryAnalyzer), "countryWasChecked", false);
        MonetisationService.ManualInit();
        // The handler is removed right away so the static event does not keep this test's closure.
        MonetisationService.UserCategoryChanged -= handler;

        Assert.Equal(category, raised);
        Assert.Contains("Analytics: ad_userCategory_google {category=" + category + "}", Host.Log);
        Assert.Equal(category == "free" ? 0 : 1, LogCount("{transition=from_free_to_" + category + "}"));
    }
}
