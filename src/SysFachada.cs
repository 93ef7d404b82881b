/*
 * Drives the main menu: it starts the menu music, resets the logo and hides the heavy objects, and
 * turns them and the UI canvas on only when the scene state is the main menu. Its public methods
 * are button handlers that start or resume a player's journey, open story dialogues through
 * SysDialogues, open the replay selector or quit. Update fades the logo's alpha while FadeLogo is
 * set.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using static PopupText;

public class SysFachada : MonoBehaviour
{
    public ReplayM3Manager replayM3Manager;

    public GameObject[] HeavyObjects;
    public GameObject Logo;
    public GameObject Blood;

    private bool FadeLogo;

    void Start()
    {
        SoundManager.PlayNewMusic("Audio Source");
        Logo.GetComponent<SpriteRenderer>().color = Color.white;
        Logo.SetActive(true);
        Blood.SetActive(true);
        FadeLogo = false;
        EnableHeavyObjects(false);

        if (SceneManager.state == Scene.MainMenu)
        {
            GameObject.Find("CanvasUI").SetActive(true);
            EnableHeavyObjects(true);
        }

    }

    /// <summary>
    /// With saved players, loads the active user, or falls back to any user and marks it active,
    /// then has PlayersManager resume that player's saved scene; with no players, asks
    /// PlayersManager to create one.
    /// </summary>
    public void StartJourney()
    {
        if (SessionPlayerProfile.all.Count > 0)
        {
            if (SessionPlayerProfile.SetActivePlayer(SessionPlayerProfile.GetActivePlayer()) == false)
            {
                SessionPlayerProfile.LoadAnyPlayer();
                SessionPlayerProfile.SetActivePlayer(SessionPlayerProfile.active.id);
            }
            GameObject.Find("PlayersManager").GetComponent<SessionPlayersManager>().PlayAsActiveUser();
        }
        else
        {
            GameObject.Find("PlayersManager").GetComponent<SessionPlayersManager>().CreateNewPlayer();
        }
            
    }
    

    public void StartFrontHouse()
    {
        SysDialogues.Activate("front-house");
    }

    public void StartPrologue()
    {
        SysDialogues.Activate("prologue");
    }

    public void StartEnding2()
    {
        SysDialogues.Activate("ending-2");
    }

    public void QuitGame()
    {
        Application.Quit();
    }

    public void ShowReplayM3Selector()
    {
        replayM3Manager.Show();
    }

    private void EnableHeavyObjects(bool enable)
    {
        foreach (GameObject O in HeavyObjects)
        {
            O.SetActive(enable);
        }
    }

    /// <summary>
    /// Alpha drops by 0.2 per second, so a fully opaque logo reaches zero in five seconds; at zero
    /// the alpha is clamped and the fade stops.
    /// </summary>
    void Update()
    {
        if (FadeLogo)
        {
            float Vela = Logo.GetComponent<SpriteRenderer>().color.a;
            Vela = Vela - Time.deltaTime * 0.2f;
            if (Vela < 0)
            {
                Vela = 0;
                FadeLogo = false;
            }
            Logo.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, Vela);
        }
    }

}
