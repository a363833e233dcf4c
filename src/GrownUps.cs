/*
 * Runs a grown-ups info panel. On start it finds its UI pieces by child path and wires the
 * buttons. It then parses the bundled JSON text (free or paid variant, chosen by m_IsFree), fills
 * the texts from the "en" entry or else the first entry, and arms an outside button. A tap on that
 * button goes through KidLock2, and once access is granted ShowDialog slides the panel in with an
 * anchor tween. Closing logs which social and subscribe actions happened, slides the panel out and
 * arms the button again.
 */
using Firebase.Analytics;
using MailChimp;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Target of JsonUtility.FromJson, so field names must match the JSON keys; GrownUpStuff holds one
/// entry per language.
/// </summary>
[Serializable]
public class GrownUpData
{
    public string CacheVersion;
    public GrownUpLanguage[] GrownUpStuff;
}

public class GrownUps : MonoBehaviour
{
    /// <summary>
    /// True from the start of an opening slide until the next close; Update handles Escape only
    /// while it is set.
    /// </summary>
    public bool m_Opened;

    public GameObject m_Button;

    public TextAsset m_JsonData;
    public TextAsset m_JsonDataFree;

    public MailchimpPlugin m_MailChimp;

    /// <summary>
    /// Assigned at the top of Start, so it stays null until this component has started.
    /// </summary>
    public static GrownUps m_Instance;

    private string m_DataUrl = "https://www.studio.example/moreapps/shop_GrownUp_update20180206.json";
    private string m_DataUrlFree = "https://www.studio.example/moreapps/shop_GrownUp_Free_update20180206.json";
    private string m_WebsiteLink = "https://www.studio.example";
    private string m_FaceBookLink { get { return "https://social.studio.example/facebook"; } }
    private string m_InstagramLink { get { return "https://social.studio.example/instagram"; } }

    public bool m_Amazon;
    public bool m_IsFree;

    private Text m_Title;
    private Text m_TextPart1;
    private Text m_TextPart2;
    private Text m_HowToPlay1;
    private Text m_HowToPlay2;
    private Text m_HowToPlay3;
    private Text m_HowToPlay4;
    private Text m_Footer;
    private Text m_Instructions;

    private Camera m_Camera;
    private RectTransform m_Panel;
    private RectTransform m_SlideContent;
    private UnityEngine.UI.Button m_InstagramButton;
    private UnityEngine.UI.Button m_FaceBookButton;
    private UnityEngine.UI.Button m_BackButton;
    private UnityEngine.UI.Button m_SubscribeButton;
    private InputField m_MailInput;
    private UnityEngine.UI.Button m_FooterButton;

    private GrownUpData m_GrownUpInfo;

    /// <summary>
    /// These three flags are set by the buttons and the subscribe callback, cleared on each open
    /// and reported by CloseDialog, so they describe a single session.
    /// </summary>
    private bool m_FaceBookPressed;
    private bool m_InstagramPressed;
    private bool m_SubscribePressed;

    /// <summary>
    /// Runs as a coroutine, and every Find path must exist under this object or the chained
    /// GetComponent call throws. The outside button is armed only after ApplyText, so the lock flow
    /// cannot open an empty panel from it.
    /// </summary>
    IEnumerator Start()
    {
        m_Instance = this;

        m_Camera = transform.Find("Camera").GetComponent<Camera>();
        m_Panel = transform.Find("UI/Panel").GetComponent<RectTransform>();
        m_SlideContent = m_Panel.Find("Scroll View/SlideContent").GetComponent<RectTransform>();
        m_Title = m_Panel.Find("Title").GetComponent<Text>();
        m_BackButton = m_Panel.Find("Back").GetComponent<UnityEngine.UI.Button>();
        m_TextPart1 = m_SlideContent.Find("Text1").GetComponent<Text>();
        m_TextPart2 = m_SlideContent.Find("Text2").GetComponent<Text>();
        m_HowToPlay1 = m_SlideContent.Find("HowToPlay1/Text").GetComponent<Text>();
        m_HowToPlay2 = m_SlideContent.Find("HowToPlay2/Text").GetComponent<Text>();
        m_HowToPlay3 = m_SlideContent.Find("HowToPlay3/Text").GetComponent<Text>();
        m_HowToPlay4 = m_SlideContent.Find("HowToPlay4/Text").GetComponent<Text>();
        m_FooterButton = m_SlideContent.Find("Footer/Footer").GetComponent<UnityEngine.UI.Button>();
        m_Footer = m_SlideContent.Find("Footer/Text").GetComponent<Text>();
        m_Instructions = m_SlideContent.Find("Instructions").GetComponent<Text>();
        m_InstagramButton = m_SlideContent.Find("Instagram/ButtonInstagram").GetComponent<UnityEngine.UI.Button>();
        m_FaceBookButton = m_SlideContent.Find("Facebook/ButtonFacebook").GetComponent<UnityEngine.UI.Button>();

        m_FooterButton.onClick.AddListener(WebsiteOpen);
        m_BackButton.onClick.AddListener(CloseDialog);
        m_FaceBookButton.onClick.AddListener(FacebookLike);
        m_InstagramButton.onClick.AddListener(InstagramLike);

        InitMail();

        // Waits for the parse inside DownloadGrownUpInfo to finish before ApplyText reads
        // m_GrownUpInfo.
        yield return StartCoroutine(DownloadGrownUpInfo(m_IsFree ? m_DataUrlFree : m_DataUrl));
        ApplyText();
        ActivateGrownUpButton();
    }

