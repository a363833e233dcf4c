/*
 * Runs a timed unlock after an ad is watched. The watch time is saved in PlayerPrefs under
 * "AdsTimer". Each frame, Update compares the elapsed minutes with m_UnlockedWithAdsTime: inside
 * the window it hides m_ObjectsToDeactivate and shows a countdown, and after it the lock animation
 * plays. Remote Config values, read at Start or from the fetch callback, decide whether ad buttons
 * show and how long the window lasts. Amazon builds hide the ad buttons, and the static m_Instance
 * gives other scripts access.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Firebase.RemoteConfig;
using Firebase.Analytics;

public class AdsController : MonoBehaviour
{
    public bool m_Amazon;
    public static AdsController m_Instance;
    public List<GameObject> m_ObjectsToDeactivate = new List<GameObject>();
    public System.DateTime m_TimeWatched;
    public GameObject m_AnimationObject;
    public GameObject m_LockAnimationObject;
    public GameObject m_TimerObject;
    public Text m_Timer;
    public MoveBanner[] m_UnlockFloorButtons;
    public MoveBanner[] m_UnlockAllButtons;
    /// <summary>
    /// Tracks whether the locked content is shown, so Update toggles objects only when the state
    /// changes.
    /// </summary>
    private bool m_Activated = true;
    public List<GameObject> m_AdsButtons = new List<GameObject>();
    public List<GameObject> m_AvailableObjects = new List<GameObject>();
    public List<GameObject> m_UnavailableObjects = new List<GameObject>();
    /// <summary>
    /// Unlock window in minutes; the default of 20 is replaced by the remote value once it is read.
    /// </summary>
    private int m_UnlockedWithAdsTime = 20;

    void Start()
    { 
        // Only the first instance is stored; later instances still run but are not reachable
        // through m_Instance.
        if(m_Instance == null)
        {
            m_Instance = this;
        }
        if(IsUnlockedWithAds())
        {
            ActivateObjects(false);
        }
        if(m_Amazon)
        {
            EnableAds(false);
        }
        else
        {
            if(InitRemoteConfig.m_DataFetched)
            {
                CheckCountryForAds(true);
                UpdateMaxTimer(true);
            }
            else
            {
                // If the fetch has not finished yet, both handlers run later with the callback's
                // flag.
                InitRemoteConfig.m_OnDataFetched += CheckCountryForAds;
                InitRemoteConfig.m_OnDataFetched += UpdateMaxTimer;
            }
        }
        LoadTimer();
        CheckAvailableObjects();
    }

    public bool IsUnlockedWithAds()
    {
        // With the default time of 1 January 2000 from LoadTimer, the elapsed minutes far exceed
        // the window, so this returns false.
        return (System.DateTime.Now - m_TimeWatched).TotalMinutes < m_UnlockedWithAdsTime;
    }

    public void EnableObjects()
    {
        ActivateObjects(true);
        m_LockAnimationObject.SetActive(false);
    }

    void EnableAds(bool value)
    {
        for(int i = 0;i < m_AdsButtons.Count;i++)
        {
            if(m_AdsButtons[i] != null)
            {
                m_AdsButtons[i].SetActive(value);
            }
        }
    }

    public void ActivateObjects(bool value)
    {
        m_Activated = value;
        for(int i = 0;i < m_ObjectsToDeactivate.Count;i++)
        {
            if(m_ObjectsToDeactivate[i] != null)
            {
                m_ObjectsToDeactivate[i].SetActive(value);
            }
            // After reactivation, Update runs once at once on each direct child that has a
            // MoveBanner.
            if(value)
            {
                if(m_ObjectsToDeactivate[i] != null)
                {
                    foreach(Transform child in m_ObjectsToDeactivate[i].transform)
                    {
                        if(child != null)
                        {
                            if(child.GetComponent<MoveBanner>())
                            {
                                child.GetComponent<MoveBanner>().Update();
                            }
                        }
                    }
                }
            }
        }
        // The countdown is visible exactly while the locked objects are hidden.
        m_TimerObject.SetActive(!value);
    }

    public void PlayUnlockAnimation()
    {
        m_AnimationObject.SetActive(true);
    }

    public void PlayLockAnimation()
    {
        // Marking the state as activated stops Update from re-entering the relock branch; the
        // objects stay hidden until EnableObjects runs.
        m_Activated = true;
        m_LockAnimationObject.SetActive(true);
    }

    public void SetTimeWatched()
    {
        m_TimeWatched = System.DateTime.Now;
        // Saved with ToString and read back with DateTime.Parse in LoadTimer.
        PlayerPrefs.SetString("AdsTimer", m_TimeWatched.ToString());
    }

	void Update()
    {
        if(IsUnlockedWithAds())
        {
            if(m_Activated)
            {
                ActivateObjects(false);
            }
        }
        else
        {
            // Runs once when the window lapses, because PlayLockAnimation sets m_Activated back to
            // true.
            if(!m_Activated)
            {
                CheckAvailableObjects();
                m_TimerObject.SetActive(false);
                PlayLockAnimation();
            }
        }
        if(m_Timer != null && m_Timer.IsActive())
        {
            System.TimeSpan totalDifference = System.DateTime.Now - m_TimeWatched;
            // Remaining time, e.g. a 20-minute window with 5:30 elapsed gives 14:30, shown as
            // "14:30".
            totalDifference = new System.TimeSpan(0, m_UnlockedWithAdsTime, 0) - totalDifference;
            m_Timer.text = ((int)totalDifference.TotalMinutes).ToString("00") + ":" + totalDifference.Seconds.ToString("00");
        }
    }

    void LoadTimer()
    {
        if(PlayerPrefs.HasKey("AdsTimer"))
        {
            m_TimeWatched = System.DateTime.Parse(PlayerPrefs.GetString("AdsTimer"));
        }
        else
        {
            // A date far in the past means nothing is unlocked on first run.
            m_TimeWatched = new System.DateTime(2000, 1, 1);
        }
    }

    public void CheckAvailableObjects()
    {
        // Any reachability other than NotReachable counts as online.
        var isAvailable = (Application.internetReachability != NetworkReachability.NotReachable);
        foreach(GameObject g in m_AvailableObjects)
        {
            if(g != null)
            {
                g.SetActive(isAvailable);
            }
        }

        foreach(GameObject g in m_UnavailableObjects)
        {
            if(g != null)
            {
                g.SetActive(!isAvailable);
            }
        }
    }

    public void CheckCountryForAds(bool newData)
    {
        var val = FirebaseRemoteConfig.GetValue("CanWatchAds");
        bool showAds = val.BooleanValue;
        Debug.Log("Can watch ads: " + showAds);
        EnableAds(showAds);
        // The same flag is stored as an analytics user property.
        FirebaseAnalytics.SetUserProperty("CanSeeAds", showAds.ToString());
    }

    public void UpdateMaxTimer(bool newData)
    {
        // The remote long is cast to int and used as minutes.
        m_UnlockedWithAdsTime = (int)FirebaseRemoteConfig.GetValue("CrossPromoteUnlockTime").LongValue;
        Debug.Log("ADS received value " + m_UnlockedWithAdsTime);
    }
}
