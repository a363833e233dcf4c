/*
 * Checks the more-apps catalog against a fake web root served by the test. The XML list and its
 * images are fetched, kept in an "old" folder with "new" left empty, and drawn as tiles under
 * MoreAppsPlace with the intro button shown. Other cases run offline from a prepared "old" set,
 * fail one image, stall the button image past its timeout, fetch the grown-ups page, and refuse a
 * name that climbs out of the folder. Each case restarts the game with Play.Start, where keepData
 * reuses what the previous start saved and the before action prepares the server first.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityHost;
using Xunit;

public class CatalogTests
{
    /// <summary>
    /// Every list, button and image URL is built on this base, so the names Files returns are the
    /// last segments of these URLs.
    /// </summary>
    const string Apps = "http://www.apps-catalog.example/moreapps/";
    const string List = Apps + "house_google_update2016_11_22.xml";
    const string Page = "http://www.apps-catalog.example/grownups/house_android.xml";

    /// <summary>
    /// The button attribute is Apps + button, or empty when button is "", and there is one app
    /// element per image, linking to a store page named after it; Xml("b.png", "farm.png") gives
    /// one app whose image is Apps + "farm.png".
    /// </summary>
    static string Xml(string button, params string[] images) => "<moreapps button=\"" + (button == "" ? "" : Apps + button) + "\" fun=\"9\">" +
        string.Concat(images.Select(i => "<app image=\"" + Apps + i + "\" link=\"https://store.example/" + i + "\"/>")) + "</moreapps>";

    static void Images(params string[] names)
    {
        // Each name gets a 50 by 50 PNG served at Apps + name.
        foreach (string name in names) Play.Put(Apps + name, Play.Png(50, 50));
    }

    /// <summary>
    /// The list always names b.png as its button and b.png is served with the app images, so a case
    /// that needs a missing image builds its own server instead.
    /// </summary>
    static void Serve(string list, params string[] images)
    {
        Play.Serve();
        Play.Put(list, Xml("b.png", images));
        Images(images.Append("b.png").ToArray());
    }

    /// <summary>
    /// Sorted so that assertions can compare whole arrays in a fixed order.
    /// </summary>
    static string[] Files(string folder) => Directory.GetFiles(Path.Combine(Play.DataPath, folder)).Select(Path.GetFileName).OrderBy(f => f).ToArray();
    static Transform Place => Play.Find("MoreAppsPlace").transform;
    /// <summary>
    /// Joins the child names of MoreAppsPlace with commas in sibling order and waits up to 5
    /// seconds for them to equal the given tiles; with no tiles it waits for an empty place.
    /// </summary>
    static bool Drawn(params string[] tiles) => Host.RunUntil(() => string.Join(",", Enumerable.Range(0, Place.childCount).Select(i => Place.GetChild(i).name)) == string.Join(",", tiles), 5);
    static bool ButtonShown => Play.Find("Intro/MoreAppsButton").activeSelf;

    [Fact]
    public void OnlineTheStoresListAndImagesAreSavedMovedToOldAndDrawnAsTiles()
    {
        Play.Start(before: () => { Serve(List, "farm.png", "town.png"); ApplicationModel.floorX = 2.4f; });
        Assert.True(Drawn("farm.png", "town.png"));
        Assert.Equal(new[] { "b.png", "farm.png", "house_google_update2016_11_22.xml", "town.png" }, Files("old"));
        Assert.Empty(Files("new"));
        Assert.True(ButtonShown);
        Play.Tap("MoreAppsPlace/town.png");
        Assert.Contains("OpenURL: https://store.example/town.png", Play.Output);

        // Only the other list URL is served in the next start, so drawing shop.png shows that this
        // preference chose which list was asked for.
        PlayerPrefs.SetInt("amazon", 1);
        Play.Start(keepData: true, before: () => Serve(Apps + "house_amazon.xml", "shop.png"));
        Assert.True(Drawn("shop.png"));
    }

    [Fact]
    public void OfflineOrAfterAFailedDownloadTheLastCompleteSetIsDrawn()
    {
        // No server is set up in this start, so nothing downloads: the place stays empty and the
        // button stays hidden.
        Play.Start();
        Host.Run(1);
        Assert.Equal(0, Place.childCount);
        Assert.False(ButtonShown);

        // The last complete set, as a download leaves it in "old".
        string old = Path.Combine(Play.DataPath, "old");
        File.WriteAllText(Path.Combine(old, Path.GetFileName(List)), Xml("b.png", "farm.png", "town.png"));
        foreach (string name in new[] { "b.png", "farm.png", "town.png" }) File.WriteAllBytes(Path.Combine(old, name), Play.Png(50, 50));
        Play.Start(keepData: true);
        Assert.True(Drawn("farm.png", "town.png"));
        Assert.True(ButtonShown);

        // zoo.png is never served, so its download answers 404; the previous complete set (farm
        // and town) must stay drawn, and old must keep town.png.
        Play.Start(keepData: true, before: () => { Play.Serve(); Play.Put(List, Xml("b.png", "farm.png", "zoo.png")); Images("b.png", "farm.png"); });
        Assert.Contains("GET " + Apps + "zoo.png -> 404", Play.Output);
        Assert.True(Drawn("farm.png", "town.png"));
        Assert.Contains("town.png", Files("old"));
        Assert.Empty(Files("new"));

        // A named image ("?name=zoo") is found as the download saved it, "zoo.png".
        File.WriteAllText(Path.Combine(old, Path.GetFileName(List)), Xml("b.png", "farm.png", "img?name=zoo"));
        // Only zoo.png exists on disk for the named entry, so any drawn tile shows the lookup took
        // the name parameter and added .png.
        File.WriteAllBytes(Path.Combine(old, "zoo.png"), Play.Png(50, 50));
        Play.Start(keepData: true);
        Assert.True(Host.RunUntil(() => Place.childCount > 0, 5));
    }

    [Fact]
    public void AButtonImageOutlastingItsTimeoutIsNotShown()
    {
        // Set inside the before action and written after the checks, so it lives outside the
        // closure.
        string slow = null;
        Play.Start(before: () =>
        {
            Play.Serve();
            Play.Put(List, Xml("slow.png", "farm.png"));
            Images("farm.png");
            // The server's read of this file waits for a writer: its answer takes as long.
            slow = Path.Combine(Play.Content, "www.apps-catalog.example/moreapps/slow.png");
            Process.Start("mkfifo", slow).WaitForExit();
        });
        // Eleven seconds pass the button image's timeout while the pipe still blocks the answer,
        // so the button must stay hidden.
        Host.Run(11);
        Assert.False(ButtonShown);
        File.WriteAllBytes(slow, Play.Png(50, 50)); // the server's read ends
    }

    [Fact]
    public void TheGrownUpsPageIsDownloadedOrLoadedFromOldElseSaysNoInternet()
    {
        Play.Start(before: () => { Play.Serve(); Play.Put(Page, "<grownups><title>Hi</title><content>C1</content><content2>C2</content2><footer>F</footer></grownups>"); });
        Func<string, string> text = name => Play.Get<Text>("GrownUpsPage/" + name).text;
        Assert.True(Host.RunUntil(() => text("Title") == "Hi", 5));
        Assert.Equal(("C1", "C2", "F"), (text("Content"), text("Content2"), text("Footer")));
        // The page is kept as oldGrownUps/house_android.xml, which the next start with keepData
        // reads with no server.
        Assert.Equal(new[] { "house_android.xml" }, Files("oldGrownUps"));

        Play.Start(keepData: true);
        Assert.Equal("Hi", text("Title"));

        // Without keepData there is neither a server nor a saved page, so NoInternet shows.
        Play.Start();
        Assert.True(Play.Find("GrownUpsPage/NoInternet").activeSelf);
    }

    [Fact]
    public void AFileNameLeavingTheFolderIsRefusedAndAListWithoutButtonFetchesNoImages()
    {
        // A random name, so a file left by another run can't satisfy or spoil the check.
        string name = "escape-" + Guid.NewGuid().ToString("N");
        Play.Start(before: () => { Play.Serve(); Play.Put(List, Xml("b.png", "farm.png", "img?name=../../" + name)); Images("b.png", "farm.png", "img"); });
        Assert.True(Host.RunUntil(() => Play.Output.Contains("GET " + Apps + "img?name=../../" + name), 5));
        Host.Run(1);
        // Nothing named name + ".png" may appear one folder above the data path, and because one
        // image failed, the set is neither drawn nor moved to old.
        Assert.False(File.Exists(Path.Combine(Play.DataPath, "..", name + ".png")));
        Assert.Equal(0, Place.childCount);
        Assert.Empty(Files("old"));

        // With an empty button attribute, the catalog logs NO MOREAPPS LINK and requests none of
        // the listed images.
        Play.Start(before: () => { Play.Serve(); Play.Put(List, Xml("", "farm.png")); Images("farm.png"); });
        Host.Run(1);
        Assert.Contains("NO MOREAPPS LINK", Play.Output);
        Assert.DoesNotContain("farm.png", Play.Output);
        Assert.Equal(0, Place.childCount);
    }
}
