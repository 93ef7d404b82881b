// Test helper: points the game at the repository's shipped data (Assets/, lv/) as the host's working
// directory does, gives it a temporary save folder, and loads the misc strings once per test run.
using System;
using System.IO;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

public static class GameContent
{
    static bool _ready;

    public static void Use()
    {
        if (_ready) return;
        _ready = true;
        string dir = Environment.GetEnvironmentVariable("GAME_ROOT") ?? AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(dir, "Assets", "Text", "misc.json"))) dir = Path.GetDirectoryName(dir);
        Directory.SetCurrentDirectory(dir);
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        Debug.Echo = false;
        MiscStrings.Hajimete();
    }
}
