/*
 * Shows and hides the lose panel, which is found by name in Start, and routes its skip and retry
 * buttons to callbacks set by ShowYouLost, each closing the panel after its callback runs.
 */
using UnityEngine;

public class LevelYouLost : MonoBehaviour
{
    public delegate void OnSkipEvent();
    public OnSkipEvent OnSkip {get;set;}

    public delegate void OnRetryEvent();
    public OnRetryEvent OnRetry {get;set;}

    GameObject panel;

    void Start()
    {
        panel = transform.Find("LevelYouLostPanel").gameObject;
    }

    public void TurnOn()
    {
        panel.SetActive(true);
    }

    public void TurnOff()
    {
        panel.SetActive(false);
    }

    public static void ShowYouLost(OnSkipEvent onSkip, OnRetryEvent onRetry)
    {
        // GameObject.Find only returns active objects, so the object named YouLost must be active
        // for this to succeed.
        LevelYouLost youLost = GameObject.Find("YouLost").GetComponent<LevelYouLost>();
        youLost.OnSkip = onSkip;
        youLost.OnRetry = onRetry;
        youLost.TurnOn();
    }

    public void OnSkipClick() {
        if (OnSkip != null) {
            OnSkip.Invoke();
        }
        TurnOff();
    }
    public void OnRetryClick() {
        if (OnRetry != null) {
            OnRetry.Invoke();
        }
        TurnOff();
    }

}
