/*
 * Tests the grown-ups page, which is reached through the same parental gate: its bundled texts and
 * layout, its link buttons with the analytics event they log on closing, and the newsletter
 * sign-up. Open passes the gate and waits out the slide. Send sets the address and presses the
 * button without running a frame, so a test sees the state right after the press. The sign-up
 * tests switch reachability and choose whether the local server is up, then follow which state
 * text shows and what is stored in PlayerPrefs.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityHost;
using Xunit;

public class GrownUpsTests
{
    const string Panel = "GrownUps/UI/Panel";
    const string Content = Panel + "/Scroll View/SlideContent";
    const string Subscribe = Content + "/Subscribe/ButtonSubscribe";

    static GrownUps Page => GrownUps.m_Instance;
    /// <summary>
    /// Each SubscribeState has a text child named by its value, and only the current one is active.
    /// </summary>
    static bool Shown(SubscribeState s) => Play.Find(Subscribe + "/Text" + s).activeInHierarchy;

    // Through the parental gate, then the slide in.
    static void Open(string button = "GrownUpsButton")
    {
        Play.Click(button);
        // The page stays closed until the gate is answered.
        Assert.False(Page.m_Opened);
        TheGate.Answer();
        Host.Run(1.1f);
    }

    // Types the address and presses the button; what shows before the next frame.
    static void Send(string address)
    {
        Play.Get<InputField>(Content + "/Subscribe/InputSubscribe").text = address;
        Play.Get<UnityEngine.UI.Button>(Subscribe).onClick.Invoke();
    }

    [Fact]
    public void OpensBehindTheGateWithTheBundledTexts()
    {
        Play.Start();
        Open();
        Assert.True(Page.m_Opened && Play.Get<Camera>("GrownUps/Camera").enabled);
        Assert.Equal(Vector2.zero, Play.Get<RectTransform>(Panel).anchoredPosition);

        // The texts come from the first entry of the same data file the game bundles, copied
        // beside the test assembly.
        GrownUpLanguage en = JsonUtility.FromJson<GrownUpData>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "GrownUpData.json"))).GrownUpStuff[0];
        string[] shown = new[] { Panel + "/Title", Content + "/Text1", Content + "/Text2", Content + "/HowToPlay1/Text", Content + "/HowToPlay4/Text", Content + "/Footer/Text", Content + "/Instructions" }
            .Select(p => Play.Get<Text>(p).text).ToArray();
        Assert.Equal(new[] { en.Title, en.Content, en.Content2, en.HowToPlay1, en.HowToPlay4, en.Footer, en.Instructions }, shown);
        // The content's height must equal the sum of its children's heights, so the scroll covers
        // every section exactly.
        float height = Play.Find(Content).transform.Cast<Transform>().Sum(c => ((RectTransform)c).rect.height);
        Assert.Equal(height, Play.Get<RectTransform>(Content).sizeDelta.y);
    }

    [Fact]
    public void LinksOpenAndClosingLogsThemForThisOpening()
    {
        Play.Start();
        Open("ParentsButton");
        Play.Click(Content + "/Instagram/ButtonInstagram");
        Play.Click(Content + "/Footer/Footer");
        // Escape closes the page like Back does, and one frame is enough for it to register.
        Host.Key(KeyCode.Escape);
        Host.Frame();
        Assert.False(Page.m_Opened);
        Host.Run(1.1f);
        // After the slide out, both the panel and its camera are off.
        Assert.False(Play.Find(Panel).activeSelf || Play.Get<Camera>("GrownUps/Camera").enabled);

        Open();
        Play.Click(Content + "/Facebook/ButtonFacebook");
        Play.Click(Panel + "/Back");
        // Each opening logs its own event, so the first has only Instagram set and the second only
        // Facebook; the footer link sets no flag.
        Assert.Contains("OpenURL: https://social.studio.example/instagram\nOpenURL: https://www.studio.example\n"
            + "Analytics event GrownUps_Open Instagram=True Facebook=False Subscribe=False", Play.Output);
        Assert.Contains("OpenURL: https://social.studio.example/facebook\n"
            + "Analytics event GrownUps_Open Instagram=False Facebook=True Subscribe=False", Play.Output);
    }

    [Fact]
    public void NewsletterSignsUpThroughMailChimp()
    {
        // The local server is started before the game runs, so the requests are answered.
        Play.Start(before: () => Play.Serve());
        Open();
        Environment.SetEnvironmentVariable("UNITY_REACHABILITY", "NotReachable");
        // A well-formed address with no network shows NoInternet; the malformed one below shows
        // BadEmail and clears it.
        Send("a@b.example");
        Assert.True(Shown(SubscribeState.NoInternet));
        Environment.SetEnvironmentVariable("UNITY_REACHABILITY", null);
        Send("not an address");
        Assert.True(Shown(SubscribeState.BadEmail) && !Shown(SubscribeState.NoInternet));

        // A new address every run keeps earlier runs from changing what the server holds.
        string address = Guid.NewGuid().ToString("N") + "@b.example";
        // Both server answers end in Subscribed, and each send logs one subscribe event.
        foreach (string answer in new[] { "200", "400" })
        {
            Send(address);
            Assert.True(Shown(SubscribeState.Sending) && !Shown(SubscribeState.BadEmail));
            Assert.True(Host.RunUntil(() => Shown(SubscribeState.Subscribed), 5));
            Assert.Contains("POST http://us1.api.mailchimp.com/3.0/lists/house-news/members -> " + answer, Play.Output);
        }
        Assert.Equal(2, Play.Output.Split("Analytics event GrownUps_Subscribe").Length - 1);
    }

    [Fact]
    public void NewsletterIsDoneWhenTheServerStaysUnreachableAndSentAgainAtTheNextStart()
    {
        // No server here, so every request fails through the offline proxy.
        Play.Start();
        Open();
        string address = Guid.NewGuid().ToString("N") + "@b.example";
        Send(address);
        // After 14 s the page is still sending; within 5 s more it gives up and shows Done.
        Host.Run(14);
        Assert.True(Shown(SubscribeState.Sending));
        Assert.True(Host.RunUntil(() => Shown(SubscribeState.Done), 5));
        Assert.DoesNotContain("GrownUps_Subscribe", Play.Output);
        Play.Click(Panel + "/Back");
        Assert.Contains("GrownUps_Open Instagram=False Facebook=False Subscribe=True", Play.Output);
        // The unsent address stays stored with Sending false, to be sent at a later start.
        Assert.Equal("{\"Emails\":[{\"Email\":\"" + address + "\",\"Sending\":false}]}", PlayerPrefs.GetString("MailChimpInfo"));

        Play.Start(keepData: true, before: () => Play.Serve());
        // The restart keeps the data folder, now with the server up, and the stored list empties
        // once the send succeeds.
        Assert.True(Host.RunUntil(() => PlayerPrefs.GetString("MailChimpInfo") == "{\"Emails\":[]}", 5));
        Assert.Contains("POST http://us1.api.mailchimp.com/3.0/lists/house-news/members -> 200", Play.Output);
    }
}
