/*
 * Lets the player pick a trap minigame level from a dropdown, or chooses one from the current
 * scene. The level is loaded through Addressables and the board restarts with it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.AddressableAssets;

public class BoxtrapLevelSelect : MonoBehaviour
{
    public GameObject panel;
    public BoxtrapBoard board;
    public Dropdown field;
    public BoxtrapUIController uicontroller;
    private readonly Dictionary<Scene,string> LevelMap = new Dictionary<Scene, string>();

    private void Start()
    {
        field.ClearOptions();
        field.AddOptions(new List<string>(LevelMap.Values));
    }

    public void Show()
    {
        if (!panel.activeSelf)
        {
            panel.SetActive(true);
        }
        else
        {
            panel.SetActive(false);
        }
    }

    public void GotoLevel()
    {
        // The selected option's text serves as the Addressables key.
        GotoLevel(field.options[field.value].text);
    }

    public void GotoLevel(string levelName)
    {
        LoadBoxtrapLevel(levelName);
    }

    private void LoadBoxtrapLevel(string levelName)
    {
        Addressables.LoadAssetAsync<BoxtrapLevel>(levelName).Completed += LoadedObj =>
        {
            int id = 0;
            // The numeric id follows the "Boxtrap" prefix in the asset name, so Boxtrap12 gives
            // 12; a name that does not parse leaves id at 0.
            int.TryParse(LoadedObj.Result.name.Substring("Boxtrap".Length),out id);

            uicontroller.Hajimete(id);

            board.Level = LoadedObj.Result;
            board.Restart();
            panel.SetActive(false);
        };
    }

    public void LoadLevelAccordingToScene()
    {
        // Scenes not in LevelMap load nothing, but the skip button is activated either way.
        if (LevelMap.ContainsKey(SceneManager.state))
        {
            GotoLevel(LevelMap[SceneManager.state]);
        }
        SkipButton.Activate();
    }
}
