/*
 * Chooses the feed addresses for the platform, makes sure the cache folders exist, and for each of
 * two XML feeds sends a short blocking probe request. When the probe answers and the feed was not
 * yet fetched in this run, it starts LoadFromInternet; otherwise it starts LoadLocaly to show the
 * last saved copy. The NextLevelName flags are static and are set by LoadFromInternet after a full
 * success, so a later Start skips the network for that feed. imageList is filled by
 * LoadFromInternet, and AfterDownloadDelegate is the callback type its coroutines take.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.IO;
using System.Net;

public class FileDownloader : MonoBehaviour
{
	private string xmlURLMoreAppsIOS;
	private string xmlURLMoreAppsGoogle = "http://www.apps-catalog.example/moreapps/house_google_update2016_11_22.xml";
	private string xmlURLMoreAppsAmazon = "http://www.apps-catalog.example/moreapps/house_amazon.xml";
	private string xmlURLMoreAppsWP8 = "http://www.apps-catalog.example/moreapps/house_wp8.xml";
	private LoadFromInternet loadFromInternet;
	private LoadLocaly loadLocaly;

	private string xmlURLForGrownUps;

	/// <summary>
	/// Keyed by file name, for images whose URL carries "?name="; Dictionary.Add throws if the same
	/// name arrives twice.
	/// </summary>
	public Dictionary<string, Texture2D> imageList = new Dictionary<string, Texture2D>();
	// Use this for initialization
	void Start ()
	{
		xmlURLMoreAppsIOS = GameData.instance.xmlURLMoreAppsIOS;
		if (GameData.instance.isIosLite)
		{
			xmlURLMoreAppsIOS = GameData.instance.xmlURLMoreAppsIOS_lite;
		}

		xmlURLForGrownUps = GameData.instance.xmlURLForGrownUps;
		// Assignments run in order, so a later match wins: with isIosLite and an Android flag both
		// set, xmlURLForGrownUpsAndroid is used.
		if (GameData.instance.isIosLite)
		{
			xmlURLForGrownUps = GameData.instance.xmlURLForGrownUpsIosLite;
		}
		if (GameData.instance.isAndroidFull || GameData.instance.isAndroidLite) {
			xmlURLForGrownUps = GameData.instance.xmlURLForGrownUpsAndroid;
		}

		loadLocaly = GetComponent<LoadLocaly> ();
		loadFromInternet = GetComponent<LoadFromInternet> ();

		// The "new" folder stages the current download and "old" keeps the last complete one. The
		// delete and move helpers of LoadFromInternet call GetFiles on these folders and need them
		// to exist.
		if (!Directory.Exists (Application.persistentDataPath + "/old/"))
		{
			Directory.CreateDirectory (Application.persistentDataPath + "/old/");
		}
		if (!Directory.Exists (Application.persistentDataPath + "/new/"))
		{
			Directory.CreateDirectory (Application.persistentDataPath + "/new/");
		}

		string stringOfHtml;
		if (PlayerPrefs.GetInt ("amazon", 0) == 1) 
		{
			stringOfHtml = GetHtmlFromUri(xmlURLMoreAppsAmazon);
		}
		else
		{
			stringOfHtml = GetHtmlFromUri(xmlURLMoreAppsGoogle);
		}
		if (!stringOfHtml.Equals (string.Empty) && !NextLevelName.isDownloadedMoreApps)
		{
			if (PlayerPrefs.GetInt ("amazon", 0) == 1) 
			{
				loadFromInternet.Begin (xmlURLMoreAppsAmazon);
			}
			else
			{
				loadFromInternet.Begin (xmlURLMoreAppsGoogle);
			}
		}
		else
		{
			if (PlayerPrefs.GetInt ("amazon", 0) == 1) 
			{
				loadLocaly.Begin (xmlURLMoreAppsAmazon);
			}
			else
			{
				loadLocaly.Begin (xmlURLMoreAppsGoogle);
			}
		}

		//for grown ups

		if (!Directory.Exists (Application.persistentDataPath + "/oldGrownUps/"))
		{
			Directory.CreateDirectory (Application.persistentDataPath + "/oldGrownUps/");
		}
		if (!Directory.Exists (Application.persistentDataPath + "/newGrownUps/"))
		{
			Directory.CreateDirectory (Application.persistentDataPath + "/newGrownUps/");
		}
		stringOfHtml = GetHtmlFromUri(xmlURLForGrownUps);
		if (!stringOfHtml.Equals (string.Empty) && !NextLevelName.isDownloadedGrownUps)
		{
			loadFromInternet.BeginForGronwUps (xmlURLForGrownUps);
		}
		else
		{
			loadLocaly.BeginForGronwUps (xmlURLForGrownUps);
		}
	}
	/// <summary>
	/// Returns at most the first 80 characters of a 200–298 response, or empty on any exception,
	/// which HttpWebRequest raises for error statuses and network failures; the call blocks until
	/// the response arrives.
	/// </summary>
	public string GetHtmlFromUri(string resource) {
		string html = string.Empty;
		HttpWebRequest req = (HttpWebRequest)WebRequest.Create(resource);
		try
		{
			using (HttpWebResponse resp = (HttpWebResponse)req.GetResponse())
			{
				bool isSuccess = (int)resp.StatusCode < 299 && (int)resp.StatusCode >= 200;
				if (isSuccess) {
					using (StreamReader sr = new StreamReader(resp.GetResponseStream()))
					{
						//We are limiting the array to 80 so we don't have
						//to parse the entire html document
						char[] cs = new char[80];
						// Unfilled slots stay '\0' and are still appended, so any success yields
						// an 80-character string and callers only tell success from failure.
						sr.Read(cs, 0, cs.Length);
						foreach(char ch in cs) {
							html +=ch;
						}
					}
				}
			}
		}
		catch {
			return string.Empty;
		}
		return html;
	}

	public delegate void AfterDownloadDelegate();
}
