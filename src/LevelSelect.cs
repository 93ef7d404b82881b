/*
 * Lets the player jump to any of 100 match-3 levels. A dropdown lists 1 to 100, and the chosen
 * text becomes an Addressables key that is loaded asynchronously into shapesManager. Play is
 * paused while the asset loads, then resumed with the panel closed once loading completes.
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
    public ShapesManager shapesManager;
    public Board board;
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
        // Uses the option text rather than the index, so option 0 maps to "1" and loads
        // Assets/Levels/M3/1.asset.
        string Selection = field.options[ListIndex].text;
        GotoLevel(Selection);
    }
    public void GotoLevel(string levelName) {
        LoadM3Level("Assets/Levels/M3/" + levelName + ".asset");
    }

    void LoadM3Level(string levelName)
    {
        shapesManager.PausePlay();

        // The callback runs later, so the level swap, the resume and the panel close all wait for
        // the asset; until then play stays paused.
        Addressables.LoadAssetAsync<M3Level>(levelName).Completed += (AsyncOperationHandle<M3Level> LoadedObj) => 
        {
            shapesManager.LoadLevel(LoadedObj.Result);
            shapesManager.ResumePlay();
            
            panel.SetActive(false);
        };

    }

    public void LoadLevelAccordingToScene() {
        var sceneType = SceneManager.state;
    }
}
