using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A text that is (re)translated from the text it had at start; the game ships English only, so
/// the translation is the source text itself.
/// </summary>
public class LocalizedText : MonoBehaviour
{
    public Text m_Text;
    public TextMesh m_TextMesh;

    private string m_SourceText;

    protected virtual void Start()
    {
        m_Text = GetComponent<Text>();
        m_TextMesh = GetComponent<TextMesh>();
        m_SourceText = m_Text != null ? m_Text.text : m_TextMesh != null ? m_TextMesh.text : null;

        Translate();
    }

    public virtual void Translate(string language = null)
    {
        if (m_Text != null)
        {
            m_Text.text = m_SourceText;
        }
        if (m_TextMesh != null)
        {
            m_TextMesh.text = m_SourceText;
        }
    }

    protected void SetDirty()
    {
        // Unity rebuilds the text layout itself after the change; nothing more to do.
    }
}
