/*
 * Flashes a highlight animation on a target: after an optional delay it shows the animation at
 * sorting order 90 and hides it again AnimationDuration seconds later.
 */
using System.Collections;
using UnityEngine;

public class TargetHighlighter : MonoBehaviour
{
    public GameObject HighlightAnimation;
    public float AnimationDuration = 1.0f;

    void Start()
    {
        HighlightAnimation.SetActive(false);
    }

    public void Highlight()
    {
        Highlight(0.0f);
    }

    public void Highlight(float StartDelay)
    {
        StartCoroutine(DelayedActivation(StartDelay));
    }

    /// <summary>
    /// The hide timer starts together with activation; each call runs its own pair of coroutines,
    /// so overlapping calls can hide the animation before a later call's full duration has passed.
    /// </summary>
    private IEnumerator DelayedActivation(float StartDelay)
    {
        yield return new WaitForSeconds(StartDelay);
        StartCoroutine(DelayedDeactivation());
        HighlightAnimation.GetComponent<SpriteRenderer>().sortingOrder = 90;
        HighlightAnimation.SetActive(true);
    }

    private IEnumerator DelayedDeactivation()
    {
        yield return new WaitForSeconds(AnimationDuration);
        HighlightAnimation.SetActive(false);
    }
}
