// Stand-in for UnityEngine.Application (Unity engine): the save folder (UNITY_PERSISTENT_DATA_PATH points it
// elsewhere), Quit with wantsToQuit, OpenURL recorded rather than opened.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        static string _persistent;
        public static string persistentDataPath
        {
            get
            {
                if (_persistent == null)
                {
                    _persistent = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                    if (string.IsNullOrEmpty(_persistent))
                        _persistent = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "game");
                    Directory.CreateDirectory(_persistent);
                }
                return _persistent;
            }
            // Unity's persistentDataPath has no setter; this stub lets it be set and creates that
            // folder.
            set { _persistent = value; Directory.CreateDirectory(value); }
        }
        /// <summary>
        /// This stub uses the working folder, whereas Unity gives the player's own data folder.
        /// </summary>
        public static string dataPath => Directory.GetCurrentDirectory();
        public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");
        public static bool isPlaying => true;
        public static bool isEditor => false;
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static string version => "1.0";
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }

        /// <summary>Stand-in only: true once Quit went through.</summary>
        public static bool HasQuit { get; private set; }
        /// <summary>Stand-in only: the last address that OpenURL was given.</summary>
        public static string LastOpenedURL { get; private set; }

        public static event Func<bool> wantsToQuit;
        public static event Action quitting;

        public static void Quit() => Quit(0);
        /// <summary>
        /// Unity closes the player here; this stub only sets HasQuit and raises quitting, and
        /// ignores exitCode.
        /// </summary>
        public static void Quit(int exitCode)
        {
            if (wantsToQuit != null)
                foreach (Func<bool> handler in wantsToQuit.GetInvocationList())
                    if (!handler()) return;
            HasQuit = true;
            quitting?.Invoke();
        }
        public static void OpenURL(string url) { LastOpenedURL = url; Debug.Log("OpenURL: " + url); }
        internal static void Reset() { HasQuit = false; wantsToQuit = null; quitting = null; }
    }

    public enum RuntimePlatform { WindowsPlayer = 2, LinuxPlayer = 13, OSXPlayer = 1 }
}
