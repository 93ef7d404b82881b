/*
 * Runs once at startup to set up global services, then hands off to the next scene. Awake
 * initialises tweening, localisation and strings, and marks the shared audio, translation and boot
 * objects to survive scene loads. It then detects an existing save and loads screen resolution
 * settings. Fullscreen is forced only on a first run, and finally SceneManager advances from the
 * Boot state.
 */
using DG.Tweening;
using NoSuchStudio.Localization;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement;
using UnityEngine.ResourceManagement.AsyncOperations;
using Newtonsoft.Json;

using System.Collections;
using System;
using System.IO;
using System.Collections.Generic;

public class Boot : MonoBehaviour
{


    static Boot()
    {
        
    }

    public AudioListener GlobalAudioListener;
    public AudioSource[] globalAudio;

    public JsonTranslationSource GlobalTranslationSource;
    public LocalizationService GlobalLocalizationService;
    public GameObject BetaMessage;

    public static bool IsBetaVersion = false;

    private const int beta_expiry_year = 2120;
    private const int beta_expiry_month = 7;
    private const int beta_expiry_day = 10;

    private void Awake()
    {
        DOTween.Init(true, true, LogBehaviour.Verbose);
        // Pre-sizes DOTween's tweener and sequence capacity.
        DOTween.SetTweensCapacity(812, 812);
        LocalizationValues.Start();
        MiscStrings.Hajimete();

        DontDestroyOnLoad(GlobalAudioListener.gameObject);

        foreach (AudioSource audio in globalAudio)
        {
            DontDestroyOnLoad(audio.gameObject);
        }

        DontDestroyOnLoad(GlobalTranslationSource.gameObject);
        DontDestroyOnLoad(GlobalLocalizationService.gameObject);
        DontDestroyOnLoad(gameObject);

        // The save check runs before SessionPlayerProfile.Hajimete, so it reflects the files as
        // they were found at launch.
        bool saveDataPresent = IsSaveDataPresent();
        SessionPlayerProfile.Hajimete();
        ScreenResManager.LoadRes();
        BeginFullScreen(saveDataPresent);

        Debug.Log("Boot completed");

        SceneManager.state = Scene.Boot;
        SceneManager.GotoNextScene();
    }

    private bool IsSaveDataPresent()
    {
        // Save data counts as present only when both the profile directory and the master file
        // exist.
        bool isPresent = true;
        DirectoryInfo profiledir = new DirectoryInfo(SessionPlayerProfile.PLAYER_PROFILE_DIRECTORY);
        if (!profiledir.Exists)
        {
            isPresent = false;
        }
        else
        {
            FileInfo playerMasterInfo = new FileInfo(SessionPlayerProfile.GetMasterPath());
            if (!playerMasterInfo.Exists)
            {
                isPresent = false;
            }
        }
        return isPresent;
    }

    private void BeginFullScreen(bool saveDataPresent)
    {
        if (!saveDataPresent)
        {
            Debug.Log("First run. Request fullscreen.");

            ScreenResManager.GotoFS();
        }
        else
        {
            Debug.Log("Save data found at " + SessionPlayerProfile.GetMasterPath() + ". Don't force fullscreen.");
        }
    }

    /// <summary>
    /// Non-beta builds never expire; a beta build expires once the current local time passes the
    /// fixed expiry moment.
    /// </summary>
    public static bool BetaExpired()
    {
        if (!IsBetaVersion)
        {
            return false;
        }

        DateTime c = new DateTime(beta_expiry_year, beta_expiry_month, beta_expiry_day, 0, 0, 0);
        DateTime n = System.DateTime.Now;
        // Compare returns a negative value when the expiry comes before now.
        int b = DateTime.Compare(c, n);
        return b < 0;
    }

    private IEnumerator ForceQuit()
    {
        yield return new WaitForSeconds(3);
        Application.Quit();
    }
}
