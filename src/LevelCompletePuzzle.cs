/*
 * Shows the puzzle win screen for a given level. Activate stores the level, coin reward, hint
 * spending and callbacks, then plays the message animation, after which ShowResultsWindow credits
 * coins, marks the level done and writes the profile. All profile work is skipped when no
 * SessionPlayerProfile is active, which leaves the coin labels blank. Deactivate hides the whole
 * object, and Activate re-enables it on the next win.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using DG.Tweening;

public class LevelCompletePuzzle : MonoBehaviour
{
    public delegate void OnContinueEvent();
    public OnContinueEvent OnContinue {get;set;}

    public delegate void OnRetryEvent();
    public OnRetryEvent OnRetry {get;set;}

    public Image window;
    public GameObject message;

    public GameObject panel;
	
	public TMP_Text LabelLevel;
	public TMP_Text LabelScorePlus;
	public TMP_Text LabelScoreTotal;
	
	

    public GameObject overlay;
    public GameObject bkParticles;
    public GameObject GotoHideoutButton;

    int level;
    int coinsSpentOnHints;
    /// <summary>
    /// Default reward, replaced by the value passed to Activate.
    /// </summary>
    int earnedCoins = 1000;

    public void Activate(int level, int earnedCoins, int coinsSpentOnHints, OnContinueEvent onContinue, OnRetryEvent onRetry) {
        gameObject.SetActive(true);
        this.level = level;
        this.earnedCoins = earnedCoins;
        this.coinsSpentOnHints = coinsSpentOnHints;
        OnContinue = onContinue;
        OnRetry = onRetry;
        TurnOn();
    }


    void TurnOn()
    {
        bkParticles.SetActive(true);
        panel.SetActive(true);

        // The message slides up for 1 second, holds for 2 and fades in 0.5 before the results
        // window opens.
        message.transform.position = Vector3.zero;
        message.transform.Translate(0, -5, 0);
        message.SetActive(true);
        message.GetComponent<TMP_Text>().DOFade(1f, 0f);

        Sequence mySequence = DOTween.Sequence();
        mySequence
        .Append(message.transform.DOMoveY(0.0f, 1f).SetEase(Ease.OutQuart))
        .AppendInterval(2f)
        .Append(message.GetComponent<TMP_Text>().DOFade(0f, 0.5f));
        mySequence.OnComplete(() => {
            ShowResultsWindow();
        });
        mySequence.Play();
    }
    void ShowResultsWindow()
    {
        message.SetActive(false);
        window.gameObject.SetActive(true);

        LabelLevel.text = string.Format(MiscStrings.Get("puzzle-level"), level);
		
        LabelScorePlus.text = "";
        LabelScoreTotal.text = "";

		if(SessionPlayerProfile.active != null)
		{
			// Hint spending is taken off the reward and floored at zero: 1000 earned with 300
			// spent credits 700, while 200 earned with 500 spent credits 0 rather than taking
			// coins away.
			int coinsEarned = Mathf.Max(0, earnedCoins - coinsSpentOnHints);

			SessionPlayerProfile.active.coins += coinsEarned;
		
			int pcTotal = SessionPlayerProfile.active.coins;
			
			LabelScorePlus.text = string.Format(MiscStrings.Get("puzzle-coins-plus"),coinsEarned);
			LabelScoreTotal.text = string.Format(MiscStrings.Get("puzzle-coins-updated"),pcTotal);
			
			// Marks this puzzle level as completed before the profile is written, so the coins and
			// the completion are persisted together.
			SessionPlayerProfile.active.SetMinigameCompleted(OracleData.MinigameType.Puzzle, level, true);
			
			SessionPlayerProfile.WriteActivePlayer();
		}


        // The hideout button is shown only when the store is unlocked, and is left untouched when
        // there is no active profile.
        if (GotoHideoutButton != null && SessionPlayerProfile.active != null) {
            GotoHideoutButton.SetActive(SessionPlayerProfile.active.store_unlocked);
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

    public void OnContinueClick() {
        if (OnContinue != null) {
            OnContinue.Invoke();
        }
        Deactivate();
    }
    public void OnRetryClick() {
        if (OnRetry != null) {
            OnRetry.Invoke();
        }
        Deactivate();
    }

}
