/*
 * Announces a time limit at the start of a level, filling the localized message with the limit
 * formatted by SessionsTimer, or with a placeholder when it is int.MaxValue. While the object is
 * active, a left click or the auto-hide timer asks the Oracle to close it.
 */
using TMPro;
using UnityEngine;

public class WinTimedBegin : MonoBehaviour
{
    public TMP_Text text;
    public Oracle oracle;

    public float autoHideSeconds;
    private bool autoHide;
    private float timer;

    public void Activate(int seconds)
    {
        if (seconds < int.MaxValue)
        {
            text.text = string.Format(MiscStrings.Get("timed-begin"), SessionsTimer.GetTimeFormatted(seconds));
        } else
        {
            text.text = string.Format(MiscStrings.Get("timed-begin"), "NOT SET!");
        }
        gameObject.SetActive(true);

        // Auto-hide runs only when autoHideSeconds exceeds 0.1; for example, a value of 3 makes
        // the close call fire on the first frame the accumulated time reaches 3.
        autoHide = autoHideSeconds > 0.1f;
        timer = 0.0f;
    }

    public void Deactivate()
    {
        gameObject.SetActive(false);
    }

    private bool IsMouseButtonDown(int button)
    {
        return Input.GetMouseButtonDown(button);
    }

    void Update()
    {
        // Checked on every frame while active, independently of the timer, so a click and the
        // timer can each report closing.
        if (IsMouseButtonDown(0))
        {
            oracle.OnWinTimedClose();
        }

        if (autoHide)
        {
            timer += Time.deltaTime;
            if (timer >= autoHideSeconds)
            {
                autoHide = false;
                oracle.OnWinTimedClose();
            }
        }
    }
}
