/*
 * Stores each player's progress and settings as a JSON file named after the player id in Unity's
 * persistent data folder. A master file in the same folder holds the id of the active player.
 * Hajimete must run first: it reads or creates the master, builds the sorted list of ids in all,
 * and loads the active profile, falling back to the first listed one. SetActivePlayer switches
 * players by recording the id in the master, reading that profile into active and applying its
 * window and music settings. Game code edits active in memory and saves it with WriteActivePlayer.
 */
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

public class SessionPlayerProfile : MonoBehaviour
{
    #region CONSTS
    /// <summary>
    /// Every profile file and the master file live directly in this folder, and LoadAll scans it
    /// for files ending in IKI_EXT.
    /// </summary>
    public static readonly string PLAYER_PROFILE_DIRECTORY = Application.persistentDataPath;
    public static readonly string IKI_EXT = ".iki";
    
    /// <summary>
    /// The master name has no IKI_EXT, so LoadAll never lists the master file as a player.
    /// </summary>
    public static readonly string MASTER_FILE_NAME = "master";
    
    public static readonly string DEBUG_PLAYER_ID = "DEBUG";   
    
    public static readonly float DEFAULT_MUSIC_VOLUME = 0.5f;
    public static readonly float DEFAULT_SOUND_VOLUME = 0.5f;
    #endregion CONSTS

    /// <summary>
    /// The title screen falls back to this scene when a profile's saved scene is Scene.Logo.
    /// </summary>
    public static readonly Scene DEFAULT_SCENE = Scene.Story;
    
    //CLASSES
    public class M3Config
    {
        #region CONSTS
        /// <summary>
        /// Lower and upper bound for morphSpeed; new configs start at the minimum.
        /// </summary>
        public static readonly int morphSpeedMin  = 1;
        public static readonly int morphSpeedMax  = 3;
        
        /// <summary>
        /// hintSpeedDefault matches the initial value given to hintSpeed below.
        /// </summary>
        public const int hintSpeedMax     = 20;
        public const int hintSpeedDefault = 10;
        #endregion //CONSTS
        
        /// <summary>
        /// Newtonsoft.Json writes enums as their integer values by default, so reordering these
        /// members changes what existing saves mean; the same holds for Scene.
        /// </summary>
        public enum M3Mode
        {
            Normal,
            Timed,
            LimitedMoves
        }
        
        public int     hintSpeed           = 10;
        public M3Mode  mode;
        public bool    generatePowerUps    = true;
        public bool    powerfulPowerUps    = true;
        public int     morphPowerUps       = 1;
        public int     morphSpeed          = morphSpeedMin;
        
        //FTUE
        public bool contextHelp;               //These keeps the setting 
        public bool enableContextHelp = true;  //Force the context help  
        public bool powerupsHoverHints = true; //Show powerups hover hints
        
        /// <summary>
        /// Copies every field into an existing instance, so anyone holding that instance sees the
        /// new values; a field added to the class is copied only if it is added here too.
        /// </summary>
        public void CopyTo(M3Config config)
        {
            config.hintSpeed       = hintSpeed;
            config.mode            = mode;
            config.generatePowerUps= generatePowerUps;
            config.powerfulPowerUps= powerfulPowerUps;
            config.morphPowerUps   = morphPowerUps;
            config.morphSpeed      = morphSpeed;
            
            //FTUE
            config.contextHelp     = contextHelp;
            config.enableContextHelp  = enableContextHelp;
            config.powerupsHoverHints = powerupsHoverHints;
        }


    }
    /// <summary>
    /// Window, fullscreen and volume settings are kept per player. A WindowWidth of 0 makes
    /// ApplyActivePlayerOptions leave the windowed size unchanged.
    /// </summary>
    public class GlobalConfig
    {       
        public int   WindowWidth;
        public int   WindowHeight;
        public bool  Fullscreen    = true;
        public float MusicVolume   = SessionPlayerProfile.DEFAULT_MUSIC_VOLUME;
        public float SoundVolume   = SessionPlayerProfile.DEFAULT_SOUND_VOLUME;
    }

