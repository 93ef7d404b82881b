/*
 * Plays short sound effects by clip name and switches background music between AudioSources
 * already in the scene. ReloadSounds copies the inspector's clips array into a name-keyed table.
 * PlaySound and PlaySoundDelayed look names up in that table and play through Eazy Sound Manager
 * at the player's sound volume; Awake fills the table. The static
 * music methods search every AudioSource in the scene instead and fade out the playing one before
 * starting another.
 */
using System.Collections.Generic;
using UnityEngine;
using Hellmade.Sound;
using DG.Tweening;
using System.Collections;

public class SoundManager : MonoBehaviour {

    public AudioClip[] clips;

    private readonly Dictionary<string, AudioClip> soundTable = new Dictionary<string, AudioClip>();

    private void Awake() {
        ReloadSounds();
    }

    public void ReloadSounds() {
        soundTable.Clear();
        // Clearing first lets repeated reloads work, but two clips with the same name make Add
        // throw ArgumentException partway through the loop.
        System.Array.ForEach(clips, clip => soundTable.Add(clip.name, clip));
    }

    public void PlaySound(string clipId) {
        if (soundTable.TryGetValue(clipId, out var clip)) {
            EazySoundManager.PlaySound(clip, SessionPlayerProfile.active != null ? SessionPlayerProfile.active.globalConfig.SoundVolume : SessionPlayerProfile.DEFAULT_SOUND_VOLUME);
        }
        else {
            Debug.LogWarning("Sound not found: " + clipId + ". Perhaps you forgot to assign it in the inspector?");
        }
    }

    public void PlaySoundDelayed(string clipId, float delay) {
        // The coroutine runs on this component, so deactivating or destroying its GameObject
        // before the delay ends cancels the sound.
        StartCoroutine(PlaySoundDelayedCoroutine(clipId,delay));
    }

    IEnumerator PlaySoundDelayedCoroutine(string clipId, float delay) {
        yield return new WaitForSeconds(delay);
        PlaySound(clipId);
    }

    public void PrintStatus() {
        foreach (var clip in soundTable.Keys) {
            Debug.Log(clip);
        }
    }

    public static void PlayNewMusic (AudioSource AudioSourceNew) {
        PlayNewMusic(AudioSourceNew.name);
    }

    /// <summary>
    /// If no source has the requested name, any playing source is stopped. If nothing is playing,
    /// the new source starts at once. Otherwise the two clips are compared by name, so the same
    /// track is never restarted.
    /// </summary>
    public static void PlayNewMusic (string AudioSourceName) {
        AudioSource AudioSourceNew = null;
        AudioSource AudioSourcePlaying = null;
        // When several sources are playing, only the last one seen in this loop is remembered and
        // faded.
        foreach (var s in UnityEngine.Object.FindObjectsOfType<AudioSource>()) {
            if (s.isPlaying) AudioSourcePlaying = s;
            if (s.name.Equals(AudioSourceName)) AudioSourceNew = s;
        }
        if (AudioSourceNew == null) {
            Debug.Log("Audio Source not found: " + AudioSourceName);
            if (AudioSourcePlaying != null) AudioSourcePlaying.Stop();
        }
        else {
            if (AudioSourcePlaying == null) {
                Debug.Log("Nothing previously playing. So play this immediately: "+AudioSourceNew.clip.name);
                AudioSourceNew.volume = SessionPlayerProfile.active != null ? SessionPlayerProfile.active.globalConfig.MusicVolume : SessionPlayerProfile.DEFAULT_MUSIC_VOLUME;
                AudioSourceNew.Play();
            }
            else {
                if (!AudioSourcePlaying.clip.name.Equals(AudioSourceNew.clip.name)) {
                    
                    Debug.Log("Previously playing: "+ AudioSourcePlaying.clip.name + ". Now play: "+ AudioSourceNew.clip.name);
                    AudioSourceNew.volume = SessionPlayerProfile.active != null ? SessionPlayerProfile.active.globalConfig.MusicVolume : SessionPlayerProfile.DEFAULT_MUSIC_VOLUME;
                    if (AudioSourcePlaying.isPlaying) {
                        // The new source starts only after the 0.5 second fade ends. The faded
                        // source is left at volume 0, which is why volume is reset from
                        // MusicVolume before each Play.
                        AudioSourcePlaying.DOFade(0f,0.5f).OnComplete(()=> {
                            AudioSourcePlaying.Stop();
                            AudioSourceNew.Play();
                        });
                    }
                    else {
                        AudioSourceNew.Play();
                    }
                }
                else {
                    Debug.Log("Currently playing: "+ AudioSourcePlaying.clip.name + ". As we want to play the same audio clip ("+AudioSourceNew.clip.name+"), nothing will be done.");
                }
            }
        }
    }

    /// <summary>
    /// Changes every AudioSource in the scene, effect sources included, not only the music sources.
    /// </summary>
    public static void SetMusicVolume (float volume) {
        foreach (var s in UnityEngine.Object.FindObjectsOfType<AudioSource>()) {
            s.volume = volume;
        }
    }

}
