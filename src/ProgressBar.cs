/*
 * Fills the horizontal and circular bars from 0 to 1 over TimeInterval seconds and shows the
 * percentage. Start tells the skip button to begin loading.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProgressBar : MonoBehaviour
{
    public Image ModeloHorizontal;
    public Image ModeloCircular;
    public Text txtHorizontal;
    public Text txtCircular;
    public float TimeInterval;
    private float TimeAccum;
    void Start()
    {
        GameObject.Find("SkipButton").GetComponent<SkipButton>().BeginLoad();
    }

    void Update()
    {
        if (TimeAccum < TimeInterval)
        {
            TimeAccum += Time.deltaTime;
            ModeloHorizontal.fillAmount = TimeAccum / TimeInterval;
            ModeloCircular.fillAmount = TimeAccum / TimeInterval;
            // The percentage is truncated: with TimeInterval 2, it shows 25 after 0.5 s. Updates
            // stop once the elapsed time reaches the interval.
            txtHorizontal.text = string.Format("{0}", (int)(Mathf.Min(TimeAccum / TimeInterval, 1f) * 100));
            txtCircular.text = txtHorizontal.text;
        }
    }
}