    void InitMail()
    {
        m_MailInput = m_SlideContent.Find("Subscribe/InputSubscribe").GetComponent<InputField>();
        m_SubscribeButton = m_SlideContent.Find("Subscribe/ButtonSubscribe").GetComponent<UnityEngine.UI.Button>();
        m_SubscribeButton.onClick.AddListener(Subscribe);
    }

    public void ActivateGrownUpButton()
    {
        if (m_Button == null) return;

        // CloseDialog calls this again when the slide-out finishes, so the listener added before is
        // removed first and one tap runs the lock once.
        m_Button.GetComponent<UnityEngine.UI.Button>().onClick.RemoveAllListeners();
        // The tap only starts the lock; the panel opens from the delegate once KidLock2 reports
        // access granted.
        m_Button.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => 
            {
                KidLock2._Instance.SetAccessGrantedDelegate(
                    () => { ShowDialog(true); });
                KidLock2._Instance.InitLock();
            });
    }

    void Update()
    {
        // In Unity, Escape also maps to the Android back key, so back closes the open panel.
        if (m_Opened && Input.GetKeyDown(KeyCode.Escape))
        {
            CloseDialog();
        }
    }

    public void CloseDialog()
    {
        // Logged on close despite its name, with each flag sent as the string "True" or "False".
        FirebaseAnalytics.LogEvent("GrownUps_Open",
            new Parameter("Instagram", m_InstagramPressed ? "True" : "False"), 
            new Parameter("Facebook", m_FaceBookPressed ? "True" : "False"),
            new Parameter("Subscribe", m_SubscribePressed ? "True" : "False"));
        ShowDialog(false);
    }

    /// <summary>
    /// Same lock flow as the outside button, except that the granted delegate also calls
    /// EnableIntroButtons(false).
    /// </summary>
    public void SaveDialogOpen()
    {
        KidLock2._Instance.SetAccessGrantedDelegate(
            () => 
            {
                ShowDialog(true);
                EnableIntroButtons(false);
            });
        KidLock2._Instance.InitLock();
    }

    void ResetFirebseEvents()
    {
        m_InstagramPressed = false;
        m_FaceBookPressed = false;
        m_SubscribePressed = false;
    }

    void EnableIntroButtons(bool value)
    {
    }

    /// <summary>
    /// Opening clears the three flags first, so the close event counts only this session.
    /// </summary>
    public void ShowDialog(bool value)
    {
        m_Opened = value;
        if(value)
        {
            ResetFirebseEvents();
        }
        else
        {
            EnableIntroButtons(true);
        }

        var tap = m_Panel.GetComponent<TweenAnchorPosition>();
        if(value)
        {
            m_Camera.enabled = true;
            tap.gameObject.SetActive(true);
        }
        // Slide distance scales with aspect ratio. At 1920×1080 it is 700 × 1920 / 1080 ≈ 1244.4,
        // so opening tweens from (1244.4, 0) to zero and closing runs the reverse.
        float width = 700f * Screen.width / Screen.height;
        tap.from = value ? new Vector3(width, 0) : Vector3.zero;
        tap.to = value ? Vector3.zero : new Vector3(width, 0);
        // Each call captures its own value, so only a closing tween turns off the camera and panel
        // when it ends.
        tap.onFinished = delegate()
        {
            if(!value)
            {
                m_Camera.enabled = false;
                tap.gameObject.SetActive(false);

                ActivateGrownUpButton();
            }
        };
        tap.Reset();
        tap.enabled = true;

        if(value)
        {
            // Recomputes the scroll height half a second after the panel has been reactivated.
            Invoke("ResizeScroll", 0.5f);
        }

        // Clears any status text left by an earlier subscribe attempt, on both open and close.
        HideSubscribeCallbackText();
    }

    /// <summary>
    /// Yields one frame, then parses the bundled TextAsset chosen by m_IsFree into m_GrownUpInfo.
    /// </summary>
    private IEnumerator DownloadGrownUpInfo(string url)
    {
        yield return null;

        m_GrownUpInfo = JsonUtility.FromJson<GrownUpData>(m_IsFree ? m_JsonDataFree.text : m_JsonData.text);
    }

    private void ApplyText()
    {
        // Matches Language against GetLanguegeType(), which returns "en". An entry whose Content
        // is null is treated as missing, and the first entry is used instead.
        GrownUpLanguage lang = m_GrownUpInfo.GrownUpStuff.FirstOrDefault(x => x.Language == GetLanguegeType());

        if(lang.Content == null)
        {
            lang = m_GrownUpInfo.GrownUpStuff.First();
        }

        m_Title.text = lang.Title;
        m_TextPart1.text = lang.Content;
        m_TextPart2.text = lang.Content2;
        m_HowToPlay1.text = lang.HowToPlay1;
        m_HowToPlay2.text = lang.HowToPlay2;
        m_HowToPlay3.text = lang.HowToPlay3;
        m_HowToPlay4.text = lang.HowToPlay4;
        m_Footer.text = lang.Footer;
        m_Instructions.text = lang.Instructions;
        // The texts have just changed length, so the scroll height is recomputed half a second
        // later.
        Invoke("ResizeScroll", 0.5f);
    }

    /// <summary>
    /// Sets the scroll content height to the sum of its direct children's heights and keeps the
    /// width. Children of 200, 300 and 150 give 650. Grandchildren are not counted, and each direct
    /// child needs a RectTransform.
    /// </summary>
    private void ResizeScroll()
    {
        float height = 0;
        foreach (Transform child in m_SlideContent.transform)
        {
            height += child.GetComponent<RectTransform>().rect.height;
        }

        m_SlideContent.sizeDelta = new Vector2(m_SlideContent.sizeDelta.x, height);
    }

    private void FacebookLike()
    {
        // The flag is set before the link opens, so CloseDialog reports the tap even if the app
        // loses focus.
        m_FaceBookPressed = true;
        Application.OpenURL(m_FaceBookLink);
    }

    private void WebsiteOpen()
    {
        Application.OpenURL(m_WebsiteLink);
    }

    private void InstagramLike()
    {
        m_InstagramPressed = true;
        Application.OpenURL(m_InstagramLink);
    }

    private string GetLanguegeType()
    {
        return "en";
    }

    /// <summary>
    /// Old status is hidden first. No connection shows TextNoInternet and an invalid address shows
    /// TextBadEmail, each returning early. A sent request shows TextSending until SubscribeCallback
    /// replaces it.
    /// </summary>
    private void Subscribe()
    {
        HideSubscribeCallbackText();

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            m_SubscribeButton.transform.Find("TextNoInternet").gameObject.SetActive(true);
            return;
        }
        if (!m_MailChimp.IsEmail(m_MailInput.text))
        {
            m_SubscribeButton.transform.Find("TextBadEmail").gameObject.SetActive(true);
            return;
        }

        m_MailChimp.AddEmail(m_MailInput.text, SubscribeCallback);

        m_SubscribeButton.transform.Find("TextSending").gameObject.SetActive(true);
    }

    /// <summary>
    /// Clears TextSending first. With error false it logs GrownUps_Subscribe and shows
    /// TextSubscribed; with error true it sets m_SubscribePressed and shows TextDone.
    /// </summary>
    void SubscribeCallback(bool error)
    {
        HideSubscribeCallbackText();

        if (!error)
        {
            FirebaseAnalytics.LogEvent("GrownUps_Subscribe");
            m_SubscribeButton.transform.Find("TextSubscribed").gameObject.SetActive(true);
        }
        else
        {
            m_SubscribePressed = true;
            m_SubscribeButton.transform.Find("TextDone").gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Deactivates the children named "Text" plus each SubscribeState name from NoInternet through
    /// Subscribed, relying on the enum order. A name with no matching child makes Find return null
    /// and the call throw.
    /// </summary>
    void HideSubscribeCallbackText()
    {
        for (SubscribeState s = SubscribeState.NoInternet; s <= SubscribeState.Subscribed; ++s)
        {
            m_SubscribeButton.transform.Find("Text" + s).gameObject.SetActive(false);
        }
    }
}
