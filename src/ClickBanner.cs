using System;

/// <summary>
/// One app of the more-apps list (MoreAppsInfo.AppList).
/// </summary>
[Serializable]
public class ClickBanner
{
    public string AppName;
    public string ImageUrl;
    public string ClickUrl;
}
