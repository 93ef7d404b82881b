/*
 * Shows a story dialogue for a named room inside a separately loaded SysDialogues scene, starting
 * its music and syncing the typewriter-sound buttons. Activate may be called before that scene's
 * object has woken up. In that case it only stores the room and callback in static fields, and
 * Awake replays the request once the component exists. When the object is already loaded, Activate
 * clears the pending request, finds the component among the scene's root objects, loads the room's
 * strings into the PopupText and calls Begin. OnDestroy resets the statics so that a later load
 * starts with no pending request.
 */
using FuseSystem;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using static PopupText;

public class SysDialogues : MonoBehaviour
{
    public PopupText Dialog;
    public AudioSource ExclusiveAudioSource;

    /// <summary>
    /// Set in Awake and cleared in OnDestroy; it decides whether Activate runs now or only records
    /// a pending request.
    /// </summary>
    static bool IsLoaded = false;
    public GameObject ButtonAudioOn;
    public GameObject ButtonAudioOff;
    public AudioSource ASStandard;
    public AudioSource ASArkadiusz;
    public AudioSource ASCandles;
    public AudioSource ASCard;

    /// <summary>
    /// Pending request kept across the scene load; a null room means there is nothing to replay.
    /// </summary>
    static string RequestedRoom = null;
    static OnDoneAction RequestedOnDone = null;

    void Awake()
    {
        IsLoaded = true;
        Dialog.gameObject.SetActive(false);

        // Replays a request made before loading; Activate then sees IsLoaded as true and clears
        // the pending fields, so the request runs once.
        if (RequestedRoom != null)
        {
            if (RequestedOnDone != null)
            {
                SysDialogues.Activate(RequestedRoom, RequestedOnDone);
            }
            else
            {
                SysDialogues.Activate(RequestedRoom);
            }
        }
    }

    void OnDestroy()
    {
        IsLoaded = false;
        RequestedRoom = null;
        RequestedOnDone = null;
    }

    public void Begin(OnDoneAction OnDone) 
    {
        SoundManager.PlayNewMusic(ASStandard);
        UpdateActivateSoundsbuttons();
        // OnDone is assigned before the popup is shown, so the popup finishes by calling this
        // handler.
        Dialog.OnDone = OnDone;
        Dialog.gameObject.SetActive(true);
        Dialog.Show();
    }

    public void Begin()
    {
        Begin(() => { });
    }

    /// <summary>
    /// Searches only the root objects of the scene named SysDialogues and returns the first one
    /// carrying this component, or null if none does.
    /// </summary>
    static SysDialogues GetSysDialogues()
    {
        SysDialogues Result = null;
        UnityEngine.SceneManagement.Scene MyScene = UnityEngine.SceneManagement.SceneManager.GetSceneByName("SysDialogues");
        foreach (GameObject R in MyScene.GetRootGameObjects())
        {
            Result = R.GetComponent<SysDialogues>();
            if (Result != null)
            {
                break;
            }
        }
        return Result;
    }

    public static void Activate(string room, OnDoneAction onDone)
    {
        RequestedRoom = room;
        RequestedOnDone = onDone;
        if (IsLoaded)
        {
            RequestedRoom = null;
            RequestedOnDone = null;

            SysDialogues MyObj = GetSysDialogues();
            DialogueStrings.Load(room, MyObj.Dialog);
            MyObj.Begin(onDone);
        }
    }

    /// <summary>
    /// Without a callback, the dialogue ends by moving on to the next scene.
    /// </summary>
    public static void Activate(string room)
    {
        RequestedRoom = room;
        RequestedOnDone = null;
        if (IsLoaded)
        {
            RequestedRoom = null;
            RequestedOnDone = null;

            SysDialogues MyObj = GetSysDialogues();
            DialogueStrings.Load(room, MyObj.Dialog);
            MyObj.Begin(SceneManager.GotoNextScene);
        }
    }

    /// <summary>
    /// PlayerProfile.typewritersound is the flag TypewriterText reads before playing its typing
    /// sound; any value above zero counts as on.
    /// </summary>
    public void ActivateSounds()
    {
        ButtonAudioOff.SetActive(false);
        ButtonAudioOn.SetActive(true);
        SessionPlayerProfile.PlayerProfile.typewritersound = 1;
    }

    public void DeactivateSounds()
    {
        ButtonAudioOff.SetActive(true);
        ButtonAudioOn.SetActive(false);
        SessionPlayerProfile.PlayerProfile.typewritersound = 0;
    }

    /// <summary>
    /// Shows exactly one of the two buttons to match the stored setting, so the toggle is right
    /// each time a dialogue begins.
    /// </summary>
    private void UpdateActivateSoundsbuttons()
    {
        ButtonAudioOff.SetActive(SessionPlayerProfile.PlayerProfile.typewritersound == 0);
        ButtonAudioOn.SetActive(SessionPlayerProfile.PlayerProfile.typewritersound > 0);
    }
}
