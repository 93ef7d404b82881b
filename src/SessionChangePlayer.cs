/*
 * Shows a welcome frame that names the active player and opens player management on request.
 */
using UnityEngine;

public class SessionChangePlayer : MonoBehaviour
{
    public GameObject frame;
    public GameObject lblWelcome;
    public GameObject lblIfNotYou;
    public SessionPlayersManager playersManager;

    /// <summary>
    /// Hides the 'if not you' label first; UpdatePlayerName shows it again only when a player is
    /// active.
    /// </summary>
    public void Hajimete()
    {
        lblIfNotYou.SetActive(false);
        UpdatePlayerName();
        Debug.Log("Hajimete SessionChangePlayer");
    }

    public void UpdatePlayerName()
    {
        // With no active profile the whole frame is hidden and the labels keep their old state;
        // otherwise the profile's id replaces |USER| in the welcome text.
        if (SessionPlayerProfile.active != null)
        {
            string playerName = SessionPlayerProfile.active.id;
            lblWelcome.GetComponent<TMPro.TMP_Text>().text = MiscStrings.Get("main-welcome2").Replace( "|USER|", playerName );
            lblIfNotYou.SetActive(true);
            frame.SetActive(true);

        }
        else
        {
            frame.SetActive(false);
        }
    }

    public void ShowPlayersWindow()
    {

        
        playersManager.ShowPlayerManagement();
    }
}
