// Stand-in for UnityEngine.SceneManagement (Unity engine): scenes by name or build index (SceneUtility names them), Single and Additive
// loads that complete at the start of the next frame, unloads, sceneLoaded. Scenes are not written, so a
// loaded scene holds only the objects made while it is active; a Single load destroys every object that is
// not marked DontDestroyOnLoad.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }
    public enum UnloadSceneOptions { None = 0, UnloadAllEmbeddedSceneObjects = 1 }

    internal sealed class SceneData
    {
        static int _handles;
        public readonly string Name;
        public readonly int Handle = ++_handles;
        public readonly List<GameObject> Roots = new List<GameObject>();
        public bool Loaded = true;
        public SceneData(string name) { Name = name; }
    }

    public struct Scene : IEquatable<Scene>
    {
        readonly SceneData _data;
        internal Scene(SceneData data) { _data = data; }
        public string name => _data?.Name;
        public int handle => _data?.Handle ?? 0;
        public int buildIndex => _data == null ? -1 : SceneManager.BuildScenes.IndexOf(_data.Name);
        /// <summary>
        /// The path always points into Assets/Scenes; Unity gives the scene asset's actual path.
        /// </summary>
        public string path => _data == null ? "" : "Assets/Scenes/" + _data.Name + ".unity";
        public bool isLoaded => _data != null && _data.Loaded;
        public int rootCount => _data?.Roots.Count(g => g) ?? 0;
        public bool IsValid() => _data != null;
        public GameObject[] GetRootGameObjects() => _data == null ? new GameObject[0] : _data.Roots.Where(g => g).ToArray();
        public bool Equals(Scene other) => ReferenceEquals(_data, other._data);
        public override bool Equals(object obj) => obj is Scene s && Equals(s);
        public override int GetHashCode() => handle;
        public static bool operator ==(Scene a, Scene b) => a.Equals(b);
        public static bool operator !=(Scene a, Scene b) => !a.Equals(b);
    }

    public static class SceneUtility
    {
        /// <summary>The scene's asset path at that build index, or an empty string outside the build list.</summary>
        public static string GetScenePathByBuildIndex(int buildIndex) =>
            buildIndex >= 0 && buildIndex < SceneManager.BuildScenes.Count ? "Assets/Scenes/" + SceneManager.BuildScenes[buildIndex] + ".unity" : "";
    }

    public static class SceneManager
    {
        /// <summary>Stand-in only: the scene names in build order, as Unity's build settings list them.</summary>
        public static readonly List<string> BuildScenes = new List<string>();

        static readonly List<SceneData> _loaded = new List<SceneData>();
        static readonly List<(string name, LoadSceneMode mode, bool unload, AsyncOperation op)> _pending = new List<(string, LoadSceneMode, bool, AsyncOperation)>();
        static SceneData _active, _dontDestroy;
        internal static float LastLoadTime;

        internal static SceneData ActiveSceneData { get { if (_active == null) StartWith("Untitled"); return _active; } }
        internal static SceneData DontDestroyScene => _dontDestroy ?? (_dontDestroy = new SceneData("DontDestroyOnLoad"));

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        /// <summary>Stand-in only: makes the named scene the one loaded and active, as when the player starts.</summary>
        public static void StartWith(string name)
        {
            _active = new SceneData(name);
            _loaded.Add(_active);
        }

        public static int sceneCount => _loaded.Count;
        public static int sceneCountInBuildSettings => BuildScenes.Count;
        public static Scene GetActiveScene() => new Scene(ActiveSceneData);
        public static bool SetActiveScene(Scene scene)
        {
            var data = _loaded.FirstOrDefault(s => new Scene(s) == scene);
            if (data == null) return false;
            var old = _active; _active = data;
            activeSceneChanged?.Invoke(new Scene(old), scene);
            return true;
        }
        public static Scene GetSceneAt(int index) => new Scene(_loaded[index]);
        /// <summary>
        /// Only an exact name matches here; Unity also accepts the scene's path.
        /// </summary>
        public static Scene GetSceneByName(string name) => new Scene(_loaded.FirstOrDefault(s => s.Name == name));
        public static Scene GetSceneByBuildIndex(int index) => index >= 0 && index < BuildScenes.Count ? GetSceneByName(BuildScenes[index]) : default;

        static string NameOf(int buildIndex)
        {
            if (buildIndex < 0 || buildIndex >= BuildScenes.Count)
                throw new ArgumentException("Scene with build index " + buildIndex + " couldn't be loaded because it is not in the build settings");
            return BuildScenes[buildIndex];
        }

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => LoadSceneAsync(sceneName, mode);
        public static void LoadScene(int sceneBuildIndex) => LoadScene(NameOf(sceneBuildIndex));
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) => LoadScene(NameOf(sceneBuildIndex), mode);
        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => LoadSceneAsync(NameOf(sceneBuildIndex));
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) => LoadSceneAsync(NameOf(sceneBuildIndex), mode);
        /// <summary>
        /// Any name is queued and later loaded as an empty scene; Unity does not load a scene that
        /// is missing from the build settings and logs an error instead.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            _pending.Add((sceneName, mode, false, op));
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) => Unload(sceneName);
        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) => Unload(NameOf(sceneBuildIndex));
        /// <summary>
        /// The scene is looked up again by name, so with two loaded scenes of one name the first in
        /// load order is unloaded, not necessarily this one; Unity unloads the given scene.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(Scene scene) => Unload(scene.name);
        /// <summary>
        /// options is ignored.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(Scene scene, UnloadSceneOptions options) => Unload(scene.name);
        static AsyncOperation Unload(string name)
        {
            // Unloading the only loaded scene is allowed here and leaves no active scene until
            // ActiveSceneData is next read, which makes an Untitled scene; Unity refuses to unload
            // the last loaded scene.
            if (_loaded.All(s => s.Name != name) && _pending.All(p => p.name != name || p.unload))
                throw new ArgumentException("Scene to unload is invalid");
            var op = new AsyncOperation();
            _pending.Add((name, LoadSceneMode.Additive, true, op));
            return op;
        }

        internal static void ProcessPending()
        {
            while (_pending.Count > 0)
            {
                var p = _pending[0];
                _pending.RemoveAt(0);
                if (p.unload) UnloadNow(p.name);
                else LoadNow(p.name, p.mode);
                p.op.Complete();
            }
        }

        static void UnloadNow(string name)
        {
            var data = _loaded.FirstOrDefault(s => s.Name == name);
            if (data == null) return;
            foreach (var g in data.Roots.ToList()) if (g) Object.DestroyImmediate(g);
            data.Loaded = false;
            _loaded.Remove(data);
            if (_active == data) _active = _loaded.FirstOrDefault();
            sceneUnloaded?.Invoke(new Scene(data));
        }

        static void LoadNow(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
                foreach (var s in _loaded.ToList()) UnloadNow(s.Name);
            var data = new SceneData(name);
            _loaded.Add(data);
            // The active scene changes here without raising activeSceneChanged; in Unity a Single
            // load raises it.
            if (mode == LoadSceneMode.Single || _active == null) _active = data;
            LastLoadTime = Time.time;
            EngineLoop.Guard(() => sceneLoaded?.Invoke(new Scene(data), mode));
        }

        internal static void Reset()
        {
            _loaded.Clear(); _pending.Clear(); _active = null; _dontDestroy = null; LastLoadTime = 0;
            sceneLoaded = null; sceneUnloaded = null; activeSceneChanged = null;
        }
    }
}
