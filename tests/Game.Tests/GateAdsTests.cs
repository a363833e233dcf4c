/*
 * Drives the parental gate in front of the ad button and the timed unlock that a watched ad gives,
 * using remote settings and environment switches to control ad fill and reachability. Each test
 * starts the game with ads allowed, taps the ad button's screen point, and answers or dismisses
 * the gate through TheGate. It then checks object activity, the panel's slide, the printed ad and
 * analytics lines, and the stored timer.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using UnityHost;
using Xunit;

/// <summary>
/// Shared with the grown-ups tests, which use the same gate in front of their page.
/// </summary>
public static class TheGate
{
    public const string Gate = "GateCanvas/KidLock2/Panel";

    // Taps the digits of the open gate's answer (read from m_Answers at its question), or a wrong one.
    public static void Answer(bool right = true)
    {
        KidLock2 gate = KidLock2._Instance;
        // The shown question is looked up by its text, so the answer at the same index in
        // m_Answers is the right one.
        string answer = gate.m_Answers[Array.IndexOf(gate.m_Questions, Play.Get<Text>(Gate + "/QuestionText").text)];
        // A wrong answer is always different from the right one: "11" is used unless that is the
        // answer, and then "22".
        if (!right) answer = answer == "11" ? "22" : "11";
        // Each digit is a button named by that digit under the gate panel.
        foreach (char digit in answer) Play.Click(Gate + "/" + digit);
    }
}

public class GateAdsTests
{
    const string Gate = TheGate.Gate;
    /// <summary>
    /// A screen point rather than an object path, so the tap goes through touch input the way a
    /// player's would.
    /// </summary>
    static readonly Vector2 AdButton = new Vector2(150, 950);

    /// <summary>
    /// The extra settings are put inside the JSON object before its closing brace, so `more` must
    /// begin with a comma; `before` runs after Start has cleared earlier settings, so this one
    /// holds.
    /// </summary>
    static void StartWithAds(string more = "", bool keepData = false) =>
        Play.Start(keepData: keepData, before: () => Play.RemoteConfig("{\"CanWatchAds\": true" + more + "}"));

    static bool Active(string path) => Play.Find(path).activeInHierarchy;

    [Fact]
    public void GateSlidesInAndAnswersRightWrongOrBack()
    {
        StartWithAds();
        RectTransform panel = Play.Get<RectTransform>(Gate);
        Image fade = Play.Get<Image>("GateCanvas/KidLock2/Fade");
        // Three of the four closes are denials, and only the right answer goes on to play an ad.
        foreach (string close in new[] { "wrong", "Back", "BackgroundBack", "right" })
        {
            Play.Tap(AdButton);
            Assert.True(KidLock2._Instance.m_Opened);
            Assert.Contains(Play.Get<Text>(Gate + "/QuestionText").text, KidLock2._Instance.m_Questions);
            Assert.False(Play.Get<global::Button>("PlayButton").isActive);
            // After 1.1 s the slide-in is finished, with the panel at rest and the fade half dark.
            Host.Run(1.1f);
            Assert.Equal(Vector2.zero, panel.anchoredPosition);
            Assert.Equal(0.5f, fade.color.a, 3);

            if (close == "wrong" || close == "right") TheGate.Answer(close == "right");
            else Play.Click(Gate + "/" + close);
            // The gate counts as closed at once, and the slide back out to y = 500 takes the next
            // 1.1 s.
            Assert.False(KidLock2._Instance.m_Opened);
            Host.Run(1.1f);
            Assert.Equal(new Vector2(0, 500), panel.anchoredPosition);
            Assert.Equal(0f, fade.color.a, 3);
        }
        Assert.Equal(3, Regex.Matches(Play.Output, "AccessDenied").Count);
        Assert.Single(Regex.Matches(Play.Output, "Ad IRONSOURCE playing"));
    }

    [Fact]
    public void AdAfterTheGateUnlocksForTheCountdown()
    {
        StartWithAds();
        Assert.Contains("Analytics property CanSeeAds=True", Play.Output);
        Assert.Equal("Watch an ad and play everything for 20 minutes!", Play.Get<Text>("UnlockText").text);
        // Reachability is switched off only after start, so the tap itself must choose the offline
        // sign.
        Environment.SetEnvironmentVariable("UNITY_REACHABILITY", "NotReachable");
        Play.Tap(AdButton);
        Assert.True(Active("AdsButton/Offline") && !Active("AdsButton/Online"));
        TheGate.Answer();
        // At 2.5 s the locks still show, and by 3.1 s the unlock animation has replaced them.
        Host.Run(2.5f);
        Assert.True(Active("AdsCanvas/Locks") && !Active("AdsCanvas/UnlockAnimation"));
        Host.Run(0.6f);
        Assert.True(Active("AdsCanvas/UnlockAnimation") && !Active("AdsCanvas/Locks"));
        // Twenty minutes less the second or two that the run has taken since the unlock.
        Assert.Matches("^19:5[89]$", Play.Get<Text>("AdsCanvas/Timer/Text").text);
        Assert.True((DateTime.Now - DateTime.Parse(PlayerPrefs.GetString("AdsTimer"))).TotalSeconds < 5);

        // The rotation IRONSOURCE x2, CROSSPROMO x1 goes on.
        for (int i = 0; i < 2; i++)
        {
            Play.Tap(AdButton);
            TheGate.Answer();
            Host.Run(3.1f);
        }
        // Every ad played in this run, in order: the first unlock, then the two in the loop.
        string[] played = Regex.Matches(Play.Output, @"Ad (\w+) playing").Select(m => m.Groups[1].Value).ToArray();
        Assert.Equal(new[] { "IRONSOURCE", "IRONSOURCE", "CROSSPROMO" }, played);
    }

    [Fact]
    public void WithoutTheChosenAdTheFirstThatCanShowPlaysAndWithNoneTheGateStaysShut()
    {
        StartWithAds();
        // The ad that would come first has no fill, so the next one that can show plays in its
        // place.
        Environment.SetEnvironmentVariable("ADS_NO_FILL", "IRONSOURCE");
        Play.Tap(AdButton);
        TheGate.Answer();
        Assert.Contains("Ad CROSSPROMO playing", Play.Output);
        Assert.Equal(0, AdsInitialize.m_Instance.m_AdIndex);

        // With no network able to fill, a fresh preload leaves nothing to show, and the gate does
        // not open.
        Environment.SetEnvironmentVariable("ADS_NO_FILL", "IRONSOURCE,SUPERAWESOME,KIDOZ,INMOBI,CROSSPROMO");
        AdsInitialize.m_Instance.PreloadAd();
        Play.Tap(AdButton);
        Assert.False(KidLock2._Instance.m_Opened);
    }

    [Fact]
    public void UnlockLastsTheRemoteMinutesAcrossARestartThenLocks()
    {
        StartWithAds();
        Play.Tap(AdButton);
        TheGate.Answer();
        Host.Run(3.1f);

        // A restart that keeps the data folder, with the unlock length set remotely to 30 minutes.
        StartWithAds(", \"CrossPromoteUnlockTime\": 30", keepData: true);
        Assert.True(!Active("AdsCanvas/Locks") && Active("AdsCanvas/Timer"));
        // The stored watch time is reloaded, so the timer counts from 30 minutes and has only lost
        // a few seconds.
        Assert.Matches("^29:[45]\\d$", Play.Get<Text>("AdsCanvas/Timer/Text").text);

        // The clock runs on to the end of the 30 minutes, offline by then.
        AdsController.m_Instance.m_TimeWatched = DateTime.Now.AddMinutes(-29.9);
        // With 0.1 minute left, the lock animation has not begun.
        Host.Frame();
        Assert.False(Active("AdsCanvas/LockAnimation"));
        AdsController.m_Instance.m_TimeWatched = DateTime.Now.AddMinutes(-30);
        Environment.SetEnvironmentVariable("UNITY_REACHABILITY", "NotReachable");
        Host.Frame();
        // Once 30 minutes have passed, the timer hides, the lock animation starts and the button
        // shows the offline sign, but the locks wait.
        Assert.True(Active("AdsCanvas/LockAnimation") && !Active("AdsCanvas/Timer") && Active("AdsButton/Offline"));
        Assert.False(Active("AdsCanvas/Locks"));

        // This calls what the end of the lock animation calls, and that brings the locks back.
        Play.Find("AdsCanvas").SendMessage("EnableObjects");
        Assert.True(Active("AdsCanvas/Locks") && !Active("AdsCanvas/LockAnimation"));
    }

    [Fact]
    public void RemoteSwitchHidesTheAdButtonAndReachabilityPicksItsSign()
    {
        Play.Start(before: () => { Play.RemoteConfig("{\"CanWatchAds\": false}"); Environment.SetEnvironmentVariable("UNITY_REACHABILITY", "NotReachable"); });
        Assert.False(Active("AdsButton"));
        Assert.Contains("Analytics property CanSeeAds=False", Play.Output);
        // The sign is picked at the start, the button hidden or not.
        Assert.True(Play.Find("AdsButton/Offline").activeSelf && !Play.Find("AdsButton/Online").activeSelf);
    }
}