    /// <summary>
    /// One placed store purchase: a name, a position and a sorting order, kept in the profile's
    /// store_purchased_items list.
    /// </summary>
    public class StorePurchasedItems {
        public string name;
        public float x;
        public float y;
        public int orderinlayer;
    }


    /// <summary>
    /// The whole saved state of one player, written and read as a single JSON document. Fields
    /// missing from an older save keep the initializer values below after deserialization.
    /// </summary>
    public class PlayerProfile
    {
        //VARIABLES
        public string id;
        /// <summary>
        /// The title screen treats Scene.Logo here as "no saved scene".
        /// </summary>
        public Scene scene;
        public Scene afterHideoutScene;
        public int   score;
        public int   coins;
        public bool  store_unlocked;
        public int   lastM3level = 1;
        /// <summary>
        /// Highest M3 level reached; IsMinigameUnlocked compares minigame requirements against it.
        /// </summary>
        public int   maxM3levelVisited = 1;
        public M3Config m3Config = new M3Config();
        public GlobalConfig globalConfig = new GlobalConfig();
        /// <summary>
        /// Has one slot per StoreItems.Item value and is indexed by casting the enum to int, so the
        /// enum values must run from 0 without gaps.
        /// </summary>
        public int[] store_items = new int[System.Enum.GetValues(typeof(StoreItems.Item)).Length];

        public int lastStorySeen = -1;
        public int lastModePanel; //0 -> M3, 1 -> Arcade
        public int lastSceneSubtypeRequested = -1; //-1 means "do not load this level". 0..n is the number of level request to loader
        
        public static int DEFAULT_BATTLE_ENERGY = 1000;
        public static int DEFAULT_BATTLE_ENERGY_RECOVERY = 100;
        public static int DEFAULT_BATTLE_ATTACK = 2;
        public static int DEFAULT_BATTLE_POWER_RATE = 3;
        public static int DEFAULT_BATTLE_AUX_RATE = 3;
        public static int BOMB_AT_BOSS_ATTACK_POWER = 1000;

        public int battle_energy = DEFAULT_BATTLE_ENERGY;
        public int battle_attack       = DEFAULT_BATTLE_ATTACK;
        public int battle_power_rate   = DEFAULT_BATTLE_POWER_RATE;
        /// <summary>
        /// Steps that AwardLoot adds to battle_energy, battle_attack and battle_power_rate.
        /// </summary>
        public static int M3BattleHP_Improvement = 100;
        public static int M3BattleAttack_Improvement = 1;
        public static int M3PowerUpLoadingSpeed_Improvement = 1;
        /// <summary>
        /// Kept for the session only, not saved: the dialogue typing sound (0 off, above 0 on) and
        /// the number of menu candles lit so far.
        /// </summary>
        public static int typewritersound = 1;
        public static int CandlesOn;

        public static int MAX_STARS_PER_LEVEL = 5;
        /// <summary>
        /// One byte per level, used as a bit set of collected stars; star indices 0 to
        /// MAX_STARS_PER_LEVEL-1 are passed as the bit positions.
        /// </summary>
        public byte[] stars = new byte[OracleData.MAX_LEVELS];
        /// <summary>
        /// A bit set per level: bit 0 marks normal mode, bit 1 timed mode and bit 2 limited moves,
        /// as the accessors below use them.
        /// </summary>
        public byte[] completion = new byte[OracleData.MAX_LEVELS];
        /// <summary>
        /// One flat array for all minigame kinds; GetMinigameCompletedPos maps a kind and a 1-based
        /// level to its slot.
        /// </summary>
        public bool[] minigameCompleted = new bool[OracleData.MAX_MINIGAMES];
        public int[] battleAux = new int[OracleData.MAX_BATTLEAUXS];
         public int[] battleAuxRate = new int[]
         {
             DEFAULT_BATTLE_AUX_RATE,
             DEFAULT_BATTLE_AUX_RATE,
             DEFAULT_BATTLE_AUX_RATE
         };

