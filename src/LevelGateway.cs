/*
 * Stores each board layout as JSON in its own file, inside a folder relative to the working
 * directory.
 */
using System.IO;
using UnityEngine;
using Newtonsoft.Json;

public class LevelGateway : MonoBehaviour
{
    public const string folderToStoreFilesIn = "lv";

    /// <summary>
    /// Level 4 maps to file lv-4 inside that folder.
    /// </summary>
    static string GetLevelPath(int index)
    {
        return Path.Combine(folderToStoreFilesIn, string.Format("lv-{0}", index));
    }

    public static bool HasLevel(int index)
    {
        return new FileInfo(GetLevelPath(index)).Exists;
    }

    /// <summary>
    /// Returns null when the file is absent.
    /// </summary>
    public static BoardLayout Read(int level)
    {
        string path = GetLevelPath(level);
        if (!new FileInfo(path).Exists)
        {
            return null;
        }
        string json = File.ReadAllText(path);
        return JsonConvert.DeserializeObject<BoardLayout>(json);
    }

    /// <summary>
    /// Creates the folder if needed and overwrites any existing file for that level.
    /// </summary>
    public static void Write(BoardLayout layout, int level)
    {
        Directory.CreateDirectory(folderToStoreFilesIn);

        string path = GetLevelPath(level);
        string json = JsonConvert.SerializeObject(layout);
        File.WriteAllText(path, json);
    }
}
