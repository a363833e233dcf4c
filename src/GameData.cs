/*
 * Publishes this object's catalog addresses and build flags through a static reference that stays
 * null until its Awake runs.
 */
using UnityEngine;

/// <summary>
/// Catalog URLs and platform flags of this build, read by FileDownloader.
/// </summary>
public class GameData : MonoBehaviour
{
    public static GameData instance;

    public string xmlURLMoreAppsIOS = "http://www.apps-catalog.example/moreapps/house_ios.xml";
    public string xmlURLMoreAppsIOS_lite = "http://www.apps-catalog.example/moreapps/house_ios_lite.xml";
    public string xmlURLForGrownUps = "http://www.apps-catalog.example/grownups/house_ios.xml";
    public string xmlURLForGrownUpsIosLite = "http://www.apps-catalog.example/grownups/house_ios_lite.xml";
    public string xmlURLForGrownUpsAndroid = "http://www.apps-catalog.example/grownups/house_android.xml";

    public bool isIosLite;
    public bool isAndroidFull;
    public bool isAndroidLite;

    void Awake()
    {
        // Each Awake overwrites it, so with several such objects the last one to wake is the one
        // kept.
        instance = this;
    }
}
