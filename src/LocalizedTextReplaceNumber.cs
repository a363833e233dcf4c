/*
 * Localized text that, after each translation, swaps occurrences of a fixed number for a value
 * read from Firebase Remote Config under CrossPromoteUnlockTime.
 */
using UnityEngine;
using UnityEngine.UI;
using Firebase.RemoteConfig;

public class LocalizedTextReplaceNumber : LocalizedText 
{
    public int                          m_NumberToReplace = 20;

    public int                          m_NewNumber = 20;

	// Use this for initialization
    protected override void Start () 
    {

        // LongValue is cast to int, and this value is read before base.Start runs.
        m_NewNumber = (int)FirebaseRemoteConfig.GetValue("CrossPromoteUnlockTime").LongValue;

        base.Start();
	}
	
    public override void Translate(string language=null)
    {
        base.Translate(language);

        if(m_Text != null)
        {
            // Replace is plain substring substitution, so with the default 20, a "20" inside a
            // longer number such as "120" also changes.
            m_Text.text = m_Text.text.Replace(m_NumberToReplace.ToString(),m_NewNumber.ToString());
        }
        if(m_TextMesh != null)
        {
            m_TextMesh.text = m_TextMesh.text.Replace(m_NumberToReplace.ToString(),m_NewNumber.ToString());
        }

        Invoke("SetDirty",0.1f);
    }
}
