/*
 * The repair hammer that knocks out a royal turnip. Its two delays time the effect: the blow
 * lands HammerAnimationDelay seconds after Activate, when the turnip is removed, and the hammer
 * leaves SFXDoneDelay seconds later. Activate swings the hammer down from a raised angle so it
 * lands on time.
 */
using DG.Tweening;
using UnityEngine;

public class HammerMaster : MonoBehaviour
{
    public float HammerAnimationDelay = 0.5f;
    public float SFXDoneDelay = 0.3f;

    public void Activate()
    {
        transform.rotation = Quaternion.Euler(0, 0, 60f);
        transform.DORotate(Vector3.zero, HammerAnimationDelay).SetEase(Ease.InCirc);
    }
}
