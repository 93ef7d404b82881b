/*
 * Fades out the level caption. FadeOut shows the text fully for a moment, fades it away and then
 * deactivates the object, which ends the level start sequence.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

public class RollingTextFade : MonoBehaviour
{
    public float hold = 1.5f;
    public float duration = 1f;

    private Sequence sequence;

    public void FadeOut()
    {
        if (sequence != null && sequence.active)
        {
            sequence.Kill();
        }
        TMP_Text text = GetComponent<TMP_Text>();
        text.alpha = 1f;
        sequence = DOTween.Sequence();
        sequence.AppendInterval(hold);
        sequence.Append(text.DOFade(0f, duration));
        sequence.OnComplete(() => gameObject.SetActive(false));
        sequence.Play();
    }
}
