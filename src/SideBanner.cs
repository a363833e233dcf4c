/*
 * Builds a panel of app banners, each with an icon, a name, a store button and screenshots that
 * slide one after another. Once remote config has been fetched, it compares the remote banner
 * version with the one stored in PlayerPrefs. If they match, or the remote version is "0", it
 * rebuilds from the cached JSON and the image files. Otherwise it posts m_Info to the server,
 * downloads every icon and screenshot in turn, saves them in a folder named by the version, and
 * stores the JSON and the version. m_IsCreated tells the sign button that loading has ended, and
 * ShowBanners and HideBanners then open and close the panel.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Sent as JSON in the form field of the banner request (see DownloadJSON).
/// </summary>
[Serializable]
public class AppInfo
{
    public string AppName;
    public string OS;
}

/// <summary>
/// One app entry of the server JSON; JsonUtility fills these fields by matching their names to the
/// JSON keys, so a renamed field is no longer read.
/// </summary>
[Serializable]
public class BannerInfo
{
    public string AppName;
    public string IconURL;
    public string[] ImageURL;
    public string Link;
}

/// <summary>
/// Runtime state of one banner, built from a BannerInfo; CreateBanner drops it again when it ends
/// up without an icon or screenshots.
/// </summary>
[Serializable]
public class BannerComponents
{
    public string m_AppName;
    public string m_Applink;

    public GameObject m_Object;
    public Texture2D m_Icon;
    /// <summary>
    /// Filled in the order the images arrive; m_Tweens gets one tween per screenshot in the same
    /// order, so an index names the same picture in both lists.
    /// </summary>
    public List<Texture2D> m_ScreenShots = new List<Texture2D>();
    public List<TweenAnchorPosition> m_Tweens = new List<TweenAnchorPosition>();
    /// <summary>
    /// Index of the screenshot now on show; TweenImages moves it on and wraps it back to zero.
    /// </summary>
    public int m_TweenIndex;

    public BannerComponents(string name, string link)
    {
        m_AppName = name;
        m_Applink = link;
    }
}

/// <summary>
/// JsonUtility cannot read a JSON array at top level, so getJsonArray wraps it in an object with
/// one field named array, e.g. [{"AppName":"A"}] becomes { "array": [{"AppName":"A"}]}, and returns
/// that field.
/// </summary>
public class JsonHelper
{
    public static T[] getJsonArray<T>(string json)
    {
        string wrappedJson = "{ \"array\": " + json + "}";
        Wrapper<T> wrapper = JsonUtility.FromJson<Wrapper<T>>(wrappedJson);
        return wrapper.array;
    }

    [Serializable]
    private class Wrapper<T>
    {
        public T[] array;
    }
}

public class SideBanner : MonoBehaviour
{
    /// <summary>
    /// Set once loading has ended, whether or not any banner was built; SideBannerButton polls it
    /// to create its signs.
    /// </summary>
    public bool m_IsCreated;
    public AppInfo m_Info;
    /// <summary>
    /// Banners in creation order; CreateBanner removes the ones that failed, so each entry it keeps
    /// has an icon, at least one screenshot and a built object.
    /// </summary>
    public List<BannerComponents> m_Components = new List<BannerComponents>();
    public GameObject m_BannerReference;
    private string m_SideBannerInfoURL = "https://cloud-functions.example/SideAdds";
    private BannerInfo[] m_BannerInfo;
    private Coroutine m_TweenCoroutine;
    /// <summary>
    /// Raw JSON text of the last successful download, written to PlayerPrefs after its images have
    /// been fetched.
    /// </summary>
    public string m_JSONData;

    /// <summary>
    /// Looks the child up on every access, so a renamed or missing Layout child gives null.
    /// </summary>
    private Transform m_Layout => transform.Find("Layout");

    /// <summary>
    /// Needs at least one banner, because SetupGrid sizes its cells from the first banner's first
    /// screenshot.
    /// </summary>
    public virtual void ShowBanners()
    {
        SetupGrid();
        m_TweenCoroutine = StartCoroutine(TweenImages());
        GetComponent<SlideUIElements>().ShowElements(false);
    }

    /// <summary>
    /// Restores the slid UI and moves the main camera back along x over 0.6 seconds; only when that
    /// tween ends does Moving get camera control back, while the screenshot cycling stops at once.
    /// </summary>
    public virtual void HideBanners()
    {
        GetComponent<SlideUIElements>().ShowElements(true);
        GameObject camera = Camera.main.gameObject;
        Vector3 newPos = new Vector3(-0.6300001f, camera.transform.position.y, camera.transform.position.z);
        TweenPosition.Begin(camera, 0.6f, newPos, camera.transform.position, () =>
        {
            Moving.instance.m_CameraEnable = true;
        }, UITweener.Method.EaseInOut);

        StopCoroutine(m_TweenCoroutine);
    }

    /// <summary>
    /// If remote config is already fetched, Init runs now; otherwise it waits for the static fetch
    /// event.
    /// </summary>
    void Awake()
    {
        if (InitRemoteConfig.m_DataFetched)
            Init(false);
        else
            InitRemoteConfig.m_OnDataFetched += Init;

    }

    void OnDestroy()
    {
        // The fetch callback is static, so a destroyed banner leaves it.
        InitRemoteConfig.m_OnDataFetched -= Init;
    }

    /// <summary>
    /// Example: with no cached version GetCachedVersion gives "0", so a remote "3" differs and
    /// everything is downloaded; with a cached "3" and a remote "3", the local copy is used.
    /// </summary>
    private void Init(bool newRemoteConfigValues)
    {
        string bannerVersion = Firebase.RemoteConfig.FirebaseRemoteConfig.GetValue("SideBanerVersion").StringValue;
        bool shouldLoadFromLocal = GetCachedVersion() == bannerVersion || bannerVersion == "0";

        StartCoroutine(StartLoadingBanners(shouldLoadFromLocal));
    }


    /// <summary>
    /// Local loading falls back to a download when PlayerPrefs hold no JSON; m_IsCreated is set one
    /// frame after either path ends.
    /// </summary>
    IEnumerator StartLoadingBanners(bool useLocal)
    {
        if (useLocal)
        {
            if (GetJSON() != string.Empty)
                LoadLocalBanner();
            else
                yield return StartCoroutine(DownloadBanner());
        }
        else
        {
            yield return StartCoroutine(DownloadBanner());
        }

        yield return null;
        m_IsCreated = true;
    }

    /// <summary>
    /// The requests run one after another: first the JSON, then for each app its icon and its
    /// screenshots, each awaited before the next starts. If the JSON request fails, m_BannerInfo
    /// stays null, nothing is built and the cached JSON and version stay as they were.
    /// </summary>
    IEnumerator DownloadBanner()
    {
        Debug.Log("DOWNLOADING SIDE BANNERS");
        yield return StartCoroutine(DownloadJSON(m_SideBannerInfoURL));

        if (m_BannerInfo != null)
        {
            for (int i = 0; i < m_BannerInfo.Length; i++)
            {
                BannerComponents bc = new BannerComponents(m_BannerInfo[i].AppName, m_BannerInfo[i].Link);
                m_Components.Add(bc);

                yield return StartCoroutine(DownloadAndSaveImage(m_BannerInfo[i].IconURL, bc, true));

                for (int appImage = 0; appImage < m_BannerInfo[i].ImageURL.Length; appImage++)
                {
                    yield return StartCoroutine(DownloadAndSaveImage(m_BannerInfo[i].ImageURL[appImage], bc, false));
                }

                CreateBanner(bc);
            }
            // The JSON and the version are stored only after every image has been tried, so the
            // cached version names a folder whose files were written; images that failed are
            // missing from it.
            SaveJSON(m_JSONData);
            SetCachedVersion(Firebase.RemoteConfig.FirebaseRemoteConfig.GetValue("SideBanerVersion").StringValue);
        }
    }

    /// <summary>
    /// Rebuilds the banners from the stored JSON and the image files of the cached version, with no
    /// network use; a file that is not found leaves its image out.
    /// </summary>
    private void LoadLocalBanner()
    {
        Debug.Log("LOADING LOCAL SIDE BANNERS");
        string json = GetJSON();
        m_BannerInfo = JsonHelper.getJsonArray<BannerInfo>(json);

        for (int i = 0; i < m_BannerInfo.Length; i++)
        {
            BannerComponents bc = new BannerComponents(m_BannerInfo[i].AppName, m_BannerInfo[i].Link);
            m_Components.Add(bc);

            LoadLocalImage(bc, true);

            for (int appImage = 0; appImage < m_BannerInfo[i].ImageURL.Length; appImage++)
            {
                LoadLocalImage(bc, false);
            }

            CreateBanner(bc);
        }
    }

    private void CreateBanner(BannerComponents bc)
    {
        // An app without its icon or without any screenshot (a request failed or a file is gone)
        // gets no banner and leaves the list.
        if (bc.m_Icon == null || bc.m_ScreenShots.Count == 0)
        {
            m_Components.Remove(bc);
            return;
        }

        // Every screenshot is cut to the size of the first.
        Vector2 screenShotSize = new Vector2(bc.m_ScreenShots[0].width, bc.m_ScreenShots[0].height);

        // The clone goes under Layout, whose GridLayoutGroup places it; the outline is the
        // screenshot size plus 34 by 182, e.g. a 540x960 screenshot gives 574x1142, which matches
        // the grid cell that SetupGrid computes from the same size.
        bc.m_Object = Instantiate(m_BannerReference, m_Layout);
        bc.m_Object.transform.Find("Outline").GetComponent<RectTransform>().sizeDelta = screenShotSize + new Vector2(34, 182);

        for (int i = 0; i < bc.m_ScreenShots.Count; i++)
        {
            // Every screenshot starts at the centre of Mask, stacked on the others; only the
            // tweens in TweenImages move them apart.
            GameObject tmpImage = new GameObject();
            tmpImage.transform.SetParent(bc.m_Object.transform.Find("Mask"));
            tmpImage.transform.localPosition = Vector3.zero;
            tmpImage.transform.localScale = Vector3.one;

            tmpImage.AddComponent<RectTransform>().sizeDelta = screenShotSize;

            Image imageUI = tmpImage.AddComponent<Image>();
            imageUI.sprite = Sprite.Create(bc.m_ScreenShots[i], new Rect(0, 0, screenShotSize.x, screenShotSize.y), new Vector2(0.5f, 0.5f));
            imageUI.SetNativeSize();

            TweenAnchorPosition tweenScript = tmpImage.AddComponent<TweenAnchorPosition>();
            tweenScript.duration = 0.7f;
            tweenScript.method = UITweener.Method.EaseOut;
            bc.m_Tweens.Add(tweenScript);
        }

        bc.m_Object.transform.Find("Outline/AppName").GetComponent<Text>().text = bc.m_AppName;


        Image icon = bc.m_Object.transform.Find("Outline/Icon").GetComponent<Image>();
        icon.sprite = Sprite.Create(bc.m_Icon, new Rect(0, 0, bc.m_Icon.width, bc.m_Icon.height), new Vector2(0.5f, 0.5f));
        icon.SetNativeSize();

        Debug.Log("create banner");
        // The listener captures bc, so each button opens the link of its own app.
        bc.m_Object.transform.Find("Outline/Button").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() =>
        {
            OpenStore(bc.m_AppName, bc.m_Applink);
        });
    }

    /// <summary>
    /// The analytics event and the opening of the link are handed to KidLock2 as a delegate and run
    /// only if it calls that delegate; InitLock comes second so the delegate is already in place.
    /// </summary>
    private void OpenStore(string appName, string url)
    {
        Debug.Log("click url " + appName + " " + url);
        KidLock2._Instance.SetAccessGrantedDelegate(() =>
        {
            Firebase.Analytics.FirebaseAnalytics.LogEvent("OpenSideBanner", new Firebase.Analytics.Parameter("AppName", appName));
            Application.OpenURL(url);
        });

        KidLock2._Instance.InitLock();
    }

    /// <summary>
    /// The panel keeps its height and takes a width of height times screen aspect, capped at 1920;
    /// e.g. a height of 1080 on a 2340x1080 screen gives 2340, which is clamped to 1920.
    /// </summary>
    private void SetupGrid()
    {
        float sizeY = GetComponent<RectTransform>().sizeDelta.y;
        GetComponent<RectTransform>().sizeDelta = new Vector2(Mathf.Clamp(sizeY * Screen.width / Screen.height, 0f, 1920f), sizeY);

        for (int i = 0; i < m_Components.Count; i++)
        {
            m_Components[i].m_Object.SetActive(true);
        }

        Vector2 screenShotSize = new Vector2(m_Components[0].m_ScreenShots[0].width, m_Components[0].m_ScreenShots[0].height);
        m_Layout.GetComponent<GridLayoutGroup>().cellSize = screenShotSize + new Vector2(34, 182);
    }

    /// <summary>
    /// Every 5 seconds, each banner with two or more screenshots slides its current picture left by
    /// one width and brings the next one in from the right; with 3 screenshots the index runs 0, 1,
    /// 2, 0. A banner with one picture keeps it still.
    /// </summary>
    private IEnumerator TweenImages()
    {
        while (true)
        {
            for (int i = 0; i < m_Components.Count; i++)
            {
                if (m_Components[i].m_ScreenShots.Count < 2)
                    continue;

                m_Components[i].m_Tweens[m_Components[i].m_TweenIndex].from = Vector3.zero;
                // The offset is the width of the first banner's first screenshot, the same size
                // the grid cells are built from.
                m_Components[i].m_Tweens[m_Components[i].m_TweenIndex].to = new Vector3(-m_Components[0].m_ScreenShots[0].width, 0f, 0f);
                // Reset before Play makes the tween start again from the from value just set.
                m_Components[i].m_Tweens[m_Components[i].m_TweenIndex].Reset();
                m_Components[i].m_Tweens[m_Components[i].m_TweenIndex].Play(true);

                m_Components[i].m_TweenIndex = (m_Components[i].m_TweenIndex + 1) % m_Components[i].m_Tweens.Count;

                m_Components[i].m_Tweens[m_Components[i].m_TweenIndex].from = new Vector3(m_Components[0].m_ScreenShots[0].width, 0f, 0f);
                m_Components[i].m_Tweens[m_Components[i].m_TweenIndex].to = Vector3.zero;
                m_Components[i].m_Tweens[m_Components[i].m_TweenIndex].Reset();
                m_Components[i].m_Tweens[m_Components[i].m_TweenIndex].Play(true);
            }
            yield return new WaitForSeconds(5);
        }
    }

    /// <summary>
    /// Posts m_Info as JSON in the field "text". On success it keeps the raw text in m_JSONData and
    /// parses it; on error it only logs, which leaves m_BannerInfo unchanged.
    /// </summary>
    IEnumerator DownloadJSON(string url)
    {
        WWWForm form = new WWWForm();
        form.AddField("text", JsonUtility.ToJson(m_Info));
        WWW www = new WWW(url, form);
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.Log(www.error);
        }
        else
        {
            Debug.Log(www.text);
            m_JSONData = www.text;
            m_BannerInfo = JsonHelper.getJsonArray<BannerInfo>(www.text);
        }
        www.Dispose();
    }

    /// <summary>
    /// A failed download adds nothing to bc; a successful one writes the raw bytes to
    /// persistentDataPath/SideBanner/&lt;remote version&gt;/ before decoding them.
    /// </summary>
    IEnumerator DownloadAndSaveImage(string url, BannerComponents bc, bool icon)
    {
        WWW www = new WWW(url);
        yield return www;

        if (string.IsNullOrEmpty(www.error))
        {
            // Screenshot files are named by the app name plus the number already loaded, e.g. A0
            // and A1 for app A; only successful downloads raise the count, so the names stay
            // consecutive and LoadLocalImage rebuilds the same ones.
            string name = icon ? bc.m_AppName : bc.m_AppName + bc.m_ScreenShots.Count;
            SaveFile(Application.persistentDataPath + "/SideBanner/" + Firebase.RemoteConfig.FirebaseRemoteConfig.GetValue("SideBanerVersion").StringValue + "/", www.bytes, name + ".png");
            // Each access of www.texture makes a new texture, so it is taken once and destroyed.
            Texture2D downloaded = www.texture;
            // The kept texture is a new one of the same size and format, filled from the response.
            var texture = new Texture2D(downloaded.width, downloaded.height, downloaded.format, false);
            www.LoadImageIntoTexture(texture);
            Destroy(downloaded);
            texture.EncodeToPNG();

            texture.filterMode = FilterMode.Bilinear;
            texture.wrapMode = TextureWrapMode.Clamp;

            texture.Apply();

            if (icon)
            {
                bc.m_Icon = texture;
            }
            else
            {
                bc.m_ScreenShots.Add(texture);
            }
        }
        www.Dispose();
    }

    /// <summary>
    /// Reads from the folder of the cached version, to which the JSON in PlayerPrefs belongs; a
    /// missing file adds nothing to bc.
    /// </summary>
    private void LoadLocalImage(BannerComponents bc, bool icon)
    {
        string name = icon ? bc.m_AppName : bc.m_AppName + bc.m_ScreenShots.Count;

        Texture2D texture = new Texture2D(2, 2, TextureFormat.RGB24, false);
        string path = Application.persistentDataPath + "/SideBanner/" + GetCachedVersion() + "/" + name + ".png";
        if (File.Exists(path))
        {
            byte[] ba = File.ReadAllBytes(path);
            texture.LoadImage(ba);
            texture.EncodeToPNG();

            texture.filterMode = FilterMode.Bilinear;
            texture.wrapMode = TextureWrapMode.Clamp;

            texture.Apply();

            if (icon)
            {
                bc.m_Icon = texture;
            }
            else
            {
                bc.m_ScreenShots.Add(texture);
            }
        }
    }

    /// <summary>
    /// Creates the folder if needed, then writes the bytes, replacing any file of the same name;
    /// path is joined to name by plain concatenation, so it must end with a separator.
    /// </summary>
    protected virtual void SaveFile(string path, byte[] bytes, string name)
    {
        if (!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
        }

        File.WriteAllBytes(path + name, bytes);
    }

    /// <summary>
    /// SideBannerInfo holds the JSON and SideBannerVersion the version; when the key is absent,
    /// GetJSON gives an empty string and GetCachedVersion gives "0".
    /// </summary>
    void SaveJSON(string value)
    {
        PlayerPrefs.SetString("SideBannerInfo", value);
    }

    string GetJSON()
    {
        if (PlayerPrefs.HasKey("SideBannerInfo"))
        {
            return PlayerPrefs.GetString("SideBannerInfo");
        }
        else
        {
            return string.Empty;
        }
    }

    string GetCachedVersion()
    {
        if (PlayerPrefs.HasKey("SideBannerVersion"))
        {
            return PlayerPrefs.GetString("SideBannerVersion");
        }
        else
        {
            return "0";
        }
    }

    void SetCachedVersion(string version)
    {
        PlayerPrefs.SetString("SideBannerVersion", version);
    }
}
