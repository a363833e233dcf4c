/*
 * Shows a banner described by server JSON when a Firebase message carries an "Open" key. Once
 * remote config arrives, Init compares the remote version with the cached one and either loads the
 * cached JSON and image or downloads new ones through the base class, which calls
 * DownloadedSuccessfull when done. ShowBanner and the load path each check the other's flag,
 * m_OpenWhenReady and m_FullLoaded, so the banner appears whichever of them finishes second.
 * InitBanner lays out the banner once from the JSON values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Firebase.Messaging;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// JsonUtility fills this from the JSON, so field names must match its keys. AnchorX/AnchorY become
/// both anchorMin and anchorMax, PosX/PosY the banner's anchoredPosition, and ClosePosX/ClosePosY
/// the close button's.
/// </summary>
[Serializable]
public class PushNotificationInfo  {
    public string ImageUrl;
    public string ClickUrl;
    public float PosX;
    public float PosY;
    public float AnchorX;
    public float AnchorY;
    public float ClosePosX;
    public float ClosePosY;
}
public class CustomPushNotificationOpen : UniversalServerAdverts<PushNotificationInfo> {
    public static CustomPushNotificationOpen m_Instance;
    
    [SerializeField]
    AppInfo m_Info;

    string m_DataUrl = "https://promo-backend.example/CustomPushNotification";

    [SerializeField]
    RectTransform m_Banner;

    bool m_ReceivedNotification;

    /// <summary>
    /// Set when a show request arrives before loading has finished, so the load path can show the
    /// banner then.
    /// </summary>
    bool m_OpenWhenReady;
    /// <summary>
    /// Set only once both the cached JSON and the banner image have loaded.
    /// </summary>
    bool m_FullLoaded;
    /// <summary>
    /// Set by the close button; after that, ShowBanner does nothing for the rest of this object's
    /// life.
    /// </summary>
    bool m_Closed;
    bool m_Initialized;

    Texture2D m_BannerImage;

    PushNotificationInfo m_PushNotificationInfo;
    


    public CustomPushNotificationOpen():base("PushNotificationInfo"){}
    
    
    /// <summary>
    /// InitRemoteConfig clears its event after invoking it once, so this subscription only counts
    /// if it is made before that happens.
    /// </summary>
    void Awake(){
        m_Instance = this;
        InitRemoteConfig.m_OnDataFetched += Init;
        FirebaseMessaging.TokenReceived += OnTokenReceived;
        FirebaseMessaging.MessageReceived += OnMessageReceived;
    }

    void OnDestroy(){
        // The events are static, so a destroyed banner leaves them.
        InitRemoteConfig.m_OnDataFetched -= Init;
        FirebaseMessaging.TokenReceived -= OnTokenReceived;
        FirebaseMessaging.MessageReceived -= OnMessageReceived;
    }

    
    public void OnTokenReceived(object sender, TokenReceivedEventArgs token) {
        UnityEngine.Debug.Log("Received Registration Token: " + token.Token);
    }
 

    public void OnMessageReceived(object sender, MessageReceivedEventArgs e) {
         IDictionary<string, string> data = e.Message.Data;
         foreach (var item in data)
         {
             UnityEngine.Debug.Log("Reveived custom parameter: " + item.Key + " " + item.Value);
             // Only the key matters; its value is ignored, and several such keys would just repeat
             // the same show request.
             if(item.Key == "Open")
             {
                 m_ReceivedNotification = true;
                 ShowBanner();
             }
         }
    }

    /// <summary>
    /// If the data is not loaded yet, only m_OpenWhenReady is set, and LoadFromPersistentIfPossible
    /// shows the banner when the image arrives. If it is loaded, the banner shows at once.
    /// </summary>
    public void ShowBanner()
    {
        if(m_Closed)
            return;
        if(!m_ReceivedNotification)
            return;
        if(m_FullLoaded)
        {
            InitBanner();
            m_Banner.gameObject.SetActive(true);
        }
        m_OpenWhenReady = true;
    }

    public void CloseBanner()
    {
        m_Banner.gameObject.SetActive(false);
    }
    

    protected virtual void Init(bool newRemoteConfigValues){


        string remoteVersion = Firebase.RemoteConfig.FirebaseRemoteConfig.GetValue(InitRemoteConfig.PUSH_NOTIFICATION_VERSION).StringValue;
        
        
        // Example: cached "3" and remote "3" loads the cache; cached "3" and remote "4" downloads
        // version "4". A remote "0" always uses whatever is cached.
        bool load = GetCachedVersion() == remoteVersion || remoteVersion == "0";

        if(load)
            LoadFromPersistentIfPossible();
        else 
            DownloadMainJson(remoteVersion);

    }
    

    protected override void DownloadMainJson(string version){ 
        // Builds the request from m_DataUrl, m_Info as JSON and the version, then hands it to the
        // base class.
        m_JsonRequest = new JsonRequest<PushNotificationInfo>(m_DataUrl,  JsonUtility.ToJson(m_Info), version);
        Request(m_JsonRequest);
    }
    
    
    protected override void RequestPngs(PushNotificationInfo objects){       
        
        
     
        if(objects!= null){
            m_PngRequests = new List<PngRequest>();
            // The name "PushBanner" must stay in step with the "PushBanner.png" file that
            // LoadFromPersistentIfPossible reads.
            AddPngRequest(objects.ImageUrl, "PushBanner");
            
        }
        else
        {
            Debug.Log("Json null " + this);
            m_JsonRequest = null; //Meaning there are no advers for you... Bad luck
        }

    }
    
    
    protected void LoadFromPersistentIfPossible(){
        try{
        
        
            if(PlayerPrefs.HasKey(m_PrefsKey)){
           
                string json = PlayerPrefs.GetString(m_PrefsKey);
                m_PushNotificationInfo = JsonUtility.FromJson<PushNotificationInfo>(json);
            
                // The cache is that of the cached version, also while the remote one is "0".
                string path = Application.persistentDataPath + "/PushNotification/" + GetCachedVersion() + "/";
            

                m_BannerImage = LoadPersistentImage(path + "PushBanner.png");
            
                // If the image is missing, m_FullLoaded stays false and no show request can
                // display the banner until a later load succeeds.
                if(m_BannerImage!= null){

                    if(m_OpenWhenReady)
                    {
                        InitBanner();
                        m_Banner.gameObject.SetActive(true);
                    }
                    m_FullLoaded = true;
                    
                    Debug.Log("LOAD OK " + this);
                }
            
            }
        }
        catch(Exception e){
        
        }
    }
    
    
    protected override void DownloadedSuccessfull(){
        
        // The version must be saved before loading, because LoadFromPersistentIfPossible builds
        // its folder path from the cached version.
        SetCachedVersion(Firebase.RemoteConfig.FirebaseRemoteConfig.GetValue(InitRemoteConfig.PUSH_NOTIFICATION_VERSION).StringValue);//Save new Version
       
        LoadFromPersistentIfPossible(); //Try downloaded one
        
        
    }
    
    
    
    protected string GetCachedVersion(){
    
        // The PlayerPrefs key is the same string as the remote config key. With nothing stored it
        // returns "0", so on a first run with remote version "0" Init takes the load path and
        // finds no prefs key.
        return PlayerPrefs.GetString(InitRemoteConfig.PUSH_NOTIFICATION_VERSION, InitRemoteConfig.DefualtVersion);
    
    }
    
    
    protected void SetCachedVersion(string version){
    
        PlayerPrefs.SetString(InitRemoteConfig.PUSH_NOTIFICATION_VERSION, version);
        PlayerPrefs.Save();
    
    }

    /// <summary>
    /// Downloads are saved in a folder keyed by the current remote version; with version "0" this is
    /// the ".../PushNotification/0/" folder.
    /// </summary>
    protected override string GetPersistentPath() {return Application.persistentDataPath + "/PushNotification/" + Firebase.RemoteConfig.FirebaseRemoteConfig.GetValue(InitRemoteConfig.PUSH_NOTIFICATION_VERSION).StringValue + "/";}
    
    
    void InitBanner(){
        
        if(!m_Initialized)
        {
            m_Banner.anchorMin = new Vector2(m_PushNotificationInfo.AnchorX, m_PushNotificationInfo.AnchorY);
            m_Banner.anchorMax = new Vector2(m_PushNotificationInfo.AnchorX, m_PushNotificationInfo.AnchorY);
            m_Banner.anchoredPosition = new Vector2(m_PushNotificationInfo.PosX, m_PushNotificationInfo.PosY);

            // The banner takes the texture's pixel size, and since both anchors are one point it
            // keeps that size at its position.
            m_Banner.sizeDelta = new Vector2(m_BannerImage.width, m_BannerImage.height);
            
            RawImage image = m_Banner.GetComponent<RawImage>();
            UnityEngine.UI.Button button = m_Banner.GetComponent<UnityEngine.UI.Button>();
            UnityEngine.UI.Button closeButton = m_Banner.transform.Find("Close").GetComponent<UnityEngine.UI.Button>();
            
            RectTransform closeRectTransform = closeButton.GetComponent<RectTransform>();

            image.texture = m_BannerImage;
            
            // The m_Initialized guard keeps these listeners from being added twice. A click does
            // nothing when ClickUrl is null or empty.
            button.onClick.AddListener(() => { if(!string.IsNullOrEmpty(m_PushNotificationInfo.ClickUrl)){ Application.OpenURL(m_PushNotificationInfo.ClickUrl); } });
            closeButton.onClick.AddListener(() => { m_Closed = true; CloseBanner(); });

            closeRectTransform.anchoredPosition = new Vector2(m_PushNotificationInfo.ClosePosX, m_PushNotificationInfo.ClosePosY);
            
            
            m_Initialized = true;
        }
    }

  
    
}
