/*
 * Shows a countdown on a boss bomb and fires its callbacks when the count runs out, tracking the
 * count in half steps.
 */
using UnityEngine;
using UnityEngine.Events;

public class BossBomb : MonoBehaviour
{
    public GameObject Icon;
    public GameObject particles1;
    public GameObject particles2;
    public NumberRenderer numberRenderer;

    public int limit;

    private int realLimit;
    public CallbackInvoker callbacks;

    public void Activate()
    {
        numberRenderer.RenderNumber(limit);
        numberRenderer.gameObject.SetActive(true);
        // The count is stored doubled: limit 5 becomes 10, one -1 leaves the display at 5, and a
        // second shows 4.
        realLimit = limit * 2;
        particles1.SetActive(true);
        particles2.SetActive(true);
    }

    public void UpdateLimit(int delta)
    {
        realLimit += delta;
        if (realLimit % 2 == 0)
        {
            numberRenderer.RenderNumber(realLimit / 2);
        }
        // Every update at or below zero invokes the callbacks again.
        if (realLimit <= 0)
        {
            callbacks.Invoke();
        }
    }

    public void DeactivateCounter()
    {
        numberRenderer.gameObject.SetActive(false);
    }
}