         public List<StorePurchasedItems> store_purchased_items = new List<StorePurchasedItems>();
        public int[] extendMoves = new int[OracleData.MAX_LEVELS];
        public int[] extendTime = new int[OracleData.MAX_LEVELS];
        public int[] powerupDashboard = new int[4];
        public int[] _data_time = new int[OracleData.MAX_LEVELS];
        public int[] _data_moves = new int[OracleData.MAX_LEVELS];
        /// <summary>
        /// Level is a zero-based index into the per-level arrays of size OracleData.MAX_LEVELS; an
        /// out-of-range level throws IndexOutOfRangeException.
        /// </summary>
        public int GetExtendMoves(int level)
        {
            return extendMoves[level];
        }
        public void SetExtendMoves(int level, int moves)
        {
            extendMoves[level] = moves;
        }
        public int GetExtendTime(int level)
        {
            return extendTime[level];
        }
        public void SetExtendTime(int level, int time)
        {
            extendTime[level] = time;
        }
        /// <summary>
        /// Tests the bit numbered index in this level's star byte.
        /// </summary>
        public bool HasStar( int level, int index)
        {
            return UtilitySessions.IsBitSet(stars[level], index);
        }
        public void SetGotStar(int level, int index)
        {
            UtilitySessions.SetBit(ref stars[level], index);
        }
        /// <summary>
        /// Checks only the first MAX_STARS_PER_LEVEL star indices, so higher bits are never
        /// counted. For example, stars collected at indices 0 and 3 give 2.
        /// </summary>
        public int GetStarCount(int level)
        {
            int count = 0;
            for (int i = 0; i < MAX_STARS_PER_LEVEL; ++i)
            {
                if (HasStar(level, i))
                    ++count;
            }
            return count;
        }
        /// <summary>
        /// Sums GetStarCount over every level slot; levels never played contribute 0.
        /// </summary>
        public int GetCollectedStarsCount()
        {
            int count = 0;
            for (int i = 0; i < OracleData.MAX_LEVELS; ++i)
            {
                count += GetStarCount(i);
            }

            return count;
        }
        public bool IsNormalCompleted(int level)
        {
            return UtilitySessions.IsBitSet(completion[level], 0);
        }
        public void setNormalCompleted(int level)
        {
            UtilitySessions.SetBit(ref completion[level], 0);
        }
        public bool IsTimedCompleted(int level)
        {
            return UtilitySessions.IsBitSet(completion[level], 1);
        }
        public void setTimedCompleted(int level)
        {
            UtilitySessions.SetBit(ref completion[level], 1);
        }
        public bool IsLimitedMovesCompleted(int level)
        {
            return UtilitySessions.IsBitSet(completion[level], 2);
        }
        public void setLimitedMovesCompleted(int level)
        {
            UtilitySessions.SetBit(ref completion[level], 2);
        }

        /// <summary>
        /// A level counts as completed if it was finished in any of the three modes.
        /// </summary>
        public bool IsLevelCompleted(int level)
        {
            return IsNormalCompleted(level) || IsTimedCompleted(level) || IsLimitedMovesCompleted(level);
        }

        public int GetCompletedLevelCount()
        {
            int count = 0;

            for(int i = 0; i < OracleData.MAX_LEVELS; ++i ) {
                count += IsLevelCompleted(i) ? 1 : 0;
            }

            return count;
        }

