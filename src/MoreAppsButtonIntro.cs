using UnityEngine;

/// <summary>
/// Shows the intro's more-apps button once a more-apps list with a button image has been loaded.
/// </summary>
public class MoreAppsButtonIntro : MonoBehaviour
{
    public static bool needMoreAppsButton;

    public GameObject moreAppsButton;

    void Update()
    {
        if (needMoreAppsButton)
        {
            moreAppsButton.SetActive(true);
        }
    }
}
