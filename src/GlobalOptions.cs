/*
 * Holds two sets of options and converts them to and from LitJson JsonData with one key per field.
 * Match3Options keeps the speed of potential matches, and GlobalOptions keeps fullscreen, music
 * and sound volume, and window size.
 */
using UnityEngine;
using LitJson;


public class Match3Options
{
    public const int MaxPotentialMatchesSpeed = 20;
    public const int DefaultPotentialMatchesSpeed = 10;

    public int PotentialMatchesSpeed = DefaultPotentialMatchesSpeed;

    public Match3Options()
    {
        PotentialMatchesSpeed = DefaultPotentialMatchesSpeed;
    }

    public JsonData ToJson()
    {
        return new JsonData
        {
            ["PotentialMatchesSpeed"] = PotentialMatchesSpeed,
        };
    }

    public void FromJson(JsonData data)
    {
        // The key must be present; the value is taken as stored, with no clamping to
        // MaxPotentialMatchesSpeed.
        PotentialMatchesSpeed = (int)data["PotentialMatchesSpeed"];
    }
}


public struct GlobalOptions
{
    public bool Fullscreen;
    public float MusicVolume;
    public float SoundVolume;
    public int WindowWidth;
    public int WindowHeight;

    public GlobalOptions(bool fs, float mv, float sv)
    {
        Fullscreen = fs;
        MusicVolume = mv;
        SoundVolume = sv;
        WindowWidth = 0;
        WindowHeight = 0;
    }

    public JsonData ToJson()
    {
        return new JsonData
        {
            ["Fullscreen"] = Fullscreen,
            ["MusicVolume"] = MusicVolume,
            ["SoundVolume"] = SoundVolume,
            ["WindowWidth"] = WindowWidth,
            ["WindowHeight"] = WindowHeight
        };
    }

    public void FromJson(JsonData data)
    {
        // These keys are read without a ContainsKey check, so they must be present.
        Fullscreen = (bool)data["Fullscreen"];
        // JsonData holds these volumes as double, so each is read as double and narrowed to float.
        MusicVolume = (float)(double)data["MusicVolume"];
        SoundVolume = (float)(double)data["SoundVolume"];
        // Window size keys are optional and fall back to 0, the same value the constructor gives.
        WindowWidth = data.ContainsKey("WindowWidth") ? (int)data["WindowWidth"] : 0;
        WindowHeight = data.ContainsKey("WindowHeight") ? (int)data["WindowHeight"] : 0;
    }
}
