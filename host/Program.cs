/*
 * The start: does what Unity does for this game and no more. It lists the scenes in build order, builds
 * the Boot scene's one object as the scene holds it (the Boot component with its AudioListener, the
 * global music AudioSources with blank clips, JsonTranslationSource and LocalizationService), at the start
 * and each time Boot loads again, wakes it, runs the stand-in's frame loop and prints the log as it goes.
 * It stops when the game quits, or after the number of frames given on the command line (600 by default).
 * The exit code is 1 when the game threw.
 */
using System;
using NoSuchStudio.Localization;
using NoSuchStudio.Localization.Source;
using UnityEngine;
using UnitySceneManager = UnityEngine.SceneManagement.SceneManager;

public static class Program
{
    static readonly string[] Scenes =
    {
        "Boot", "Splashes", "Start", "MainMenu", "Session", "Store", "HO", "Half", "RoomPuzzle",
        "Story", "ModeSelect", "ThanksForPlaying", "SysDialogues"
    };

    static readonly string[] Music =
    {
        "Audio Source", "Audio Source Normal", "Audio Source Victory", "Audio Source Defeat", "battle",
        "defeat-bg", "victory", "hideout", "minigames", "opening"
    };

    public static int Main(string[] args)
    {
        int frames = args.Length > 0 ? int.Parse(args[0]) : 600;
        Install();
        UnitySceneManager.StartWith("Boot");
        BuildBoot();

        for (int frame = 0; frame < frames && !Application.HasQuit; frame++)
            EngineLoop.Step();

        Console.WriteLine($"Stopped after {Time.frameCount} frames in scene {UnitySceneManager.GetActiveScene().name}; {EngineLoop.Exceptions.Count} exception(s).");
        return EngineLoop.Exceptions.Count == 0 ? 0 : 1;
    }

    /// <summary>Lists the scenes in build order and builds the Boot scene's object each time that scene loads.</summary>
    public static void Install()
    {
        UnitySceneManager.BuildScenes.Clear();
        UnitySceneManager.BuildScenes.AddRange(Scenes);
        UnitySceneManager.sceneLoaded += (scene, mode) => { if (scene.name == "Boot") BuildBoot(); };
    }

    static void BuildBoot()
    {
        var bootObject = new GameObject("Boot");
        bootObject.SetActive(false);
        var boot = bootObject.AddComponent<Boot>();
        boot.GlobalAudioListener = new GameObject("Main Camera").AddComponent<AudioListener>();
        boot.globalAudio = Array.ConvertAll(Music, name =>
        {
            // The music itself is missing art: each source gets a blank looping clip of its own name.
            var source = new GameObject(name).AddComponent<AudioSource>();
            source.clip = AudioClip.Create(name, 44100, 1, 44100, false);
            source.loop = true;
            return source;
        });
        boot.GlobalTranslationSource = new GameObject("TranslationSource").AddComponent<JsonTranslationSource>();
        boot.GlobalLocalizationService = new GameObject("LocalizationService").AddComponent<LocalizationService>();
        bootObject.SetActive(true);
    }
}
