/*
 * Loads the Unity scenes that make up one game scene: the first name replaces everything loaded,
 * the rest are added on top. Once the last of them has loaded, it calls Hajimete on every
 * SuperInitializer in those scenes, which starts their entry points. A null or empty list loads
 * nothing.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using USceneManager = UnityEngine.SceneManagement.SceneManager;

public static class SceneLoader
{
    public static void Load(params string[] sceneNames)
    {
        if (sceneNames == null || sceneNames.Length == 0)
            return;

        AsyncOperation last = null;
        for (int i = 0; i < sceneNames.Length; i++)
        {
            last = USceneManager.LoadSceneAsync(sceneNames[i], i == 0 ? LoadSceneMode.Single : LoadSceneMode.Additive);
        }
        last.completed += operation => Initialize(sceneNames);
    }

    /// <summary>
    /// A single scene with no transition.
    /// </summary>
    public static void LoadImmediate(string sceneName)
    {
        Load(sceneName);
    }

    static void Initialize(string[] sceneNames)
    {
        foreach (string sceneName in sceneNames)
        {
            foreach (GameObject root in USceneManager.GetSceneByName(sceneName).GetRootGameObjects())
            {
                foreach (SuperInitializer initializer in root.GetComponentsInChildren<SuperInitializer>())
                {
                    initializer.Hajimete();
                }
            }
        }
    }
}
