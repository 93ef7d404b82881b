/*
 * Moves the game between scenes and tracks the current one in state. GotoNextScene picks the scene
 * that follows the current one. GotoScene records the new scene and saves it to the active profile
 * when it can be resumed. It then stops all tweens and effects and loads the Unity scenes mapped
 * by SceneStateExtensions.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Effekseer;
using UnityEngine;

public static class SceneManager {
    private static readonly List<Scene> UnsavableScenes = new List<Scene> {
        Scene.Boot,
        Scene.Splashes,
        Scene.CalreVikLogo,
        Scene.MainMenu,
        Scene.M3,
        Scene.Store
    };
    
    public static Scene state { get; set; }
    
    public static void LoadScenes(params string[] sceneNames) {
        // The logo step loads MainMenu together with Start, and splashes load at once; every other
        // list goes to SceneLoader.Load unchanged.
        if (sceneNames != null && sceneNames.Length > 0 && sceneNames[0] == "Start") {
            SceneLoader.Load("MainMenu", "Start");
        } else if (sceneNames != null && sceneNames.Length > 0 && sceneNames[0] == "Splashes") {
            SceneLoader.LoadImmediate("Splashes");
        } else {
            SceneLoader.Load(sceneNames);
        }
    }

    public static void SkipScene()
    {
        Debug.Log("Requested Skip Scene");
        GotoNextScene();
    }

    public static void GotoMainMenu()
    {
        GotoScene(Scene.MainMenu);
    }
    
    public static void GotoNextScene() {
        Debug.Log("Current scene state: " + state);
        switch (state) {
            case Scene.Boot:
                // The branding folder is looked up relative to the working directory; splashes are
                // shown only when it exists.
                var folder = new System.IO.DirectoryInfo("branding");
                if (folder.Exists)
                    state = Scene.Splashes;
                else
                    state = Scene.CalreVikLogo;
                break;
            case Scene.Splashes:
                state = Scene.CalreVikLogo; break;
            case Scene.CalreVikLogo:
                state = Scene.MainMenu; break;
            case Scene.Half:
                state = Scene.M3; break;
            case Scene.HO:
                state = Scene.M3; break;
            case Scene.BoxPuzzle:
                state = Scene.M3; break;
            case Scene.ThanksForPlaying:
                state = Scene.MainMenu; break;
        }
        // States without a case, such as MainMenu or M3, keep their value, so the same scene is
        // loaded again.
        GotoScene(state);
    }
    
    public static void GotoScene(Scene scene) {
        Debug.Log("New scene state: " + scene);
        state = scene;
        // Every scene except Store resets afterHideoutScene to M3.
        if (scene != Scene.Store && SessionPlayerProfile.active != null)
        {
            SessionPlayerProfile.active.afterHideoutScene = Scene.M3;
        }
        if (!UnsavableScenes.Contains(scene) && SessionPlayerProfile.active != null) {
            SessionPlayerProfile.active.scene = scene;
            Debug.Log("SAVE player scene: " + scene);
            SessionPlayerProfile.WriteActivePlayer();
        }
        // Running tweens are killed without completing, and all effects are stopped, before the
        // new scenes load.
        DOTween.KillAll(false);
        EffekseerSystem.StopAllEffects();
        Debug.Log("Go to scene (direct access): " + scene);
        LoadScenes(state.Scenes());
    }
    
    public static void LoadScene(int scene) {
        SceneLoader.Load(System.IO.Path.GetFileNameWithoutExtension(UnityEngine.SceneManagement.SceneUtility.GetScenePathByBuildIndex(scene)));
    }
    
    public static void GotoToMainMenuFromStart() {
        state = Scene.MainMenu;
        UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync("Start");
    }
}
