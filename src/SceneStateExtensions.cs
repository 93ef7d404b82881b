/// <summary>
/// Maps each Scene value to the Unity scene names loaded for it. Boot maps to an empty array and
/// the others to a single name. A value not listed returns null, which reaches LoadScenes
/// unchanged.
/// </summary>
public static class SceneStateExtensions
{
    public static string[] Scenes(this Scene self)
    {
        switch (self)
        {
            case Scene.Boot: return new string[] {};
            case Scene.Splashes: return new [] {"Splashes"};
            case Scene.CalreVikLogo: return new [] {"Start"};
            case Scene.MainMenu: return new [] {"MainMenu"};
            case Scene.M3: return new [] {"Session"};
            case Scene.Store: return new [] {"Store"};
            case Scene.HO: return new[] { "HO" };
            case Scene.Half: return new[] { "Half" };
            case Scene.BoxPuzzle: return new[] { "RoomPuzzle" };
            case Scene.Story: return new[] { "Story" };
            case Scene.ModeSelect: return new[] { "ModeSelect" };
            case Scene.ThanksForPlaying: return new[] { "ThanksForPlaying" };
        }
        return null;
    }
}
