/*
 * Plays the level-clear sequence and then the results window, where the reward is actually
 * credited. Activate stores the level, coins and two callbacks. The message rises, holds and
 * fades, and only its completion opens the results. Each button runs its callback before
 * Deactivate hides everything.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using TMPro;

public class LevelCompleteHalf : MonoBehaviour
{
    public delegate void OnContinueEvent();
    public delegate void OnRetryEvent();

    public Image window;
    public GameObject message;
    public GameObject panel;
    public TMP_Text LabelLevel;
    public TMP_Text LabelScorePlus;
    public TMP_Text LabelScoreTotal;
    public OnContinueEvent OnContinue { get; set; }
    public OnRetryEvent OnRetry { get; set; }
    public GameObject overlay;
    public GameObject bkParticles;

    int level;

    /// <summary>
    /// Overwritten by every Activate call.
    /// </summary>
    int earnedCoins = 1000;

    public void Activate(int level, int earnedCoins, OnContinueEvent onContinue, OnRetryEvent onRetry)
    {
        gameObject.SetActive(true);
        this.level = level;
        this.earnedCoins = earnedCoins;
        this.OnContinue = onContinue;
        this.OnRetry = onRetry;
        TurnOn();
    }

    void TurnOn()
    {
        overlay.SetActive(true);
        bkParticles.SetActive(true);
        panel.SetActive(true);
        // The message starts 5 units below the world origin and is made opaque. It rises back to y
        // 0 over one second, stays two seconds, then fades out in half a second.
        message.transform.position = Vector3.zero;
        message.transform.Translate(0f, -5f, 0f);
        message.SetActive(true);
        message.GetComponent<TMP_Text>().DOFade(1, 0f);
        Sequence seq = DOTween.Sequence();
        seq.Append(message.transform.DOMoveY(0f, 1.0f).SetEase(Ease.OutQuart))
            .AppendInterval(2f)
            .Append(message.GetComponent<TMP_Text>().DOFade(0, 0.5f));
        seq.OnComplete(delegate ()
        {
            ShowResultsWindow();
        });
        seq.Play();
    }

    void ShowResultsWindow()
    {
        message.SetActive(false);

        window.gameObject.SetActive(true);
        LabelLevel.text = string.Format(MiscStrings.Get("puzzle-level"), level);
        LabelScorePlus.text = "";
        LabelScoreTotal.text = "";
        // With no active profile, the score labels stay blank and nothing is credited or saved.
        // Otherwise coins are added, the level is marked completed and the profile is written,
        // which lowers the reward on later replays.
        if (SessionPlayerProfile.active != null)
        {
            SessionPlayerProfile.active.coins += earnedCoins;
            int coinsAfter = SessionPlayerProfile.active.coins;
            LabelScorePlus.text = string.Format(MiscStrings.Get("puzzle-coins-plus"), earnedCoins);
            LabelScoreTotal.text = string.Format(MiscStrings.Get("puzzle-coins-updated"), coinsAfter);
            SessionPlayerProfile.active.SetMinigameCompleted(OracleData.MinigameType.Halves, level, true);
            SessionPlayerProfile.WriteActivePlayer();
        }
    }

    public void Deactivate()
    {
        panel.SetActive(false);
        window.gameObject.SetActive(false);
        message.SetActive(false);
        bkParticles.SetActive(false);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// The callback runs first, so a retry that reloads the level still ends with this panel
    /// hidden.
    /// </summary>
    public void OnContinueClick()
    {
        if (this.OnContinue != null)
        {
            OnContinue();
        }
        Deactivate();
    }

    public void OnRetryClick()
    {
        if (this.OnRetry != null)
        {
            OnRetry();
        }
        Deactivate();
    }
}
