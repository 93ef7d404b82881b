/*
 * Fades the Image or TMP text on its object. FadeIn brings the alpha from 0 to a target over a
 * duration (0 sets it at once); it works while the object is still inactive. FadeLoop pulses the
 * alpha from one value to another and back, holding between, until the next fade.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FadeController : MonoBehaviour
{
    private Tween tween;

    public void FadeIn(float alpha, float duration)
    {
        SetAlpha(0f);
        if (duration > 0f)
        {
            tween = Fade(alpha, duration);
        }
        else
        {
            SetAlpha(alpha);
        }
    }

    public void FadeLoop(float from, float to, float duration, float hold)
    {
        SetAlpha(from);
        Sequence sequence = DOTween.Sequence();
        sequence.Append(Fade(to, duration));
        sequence.AppendInterval(hold);
        sequence.Append(Fade(from, duration));
        sequence.SetLoops(-1);
        sequence.Play();
        tween = sequence;
    }

    private void SetAlpha(float alpha)
    {
        if (tween != null && tween.active)
        {
            tween.Kill();
        }
        Graphic graphic = GetComponent<Graphic>();
        Color color = graphic.color;
        color.a = alpha;
        graphic.color = color;
    }

    private Tween Fade(float alpha, float duration)
    {
        Image image = GetComponent<Image>();
        if (image != null)
        {
            return image.DOFade(alpha, duration);
        }
        return GetComponent<TMP_Text>().DOFade(alpha, duration);
    }
}
