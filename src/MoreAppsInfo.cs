/*
 * Serializable data for JsonUtility. MoreAppsInfo mirrors the promotion JSON, with the icon
 * carried as base64 text and further apps in AppList. MoreAppsComponents groups the icon, main
 * banner and banner textures.
 */
using System.Collections.Generic;
using UnityEngine;


[System.Serializable]
public class MoreAppsInfo
{
    public string ImageUrl;
    public string MainBannerImageUrl;
    public string MainBannerIconUrl;
    public string MainBannerClickUrl;
    public string MainBannerAppName;
    public string MainBannerAppDescription;
    public string MainBannerVideoUrl;
    public string ButtonText;
    public string IconBinary;
    public string FeaturedText;
    public string NewsLetterText;
    public string RateText;
    public string RateUrl;
    public ClickBanner[] AppList;
}

[System.Serializable]
public class MoreAppsComponents
{
    public Texture2D m_Icon;
    public Texture2D m_MainBanner;
    public List<Texture2D> m_Banners = new List<Texture2D>();
}
