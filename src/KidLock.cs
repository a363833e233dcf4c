using UnityEngine;

/// <summary>
/// Joins an ILockable to the parental gate (KidLock2): switching this object on opens the gate,
/// and its answer goes to activeILockEnabler.
/// </summary>
public class KidLock : MonoBehaviour
{
    public ILockable activeILockEnabler;

    void OnEnable()
    {
        // The delegates read activeILockEnabler when the gate answers, since AdsButton sets it
        // just after switching this object on.
        KidLock2._Instance.SetAccessGrantedDelegate(delegate { activeILockEnabler.AccessGranted(); });
        KidLock2._Instance.SetAccessDeniedDelegate(delegate { activeILockEnabler.AccessDenied(); });
        KidLock2._Instance.InitLock();
    }
}
