/*
 * The main menu's replay selector. Show opens a panel whose dropdown lists the match-3 levels the
 * player has reached, and GotoLevel plays the chosen one in the match-3 scene, which starts at the
 * profile's lastM3level.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ReplayM3Manager : MonoBehaviour
{
    public GameObject panel;
    public Dropdown field;

    /// <summary>
    /// Lists levels 1 to the highest one visited; without a profile only level 1.
    /// </summary>
    public void Show()
    {
        int reached = SessionPlayerProfile.active != null ? SessionPlayerProfile.active.maxM3levelVisited : 1;
        List<string> options = new List<string>();
        for (int level = 1; level <= reached; level++)
        {
            options.Add(level.ToString());
        }
        field.ClearOptions();
        field.AddOptions(options);
        panel.SetActive(true);
    }

    /// <summary>
    /// Option 0 is level 1. The match-3 scene plays level 1 when there is no profile to record the
    /// choice in.
    /// </summary>
    public void GotoLevel()
    {
        if (SessionPlayerProfile.active != null)
        {
            SessionPlayerProfile.active.inTutorialMode = false;
            SessionPlayerProfile.active.lastM3level = field.value + 1;
        }
        SceneManager.GotoScene(Scene.M3);
    }

    public void Hide()
    {
        panel.SetActive(false);
    }
}
