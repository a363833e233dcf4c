using System;

/// <summary>
/// The grown-ups page texts in one language (an entry of GrownUpData.GrownUpStuff).
/// </summary>
[Serializable]
public struct GrownUpLanguage
{
    public string Language;
    public string Title;
    public string Content;
    public string Content2;
    public string HowToPlay1;
    public string HowToPlay2;
    public string HowToPlay3;
    public string HowToPlay4;
    public string Footer;
    public string Instructions;
}
