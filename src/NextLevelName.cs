/// <summary>
/// Flags for this run: set once the more-apps list or the grown-ups page has been downloaded, so
/// later loads use the stored copy.
/// </summary>
public static class NextLevelName
{
    public static bool isDownloadedMoreApps;
    public static bool isDownloadedGrownUps;
}
