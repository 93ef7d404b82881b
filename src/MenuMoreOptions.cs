/*
 * Shows and hides a secondary menu panel whose buttons each forward to one Oracle request. The
 * hideout button is visible only when an active profile exists and has the store unlocked, and
 * this is checked each time Activate opens the panel.
 */
using UnityEngine;

public class MenuMoreOptions : MonoBehaviour
{
    public Oracle				oracle;

    public GameObject           gotoTimHideoutButton;

    public void Activate()
    {
        gotoTimHideoutButton.SetActive(SessionPlayerProfile.active != null && SessionPlayerProfile.active.IsStoreUnlocked());
        gameObject.SetActive(true);
    }

    public void Deactivate()
    {
        gameObject.SetActive(false);
    }

    public void ShowStatusWindow()
    {
        oracle.OnStatusRequest();
    }

    public void ShowGameModeWindow()
    {
        oracle.OnGameModeRequest();
    }

    public void ShowOptionsWindow()
    {
        oracle.OnOptionsRequest();
    }

    public void ShowLevelsWindow()
    {
        oracle.OnLevelSelectionRequest();
    }

    public void ShowMinigamesWindow()
    {
        oracle.OnMinigameSelectionRequest();
    }

    public void ShowGotoHideoutWindow()
    {
        oracle.OnGotoHideoutRequest();
    }
}
