// The catalog's XML files (FileDownloader, LoadFromInternet, LoadLocaly):
//
// More-apps list (ParseLinks):
//   <moreapps button="URL of the more-apps button image" fun="N">
//     <app image="URL of the app's tile image" link="URL the tile opens"/>
//     ...
//   </moreapps>
//   fun is the number of fun things to do in all the apps. Without a button (or with an empty
//   one) the list's images are not downloaded.
//
// Grown-ups page (ParseForGrownUps):
//   <grownups>
//     <title>..</title> <content>..</content> <content2>..</content2> <footer>..</footer>
//     <ios>..</ios> <google>..</google> <amazon>..</amazon> <wp8>..</wp8>
//   </grownups>
//   ios, google, amazon and wp8 are the game's store links. A missing element reads as "".
using System.Collections.Generic;
using System.Xml;

public class XMLParser
{
    public string moreAppsLink = string.Empty;
    public List<string> images = new List<string>();
    public List<string> imageLinks = new List<string>();
    public int howManyFunForAllApps;

    public string grownUpsTitle;
    public string grownUpsContent;
    public string grownUpsContent2;
    public string grownUpsFooter;
    public string grownUpsIOS;
    public string grownUpsGoogle;
    public string grownUpsAmazon;
    public string grownUpsWP8;

    public void ParseLinks(string path)
    {
        XmlDocument doc = new XmlDocument();
        doc.Load(path);
        XmlElement root = doc.DocumentElement;

        moreAppsLink = root.GetAttribute("button");
        int.TryParse(root.GetAttribute("fun"), out howManyFunForAllApps);
        foreach (XmlElement app in root.GetElementsByTagName("app"))
        {
            images.Add(app.GetAttribute("image"));
            imageLinks.Add(app.GetAttribute("link"));
        }
    }

    public void ParseForGrownUps(string path)
    {
        XmlDocument doc = new XmlDocument();
        doc.Load(path);
        XmlElement root = doc.DocumentElement;

        grownUpsTitle = Read(root, "title");
        grownUpsContent = Read(root, "content");
        grownUpsContent2 = Read(root, "content2");
        grownUpsFooter = Read(root, "footer");
        grownUpsIOS = Read(root, "ios");
        grownUpsGoogle = Read(root, "google");
        grownUpsAmazon = Read(root, "amazon");
        grownUpsWP8 = Read(root, "wp8");
    }

    private string Read(XmlElement root, string name)
    {
        XmlElement element = root[name];
        return element != null ? element.InnerText : string.Empty;
    }
}
