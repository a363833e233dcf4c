/*
 * Downloads the two feeds into the staging folders "new" and "newGrownUps". Only after every file
 * of a pass arrives does it move them into "old" and "oldGrownUps", set the static NextLevelName
 * flag and pass the data on. The more-apps feed takes two passes of DownloadItems: the first
 * fetches the XML alone, and its callback parses it and starts a second pass for the button image
 * and app images. Any error, or a wait over 10 seconds, empties the staging folder and hands the
 * same feed to LoadLocaly on this GameObject, which reads the previous copy. Begin and
 * BeginForGronwUps store the URL and file name that the later callbacks and the fallback use.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System.IO;

public class LoadFromInternet : MonoBehaviour
{
	public ImagePlacer imagePlacer;
	public SpriteRenderer moreAppsImage;
	public GrownUpsManager grownUpsStuffManager;
	public FileDownloader fileDownloader;
	/// <summary>
	/// Taken from the parsed XML and handed to imagePlacer only when every image of the second pass
	/// has arrived.
	/// </summary>
	int howManyFunForAllApps = 0;
	private string xmlURL;
	private string XMLfileName;

	private string xmlURLForGrownUps;
	private string XMLfileNameForGrownUps;
	private bool isShowingLoaderNow = false;

	public void Begin(string xmlURL)
	{
		this.xmlURL = xmlURL;
		int k = xmlURL.LastIndexOf ('/');
		// The local name is the text after the last '/', so "a/b/feed.xml" becomes "feed.xml";
		// with no '/' the whole URL is used.
		XMLfileName = xmlURL.Substring (k + 1);

		StartLoadingMoreApps ();

		DeleteDownloadedFiles ("new");
		List<string> urls = new List<string>();
		urls.Add (xmlURL);
		// An empty button link skips the button step, and the null links list is never read
		// because needToSaveToFile is false.
		StartCoroutine (DownloadItems (string.Empty, urls, null, AfterXMLDownload, false));

	}
	public void BeginForGronwUps(string xmlURLForGrownUps)
	{
		this.xmlURLForGrownUps = xmlURLForGrownUps;
		int k = xmlURLForGrownUps.LastIndexOf ('/');
		XMLfileNameForGrownUps = xmlURLForGrownUps.Substring (k + 1);

		StartLoadingGrownUps ();

		DeleteDownloadedFiles ("newGrownUps");
		List<string> urls = new List<string>();
		urls.Add (xmlURLForGrownUps);
		StartCoroutine (DownloadItemsForGrownUps (urls, AfterXMLDownloadForGrownUps));
	}
	IEnumerator DownloadItemsForGrownUps(List<string> urls, FileDownloader.AfterDownloadDelegate theDelegate)
	{
		bool error = false;
		for (int i = 0; i < urls.Count; i++)
		{
			WWW tmpWWW = new WWW(urls[i]);
			float timer = 0;
			float timeOut = 10;
			// Time.deltaTime adds up scaled frame time across frames toward the 10-second limit; a
			// timeout breaks this wait and then the loop.
			while (!tmpWWW.isDone)
			{
				if (timer > timeOut)
				{
					error = true;
					break;
				}
				timer += Time.deltaTime;
				yield return null;
			}
			if (error)
			{
				break;
			}
			int k = urls[i].LastIndexOf ('/');
			string fileName = urls[i].Substring (k + 1);
			if (!string.IsNullOrEmpty(tmpWWW.error))
			{
				error = true;
				print ("error downloading DownloadItemsForGrownUps  " + urls[i] + "<<");
				print (">>" + tmpWWW.error);
			}
			else
			{
				SaveFile (Application.persistentDataPath + "/newGrownUps/" + fileName, tmpWWW.bytes);
			}
		}
		if (!error)
		{
			theDelegate ();
		}
		else
		{
			DeleteDownloadedFiles ("newGrownUps");
			EndLoadingGwownUps ();
			// GetComponent<FileDownloader>() finds the component on this GameObject, so the
			// LoadLocaly fetched is the one beside it.
			GetComponent<FileDownloader> ().GetComponent<LoadLocaly> ().BeginForGronwUps (xmlURLForGrownUps);
		}
	}

	private void SaveFile(string path, byte[] bytes)
	{
		File.WriteAllBytes (path, bytes);
	}

	/// <summary>
	/// GetFullPath resolves "." and ".." in both paths, and the root gets a trailing separator so a
	/// sibling such as "new2" does not pass as inside "new". Example: a name "../old/x.png"
	/// resolves into "old" and returns false.
	/// </summary>
	private bool IsInsideFolder(string folder, string path)
	{
		string root = Path.GetFullPath (folder);
		if (!root.EndsWith (Path.DirectorySeparatorChar.ToString ()))
		{
			root += Path.DirectorySeparatorChar;
		}
		return Path.GetFullPath (path).StartsWith (root, System.StringComparison.Ordinal);
	}

	/// <summary>
	/// When needToSaveToFile is true, links must hold an entry for each URL without "?name=", read
	/// at the same index i.
	/// </summary>
	IEnumerator DownloadItems(string moreAppsButtonLink, List<string> urls, List<string> links, FileDownloader.AfterDownloadDelegate theDelegate, bool needToSaveToFile)
	{
		bool error = false;
		if (!moreAppsButtonLink.Equals (string.Empty)) 
		{
			WWW tmpWWW1 = new WWW (moreAppsButtonLink);
			float timer1 = 0;
			float timeOut1 = 10;
			while (!tmpWWW1.isDone) {
				if (timer1 > timeOut1) {
					print ("time out error 1");
					error = true;
					break;
				}
				timer1 += Time.deltaTime;
				yield return null;
			}
			int k = moreAppsButtonLink.LastIndexOf ('/');
			string fileName = moreAppsButtonLink.Substring (k + 1);
			// A timed-out download is unfinished: nothing of it is saved or shown.
			if (error || !string.IsNullOrEmpty (tmpWWW1.error)) {
				error = true;
				print ("ERROR DOWNLOADING MORE APPS LINK");
				print (">>>" + tmpWWW1.error);
			} else if (!IsInsideFolder (Application.persistentDataPath + "/new/", Application.persistentDataPath + "/new/" + fileName)) {
				error = true;
			} else {
				SaveFile (Application.persistentDataPath + "/new/" + fileName, tmpWWW1.bytes);
				if (moreAppsImage) {
					Texture2D buttonTexture = tmpWWW1.texture;
					moreAppsImage.sprite = Sprite.Create (buttonTexture, new Rect (0, 0, buttonTexture.width, buttonTexture.height), new Vector2 (0.5f, 0.5f));
				}
				MoreAppsButtonIntro.needMoreAppsButton = true;
			}
		}

		// If the button step failed, the first item is still requested and waited on, then the
		// loop breaks, so nothing from the list is saved.
		for (int i = 0; i < urls.Count; i++)
		{
			WWW tmpWWW = new WWW(urls[i]);
			float timer = 0;
			float timeOut = 10;
			while (!tmpWWW.isDone)
			{
				if (timer > timeOut)
				{
					print ("timeout error");
					error = true;
					break;
				}
				timer += Time.deltaTime;
				yield return null;
			}
			if (error)
			{
				break;
			}
			int k = urls[i].LastIndexOf ('/');
			string fileName = urls[i].Substring (k + 1);
			int k2 = urls [i].LastIndexOf ("?name=");
			if (k2 > -1) 
			{
				// Example: "x/img?name=abc" becomes "abc.png"; 6 is the length of "?name=".
				fileName = urls [i].Substring (k2 + 6) + ".png";
			}

			if (!string.IsNullOrEmpty(tmpWWW.error))
			{
				error = true;
			}
			else if (!IsInsideFolder (Application.persistentDataPath + "/new/", Application.persistentDataPath + "/new/" + fileName))
			{
				error = true;
			}
			else
			{
				SaveFile (Application.persistentDataPath + "/new/" + fileName, tmpWWW.bytes);
				// Files are written whichever way this flag is set; it only decides whether the
				// texture is also handed on.
				if (needToSaveToFile)
				{
					Texture2D tmpTexture = tmpWWW.texture;
					if (k2 == -1) 
					{
						// The three imagePlacer lists grow together, keeping name and link at the
						// texture's index.
						imagePlacer.imageList.Add (tmpTexture);
						imagePlacer.imageNames.Add (fileName);
						imagePlacer.imageUrls.Add (links [i]);
					}
					else
					{
						fileDownloader.imageList.Add (fileName, tmpTexture);
					}
				}
			}
		}
		if (!error)
		{
			theDelegate ();
		}
		else
		{
			// Files saved before the failure are deleted, the XML included, and LoadLocaly.Begin
			// falls back to the copy in "old" using xmlURL from Begin.
			DeleteDownloadedFiles ("new");
			EndLoadingMoreApps ();
			GetComponent<FileDownloader> ().GetComponent<LoadLocaly> ().Begin (xmlURL);
		}

	}

	private void AfterXMLDownloadForGrownUps()
	{
		ParseXMLForGrownUps ();
	}
	private void AfterXMLDownload()
	{
		ParseXML ();
	}

    /// <summary>
    /// Copies the parsed grown-ups fields to grownUpsStuffManager and shows them. It then replaces
    /// the saved copy with this download and sets the flag so a later FileDownloader.Start loads
    /// locally.
    /// </summary>
    private void ParseXMLForGrownUps()
    {
		XMLParser xmlParser = new XMLParser ();
		xmlParser.ParseForGrownUps (Application.persistentDataPath + "/newGrownUps/" + XMLfileNameForGrownUps);
		grownUpsStuffManager.grownUpsTitle = xmlParser.grownUpsTitle;
		grownUpsStuffManager.grownUpsContent = xmlParser.grownUpsContent;
		grownUpsStuffManager.grownUpsContent2 = xmlParser.grownUpsContent2;
		grownUpsStuffManager.grownUpsFooter = xmlParser.grownUpsFooter;
		grownUpsStuffManager.grownUpsIOS = xmlParser.grownUpsIOS;
		grownUpsStuffManager.grownUpsGoogle = xmlParser.grownUpsGoogle;
		grownUpsStuffManager.grownUpsAmazon = xmlParser.grownUpsAmazon;
		grownUpsStuffManager.grownUpsWP8 = xmlParser.grownUpsWP8;
		grownUpsStuffManager.LoadGrownUps ();
		// Old files go first because FileInfo.MoveTo throws when the destination already exists.
		DeleteOldFiles ("oldGrownUps");
		CopyFiles ("newGrownUps", "oldGrownUps");
		NextLevelName.isDownloadedGrownUps = true;
		EndLoadingGwownUps ();
    }
    private void ParseXML()
	{
		XMLParser xmlParser = new XMLParser ();
		xmlParser.ParseLinks (Application.persistentDataPath + "/new/" + XMLfileName);
		// Without a button link the pass stops here: staging is not promoted, the flag stays unset
		// and no fallback runs.
		if (!xmlParser.moreAppsLink.Equals (string.Empty)) 
		{
			List<string> images = xmlParser.images;
			List<string> imageLinks = xmlParser.imageLinks;
			howManyFunForAllApps = xmlParser.howManyFunForAllApps;
			string moreAppsLink = xmlParser.moreAppsLink;
			imagePlacer.CleanDrawPlace ();
			StartCoroutine (DownloadItems (moreAppsLink, images, imageLinks, AfterImageDownload, true));
		} 
		else 
		{
			print ("NO MOREAPPS LINK");
		}
	}
	/// <summary>
	/// Runs only after the button and every image arrived; promotes the staged set to "old", then
	/// gives imagePlacer the count and redraws.
	/// </summary>
	private void AfterImageDownload()
	{
		DeleteOldFiles ("old");
		CopyFiles ("new", "old");
		NextLevelName.isDownloadedMoreApps = true;
		EndLoadingMoreApps ();
		imagePlacer.howManyFunForAllApps = this.howManyFunForAllApps;
		imagePlacer.Redraw ();
	}

	/// <summary>
	/// Deletes only top-level files; GetFiles throws if the folder is missing, which the folders
	/// created in FileDownloader.Start prevent.
	/// </summary>
	private void DeleteOldFiles(string folderName)
	{
		DirectoryInfo di = new DirectoryInfo(Application.persistentDataPath + "/" + folderName + "/");
	
        FileInfo[] files = di.GetFiles();

        foreach (FileInfo file in files)
		{
			file.Delete();
		}
	}
	/// <summary>
	/// Moves rather than copies, so the staging folder ends empty and "old" holds just this run's
	/// files after DeleteOldFiles.
	/// </summary>
	private void CopyFiles(string newFolderName, string oldFolderName)
	{
		DirectoryInfo di = new DirectoryInfo(Application.persistentDataPath + "/" + newFolderName + "/");

		FileInfo[] files = di.GetFiles();

		foreach (FileInfo file in files)
		{
			file.MoveTo (Application.persistentDataPath + "/" + oldFolderName + "/" + file.Name);
		}
	}
	/// <summary>
	/// Same steps as DeleteOldFiles, used to clear a staging folder before a download and after a
	/// failure.
	/// </summary>
	private void DeleteDownloadedFiles(string folderName)
	{
		DirectoryInfo di = new DirectoryInfo(Application.persistentDataPath + "/" + folderName + "/");

		FileInfo[] files = di.GetFiles();

		foreach (FileInfo file in files)
		{
			file.Delete();
		}
	}

	private void StartLoadingMoreApps()
	{
	}
	private void StartLoadingGrownUps()
	{
	}
	private void EndLoadingGwownUps()
	{
	}
	private void EndLoadingMoreApps()
	{
	}
	private void ShowLoading()
	{
		if (!isShowingLoaderNow) 
		{
			isShowingLoaderNow = true;
		}
	}
	private void HideLoading()
	{
		if (isShowingLoaderNow) 
		{
			isShowingLoaderNow = false;
		}
	}
	void Update ()
	{
	}
}
