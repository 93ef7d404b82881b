/*
 * Plays a piece's tweens one after another: AddAndPlay starts a tween at once when the chain is
 * idle, and otherwise holds it paused until the tweens before it have finished or been killed.
 * Kill drops the waiting tweens and stops the running one.
 */
using System.Collections.Generic;
using DG.Tweening;

public class TweenChain
{
    private readonly Queue<Tween> waiting = new Queue<Tween>();
    private Tween current;

    public void AddAndPlay(Tween tween)
    {
        tween.Pause();
        waiting.Enqueue(tween);
        if (current == null)
        {
            PlayNext();
        }
    }

    public bool IsRunning()
    {
        return current != null;
    }

    public void Kill()
    {
        foreach (Tween tween in waiting)
        {
            tween.Kill();
        }
        waiting.Clear();
        current?.Kill();
        current = null;
    }

    private void PlayNext()
    {
        // A waiting tween killed from outside (by its target) is skipped.
        do
        {
            current = waiting.Count > 0 ? waiting.Dequeue() : null;
        } while (current != null && !current.IsActive());
        current?.OnKill(PlayNext).Play();
    }
}
