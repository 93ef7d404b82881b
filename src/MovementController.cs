/*
 * Slides a window into place. Move with SlideUpInitialDelay puts the object off screen below
 * its target, waits delay seconds, moves it up to the local position (x, y) over duration seconds
 * and then calls onDone.
 */
using DG.Tweening;
using UnityEngine;

public class MovementController : MonoBehaviour
{
    public enum MoveType
    {
        SlideUpInitialDelay
    }

    public void Move(float x, float y, MoveType type, float duration, float delay, TweenCallback onDone)
    {
        transform.localPosition = new Vector3(x, y - Screen.height, transform.localPosition.z);
        transform.DOLocalMoveY(y, duration).SetDelay(delay).OnComplete(onDone);
    }
}
