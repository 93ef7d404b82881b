/*
 * Lets the player jump to any of 100 match-3 levels. A dropdown lists 1 to 100, and the chosen
 * text is the level number that shapesManager loads from the level store. Play is paused while
 * the level loads, then resumed with the panel closed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement;
using UnityEngine.ResourceManagement.AsyncOperations;

public class LevelSelect : MonoBehaviour
{
    public GameObject panel;
    public Oracle shapesManager;
    public SessionBoard board;
    public Dropdown field;

    void Start() {
        List<string> options = new List<string>();
        for (int index = 1; index <= 100; index++)
        {
            string val;
            val = index.ToString();
            options.Add(val);
        }
        field.ClearOptions();
        field.AddOptions(options);
    }
    void DeprecatedStart()
    {
        List<string> options = new List<string>();
        for (int index = 1; index <= 100; index++)
        {
            string val;
            val = index.ToString();
            options.Add(val);
        }
        field.ClearOptions();
        field.AddOptions(options);
    }
    /// <summary>
    /// Toggles the panel on each call.
    /// </summary>
    public void Show() {
        if (panel.activeSelf) {
            panel.SetActive(false);
        }else{
            panel.SetActive(true);
        }
    }
    public void GotoLevel() {
        int ListIndex = field.value;
        // Uses the option text rather than the index, so option 0 maps to "1" and loads level 1.
        string Selection = field.options[ListIndex].text;
        GotoLevel(Selection);
    }
    public void GotoLevel(string levelName) {
        LoadM3Level(levelName);
    }

    void LoadM3Level(string levelName)
    {
        shapesManager.PausePlay();

        // The level comes from the level store (lv/lv-N) through the oracle, so it is in place
        // when GotoLevel returns and play resumes at once.
        shapesManager.GotoLevel(int.Parse(levelName));
        shapesManager.ResumePlay();

        panel.SetActive(false);

    }

    public void LoadLevelAccordingToScene() {
        var sceneType = SceneManager.state;
    }
}
