/*
 * Makes a window sprite light up now and then. It starts transparent, waits 2.5–4.5 seconds, then
 * fades to partial opacity over two seconds. It stays lit for 15–20 seconds, then snaps back to
 * transparent, and the cycle repeats until the component is disabled.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;

public class BlinkingWindow : MonoBehaviour
{
    public AnimationCurve fadecurve;
    private SpriteRenderer spriteRenderer;
    private Color DEFAULT_COLOR = new Color(1, 1, 1, 0);
    private const float MAX_ALPHA = 136f;
    private bool fading = true;

    private void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        spriteRenderer.color = DEFAULT_COLOR;
    }

    private void Start()
    {
        fading = true;
        StartCoroutine(Blink());
    }

    private void Update()
    {

    }

    private void OnDisable()
    {
        fading = false;
    }

    private IEnumerator Blink()
    {
        while (fading)
        {
            yield return new WaitForSeconds(Random.Range(2.5f, 4.5f));
            // MAX_ALPHA is on a 0–255 scale; dividing by 255 gives DOTween's 0–1 alpha, about
            // 0.53.
            spriteRenderer.DOFade(MAX_ALPHA / 255, 2f).SetEase(fadecurve);
            yield return new WaitForSeconds(Random.Range(15f, 20f));
            spriteRenderer.color = DEFAULT_COLOR;
        }
    }
}
