using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The more-apps window opened from the more-apps icon: the downloaded info's main banner (its
/// image in m_Sprite, its entry in m_MainBanner) and a copy of m_BannerTemplate for each app of
/// its list.
/// </summary>
public class MoreAppsIOS : MoreApps
{
    public Text m_FeaturedText;
    public MoreAppsButton m_MainBanner;
    public GameObject m_BannerTemplate;
    public MoreAppsComponents m_Components = new MoreAppsComponents();

    private bool m_Filled;

    public void OpenStore(MoreAppsInfo info)
    {
        gameObject.SetActive(true);

        // Filled once, from the first info it is given; before the icon's download it opens empty.
        if (info != null && !m_Filled)
        {
            m_Filled = true;
            StartCoroutine(Fill(info));
        }
    }

    IEnumerator Fill(MoreAppsInfo info)
    {
        m_FeaturedText.text = info.FeaturedText;
        m_MainBanner.m_AppName.text = info.MainBannerAppName;
        m_MainBanner.m_Description.text = info.MainBannerAppDescription;
        m_MainBanner.m_Open.OnRelease += touch => Application.OpenURL(info.MainBannerClickUrl);
        m_MainBanner.m_WatchVideo.OnRelease += touch => Application.OpenURL(info.MainBannerVideoUrl);

        yield return StartCoroutine(Download(info.MainBannerIconUrl, texture =>
        {
            m_Components.m_Icon = texture;
            m_MainBanner.m_Icon.sprite = ToSprite(texture);
        }));
        yield return StartCoroutine(Download(info.MainBannerImageUrl, texture =>
        {
            m_Components.m_MainBanner = texture;
            m_Sprite.sprite = ToSprite(texture);
        }));

        foreach (ClickBanner app in info.AppList ?? new ClickBanner[0])
        {
            GameObject banner = Instantiate(m_BannerTemplate, m_BannerTemplate.transform.parent);
            banner.name = app.AppName;
            banner.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => Application.OpenURL(app.ClickUrl));
            banner.SetActive(true);

            yield return StartCoroutine(Download(app.ImageUrl, texture =>
            {
                m_Components.m_Banners.Add(texture);
                banner.GetComponent<Image>().sprite = ToSprite(texture);
            }));
        }
    }

    // An image that fails to download leaves its place blank.
    IEnumerator Download(string url, Action<Texture2D> loaded)
    {
        WWW www = new WWW(url);
        yield return www;

        if (string.IsNullOrEmpty(www.error))
        {
            loaded(www.texture);
        }
    }

    private Sprite ToSprite(Texture2D texture)
    {
        return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
    }
}
