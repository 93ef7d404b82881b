// Stand-in for UnityEngine.AddressableAssets (Addressables package): a load reads the file named by
// the key under the content root (the working directory unless ContentRoot says otherwise) and
// completes inside the call. Text files become TextAssets, PNG/JPEG files Texture2Ds or Sprites (blank,
// sized from the image header through ImageConversion.LoadImage), JSON files ScriptableObjects of the asked type; each is named after the
// file without its extension. A key without an extension also matches a single file `<key>.<ext>`.
// A label maps to the folder `Assets/Labels/<label>/` under the content root: LoadAssetsAsync loads
// every file directly inside it, in ordinal name order. An unknown key or label fails the load
// (Status Failed, Result null) and logs an InvalidKeyException, as Addressables does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.AddressableAssets
{
    public class InvalidKeyException : Exception
    {
        public InvalidKeyException(object key, Type type, string root)
            : base("No Location found for Key=" + key + ", Type=" + type + " (content root " + root + ")") { }
    }

    public static class Addressables
    {
        /// <summary>Stand-in only: the folder that keys and labels are read under; null means the working directory.</summary>
        public static string ContentRoot { get; set; }

        static string Root => Path.GetFullPath(string.IsNullOrEmpty(ContentRoot) ? Directory.GetCurrentDirectory() : ContentRoot);

        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key)
        {
            var op = new AddressablesOperation<TObject>();
            string path = ResolveFile(key);
            if (path == null)
            {
                Debug.LogException(new InvalidKeyException(key, typeof(TObject), Root));
                op.Finish(AsyncOperationStatus.Failed, default);
            }
            else if (AssetFiles.TryLoad(typeof(TObject), path, out object asset, out string error))
            {
                op.Finish(AsyncOperationStatus.Succeeded, (TObject)asset);
            }
            else
            {
                Debug.LogException(new Exception("Unable to load asset of type " + typeof(TObject) + " from " + path + ": " + error));
                op.Finish(AsyncOperationStatus.Failed, default);
            }
            return new AsyncOperationHandle<TObject>(op);
        }

        public static AsyncOperationHandle<IList<TObject>> LoadAssetsAsync<TObject>(object key, Action<TObject> callback)
        {
            var op = new AddressablesOperation<IList<TObject>>();
            var files = new List<string>();
            string path = ResolveFile(key);
            if (path != null) files.Add(path);
            else
            {
                string folder = LabelFolder(key);
                if (folder != null)
                    files.AddRange(Directory.GetFiles(folder).Where(IsAssetFile).OrderBy(f => Path.GetFileName(f), StringComparer.Ordinal));
            }

            var assets = new List<TObject>();
            foreach (string file in files)
                if (AssetFiles.TryLoad(typeof(TObject), file, out object asset, out _))
                    assets.Add((TObject)asset);

            if (assets.Count == 0)
            {
                Debug.LogException(new InvalidKeyException(key, typeof(TObject), Root));
                op.Finish(AsyncOperationStatus.Failed, null);
            }
            else
            {
                if (callback != null)
                    foreach (TObject asset in assets)
                        EngineLoop.Guard(() => callback(asset));
                op.Finish(AsyncOperationStatus.Succeeded, assets);
            }
            return new AsyncOperationHandle<IList<TObject>>(op);
        }

        static string KeyText(object key) => key as string ?? key?.ToString();

        static bool IsAssetFile(string path)
        {
            string name = Path.GetFileName(path);
            return !name.StartsWith(".") && !name.EndsWith(".meta", StringComparison.OrdinalIgnoreCase);
        }

        static string ResolveFile(object key)
        {
            string k = KeyText(key);
            if (string.IsNullOrEmpty(k)) return null;
            string full;
            try { full = Path.GetFullPath(Path.Combine(Root, k)); }
            catch (Exception) { return null; }
            if (File.Exists(full)) return full;
            if (Path.GetExtension(full) != "") return null;
            string dir = Path.GetDirectoryName(full), stem = Path.GetFileName(full);
            if (dir == null || !Directory.Exists(dir)) return null;
            var matches = Directory.GetFiles(dir).Where(f => IsAssetFile(f) && Path.GetFileNameWithoutExtension(f) == stem).ToList();
            // A stem shared by two files, such as x.png and x.json, fails the load here.
            // Addressables instead loads the first location that matches a key.
            return matches.Count == 1 ? matches[0] : null;
        }

        static string LabelFolder(object key)
        {
            string k = KeyText(key);
            if (string.IsNullOrEmpty(k) || k.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0) return null;
            string folder = Path.Combine(Root, "Assets", "Labels", k);
            return Directory.Exists(folder) ? folder : null;
        }
    }

    // Turns one file into an asset of the asked type.
    internal static class AssetFiles
    {
        internal static bool TryLoad(Type type, string path, out object asset, out string error)
        {
            asset = null;
            error = null;
            string name = Path.GetFileNameWithoutExtension(path);
            string ext = Path.GetExtension(path).ToLowerInvariant();
            bool image = ext == ".png" || ext == ".jpg" || ext == ".jpeg";
            try
            {
                if (image && (type == typeof(Sprite) || type.IsAssignableFrom(typeof(Texture2D))))
                {
                    var texture = new Texture2D(1, 1) { name = name };
                    if (!texture.LoadImage(File.ReadAllBytes(path)))
                    {
                        error = "the file is not a readable PNG or JPEG image";
                        return false;
                    }
                    int width = texture.width, height = texture.height;
                    if (type == typeof(Sprite))
                    {
                        Sprite sprite = Sprite.Create(texture, new Rect(0f, 0f, width, height), new Vector2(0.5f, 0.5f));
                        sprite.name = name;
                        asset = sprite;
                    }
                    else asset = texture;
                    return true;
                }
                if (image)
                {
                    error = "an image loads only as Texture2D or Sprite";
                    return false;
                }
                if (type.IsAssignableFrom(typeof(TextAsset)))
                {
                    asset = new TextAsset(File.ReadAllText(path)) { name = name };
                    return true;
                }
                if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract)
                {
                    string text = File.ReadAllText(path);
                    ScriptableObject so = ScriptableObject.CreateInstance(type);
                    if (text.Trim().Length > 0)
                    {
                        if (!text.TrimStart().StartsWith("{"))
                        {
                            error = "a ScriptableObject asset must hold its fields as a JSON object";
                            return false;
                        }
                        JsonUtility.FromJsonOverwrite(text, so);
                    }
                    so.name = name;
                    asset = so;
                    return true;
                }
                error = "this stand-in cannot make a " + type + " from a file";
                return false;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is Newtonsoft.Json.JsonException)
            {
                error = e.Message;
                return false;
            }
        }
    }
}
