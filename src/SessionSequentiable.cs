/*
 * Holds a pooled object's running DOTween sequence, so Reinitialize can kill it before the object
 * is reused.
 */
using UnityEngine;
using DG.Tweening;

public class SessionSequentiable : MonoBehaviour
{
    public Sequence exitSequence {
        get;
        set;
    }

    public void Reinitialize()
    {
        if (exitSequence != null)
        {
            if (exitSequence.active)
            {
                exitSequence.Kill();
            }
            exitSequence = null;
        }
    }
}
