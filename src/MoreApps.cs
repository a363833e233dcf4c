/*
 * Base promo component that keeps a version string and a JSON string in PlayerPrefs and writes
 * downloaded bytes into a directory it creates on demand.
 */
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class MoreApps : MonoBehaviour
{
    public Button m_Button;
    public Image m_Sprite;

    [HideInInspector]
    public AppInfo m_Info;

    /// <summary>
    /// The name is appended directly, so the path must end with a separator.
    /// </summary>
    protected virtual void SaveFile(string path, byte[] bytes, string name)
    {
        if (!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
        }

        File.WriteAllBytes(path + name, bytes);
    }

    /// <summary>
    /// Defaults to "0" when no version has been stored yet.
    /// </summary>
    protected string GetCachedVersion()
    {
        return PlayerPrefs.GetString("MoreAppsVersion", "0");
    }

    protected void SetCachedVersion(string version)
    {
        PlayerPrefs.SetString("MoreAppsVersion", version);
    }

    protected void SaveJSON(string value)
    {
        PlayerPrefs.SetString("MoreAppsInfo", value);
    }

    /// <summary>
    /// Returns an empty string when nothing has been saved.
    /// </summary>
    protected string GetJSON()
    {
        if (PlayerPrefs.HasKey("MoreAppsInfo"))
        {
            return PlayerPrefs.GetString("MoreAppsInfo");
        }

        return string.Empty;
    }
}
