/*
 * Plays a splash screen. The image fades in, holds and fades out, while the text does the same
 * slightly later. Once both DOTween sequences have been killed, the scene moves to the main menu.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

public class StartFade : MonoBehaviour
{
    [SerializeField]
    private Image image;

    [SerializeField]
    private TMP_Text text;
    
    Sequence splashSequence;
    Sequence textSequence;

    private void Start() {

        float duration = 2f;

        splashSequence = DOTween.Sequence();
        splashSequence.Append(this.image.DOFade(0f, 0f));
        splashSequence.Append(this.image.DOFade(1f, duration / 4));
        splashSequence.AppendInterval(duration);
        // The image timeline runs 0.5 s in, 2 s hold and 0.5 s out, ending at 3 s.
        splashSequence.Append(this.image.DOFade(0f, duration / 4));
        // Nulling the field when the sequence is killed is the signal that Update polls for.
        splashSequence.OnKill(() => splashSequence = null);
        splashSequence.Play();

        textSequence = DOTween.Sequence();
        textSequence.Append(this.text.DOFade(0f, 0f));
        textSequence.AppendInterval(0.7f);
        textSequence.Append(this.text.DOFade(1f, duration / 4));
        // The text waits 0.7 s, is fully in by 1.2 s, holds until 2.5 s and is out at 3 s, so both
        // sequences finish together.
        textSequence.AppendInterval(duration - 0.7f);
        textSequence.Append(this.text.DOFade(0f, duration / 4));
        textSequence.OnKill(() => textSequence = null);
        textSequence.Play();
    }

    // Update is called once per frame
    private void Update()
    {
        if (splashSequence == null && textSequence == null)
        {
            SceneManager.GotoToMainMenuFromStart();
        }
    }
    
}
