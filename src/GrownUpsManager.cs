/*
 * Holds the grown-ups page strings until LoadGrownUps copies the title, both contents and the
 * footer into their UI texts; NoInternetAndBackup shows the no-connection message instead.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The grown-ups page read from the catalog's XML (see XMLParser).
/// </summary>
public class GrownUpsManager : MonoBehaviour
{
    public string grownUpsTitle;
    public string grownUpsContent;
    public string grownUpsContent2;
    public string grownUpsFooter;
    // Store links of the game.
    public string grownUpsIOS;
    /// <summary>
    /// These links are kept with the page texts, but LoadGrownUps shows none of them.
    /// </summary>
    public string grownUpsGoogle;
    public string grownUpsAmazon;
    public string grownUpsWP8;

    public Text title;
    public Text content;
    public Text content2;
    public Text footer;
    public GameObject noInternetMessage;

    public void LoadGrownUps()
    {
        title.text = grownUpsTitle;
        content.text = grownUpsContent;
        content2.text = grownUpsContent2;
        footer.text = grownUpsFooter;
        print("GrownUps page: " + grownUpsTitle);
    }

    public void NoInternetAndBackup()
    {
        // Only switches the message on; nothing here hides it again.
        noInternetMessage.SetActive(true);
        print("GrownUps page: no connection and no stored copy");
    }
}
