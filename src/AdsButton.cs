/*
 * Makes the attached Button open an ad. On release it checks whether any of five ad types can
 * show, preloads one, refreshes the online/offline objects and restarts the KidLock with this
 * component as its enabler. When access is granted, it registers an unlock action for when the
 * video finishes. It then shows the current ad type, or else the first showable entry in the
 * priority list.
 */
using UnityEngine;

public class AdsButton : MonoBehaviour, ILockable
{
    public KidLock m_KidLock;

    void Start()
    {
        Button button = GetComponent<Button>();
        // Subscribed once in Start, so each release of the button runs ShowAd.
        button.OnRelease += new Button.ButtonAction(ShowAd);
    }

    public void AccessDenied()
    {
        print("AccessDenied");
    }

    public void AccessGranted()
    {
        // The finish action is set before any ad is shown, so it is in place when the video ends;
        // it starts the timed unlock in AdsController.
        CrossPromoteVideo.m_Instance.SetFinishAction(() => 
        {
            AdsController.m_Instance.PlayUnlockAnimation();
            AdsController.m_Instance.ActivateObjects(false);
            AdsController.m_Instance.SetTimeWatched();
        });
        string ad = AdsInitialize.m_Instance.GetAdType();
        if(AdsInitialize.m_Instance.CanShowAd(ad))
        {
            AdsInitialize.m_Instance.ShowAd(ad);
            // The rotation index advances only when the preferred type was shown; the fallback
            // path below leaves it unchanged.
            AdsInitialize.m_Instance.m_AdIndex++;
            return;
        }
        // Tries entries in list order; if none can show, the method returns without showing an ad.
        for(int i = 0;i < AdsInitialize.m_Instance.m_Data.m_Data.Count;i++)
        {
            string next = AdsInitialize.m_Instance.m_Data.m_Data[i].m_Name;
            if(AdsInitialize.m_Instance.CanShowAd(next))
            {
                AdsInitialize.m_Instance.ShowAd(next);
                return;
            }
        }
    }

    public void ShowAd(TouchInfo touchInfo)
    {
        if(!AdsInitialize.m_Instance.CanShowAd("CROSSPROMO") && !AdsInitialize.m_Instance.CanShowAd("IRONSOURCE") && !AdsInitialize.m_Instance.CanShowAd("SUPERAWESOME") && !AdsInitialize.m_Instance.CanShowAd("KIDOZ") && !AdsInitialize.m_Instance.CanShowAd("INMOBI"))
            return;
        AdsInitialize.m_Instance.PreloadAd();
        AdsController.m_Instance.CheckAvailableObjects();
        // Turning the lock off and on again re-runs its enable step even when it is already
        // active.
        m_KidLock.gameObject.SetActive(false);
        m_KidLock.gameObject.SetActive(true);
        m_KidLock.activeILockEnabler = this;
    }
}
