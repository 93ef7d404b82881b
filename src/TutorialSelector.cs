/*
 * Hajimete looks up the click sound on the object named GlobalClickSound1, throwing if that object
 * is absent, and switches the music to the opening track. The two buttons play that sound and
 * go to the match-3 scene, with or without the academy.
 */
using UnityEngine;

public class TutorialSelector : MonoBehaviour
{
    public GameObject buttonShowTutorial;
    public GameObject buttonPlayDirect;

    public AudioSource hoverSound;

    private AudioSource clickSound;

    public void Hajimete()
    {
        clickSound = GameObject.Find("GlobalClickSound1").GetComponent<AudioSource>();
        SessionsAudioManager.PlayNewMusic("opening");
    }

    /// <summary>
    /// Starts the academy at its first lesson, as Oracle.PlayTutorialLevel does.
    /// </summary>
    public void ShowTutorial()
    {
        clickSound.Play();
        SessionPlayerProfile.active.inTutorialMode = true;
        SessionPlayerProfile.active.lastTutorial = 1;
        SceneManager.GotoScene(Scene.M3);
    }

    public void PlayDirect()
    {
        clickSound.Play();
        SessionPlayerProfile.active.inTutorialMode = false;
        SceneManager.GotoScene(Scene.M3);
    }

}
