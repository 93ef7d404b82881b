/*
 * Builds fixed per-level lookup tables once, in the static constructor, before any static member
 * is first used. Levels run from 1 to MAX_LEVELS. The background, time and move tables are keyed
 * by level. The minigame and story tables map a level to the number of the scene it unlocks.
 * starsPerLevel and MAX_STARS come from reading each level's layout through LevelGateway, and
 * HasAllStars compares the active profile's star count against them.
 */
using System.Collections.Generic;
using UnityEngine;

public class OracleData : MonoBehaviour
{
    public enum MinigameType
    {
        HO,
        Halves,
        Puzzle
    }

    /// <summary>
    /// Both limit arrays below hold exactly 90 entries, so raising MAX_LEVELS past that makes
    /// SetTimeLimits throw IndexOutOfRangeException inside the static constructor.
    /// </summary>
    public static int MAX_LEVELS = 90;
    public static int MAX_MINIGAME_HO_LEVELS = 2;
    public static int MAX_MINIGAME_HALVES_LEVELS = 7;
    public static int MAX_MINIGAME_PUZZLE_LEVELS = 9;
    /// <summary>
    /// Static initializers run in text order, so the three counts above are already set here: 2 + 7
    /// + 9 gives 18.
    /// </summary>
    public static int MAX_MINIGAMES = MAX_MINIGAME_HO_LEVELS + MAX_MINIGAME_HALVES_LEVELS + MAX_MINIGAME_PUZZLE_LEVELS;
    public static int MAX_BATTLEAUXS = 3;
    public static int FIRST_BATTLE_LEVEL = 10;

    /// <summary>
    /// Every table is filled with Dictionary.Add, so a second entry for the same key throws
    /// ArgumentException during type initialization.
    /// </summary>
    public static Dictionary<int, int> backgroundMap = new Dictionary<int, int>();
    public static Dictionary<int, List<int>> backgroundDecorationsMap = new Dictionary<int, List<int>>();
    public static Dictionary<int, int> timeMap = new Dictionary<int, int>();
    public static Dictionary<int, int> movesMap = new Dictionary<int, int>();
    public static Dictionary<int, int> minigameHORequiredLevel = new Dictionary<int, int>();
    public static Dictionary<int, int> minigameHalvesRequiredLevel = new Dictionary<int, int>();
    public static Dictionary<int, int> minigamePuzzleRequiredLevel = new Dictionary<int, int>();
    public static Dictionary<int, int> storyRequiredLevel = new Dictionary<int, int>();
    public static List<int> starsPerLevel = new List<int>();
    public static int MAX_STARS = -1;

    /// <summary>
    /// Entry i - 1 belongs to level i, as read by SetTimeLimits and SetMovesLimits, so the first
    /// value goes to level 1.
    /// </summary>
    static int[] timeLimits = new int[] { 97, 120, 264, 210, 161, 144, 332, 242, 223, 115, 282, 427, 513, 264, 290, 383, 283, 293, 484, 286, 120, 283, 495, 390, 405, 393, 399, 394, 420, 239, 388, 298, 397, 402, 271, 389, 395, 393, 406, 317, 389, 461, 393, 376, 338, 396, 442, 585, 303, 470, 434, 250, 523, 360, 598, 260, 326, 277, 362, 600, 192, 290, 364, 248, 196, 294, 458, 259, 275, 200, 300, 405, 221, 303, 524, 384, 587, 500, 434, 320, 298, 525, 535, 380, 453, 502, 453, 362, 552, 368 };
    static int[] moveLimits = new int[] { 20, 35, 40, 37, 45, 35, 55, 37, 35, 34, 39, 60, 67, 48, 50, 52, 51, 53, 61, 48, 38, 55, 76, 92, 85, 74, 75, 100, 90, 60, 67, 56, 55, 86, 35, 83, 83, 64, 82, 46, 83, 77, 52, 60, 43, 65, 79, 78, 56, 80, 95, 55, 86, 100, 99, 71, 65, 80, 77, 102, 50, 74, 80, 65, 64, 55, 60, 82, 45, 56, 85, 91, 56, 70, 100, 88, 98, 94, 86, 105, 90, 120, 125, 120, 90, 82, 97, 86, 100, 115 };