        /// <summary>
        /// Slots are laid out HO first, then Halves, then Puzzle. A skips the earlier kinds and B
        /// turns the 1-based level into an offset, so Halves level 2 lands at
        /// MAX_MINIGAME_HO_LEVELS + 1. An unknown kind is placed like HO, and HO level 0 gives -1,
        /// which throws.
        /// </summary>
        int GetMinigameCompletedPos(OracleData.MinigameType minigameType, int minigameLevel)
        {
            int A;
            switch (minigameType)
            {
                case OracleData.MinigameType.HO:
                    A = 0;
                    break;
                case OracleData.MinigameType.Halves:
                    A = OracleData.MAX_MINIGAME_HO_LEVELS;
                    break;
                case OracleData.MinigameType.Puzzle:
                    A = OracleData.MAX_MINIGAME_HO_LEVELS + OracleData.MAX_MINIGAME_HALVES_LEVELS;
                    break;
                default:
                    A = 0;
                    break;
            }

            int B = minigameLevel - 1;
            return A + B;
        }
        public bool IsMinigameCompleted(OracleData.MinigameType minigameType, int minigameLevel)
        {
            return minigameCompleted[GetMinigameCompletedPos(minigameType, minigameLevel)];
        }
        public void SetMinigameCompleted(OracleData.MinigameType minigameType, int minigameLevel, bool value = true)
        {
            minigameCompleted[GetMinigameCompletedPos(minigameType, minigameLevel)] = value;
        }
        /// <summary>
        /// Walks levels 1 to max of each kind through the same mapping, so it counts only slots
        /// inside the three blocks.
        /// </summary>
        public int GetCompletedMinigameCount()
        {
            int count = 0;

            for (int i = 1; i <= OracleData.MAX_MINIGAME_HO_LEVELS; ++i)
            {
                count += IsMinigameCompleted(OracleData.MinigameType.HO, i) ? 1 : 0;
            }

            for (int i = 1; i <= OracleData.MAX_MINIGAME_HALVES_LEVELS; ++i)
            {
                count += IsMinigameCompleted(OracleData.MinigameType.Halves, i) ? 1 : 0;
            }

            for (int i = 1; i <= OracleData.MAX_MINIGAME_PUZZLE_LEVELS; ++i)
            {
                count += IsMinigameCompleted(OracleData.MinigameType.Puzzle, i) ? 1 : 0;
            }

            return count;
        }
        /// <summary>
        /// Gets from KeyByValue the M3 level paired with this minigame level in the kind's
        /// requirement table, and reports the minigame unlocked once maxM3levelVisited has reached
        /// that level. Unknown kinds are always locked.
        /// </summary>
        public bool IsMinigameUnlocked(OracleData.MinigameType minigameType, int minigameLevel)
        {
            switch (minigameType)
            {
                case OracleData.MinigameType.HO:
                    int minigameHOLevel = UtilitySessions.KeyByValue<int, int>(OracleData.minigameHORequiredLevel, minigameLevel);
                    return maxM3levelVisited >= minigameHOLevel;
                case OracleData.MinigameType.Halves:
                    int minigameHalvesLevel = UtilitySessions.KeyByValue<int, int>(OracleData.minigameHalvesRequiredLevel, minigameLevel);
                    return maxM3levelVisited >= minigameHalvesLevel;
                case OracleData.MinigameType.Puzzle:
                    int minigamePuzzleLevel = UtilitySessions.KeyByValue<int, int>(OracleData.minigamePuzzleRequiredLevel, minigameLevel);
                    return maxM3levelVisited >= minigamePuzzleLevel;
                default:
                    return false;
            }
        }

        public bool IsStoreUnlocked()
        {
            return store_unlocked;
        }

        /// <summary>
        /// Marks ownership with 1; HasStoreItem accepts any positive value.
        /// </summary>
        public void SetGotStoreItem(StoreItems.Item item)
        {
            store_items[(int)item] = 1;
        }

        public bool HasStoreItem(StoreItems.Item item)
        {
            return store_items[(int)item] > 0;
        }

        /// <summary>
        /// Index must be 0 to 3, the fixed size of powerupDashboard.
        /// </summary>
        public int GetPowerUpDashboard(int index)
        {
        
            return powerupDashboard[index];
        }
        public void SetPowerUpDashboard(int index, int value)
        {
        
            powerupDashboard[index] = value;
        }       

        /// <summary>
        /// A dialogue reward raises one battle stat by its improvement step; NONE changes nothing.
        /// </summary>
        public void AwardLoot(LootAction loot)
        {
            switch (loot)
            {
                case LootAction.HP: battle_energy += M3BattleHP_Improvement; break;
                case LootAction.ATTACK: battle_attack += M3BattleAttack_Improvement; break;
                case LootAction.POWERUP: battle_power_rate += M3PowerUpLoadingSpeed_Improvement; break;
            }
        }


        #region TUTORIALS    
        public int lastTutorial;               //Last completed tutorial
        /// <summary>
        /// Read and written as a bit set through IsTutorialComplete and SetTutorialComplete; a byte
        /// holds at most eight tutorial flags.
        /// </summary>
        public byte completedTutorials;        //List of completed tutorials, 0x01 -> Tutorial 1
        public bool inTutorialMode;            //The last scene session was a tutorial
        #endregion

