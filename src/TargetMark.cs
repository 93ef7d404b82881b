/*
 * Marks a target with a looping pulse: Activate(true) shows the mark and starts a DOTween sequence
 * that punch-scales it for 2.5 seconds, waits 3 seconds and repeats forever; Activate(false) hides
 * it.
 */
using DG.Tweening;
using UnityEngine;

public class TargetMark : MonoBehaviour
{

    public GameObject mark;
    private Sequence exitSequence;
    private Vector3 punch = new(0.1f, 0.1f, 0.0f);
    void Awake()
    {
        mark.SetActive(false);
    }

    public void Activate(bool activate)
    {
        // Any running sequence is killed first and the scale is reset, so repeated calls never
        // stack pulses or leave the mark mid-punch.
        if (exitSequence != null)
        {
            exitSequence.Kill();
            exitSequence = null;
            mark.transform.localScale = new Vector3(1.461023f, 1.461023f, 1.461023f);
        }
        mark.SetActive(activate);
        if (activate)
        {
            exitSequence = DOTween.Sequence();
            exitSequence.Append(mark.transform.DOPunchScale(punch, 2.5f, 10, 1)).AppendInterval(3).SetLoops(-1);
            exitSequence.Play();
        }
    }

}