    /// <summary>
    /// Any exception thrown by these builders surfaces as a TypeInitializationException on the
    /// first use of the class.
    /// </summary>
    static OracleData()
    {
        SetBackgrounds();
        SetBackgroundDecorations();
        SetTimeLimits();
        SetMovesLimits();
        SetMinigameRequiredLevels();
        SetStoryRequiredLevels();

        LoadStarsByLevel();
    }

    /// <summary>
    /// Maps every level from 1 to 90 to a background index from 0 to 9. For example, level 20 falls
    /// in the 18 to 21 range and gets 5, and level 1 alone uses 9.
    /// </summary>
    private static void SetBackgrounds()
    {
        backgroundMap.Add(1, 9);
        backgroundMap.Add(2, 0);
        backgroundMap.Add(3, 0);
        backgroundMap.Add(4, 1);
        backgroundMap.Add(5, 1);
        backgroundMap.Add(6, 1);
        backgroundMap.Add(7, 2);
        backgroundMap.Add(8, 3);
        backgroundMap.Add(9, 3);
        backgroundMap.Add(10, 3);
        backgroundMap.Add(11, 4);
        backgroundMap.Add(12, 4);
        backgroundMap.Add(13, 4);
        backgroundMap.Add(14, 4);
        backgroundMap.Add(15, 1);
        backgroundMap.Add(16, 1);
        backgroundMap.Add(17, 1);
        for (int i = 18; i <= 21; ++i) backgroundMap.Add(i, 5);
        for (int i = 22; i <= 25; ++i) backgroundMap.Add(i, 0);
        for (int i = 26; i <= 33; ++i) backgroundMap.Add(i, 2);
        for (int i = 34; i <= 40; ++i) backgroundMap.Add(i, 7);
        for (int i = 41; i <= 44; ++i) backgroundMap.Add(i, 0);
        for (int i = 45; i <= 49; ++i) backgroundMap.Add(i, 4);
        for (int i = 50; i <= 56; ++i) backgroundMap.Add(i, 3);
        for (int i = 57; i <= 61; ++i) backgroundMap.Add(i, 5);
        for (int i = 62; i <= 66; ++i) backgroundMap.Add(i, 1);
        backgroundMap.Add(67, 4);
        backgroundMap.Add(68, 5);
        for (int i = 69; i <= 78; ++i) backgroundMap.Add(i, 6);
        backgroundMap.Add(79, 7);
        backgroundMap.Add(80, 7);
        for (int i = 81; i <= 90; ++i) backgroundMap.Add(i, 8);
    }

    /// <summary>
    /// Keys 0 to 9 cover every background index used in backgroundMap. Background 3 gets the single
    /// decoration 2, and every other background gets decorations 0 and 1.
    /// </summary>
    private static void SetBackgroundDecorations()
    {
        for (int i = 0; i <= 9; ++i) backgroundDecorationsMap.Add(i, new List<int>());
        for (int i = 0; i <= 9; ++i)
        {
            if (i == 3)
            {
                backgroundDecorationsMap[i].Add(2);
            }
            else
            {
                backgroundDecorationsMap[i].Add(0);
                backgroundDecorationsMap[i].Add(1);
            }
        }
    }

    private static void SetTimeLimits()
    {
        for (int i = 1; i <= MAX_LEVELS; ++i) timeMap.Add(i, timeLimits[i - 1]);
    }

    private static void SetMovesLimits()
    {
        for (int i = 1; i <= MAX_LEVELS; ++i) movesMap.Add(i, moveLimits[i - 1]);
    }

