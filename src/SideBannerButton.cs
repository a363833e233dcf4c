using System.Collections.Generic;
using UnityEngine;

public class SideBannerButton : MonoBehaviour, IClickable
{
    public SideBanner m_Banner;
    public GameObject m_SignReference;
    private List<GameObject> m_Signs = new List<GameObject>();

    private void Update()
    {
        // Polls until the banner finishes loading, builds the buttons once and then disables
        // itself so Update stops running.
        if (m_Banner.m_IsCreated == true)
        {
            CreateButtons();
            this.enabled = false;
        }
    }

    public void Press(TouchInfo ti)
    {
    }

    // A tap on the signs stops the house camera (HideBanners turns it back on) and shows the banners.
    public void Release(TouchInfo ti)
    {
        Moving.instance.m_CameraEnable = false;
        m_Banner.ShowBanners();
    }

    public void ReleaseOutside(TouchInfo ti)
    {
    }

    private void CreateButtons()
    {
        for (int i = 0; i < m_Banner.m_Components.Count; i++)
        {
            GameObject sign = Instantiate(m_SignReference, transform);

            //set icon and text
            Texture2D icon = m_Banner.m_Components[i].m_Icon;

            // An app without an icon gets no sign; the others and the setup below go on.
            if (icon == null)
            {
                Debug.Log("Icon null");
                Destroy(sign);
                continue;
            }

            sign.transform.Find("Icon").GetComponent<SpriteRenderer>().sprite = Sprite.Create(icon, new Rect(0f, 0f, icon.width, icon.height), new Vector2(0.5f, 0.5f));

            sign.transform.Find("AppName").GetComponent<TextMesh>().text = m_Banner.m_Components[i].m_AppName;

            m_Signs.Add(sign);
        }

        //activate and setup hit box
        GetComponent<BoxCollider2D>().enabled = true;
        // Signs are stacked 0.8 apart going downward from 0, so the box is 0.8 per sign, centred
        // at half the stack height; e.g. 3 signs give size 2.4 and offset -0.8.
        GetComponent<BoxCollider2D>().offset = new Vector2(0, -0.4f * (m_Signs.Count - 1));
        GetComponent<BoxCollider2D>().size = new Vector2(1.5f, 0.8f * m_Signs.Count);

        //activate and setup background
        transform.Find("Background").GetComponent<SpriteRenderer>().size = new Vector2(1.25f, 0.8f * m_Signs.Count);
        transform.Find("Background").gameObject.SetActive(true);

        for (int i = 0; i < m_Signs.Count; i++)
        {
            m_Signs[i].transform.localPosition = new Vector3(-0.05f, -0.8f * i, 0f);
            m_Signs[i].SetActive(true);
        }
    }
}
