/*
 * Shows the Pincho win screen. TurnOn enables the victory particles and overlay and slides and
 * fades the message, and TurnOn2 then opens the results window. Score is credited at once in
 * TurnOn, not when the window appears, and the player is saved both then and again in TurnOn2.
 * ShowLevelComplete stores the continue and retry callbacks, and the buttons invoke them before
 * the screen is hidden.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using DG.Tweening;

public class LevelCompletePincho : MonoBehaviour
{
    public delegate void OnContinueEvent();
    public OnContinueEvent OnContinue {get;set;}

    public delegate void OnRetryEvent();
    public OnRetryEvent OnRetry {get;set;}

    public Image window;
    public GameObject message;
    GameObject panel;

	
	public TMP_Text LabelScorePlus;
	public TMP_Text LabelScoreTotal;

    public GameObject VictoryParticles1;
    public GameObject VictoryParticles2;
    public GameObject VictoryParticles3;

    void Start()
    {
        panel = transform.Find("LevelCompletePanel").gameObject;
        // Particles stay off until a win, since TurnOn is what enables them.
        VictoryParticles1.SetActive(false);
        VictoryParticles2.SetActive(false);
        VictoryParticles3.SetActive(false);
    }

    public void TurnOn()
    {
        VictoryParticles1.SetActive(true);
        VictoryParticles2.SetActive(true);
        VictoryParticles3.SetActive(true);
        panel.SetActive(true);

        // Same 3.5 second slide, hold and fade as the match-3 screen, before TurnOn2 runs.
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
            TurnOn2();
        });
        mySequence.Play();
		
		// A fixed 1500 points is added each time TurnOn runs; with a prior score of 3000 the
		// labels read +1500 and 4500.
		int pcShare = 1500;

		SessionPlayerProfile.active.score += pcShare;
		int pcTotal = SessionPlayerProfile.active.score;
		
		LabelScorePlus.text = MiscStrings.Get("puzzle-score-plus") + pcShare;
		LabelScoreTotal.text = MiscStrings.Get("puzzle-score-updated") + pcTotal;
		
        SessionPlayerProfile.WriteActivePlayer();
    }


    public void TurnOn2()
    {
        message.SetActive(false);
        window.gameObject.SetActive(true);

        SessionPlayerProfile.WriteActivePlayer();
    }


    public void TurnOff()
    {
        panel.SetActive(false);
        window.gameObject.SetActive(false);
        message.SetActive(false);
    }

    public static void ShowLevelComplete(OnContinueEvent onContinue, OnRetryEvent onRetry)
    {
        LevelCompletePincho levelComplete = GameObject.Find("LevelComplete").GetComponent<LevelCompletePincho>();
        levelComplete.OnContinue = onContinue;
        levelComplete.OnRetry = onRetry;
        levelComplete.TurnOn();
    }

    public void OnContinueClick() {
        if (OnContinue != null) {
            OnContinue.Invoke();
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
