/*
 * Holds inspector references for one listed app's texts, icon and buttons.
 */
using UnityEngine;
using UnityEngine.UI;

public class MoreAppsButton : MonoBehaviour
{
    public Text m_AppName;
    public Text m_Description;
    public Image m_Icon;

    public Button m_Open;
    public Button m_WatchVideo;
}
