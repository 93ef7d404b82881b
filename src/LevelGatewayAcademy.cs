/*
 * Stores each Cat Academy lesson layout as JSON in its own file, keyed by lesson number, in the
 * folder LevelGateway uses relative to the working directory.
 */
using System.IO;
using Newtonsoft.Json;

public static class LevelGatewayAcademy
{
    /// <summary>
    /// Lesson 2 maps to file academy-2 inside that folder.
    /// </summary>
    static string GetLevelPath(int lesson)
    {
        return Path.Combine(LevelGateway.folderToStoreFilesIn, string.Format("academy-{0}", lesson));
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
        return JsonConvert.DeserializeObject<BoardLayout>(File.ReadAllText(path));
    }

    /// <summary>
    /// Creates the folder if needed and overwrites any existing file for that lesson.
    /// </summary>
    public static void Write(BoardLayout layout, int level)
    {
        Directory.CreateDirectory(LevelGateway.folderToStoreFilesIn);
        File.WriteAllText(GetLevelPath(level), JsonConvert.SerializeObject(layout));
    }
}