    private static void SetMinigameRequiredLevels()
    {
        // Keys are levels and values are the minigame's number within its kind. offset moves each
        // listed level up by one, so HO minigame 1 is keyed at level 4. The entry counts equal the
        // three MAX_MINIGAME constants.
        int offset = 1;
        minigameHORequiredLevel.Add(3 + offset, 1);
        minigameHORequiredLevel.Add(19 + offset, 2);
        minigameHalvesRequiredLevel.Add(7 + offset, 1);
        minigameHalvesRequiredLevel.Add(15 + offset, 2);
        minigameHalvesRequiredLevel.Add(33 + offset, 3);
        minigameHalvesRequiredLevel.Add(41 + offset, 4);
        minigameHalvesRequiredLevel.Add(51 + offset, 5);
        minigameHalvesRequiredLevel.Add(62 + offset, 6);
        minigameHalvesRequiredLevel.Add(76 + offset, 7);
        minigamePuzzleRequiredLevel.Add(11 + offset, 1);
        minigamePuzzleRequiredLevel.Add(23 + offset, 2);
        minigamePuzzleRequiredLevel.Add(28 + offset, 3);
        minigamePuzzleRequiredLevel.Add(37 + offset, 4);
        minigamePuzzleRequiredLevel.Add(45 + offset, 5);
        minigamePuzzleRequiredLevel.Add(56 + offset, 6);
        minigamePuzzleRequiredLevel.Add(66 + offset, 7);
        minigamePuzzleRequiredLevel.Add(72 + offset, 8);
        minigamePuzzleRequiredLevel.Add(81 + offset, 9);
    }

    private static void SetStoryRequiredLevels()
    {
        // Same shift as the minigame tables: story 1 is keyed at level 3, and story 15 at level
        // 90, the last level.
        int offset = 1;
        storyRequiredLevel.Add(2 + offset, 1);
        storyRequiredLevel.Add(4 + offset, 2);
        storyRequiredLevel.Add(6 + offset, 3);
        storyRequiredLevel.Add(8 + offset, 4);
        storyRequiredLevel.Add(9 + offset, 5);
        storyRequiredLevel.Add(10 + offset, 6);
        storyRequiredLevel.Add(13 + offset, 7);
        storyRequiredLevel.Add(20 + offset, 8);
        storyRequiredLevel.Add(34 + offset, 9);
        storyRequiredLevel.Add(46 + offset, 10);
        storyRequiredLevel.Add(60 + offset, 11);
        storyRequiredLevel.Add(69 + offset, 12);
        storyRequiredLevel.Add(74 + offset, 13);
        storyRequiredLevel.Add(79 + offset, 14);
        storyRequiredLevel.Add(89 + offset, 15);
    }

    /// <summary>
    /// Counts how many of the four unlock tables contain each level, then logs and returns false at
    /// the first level found in more than one. With the tables above, no level is shared.
    /// </summary>
    private static bool CheckOnlyOnePerLevelScene()
    {
        for (int level = 1; level <= MAX_LEVELS; ++level)
        {
            int count = (storyRequiredLevel.ContainsKey(level) ? 1 : 0) +
                        (minigameHORequiredLevel.ContainsKey(level) ? 1 : 0) +
                        (minigameHalvesRequiredLevel.ContainsKey(level) ? 1 : 0) +
                        (minigamePuzzleRequiredLevel.ContainsKey(level) ? 1 : 0);
            if (count > 1)
            {
                UnityEngine.Debug.LogWarning($"CheckOnlyOnePerLevelScene > 1 at level {level}");
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Needs LevelGateway.Read to return a layout for every level from 1 to MAX_LEVELS, since a
    /// null layout throws on Star. Index level - 1 ends up holding that level's star count.
    /// </summary>
    private static void LoadStarsByLevel()
    {
        starsPerLevel.Clear();
        MAX_STARS = 0;

        for (int level = 1; level <= MAX_LEVELS; ++level)
        {
            BoardLayout boardLayout = LevelGateway.Read(level);
            int retval = boardLayout.Star.Count;
            starsPerLevel.Add(retval);
            // Each level adds its stars plus one for the checkmark: a level with 3 stars adds 4.
            MAX_STARS += retval + 1; //OBS- +1 for MAX_STARS for the checkmark
        }
    }

    /// <summary>
    /// Returns false when there is no session profile. Otherwise the profile's count for level must
    /// reach the entry at index level plus one, so an entry of 3 needs 4. level must lie within 0
    /// to 89, or the list indexer throws.
    /// </summary>
    public static bool HasAllStars(int level)
    {
        if (SessionPlayerProfile.active == null)
            return false;

        if (SessionPlayerProfile.active.GetStarCount(level) < starsPerLevel[level] + 1)
            return false;

        return true;
    }
}

public class PairRowColumn
{
    public int Row { get; set; }

    public int Column { get; set; }
}