        #region FTUE
        public bool IsTutorialComplete(int tutorial)
        {
            return UtilitySessions.IsBitSet(completedTutorials, tutorial);
        }
        
        public void SetTutorialComplete(int tutorial)
        {
            UtilitySessions.SetBit(ref completedTutorials, tutorial);
        }
        #endregion//FTUE
    }

    /// <summary>
    /// The contents of the master file; active_id names the profile to load at start.
    /// </summary>
    public class Master
    {
        public string active_id;
    }

    //
    // METHODS
    //

    public static void Hajimete()
    {
        // load all 
        master = ReadMaster();

        // A missing master file means a first run. A master with no active player is created and
        // saved, so later reads find a file.
        if (master == null)
        {
            // No master file -> initialize default data, write & load it
            master = new Master();
            master.active_id = "";
            WriteMaster(master);
        } 

        // The id list must be built before the fallback below, which picks from it.
        LoadAll();
        
        // This is null when the master names no existing profile, for example after that profile's
        // file was deleted.
        active = ReadPlayer(master.active_id);
        
        // Only the profile object is loaded here. The master keeps its old id, and no display
        // options are applied until SetActivePlayer runs.
        if (active == null && all.Count > 0)
        {
            LoadAnyPlayer();
        }
    }

    // create & set active the debug player
    public static void CreateDebugPlayerProfile()
    {
        // Overwrites any existing debug profile with a fresh one. The list in all is not refreshed
        // here, so PlayerDebugExists reports the new file only after LoadAll.
        WritePlayer(new PlayerProfile { id = DEBUG_PLAYER_ID });
        SetDebugPlayerActive();
    }
    
    public static void SetDebugPlayerActive()
    {
        SetActivePlayer(DEBUG_PLAYER_ID);
    }

    public static bool PlayerDebugExists()
    {
        return PlayerExists(DEBUG_PLAYER_ID);
    }

    static string GetPlayerProfilePath(string id)
    {
        // Joins the folder with id plus IKI_EXT; the id is used unchanged as the file name.
        string playerProfilePath = Path.Combine (PLAYER_PROFILE_DIRECTORY, id + IKI_EXT);
        return playerProfilePath;
    }
        
    public static PlayerProfile ReadPlayer(string id)
    {
        string playerProfilePath = GetPlayerProfilePath(id);
        
        // Returns null for a missing file so callers can fall back to another player; a malformed
        // file still throws from the deserializer.
        if (!new FileInfo(playerProfilePath).Exists)
        {
            return null;
        }

        string json = File.ReadAllText(playerProfilePath);
        return JsonConvert.DeserializeObject<PlayerProfile>(json);
    }    

    public static void WritePlayer(PlayerProfile playerProfile)
    {
        string playerProfilePath = GetPlayerProfilePath(playerProfile.id);
        
        string json = JsonConvert.SerializeObject(playerProfile);
        // Replaces the whole file, creating it if needed. The list in all is not updated, so
        // callers run LoadAll afterwards when they need it.
        File.WriteAllText(playerProfilePath, json);
    }

    /// <summary>
    /// Re-reading discards any unsaved changes made to active in memory. If the file has vanished,
    /// active becomes null.
    /// </summary>
    public static void ReadActivePlayer()
    {
        if (active == null)
        {
            Debug.LogWarning("No active player to read!");
            return;
        }
        
        Debug.Log("ReadActivePlayer");
        active = ReadPlayer(active.id);
    }

    public static void WriteActivePlayer()
    {
        if (active == null)
        {
            Debug.LogWarning("No active player to write!");
            return;
        }

        Debug.Log("WriteActivePlayer");
        // Saves every change made to active since it was last read.
        WritePlayer(active);
    }

    /// <summary>
    /// Removes only the file and leaves all and master unchanged. Callers rebuild the list with
    /// LoadAll and may need to pick a new active player.
    /// </summary>
    public static bool DeletePlayer(string id)
    {
        string playerProfilePath = GetPlayerProfilePath(id); 
        
        FileInfo fileInfo = new FileInfo(playerProfilePath);

        if (!fileInfo.Exists)
        {
            Debug.Log("Player profile (" + id + ") deletion failed. File not found: " + playerProfilePath);
            return false;
        }
        
        fileInfo.Delete();
        return true;
    }

