/*
 * Loads a flat JSON object of key-to-text pairs from an Addressables text asset into a static
 * table and answers lookups from it. Hajimete must run before Get returns real text; until then
 * every lookup yields the missing-key marker.
 */
using UnityEngine;
using UnityEngine.AddressableAssets;
using System.Collections.Generic;
using LitJson;
using UnityEngine.ResourceManagement.AsyncOperations;

public static class MiscStrings
{

    static private readonly Dictionary<string, string> table = new Dictionary<string, string>();

    static public bool loaded { get; set; } = false;

    static public void Hajimete()
    {
        LoadText();
    }

    static private void LoadText()
    {
        var asyncOperation = Addressables.LoadAssetAsync<TextAsset>(
            LocalizationValues.GetMiscPath());

        asyncOperation.Completed += onLoadDone;
        // Blocks the calling thread until the asset has loaded.
        asyncOperation.WaitForCompletion();
    }

    private static void onLoadDone(AsyncOperationHandle<TextAsset> obj)
    {
        LoadStrings(obj.Result.text);
        // Set even when the text was not a JSON object and the table stayed empty.
        loaded = true;
        Debug.Log("MiscStrings successfully loaded.");
    }

    private static void LoadStrings(string text)
    {
        JsonData json = JsonMapper.ToObject(text);
        if (json == null || !json.IsObject)
        {
            Debug.LogErrorFormat("Data is not a JSON object");
            return;
        }

        foreach (string key in json.Keys)
        {
            // A second load, as when Boot runs again, replaces the texts already present.
            table[key] = (string)json[key];
        }
    }

    static public string Get(string key)
    {
        if (!table.ContainsKey(key))
        {
            // A missing key returns a visible marker followed by the key, such as "<NO-KEY>
            // title", instead of throwing.
            return "<NO-KEY> " + key;
        }

        return table[key];
    }

    static public bool HasKey(string key)
    {
        return table.ContainsKey(key);
    }
}
