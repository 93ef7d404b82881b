/*
 * The dimming fill behind a level tutorial. Activate shows it and ignores clicks for the given
 * number of seconds, so the player sees the message first; the next left click then closes the
 * whole tutorial and tells the tutorial it is done, which lets the level start.
 */
using UnityEngine;

public class ClickCloseTutorial : MonoBehaviour
{
    public Tutorial tutorial;
    private float remainingDelay;

    public void Activate(float delay)
    {
        remainingDelay = delay;
        gameObject.SetActive(true);
    }

    private bool IsMouseButtonDown(int button)
    {
        return Input.GetMouseButtonDown(button);
    }

    private void Update()
    {
        remainingDelay -= Time.deltaTime;
        if (remainingDelay <= 0f && IsMouseButtonDown(0))
        {
            tutorial.DeactivateAll();
            tutorial.NotifyTutorialDone();
        }
    }
}
