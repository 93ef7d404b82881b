/*
 * Announces a move limit at the start of a level, filling the localized message with the count, or
 * with a placeholder when the limit is int.MaxValue. While the object is active, a left click asks
 * the Oracle to close it. So does the timer running out, if autoHideSeconds exceeds 0.1.
 */
using TMPro;
using UnityEngine;

public class WinLimitedMovesBegin : MonoBehaviour
{
    public TMP_Text text;
    public Oracle oracle;

    public float autoHideSeconds;
    private bool autoHide;
    private float timer;

    public void Activate(int moves)
    {
        if (moves < int.MaxValue)
        {
            text.text = string.Format(MiscStrings.Get("limited-moves-begin"), moves);
        } else
        {
            text.text = string.Format(MiscStrings.Get("limited-moves-begin"), "NOT SET!");
        }
        gameObject.SetActive(true);

        // Values of 0.1 or less disable auto-hide; the flag is cleared once it fires, so the timer
        // calls the Oracle only once.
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
            oracle.OnWinLimitedMovesClose();
        }

        if (autoHide)
        {
            timer += Time.deltaTime;
            if (timer >= autoHideSeconds)
            {
                autoHide = false;
                oracle.OnWinLimitedMovesClose();
            }
        }
    }
}
