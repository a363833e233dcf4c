using UnityEngine;
using Firebase.RemoteConfig;
using Ads;

/// <summary>
/// Starts the ad networks and picks which one plays next from the remote AdsPriority rotation.
/// </summary>
public class AdsInitialize : MonoBehaviour
{
    public static AdsInitialize m_Instance;
    public AdsPriorityData m_Data = new AdsPriorityData();
    public int m_AdIndex;

    private static readonly string[] m_Networks = { "IRONSOURCE", "SUPERAWESOME", "KIDOZ", "INMOBI", "CROSSPROMO" };

    void Start()
    {
        m_Instance = this;
        if(InitRemoteConfig.m_DataFetched)
        {
            ReadPriority(true);
        }
        else
        {
            InitRemoteConfig.m_OnDataFetched += ReadPriority;
        }
        PreloadAd();
    }

    void ReadPriority(bool newData)
    {
        m_Data = JsonUtility.FromJson<AdsPriorityData>(FirebaseRemoteConfig.GetValue(InitRemoteConfig.ADS_PRIORITY).StringValue);
    }

    /// <summary>
    /// Each entry counts m_Count times in the rotation, e.g. IRONSOURCE x2, CROSSPROMO x1 gives
    /// IRONSOURCE, IRONSOURCE, CROSSPROMO, IRONSOURCE ...
    /// </summary>
    public string GetAdType()
    {
        int total = 0;
        foreach(AdsPriority p in m_Data.m_Data)
        {
            total += p.m_Count;
        }
        int index = m_AdIndex % total;
        foreach(AdsPriority p in m_Data.m_Data)
        {
            if(index < p.m_Count)
            {
                return p.m_Name;
            }
            index -= p.m_Count;
        }
        return null;
    }

    public bool CanShowAd(string name)
    {
        return AdNetwork.Get(name).IsReady;
    }

    public void ShowAd(string name)
    {
        // The cross-promotion video is played by CrossPromoteVideo; every network ends in its
        // finish action.
        if(name == "CROSSPROMO")
        {
            CrossPromoteVideo.m_Instance.PlayVideo();
        }
        else
        {
            AdNetwork.Get(name).Show(CrossPromoteVideo.m_Instance.VideoFinished);
        }
    }

    public void PreloadAd()
    {
        foreach(string name in m_Networks)
        {
            AdNetwork.Get(name).Load();
        }
    }
}
