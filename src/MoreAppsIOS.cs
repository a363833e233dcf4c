using UnityEngine;

/// <summary>
/// The more-apps window opened from the more-apps icon.
/// </summary>
public class MoreAppsIOS : MoreApps
{
    public void OpenStore()
    {
        gameObject.SetActive(true);
    }
}
