/*
 * The time limit of a timed level. Hajimete sets the limit in seconds (int.MaxValue for none) and
 * resets the count, which stays paused until Resume; Pause and Resume hold it while windows are
 * open. While running it counts elapsed seconds and shows the time left. Nothing is pushed on
 * expiry: the board polls IsExpired. Hide deactivates the object, which also stops the count, and
 * IsVisible tells whether it is shown.
 */
using TMPro;
using UnityEngine;

public class SessionsTimer : MonoBehaviour
{
    public TMP_Text label;

    private int limit = int.MaxValue;
    private float elapsed;
    private bool running;

    public void Hajimete(int limitSeconds)
    {
        limit = limitSeconds;
        elapsed = 0f;
        running = false;
        UpdateLabel();
    }

    /// <summary>
    /// Elapsed seconds, not the time left.
    /// </summary>
    public int GetSeconds()
    {
        return (int)elapsed;
    }

    public bool IsExpired()
    {
        return GetSeconds() >= limit;
    }

    public void Extend(int seconds)
    {
        limit += seconds;
        UpdateLabel();
    }

    public void Pause()
    {
        running = false;
    }

    public void Resume()
    {
        running = true;
    }

    /// <summary>
    /// With restart true the count starts again from zero, as at the start of a level.
    /// </summary>
    public void Show(bool restart)
    {
        if (restart)
        {
            elapsed = 0f;
        }
        UpdateLabel();
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public bool IsVisible()
    {
        return gameObject.activeSelf;
    }

    /// <summary>
    /// Minutes and two-digit seconds, e.g. 75 gives "1:15".
    /// </summary>
    public static string GetTimeFormatted(int seconds)
    {
        return string.Format("{0}:{1:00}", seconds / 60, seconds % 60);
    }

    private void UpdateLabel()
    {
        label.text = GetTimeFormatted(Mathf.Max(0, limit - GetSeconds()));
    }

    private void Update()
    {
        if (running)
        {
            elapsed += Time.deltaTime;
            UpdateLabel();
        }
    }
}
