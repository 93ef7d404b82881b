/*
 * Hajimete looks up the click sound on the object named GlobalClickSound1, throwing if that object
 * is absent, and switches the music to the opening track.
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

}
