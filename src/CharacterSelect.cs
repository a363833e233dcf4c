using UnityEngine;

//! the characters panel (Moving.CharsTable)
public class CharacterSelect : MonoBehaviour
{
    public GameObject panel;                //! the panel's content, shown while opened
    public bool opened;

    /// <summary>
    /// Clears opened together with hiding the panel, keeping the two in step.
    /// </summary>
    public void Close()
    {
        opened = false;
        panel.SetActive(false);
    }
}
