/*
 * Covers what is fetched at start from remote config and a promo backend: config values reaching
 * subscribers, side banners, the more-apps icon and window, a push banner, and retries of failed
 * requests. Play.RemoteConfig sets the config JSON and Play.Put serves bodies at URLs, both inside
 * the before action so they are ready when the game starts. Results are read from Play.Output
 * lines, from saved files under the data path and from PlayerPrefs, and a second start with
 * keepData checks what is reused from disk without asking the server.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using UnityHost;
using Xunit;

public class RemoteContentTests
{
    const string Promo = "https://promo-backend.example/";

    /// <summary>
    /// Regex.Escape keeps the dots and slashes of URLs literal, so this counts exact occurrences.
    /// </summary>
    static int Count(string text) => Regex.Matches(Play.Output, Regex.Escape(text)).Count;
    static bool Saved(string file) => File.Exists(Path.Combine(Play.DataPath, file));

    [Fact]
    public void RemoteConfigReachesEverySubscriberOnceOnTheMainThreadElseDefaults()
    {
        int calls = 0, thread = 0;
        bool fetched = false;
        // Subscribed inside before, the handler is attached before the fetch completes; it records
        // the calls, the ok flag and the thread id.
        Action subscribe = () => InitRemoteConfig.m_OnDataFetched += ok => { calls++; fetched = ok; thread = Environment.CurrentManagedThreadId; };
        Play.Start(before: () =>
        {
            Play.RemoteConfig("{\"CanWatchAds\":true,\"CrossPromoteUnlockTime\":7,\"SideBanerVersion\":\"2\",\"MoreAppsIconVersion\":\"2\",\"PushNotificationVesion\":\"2\"}");
            subscribe();
        });
        // Exactly one call, with ok true, on the test's own thread.
        Assert.True(calls == 1 && fetched && thread == Environment.CurrentManagedThreadId);
        // Each value has one logged effect, seen exactly once: ads allowed, unlock time 7, banners
        // downloaded, and icon and push requests built with version 2.
        Assert.Equal(new[] { 1, 1, 1, 1, 1 }, new[] { "Can watch ads: True", "ADS received value 7", "DOWNLOADING SIDE BANNERS",
            "CTOR " + Promo + "MoreAppsIcon 2", "CTOR " + Promo + "CustomPushNotification 2" }.Select(Count));

        Play.Start(before: subscribe);
        // With no remote config, the handler gets false and the defaults apply: ads off, unlock
        // 20, and no backend request is built.
        Assert.True(calls == 2 && !fetched);
        Assert.Contains("Can watch ads: False", Play.Output);
        Assert.Contains("ADS received value 20", Play.Output);
        Assert.DoesNotContain("CTOR", Play.Output);

        // A fetch that no script waits for is taken all the same.
        Host.Clear(Play.DataPath);
        // Resetting the statics lets the new component fetch with no subscriber; it disables
        // itself once done.
        InitRemoteConfig.m_DataFetched = false;
        InitRemoteConfig.m_OnDataFetched = null;
        InitRemoteConfig config = new GameObject("RemoteConfig").AddComponent<InitRemoteConfig>();
        Host.Run(0.5f);
        Assert.False(config.enabled);
    }

    [Fact]
    public void SideBannersDownloadCacheShowCycleAndOpenTheStoreBehindTheGate()
    {
        Action serve = () =>
        {
            Play.Serve();
            Play.RemoteConfig("{\"SideBanerVersion\":\"3\"}");
            ApplicationModel.floorX = 2.4f; // the camera at x 17
        };
        Play.Start(floor: 3, before: () =>
        {
            serve();
            // Farm has two images and Town one.
            Play.Put("https://cloud-functions.example/SideAdds", "[{\"AppName\":\"Farm\",\"IconURL\":\"" + Promo + "f.png\",\"ImageURL\":[\"" + Promo + "f0.png\",\"" + Promo + "f1.png\"],\"Link\":\"https://store.example/farm\"}," +
                "{\"AppName\":\"Town\",\"IconURL\":\"" + Promo + "t.png\",\"ImageURL\":[\"" + Promo + "t0.png\"],\"Link\":\"https://store.example/town\"}," +
                "{\"AppName\":\"Zoo\",\"IconURL\":\"" + Promo + "z.png\",\"ImageURL\":[\"" + Promo + "f0.png\"],\"Link\":\"https://store.example/zoo\"}]"); // no icon: no banner
            foreach (string name in new[] { "f", "t" }) Play.Put(Promo + name + ".png", Play.Png(8, 6));
            foreach (string name in new[] { "f0", "f1", "t0" }) Play.Put(Promo + name + ".png", Play.Png(60, 40));
        });
        // The button's collider is enabled only when the banners are ready.
        Assert.True(Host.RunUntil(() => Play.Get<BoxCollider2D>("SideBannerButton").enabled, 10));
        Assert.Equal(2, Play.Find("SideBanner/Layout").transform.childCount);
        // Icons are saved under the AppName and images under AppName plus index, in version folder
        // 3.
        Assert.All(new[] { "Farm", "Farm0", "Farm1", "Town", "Town0" }, n => Assert.True(Saved("SideBanner/3/" + n + ".png")));

        Transform signs = Play.Find("SideBannerButton").transform;
        // The icon keeps the served width of 8, and the button's fourth child shows Town's name.
        Assert.Equal(8, signs.Find("Sign(Clone)/Icon").GetComponent<SpriteRenderer>().sprite.texture.width);
        Assert.Equal("Town", signs.GetChild(3).Find("AppName").GetComponent<TextMesh>().text);

        // The panel lies below the screen (its height 800) but while the banners show.
        Func<bool> shown = () => Play.Get<RectTransform>("SideBanner").anchoredPosition.y > -940;
        Assert.False(shown());
        Play.Tap("SideBannerButton");
        Host.Run(1);
        // Opening the panel turns camera control off, and closing it turns it back on.
        Assert.False(Moving.instance.m_CameraEnable);
        Assert.True(shown());
        Transform farm = Play.Find("SideBanner/Layout").transform.GetChild(0);
        Assert.True(farm.gameObject.activeInHierarchy);
        // x of the i-th image under the first banner's Mask; the images are 60 wide and swap
        // places after five seconds.
        Func<int, float> x = i => farm.Find("Mask").GetChild(i).GetComponent<RectTransform>().anchoredPosition.x;
        Assert.Equal((-60f, 0f), (x(0), x(1)));
        Host.Run(5);
        Assert.Equal((0f, -60f), (x(0), x(1)));

        // The store link waits on TheGate: nothing opens until it is answered, then the analytics
        // event and the URL follow.
        Play.Click("SideBanner/Layout/BannerTemplate(Clone)/Outline/Button");
        Assert.DoesNotContain("OpenURL", Play.Output);
        TheGate.Answer();
        Assert.Contains("Analytics event OpenSideBanner AppName=Farm", Play.Output);
        Assert.Contains("OpenURL: https://store.example/farm", Play.Output);

        Play.Click("SideBanner/Close");
        Host.Run(1);
        Assert.True(Moving.instance.m_CameraEnable);
        Assert.False(shown());
        Play.Tap("SideBannerButton");
        Host.Run(1);
        Assert.True(shown());

        // The same version again: the cached list and images, nothing asked of the (now empty) server.
        Play.Start(floor: 3, keepData: true, before: serve);
        // The shorter wait is enough since nothing downloads, and the second banner's first image
        // is read from disk at width 60.
        Assert.True(Host.RunUntil(() => Play.Get<BoxCollider2D>("SideBannerButton").enabled, 5));
        Assert.Contains("LOADING LOCAL SIDE BANNERS", Play.Output);
        Assert.DoesNotContain("cloud-functions", Play.Output);
        Assert.Equal(60, Play.Find("SideBanner/Layout").transform.GetChild(1).Find("Mask").GetChild(0).GetComponent<Image>().sprite.texture.width);
    }

    [Fact]
    public void MoreAppsIconIsDownloadedCachedShownAndOpensTheWindow()
    {
        Action serve = () => { Play.Serve(); Play.RemoteConfig("{\"MoreAppsIconVersion\":\"4\"}"); };
        Play.Start(before: () =>
        {
            serve();
            // The icon is inline base64 in the JSON, while the main banner and app images are URLs
            // fetched when the window opens.
            Play.Put(Promo + "MoreAppsIcon", "{\"IconBinary\":\"" + Convert.ToBase64String(Play.Png(12, 10)) + "\",\"MainBannerAppName\":\"Town\",\"MainBannerImageUrl\":\"" + Promo + "main.png\"," +
                "\"MainBannerClickUrl\":\"https://store.example/town\",\"AppList\":[{\"AppName\":\"Farm\",\"ImageUrl\":\"" + Promo + "farm.png\",\"ClickUrl\":\"https://store.example/farm\"}," +
                "{\"AppName\":\"Zoo\",\"ImageUrl\":\"" + Promo + "zoo.png\",\"ClickUrl\":\"https://store.example/zoo\"}]}");
            Play.Put(Promo + "main.png", Play.Png(40, 20));
            Play.Put(Promo + "farm.png", Play.Png(30, 20));
            Play.Put(Promo + "zoo.png", Play.Png(31, 20));
        });
        SpriteRenderer icon = Play.Get<SpriteRenderer>("MoreAppsIcon");
        Assert.True(Host.RunUntil(() => icon.sprite.texture.width == 12, 5));
        Assert.True(Saved("MoreAppsIconInfo/4/Icon.png"));

        // Calls OpenStore by name on the icon's object.
        Play.Find("MoreAppsIcon").SendMessage("OpenStore");
        Assert.Contains("Analytics event MoreApps_OpenStore", Play.Output);
        Assert.True(Play.Find("MoreAppsWindow").activeSelf);
        Func<string, Sprite> image = path => Play.Get<Image>("MoreAppsWindow/" + path).sprite;
        // Window images load after opening, so the test waits for both app banners, then checks
        // each sprite by its served width.
        Assert.True(Host.RunUntil(() => Play.Get<MoreAppsIOS>("MoreAppsWindow").m_Components.m_Banners.Count == 2, 5));
        Assert.Equal((40, 30, 31), (image("MainBannerImage").texture.width, image("Apps/Farm").texture.width, image("Apps/Zoo").texture.width));
        Assert.Equal("Town", Play.Get<Text>("MainBanner/AppName").text);
        Play.Click("MoreAppsWindow/Apps/Farm");
        Play.Tap("MainBanner/Open");
        // Both URLs in click order, one per line.
        Assert.Contains("OpenURL: https://store.example/farm\nOpenURL: https://store.example/town", Play.Output);
        Play.Click("MoreAppsWindow/Close");
        Assert.False(Play.Find("MoreAppsWindow").activeSelf);

        Play.Start(keepData: true, before: serve);
        // With the same version and keepData, the icon comes from the saved file at start.
        Assert.Equal(12, Play.Get<SpriteRenderer>("MoreAppsIcon").sprite.texture.width);
        Assert.DoesNotContain("POST http://promo-backend.example/MoreAppsIcon", Play.Output);
    }

    [Fact]
    public void PushBannerOpensWhenItsImageIsReadyThenClicksAndCloses()
    {
        Play.Start(before: () =>
        {
            Play.Serve();
            // One retry is allowed, and p.png is not served yet, so the first image request fails.
            Play.RemoteConfig("{\"PushNotificationVesion\":\"5\",\"RequestRetryTimes\":1}");
            Play.Put(Promo + "CustomPushNotification", "{\"ImageUrl\":\"" + Promo + "p.png\",\"ClickUrl\":\"https://store.example/town\",\"PosX\":10,\"PosY\":-200,\"AnchorX\":0.5,\"AnchorY\":1,\"ClosePosX\":50,\"ClosePosY\":15}");
        });
        Host.Run(1);
        GameObject banner = Play.Find("PushNotification/PushBanner");
        // A push with the Open key arrives before the image, so the banner stays hidden.
        Firebase.Messaging.FirebaseMessaging.Deliver(new System.Collections.Generic.Dictionary<string, string> { { "Open", "" } });
        Assert.False(banner.activeSelf);

        // The image comes with the retry, and the waiting push opens the banner.
        Play.Put(Promo + "p.png", Play.Png(300, 100));
        // Four seconds cover the retry; the banner then takes the 300 by 100 image's size and the
        // anchor and position from the JSON.
        Host.Run(4);
        Assert.True(banner.activeSelf);
        Assert.True(Saved("PushNotification/5/PushBanner.png"));
        var rect = banner.GetComponent<RectTransform>();
        Assert.Equal((new Vector2(300, 100), new Vector2(0.5f, 1), new Vector2(10, -200)), (rect.sizeDelta, rect.anchorMin, rect.anchoredPosition));
        Assert.Equal(new Vector2(50, 15), Play.Get<RectTransform>("PushBanner/Close").anchoredPosition);

        Play.Click("PushNotification/PushBanner");
        Assert.Contains("OpenURL: https://store.example/town", Play.Output);
        Play.Click("PushBanner/Close");
        // After closing, a new push does not reopen it.
        Firebase.Messaging.FirebaseMessaging.Deliver(new System.Collections.Generic.Dictionary<string, string> { { "Open", "" } });
        Assert.False(banner.activeSelf);
    }

    [Fact]
    public void FailedRequestsAreRetriedThenGivenUpUncachedAndTheJsonCacheIsReused()
    {
        Action serve = () => { Play.Serve(); Play.RemoteConfig("{\"MoreAppsIconVersion\":\"6\",\"PushNotificationVesion\":\"6\",\"RequestRetryTimes\":2}"); };
        Play.Start(before: () =>
        {
            serve();
            Play.Put(Promo + "CustomPushNotification", "{\"ImageUrl\":\"" + Promo + "empty.png\"}");
            // The push image has an empty body, and the icon JSON is not served, so it answers
            // 404.
            Play.Put(Promo + "empty.png", "");
        });
        // The icon's JSON answers 404, the push image answers nothing.
        string icon = "POST http://promo-backend.example/MoreAppsIcon -> 404", image = "GET http://promo-backend.example/empty.png";
        // Two seconds show one attempt of each, and by ten seconds two retries make three in all.
        Host.Run(2);
        Assert.Equal((1, 1), (Count(icon), Count(image)));
        Host.Run(8);
        Assert.Equal((3, 3), (Count(icon), Count(image)));
        // Failed content leaves no version or info keys, so the next start asks again.
        Assert.False(PlayerPrefs.HasKey("MoreAppsIconInfoVersion") || PlayerPrefs.HasKey("MoreAppsIconInfo"));
        Assert.False(PlayerPrefs.HasKey("PushNotificationVesion") || PlayerPrefs.HasKey("PushNotificationInfo"));

        // A repeat takes the push JSON from the request's own cache; only its image is asked for.
        Play.Start(keepData: true, before: serve);
        Assert.Contains("USE CACHE", Play.Output);
        // The push JSON is not posted again and its image is asked for once; the uncached icon is
        // also requested once.
        Assert.Equal((0, 1, 1), (Count("POST http://promo-backend.example/CustomPushNotification"), Count(image), Count(icon)));
    }
}
