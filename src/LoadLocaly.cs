using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System.IO;

public class LoadLocaly : MonoBehaviour 
{
	public ImagePlacer imagePlacer;
	int howManyFunForAllApps = 0;

	public GrownUpsManager grownUpsStuffManager;
	public Button2 buttonForReturningForGrownUps;
	public Button2 buttonForReturning;
	public SpriteRenderer moreAppsImage;

	private bool isShowingMessageNow = false;

    public void Begin(string xmlURL)
	{
		int k = xmlURL.LastIndexOf ('/');
		string xmlLokal = xmlURL.Substring (k + 1);
		if (File.Exists (Application.persistentDataPath + "/old/" + xmlLokal)) 
		{
			XMLParser xmlParser = new XMLParser ();
			xmlParser.ParseLinks (Application.persistentDataPath + "/old/" + xmlLokal);
			List<string> images = xmlParser.images;
			List<string> imageLinks = xmlParser.imageLinks;
			howManyFunForAllApps = xmlParser.howManyFunForAllApps;
			string moreAppsLink = xmlParser.moreAppsLink;
			// Stored files are named after the last URL segment, and "?name=" URLs after the
			// name with ".png", as the download path saves them.
			k = moreAppsLink.LastIndexOf ('/');
			// An empty link gives k = -1 and stays empty, which DownloadItems takes as no button.
			moreAppsLink = moreAppsLink.Substring (k + 1);
			for (int i = 0; i < images.Count; i++) 
			{
				k = images [i].LastIndexOf ('/');
				int k2 = images [i].LastIndexOf ("?name=");
				images [i] = k2 > -1 ? images [i].Substring (k2 + 6) + ".png" : images [i].Substring (k + 1);
			}

			// images now holds bare file names while imageLinks keeps the full links, matched by
			// index.
			StartCoroutine (DownloadItems (moreAppsLink, images, imageLinks));
		}
	}
	public void BeginForGronwUps(string xmlURLForGrownUps)
	{
		int k = xmlURLForGrownUps.LastIndexOf ('/');
		string fileName = xmlURLForGrownUps.Substring (k + 1);
		print ("fileName  " + fileName);
        if (File.Exists(Application.persistentDataPath + "/oldGrownUps/" + fileName))
        {
            print ("fileNameExists  " + fileName);
            XMLParser xmlParser = new XMLParser();
            xmlParser.ParseForGrownUps(Application.persistentDataPath + "/oldGrownUps/" + fileName);
            grownUpsStuffManager.grownUpsTitle = xmlParser.grownUpsTitle;
            grownUpsStuffManager.grownUpsContent = xmlParser.grownUpsContent;
            grownUpsStuffManager.grownUpsContent2 = xmlParser.grownUpsContent2;
            grownUpsStuffManager.grownUpsFooter = xmlParser.grownUpsFooter;
            grownUpsStuffManager.grownUpsIOS = xmlParser.grownUpsIOS;
            grownUpsStuffManager.grownUpsGoogle = xmlParser.grownUpsGoogle;
            grownUpsStuffManager.grownUpsAmazon = xmlParser.grownUpsAmazon;
            grownUpsStuffManager.grownUpsWP8 = xmlParser.grownUpsWP8;
            grownUpsStuffManager.LoadGrownUps();
        }
        else
        {
            grownUpsStuffManager.NoInternetAndBackup();
		}
	}
	void OnMessageCloseForGrownUps()
	{
		buttonForReturningForGrownUps.OnPressAction ();
	}
	void OnMessageClose()
	{
		buttonForReturning.OnPressAction ();
	}
	IEnumerator DownloadItems(string MoreAppsLink, List<string> urls, List<string> links)
	{
		bool error = false;
		if (!MoreAppsLink.Equals (string.Empty)) 
		{
			// yield return on the WWW waits until the local read finishes, with no timer.
			WWW tmpWWW0 = new WWW("file:///" + Application.persistentDataPath + "/old/" + MoreAppsLink);
			yield return tmpWWW0;
			if(!string.IsNullOrEmpty(tmpWWW0.error))
			{
				error = true;
				print ("error loading");
			}
			else
			{
				if (moreAppsImage) {
					Texture2D buttonTexture = tmpWWW0.texture;
					moreAppsImage.sprite = Sprite.Create (buttonTexture, new Rect (0, 0, buttonTexture.width, buttonTexture.height), new Vector2 (0.5f, 0.5f));
				}
				MoreAppsButtonIntro.needMoreAppsButton = true;
			}
		}
		// Runs whether or not the button loaded, before any image is added.
		imagePlacer.CleanDrawPlace ();
		for (int i = 0; i < urls.Count; i++) 
		{
			WWW tmpWWW = new WWW("file:///" + Application.persistentDataPath + "/old/" + urls[i]);
			yield return tmpWWW;
			// A missing file sets error but the loop goes on, so other images are still added;
			// only the Redraw at the end is skipped.
			if(!string.IsNullOrEmpty(tmpWWW.error))
			{
				error = true;
				print ("error loading" + tmpWWW.url);
			}
			else
			{
				// urls[i] is already a bare name, so k is -1 and fileName equals it.
				int k = urls [i].LastIndexOf ('/');
				string fileName = urls [i].Substring (k + 1);
				Texture2D tmpTexture = tmpWWW.texture;
				imagePlacer.imageList.Add (tmpTexture);
				imagePlacer.imageNames.Add (fileName);
				imagePlacer.imageUrls.Add (links [i]);
			}
		}
		// The count is passed and Redraw called only when the button and every image loaded.
		if (!error) 
		{
			imagePlacer.howManyFunForAllApps = this.howManyFunForAllApps;
			imagePlacer.Redraw ();
		}
	}

	// Update is called once per frame
	void Update ()
	{
	}

	private void ShowMessage()
	{
		if (!isShowingMessageNow) 
		{
		}
	}
}
