/*
 * Counts the number shown in a TMP text. SetStartValue shows a number at once; setting Value
 * counts the shown number up or down to the new value over duration seconds.
 */
using TMPro;
using UnityEngine;

public class NumberCounter : MonoBehaviour
{
    public float duration = 1f;

    private int from;
    private int to;
    private float time;

    public int Value
    {
        get { return to; }
        set
        {
            from = Shown();
            to = value;
            time = 0f;
        }
    }

    public void SetStartValue(int value)
    {
        from = value;
        to = value;
        time = duration;
        GetComponent<TMP_Text>().text = value.ToString();
    }

    private int Shown()
    {
        return Mathf.RoundToInt(Mathf.Lerp(from, to, time / duration));
    }

    private void Update()
    {
        if (time < duration)
        {
            time += Time.deltaTime;
            GetComponent<TMP_Text>().text = Shown().ToString();
        }
    }
}