    // Path of the master file, which holds the active player id
    public static string GetMasterPath()
    {
        return Path.Combine(PLAYER_PROFILE_DIRECTORY, MASTER_FILE_NAME);
    }

    public static Master ReadMaster()
    {
        string masterPath = GetMasterPath();
        if (!new FileInfo(masterPath).Exists)
        {
            return null;
        }
        
        // Returns null only for a missing file; that null drives the first-run branch in Hajimete.
        return JsonConvert.DeserializeObject<Master>(File.ReadAllText(masterPath));
    }
    
    public static void WriteMaster(Master master)
    {
        string masterPath = GetMasterPath();
        
        string json = JsonConvert.SerializeObject(master);
        File.WriteAllText(masterPath, json);
    }

    // Load in memory a list of the players
    public static void LoadAll()
    {
        // The list is cleared first so repeated calls rebuild it instead of appending duplicates.
        all.Clear();
        DirectoryInfo dirInfo = new DirectoryInfo(PLAYER_PROFILE_DIRECTORY);

        if (!dirInfo.Exists)
        {
            return;
        }

        foreach (FileInfo fi in dirInfo.GetFiles("*" + IKI_EXT))
        {
            // Strips the extension to recover the id; for example, a file named p1.iki yields p1.
            string playerName = fi.Name.Replace(fi.Extension, "");
            all.Add(playerName);
        }
        
        // Sorting makes the list order, and so the player LoadAnyPlayer picks, independent of file
        // system order.
        all.Sort();
    }
    
    /// <summary>
    /// Loads the first id in sorted order into active without touching the master or the screen
    /// settings. Does nothing when no profiles exist.
    /// </summary>
    public static void LoadAnyPlayer()
    {
        if (all.Count > 0)
        {
            active = ReadPlayer(all[0]);
        }
    }   

    /// <summary>
    /// The master is written before the profile is read, so the id is recorded even when the read
    /// fails and false is returned. On success the stored window and music settings are applied at
    /// once.
    /// </summary>
    public static bool SetActivePlayer(string id)
    {
        master.active_id = id;
        WriteMaster(master);
        active = ReadPlayer(id);

        if (active != null)
        {
            ApplyActivePlayerOptions();
        }

        return active != null;
    }

    /// <summary>
    /// There are three cases. Windowed with a saved width restores that size, e.g. Fullscreen false
    /// with 1280 by 720 gives a 1280x720 window. Windowed with width 0 only leaves fullscreen.
    /// Fullscreen takes the monitor's current resolution.
    /// </summary>
    public static void ApplyActivePlayerOptions()
    {
        Screen.fullScreen = active.globalConfig.Fullscreen;
        if (active.globalConfig.Fullscreen == false && active.globalConfig.WindowWidth > 0)
        {
            Screen.SetResolution(active.globalConfig.WindowWidth, active.globalConfig.WindowHeight, false);
        }
        else if (active.globalConfig.Fullscreen == true)
        {
            Screen.SetResolution(Screen.currentResolution.width, Screen.currentResolution.height, true);
        }

        SessionsAudioManager.SetMusicVolume(active.globalConfig.MusicVolume);
    }

    /// <summary>
    /// Returns the id recorded in the master, which can differ from active.id after LoadAnyPlayer.
    /// </summary>
    public static string GetActivePlayer()
    {
        return master.active_id;
    }

    /// <summary>
    /// Answers from the cached list, so it reflects only the files present at the last LoadAll.
    /// </summary>
    public static bool PlayerExists(string id)
    {
        return all.Contains(id);
    }
    
    public static int GetPlayerCount()
    {
        return all.Count;
    }

    
    /// <summary>
    /// Sorted profile ids filled by LoadAll and shared by every caller of these static methods.
    /// </summary>
    public static List<string> all = new List<string>();
    
    /// <summary>
    /// The loaded profile that game code edits; null until a profile has been read.
    /// </summary>
    public static PlayerProfile active = null;
    /// <summary>
    /// Null until Hajimete runs; SetActivePlayer and GetActivePlayer dereference it without
    /// checking.
    /// </summary>
    public static Master master        = null;
}
