/*
 * Shows a lock dialog that asks a randomly chosen question and checks a typed numeric answer.
 * Start keeps the parent object across scene loads, registers the static instance, and wires
 * keypad buttons 1 to 9 plus two close buttons that call the locked delegate. InitLock picks a
 * question, clears the input and slides the panel in, and each keypad press appends a digit and
 * re-checks. At two digits, a match calls the unlock delegate and a mismatch calls the locked
 * delegate, and both close the dialog.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class KidLock2 : MonoBehaviour 
{
    public static KidLock2                      _Instance = null;
    
    public bool                                 m_Opened = false;
    public string[]                             m_Questions;
    /// <summary>
    /// Must be index-aligned with m_Questions, because CheckAnswer compares the whole typed string
    /// with the entry at m_QuestionID.
    /// </summary>
    public string[]                             m_Answers;
    
    private int                                 m_QuestionID = 0;
    private string                              m_CurrentAnswer;
    
    private Text                                m_QuestionText = null;
    private Text                                m_AnswerText = null;

    public Image                                m_Fade;

    public UnlockDelegate                       m_DelegateUnlock = null;
    public UnlockDelegate                       m_DelegateLocked = null;

    public Button                               m_PlayButton;

    void OnLevelWasLoaded()
    {
        GameObject world = GameObject.Find("world");
        if(world != null)
        {
            // Rebinds the play button in each newly loaded scene that has a "world" object; scenes
            // without one keep the previous reference.
            m_PlayButton = world.transform.Find("playbutoon_h/playbutoon (1)").GetComponent<Button>();
        }
    }
        
    void Start () 
    { 
        // The parent survives scene loads, which is why OnLevelWasLoaded must look up m_PlayButton
        // again.
        DontDestroyOnLoad(transform.parent.gameObject);

        _Instance = this;

        for(int i=1;i<=9;++i)
        {
            // Keypad children are named by their digit. Because button is declared inside the
            // loop, each listener captures its own transform and passes that name to AddNumber.
            Transform button = transform.Find("Panel/" + i);

            button.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(delegate { AddNumber(button.name); } );
        }

        m_QuestionText = transform.Find("Panel/QuestionText").GetComponent<Text>();
        m_AnswerText = transform.Find("Panel/AnswerText").GetComponent<Text>();

        transform.Find("Panel/BackgroundBack").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(delegate
                                                                                                          {
                                                                                                            EnableDialog(false);
                                                                                                            if(m_DelegateLocked != null)
                                                                                                            {
                                                                                                               m_DelegateLocked();
                                                                                                            }
                                                                                                          });

        transform.Find("Panel/Back").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(delegate
                                                                                                          {
                                                                                                             EnableDialog(false);
                                                                                                            if(m_DelegateLocked != null)
                                                                                                            {
                                                                                                               m_DelegateLocked();
                                                                                                            }
                                                                                                          });
	}

    public void InitLock()
    {         
        // The integer overload of Random.Range excludes its maximum, so the index stays within 0
        // to Length-1. An empty array gives 0, and the lookup below then throws.
        m_QuestionID = UnityEngine.Random.Range(0,m_Questions.Length);
        m_QuestionText.text = m_Questions[m_QuestionID];
        m_CurrentAnswer = "";
        RedrawInput();     
            
        EnableDialog(true);

        if(m_PlayButton != null)
        {
            m_PlayButton.isActive = false;
        }
    }

    public void EnableDialog(bool value)
    {
        // Tweens the fade overlay toward half-transparent black when opening and toward fully
        // transparent when closing.
        TweenTextColor.Begin(m_Fade.gameObject, 0.5f, (value ? new Color(0,0,0,0.5f) : new Color(0,0,0,0)));

        TweenAnchorPosition tween = transform.Find("Panel").GetComponent<TweenAnchorPosition>();
        // Opening slides the panel from 500 units up down to the origin, and closing reverses
        // this.
        tween.from = (value ? new Vector3(0,500,0) : Vector3.zero);
        tween.to = (value ? Vector3.zero : new Vector3(0,500,0));
        tween.Reset();
        tween.enabled = true;
   
        m_Opened = value;
    }

    public void SetAccessGrantedDelegate(UnlockDelegate del)
    {
        m_DelegateUnlock = del;
    }

    public void SetAccessDeniedDelegate(UnlockDelegate del)
    {
        m_DelegateLocked = del;
    }

    public void AddNumber(string value)
    {
        // Digits accumulate as a string, so order and leading zeros are kept exactly as typed.
        m_CurrentAnswer += value;

        RedrawInput();

        CheckAnswer();
    }

    void RedrawInput()
    {
        m_AnswerText.text = m_CurrentAnswer;
    }

    void CheckAnswer()
    {
        // Nothing is judged before two characters. Example: with stored answer "15", pressing 1
        // only redraws, and pressing 5 makes "15" and unlocks. A stored answer of another length
        // never matches, since the check at two digits already decides.
        if(m_CurrentAnswer.Length < 2)
            return;
        
        if(m_CurrentAnswer==m_Answers[m_QuestionID])
        {
            if(m_DelegateUnlock!=null)
            {
                // The unlock delegate runs before the dialog starts closing.
                m_DelegateUnlock();            
            }

            EnableDialog(false);
        }
        else
        {
            if(m_DelegateLocked!=null)
            {
                m_DelegateLocked();
            }

                EnableDialog(false);
        }
    }
}
