using UnityEngine;
using Ads;

/// <summary>
/// The cross-promotion video player; also holds the action to run when the playing ad finishes.
/// </summary>
public class CrossPromoteVideo : MonoBehaviour
{
    public static CrossPromoteVideo m_Instance;

    private System.Action m_FinishAction;

    void Start()
    {
        m_Instance = this;
    }

    public void SetFinishAction(System.Action action)
    {
        m_FinishAction = action;
    }

    public void PlayVideo()
    {
        AdNetwork.Get("CROSSPROMO").Show(VideoFinished);
    }

    public void VideoFinished()
    {
        // Runs once; cleared first so the action may set a new one.
        System.Action action = m_FinishAction;
        m_FinishAction = null;
        if(action != null)
        {
            action();
        }
    }
}
