/*
 * Plays branding splash images one after another, then moves to the next scene. Awake finds the
 * RawImage object by name and lists the .png and .jpg files in the branding folder. Start begins
 * the chain, and each fade sequence calls ShowNextSplash again when it completes, until the list
 * runs out.
 */
using System.Collections.Generic;
using System.IO;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class SplashLoader : MonoBehaviour
{
    private int CurrentSplash;
    private List<string> SplashFiles = new List<string>();
    /// <summary>
    /// A relative path, so DirectoryInfo resolves it against the process's current working
    /// directory.
    /// </summary>
    public const string SplashPath = "branding";
    
    private RawImage RawImage;

    void Awake()
    {
        var node = GameObject.Find("RawImage");
        RawImage = node.GetComponent<RawImage>();
        ListFiles();
    }

    void Start()
    {
        ShowNextSplash();
    }

    void ShowNextSplash()
    {
        // With no files, or after the last one, the scene changes at once.
        if (CurrentSplash >= SplashFiles.Count)
        {
            SceneManager.GotoNextScene();
            return;
        }
        
        var splash = ImageLoader.LoadImage(SplashFiles[CurrentSplash]);
        if (splash != null)
        {
            RawImage.texture = splash;
        }
        // The index advances even when loading fails, so a bad file leaves the previous texture
        // showing for its turn and the chain continues.
        CurrentSplash++;

        // Each image gets alpha set to 0 at once, a 0.5 s fade in, a 1.7 s hold and a 0.5 s fade
        // out, 2.7 s in all.
        Sequence seq = DOTween.Sequence();
        seq.Append(RawImage.DOFade(0, 0));
        seq.Append(RawImage.DOFade(1, 0.5f));
        seq.AppendInterval(1.7f);
        seq.Append(RawImage.DOFade(0, 0.5f));
        seq.OnComplete(() => { ShowNextSplash(); });
        seq.Play();
    }

    void ListFiles()
    {
        SplashFiles.Clear();

        DirectoryInfo info = new DirectoryInfo(SplashPath);
        if (!info.Exists)
        {
            return;
        }
        
        FileInfo[] fileInfo = info.GetFiles("*.*");

        foreach (var fileInf in fileInfo)
        {
            // The extension match is exact and case-sensitive, so .PNG or .jpeg files are skipped.
            if (fileInf.Extension.Equals(".png") ||
                fileInf.Extension.Equals(".jpg"))
            {
                SplashFiles.Add(fileInf.FullName);
            }
        }
        
        SplashFiles.Sort();
    }

    /// <summary>
    /// Applies the same filter as ListFiles without needing an instance, and returns on the first
    /// match.
    /// </summary>
    public static bool HasSplashes()
    {
        DirectoryInfo info = new DirectoryInfo(SplashPath);
        if (!info.Exists)
        {
            return false;
        }
        
        FileInfo[] fileInfo = info.GetFiles("*.*");

        foreach (var fileInf in fileInfo)
        {
            if (fileInf.Extension.Equals(".png") ||
                fileInf.Extension.Equals(".jpg"))
            {
                return true;
            }
        }

        return false;
    }
}
