/*
 * Shows a promoted-app icon whose data is versioned by the remote config value
 * MoreAppsIconVersion. Once remote config has been fetched, Init compares that value with the
 * version kept in PlayerPrefs. A match, or a remote value of "0", loads the saved JSON and the
 * Icon.png in the cached version's folder; otherwise the UniversalServerAdverts base is asked to
 * download fresh JSON. The overridden hooks write the base64 icon into the remote version's folder
 * and, on success, store that version and reload from disk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class MoreAppsIcon : UniversalServerAdverts<MoreAppsInfo>
{
    public string m_DataUrl;

    private MoreAppsInfo m_MoreAppsInfo;
    public Button m_Button;
    public SpriteRenderer m_Sprite;

    [HideInInspector]
    public AppInfo m_Info;

    public MoreAppsIOS m_MoreAppsWindow;

    public MoreAppsIcon():base("MoreAppsIconInfo")
    {
    }

    void Awake()
    {
        // If the fetch has already happened, Init runs at once; otherwise it waits for the static
        // fetch event.
        if(InitRemoteConfig.m_DataFetched)
        {
            Init(false);
        }
        else
        {
            InitRemoteConfig.m_OnDataFetched += Init;
        }
    }

    void OnDestroy()
    {
        // The fetch event is static, so a destroyed icon leaves it.
        InitRemoteConfig.m_OnDataFetched -= Init;
    }

    protected string GetCachedVersion()
    {
        return PlayerPrefs.GetString("MoreAppsIconInfoVersion", "0");
    }

    protected void SetCachedVersion(string version)
    {
        PlayerPrefs.SetString("MoreAppsIconInfoVersion", version);
        // Written to disk right away rather than waiting for application quit.
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Uses the remote version, so a download for remote "4" writes to MoreAppsIconInfo/4/.
    /// DownloadedSuccessfull then makes "4" the cached version, and loading reads the same folder.
    /// </summary>
    protected override string GetPersistentPath()
    {
        return Application.persistentDataPath + "/MoreAppsIconInfo/" + Firebase.RemoteConfig.FirebaseRemoteConfig.GetValue("MoreAppsIconVersion").StringValue + "/";
    }

    protected virtual void Init(bool newRemoteConfigValues)
    {
        string version = Firebase.RemoteConfig.FirebaseRemoteConfig.GetValue("MoreAppsIconVersion").StringValue;

        // A cached "3" with a remote "3" or "0" uses the cache; a remote "4" starts a download.
        bool useCached = GetCachedVersion() == version || version == "0";

        if (useCached)
        {
            LoadFromPersistentIfPossible();
        }
        else
        {
            DownloadMainJson(version);
        }
    }

    protected override void RequestPngs(MoreAppsInfo objects)
    {
        // The icon arrives inline as base64 and is decoded straight into Icon.png, with the
        // request list left empty; invalid base64 makes FromBase64String throw. Without icon data,
        // the base Stop is called instead.
        if (objects.IconBinary != null && objects.IconBinary != string.Empty)
        {
            m_PngRequests = new List<PngRequest>();
            SaveFile(GetPersistentPath(), Convert.FromBase64String(objects.IconBinary), "Icon.png");
        }
        else
        {
            Stop();
        }
    }

    protected override void DownloadMainJson(string version)
    {
        m_JsonRequest = new JsonRequest<MoreAppsInfo>(m_DataUrl, JsonUtility.ToJson(m_Info), version);
        
        Request(m_JsonRequest);
    }

    protected void LoadFromPersistentIfPossible()
    {
        // Any exception, such as bad JSON or an unreadable file, is swallowed and leaves the
        // current sprite unchanged.
        try
        {
            if (PlayerPrefs.HasKey(m_PrefsKey))
            {
                string urlInfo = PlayerPrefs.GetString(m_PrefsKey);

                m_MoreAppsInfo = JsonUtility.FromJson<MoreAppsInfo>(urlInfo);
                
                // The cache is that of the cached version, also while the remote one is "0".
                string path = Application.persistentDataPath + "/MoreAppsIconInfo/" + GetCachedVersion() + "/";
                Texture2D texIcon = LoadPersistentImage(path + "Icon.png");

                if (texIcon != null)
                {
                    SetupIcon(texIcon);
                    
                    Debug.Log("LOAD OK " + this);
                }
            }
        }
        catch (Exception)
        {

        }
    }

    protected override void DownloadedSuccessfull()
    {
        SetCachedVersion(Firebase.RemoteConfig.FirebaseRemoteConfig.GetValue("MoreAppsIconVersion").StringValue);

        LoadFromPersistentIfPossible();
    }

    public void OpenStore()
    {
        Firebase.Analytics.FirebaseAnalytics.LogEvent("MoreApps_OpenStore");

        m_MoreAppsWindow.OpenStore(m_MoreAppsInfo);
    }

    /// <summary>
    /// Uses the whole texture with a centred pivot.
    /// </summary>
    private void SetupIcon(Texture2D icon)
    {
        m_Sprite.sprite = Sprite.Create(icon, new Rect(0.0f, 0.0f, icon.width, icon.height), new Vector2(0.5f, 0.5f));
    }
}
