/*
 * Runs the match-3 win sequence. TurnOn waits out a panel fade, scatters sparkles, and slides and
 * fades a message; TurnOn2 then opens the results window. TurnOn2 compares the moves and power-up
 * counts from shapesManager and powerUpManager against the star rules, records newly earned stars
 * on the profile and saves. The static Show methods find the scene object named LevelComplete,
 * store the continue and retry callbacks, and start the sequence. The button handlers call the
 * stored callback and then tear everything down.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections;

public class LevelCompleteM3 : MonoBehaviour
{
    public delegate void OnContinueEvent();
    public OnContinueEvent OnContinue {get;set;}

    public delegate void OnRetryEvent();
    public OnRetryEvent OnRetry {get;set;}

    public Oracle shapesManager;
    public PowerUpManager powerUpManager;

    public Image window;
    public GameObject message;
    public GameObject GrayStar1, GrayStar2, GrayStar3, Star1, Star2, Star3;
    public TMP_Text LevelTrack, Moves, MovesTarget, PowerUpsCount;
    public GameObject SparklePrefab;

    /// <summary>
    /// Looked up by name in Start, so TurnOn and TurnOff rely on Start having run first.
    /// </summary>
    GameObject panel;

    void Start()
    {
        panel = transform.Find("LevelCompletePanel").gameObject;
    }

    public void TurnOn()
    {
        TurnOn(1.0f);
    }

    public void TurnOn(float delay)
    {
        StartCoroutine(DelayedTurnOn(delay));
    }

    public IEnumerator DelayedTurnOn(float delay)
    {
        panel.SetActive(true);
        // Snaps the overlay to transparent, then fades it to 100/255 (about 39% opacity) over the
        // same delay the coroutine waits.
        panel.GetComponent<Image>().DOFade(0f, 0f);
        panel.GetComponent<Image>().DOFade(100f / 255f, delay);

        yield return new WaitForSeconds(delay);

        ShowSparkles();

        // The message starts 5 units below the world origin, slides up to y = 0 in 1 second, holds
        // for 2 seconds and fades out in 0.5, so the results window appears 3.5 seconds after the
        // delay.
        message.transform.position = Vector3.zero;
        message.transform.Translate(0, -5, 0);
        message.SetActive(true);
        // Alpha is reset to 1 because a previous showing ended with the text faded out.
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
    }

    public void TurnOn2()
    {
        message.SetActive(false);
        window.gameObject.SetActive(true);
        Star1.SetActive(false);
        Star2.SetActive(false);
        Star3.SetActive(false);

        int btLevel = shapesManager.GetLevel();
        // Each star is shown still if it was earned on an earlier clear, animated and saved on
        // the active profile if it is earned now, and left hidden otherwise.
        if(SessionPlayerProfile.active.HasStar(btLevel - 1, 1)) {
            Star1.SetActive(true);
        }else if(GotStar(1)) {
            SessionPlayerProfile.active.SetGotStar(btLevel - 1, 1);
            ShowAnimated(Star1, GrayStar1);
        }
        if(SessionPlayerProfile.active.HasStar(btLevel - 1, 2)) {
            Star2.SetActive(true);
        }else if(GotStar(2)) {
               SessionPlayerProfile.active.SetGotStar(btLevel - 1, 2);
               ShowAnimated(Star2, GrayStar2);
        }
        if (SessionPlayerProfile.active.HasStar(btLevel - 1, 3)) {
            Star3.SetActive(true);
        }else if(GotStar(3)) {
               SessionPlayerProfile.active.SetGotStar(btLevel - 1, 3);
               ShowAnimated(Star3, GrayStar3);
        }

        LevelTrack.text = btLevel + "/100";
        Moves.text = shapesManager.board.swapper.swapCount.ToString();
        MovesTarget.text = LevelStarMoves.Get(btLevel).ToString();
        PowerUpsCount.text = powerUpManager.GetPowerCounter().ToString();
        SessionPlayerProfile.WriteActivePlayer();
    }

    /// <summary>
    /// Star 1 is given for any clear, star 2 when moves do not exceed the target (18 moves against
    /// 20 earns it, 21 does not), and star 3 only when no power-up was used; any other index gives
    /// none.
    /// </summary>
    bool GotStar(int StarIndex) {
        switch (StarIndex) {
            case 1:
                return true;
            case 2:
                return shapesManager.board.swapper.swapCount <= LevelStarMoves.Get(shapesManager.GetLevel());
            case 3:
                return powerUpManager.GetPowerCounter() == 0;
        }
        return false;
    }

    /// <summary>
    /// Places the colored star 1.3 units below its gray counterpart and springs it up to the gray
    /// star's height over 1 second.
    /// </summary>
    void ShowAnimated(GameObject StarObject, GameObject GrayStarObject) {
        StarObject.transform.position = GrayStarObject.transform.position;
        StarObject.transform.Translate(new Vector3(0, -1.3f, 0));
        StarObject.SetActive(true);
        StarObject.transform.DOMoveY(GrayStarObject.transform.position.y, 1f).SetEase(Ease.OutElastic);
    }

    void ShowSparkles() {
        for(int Temp = 0; Temp < 25; Temp++) {
            // Each sparkle spawns at a random point within a radius drawn from 6 to 8 units;
            // parenting it to this object is what lets TurnOff find and destroy it.
            GameObject Sparkle = (GameObject)GameObject.Instantiate(SparklePrefab, Random.insideUnitCircle * Random.Range(6f, 8f), Quaternion.identity);
            Sparkle.transform.SetParent(gameObject.transform);
            Sparkle.GetComponent<FreeFirefly>().Radius = Random.Range(3f, 9f);
            // Speed gets a random sign with a magnitude between 0.2 and 1, so no sparkle stands
            // nearly still.
            Sparkle.GetComponent<FreeFirefly>().Speed = Random.value > 0.5f ? Random.Range(-1.0f, -0.2f) : Random.Range(0.2f, 1.0f);
        }
    }

    public void TurnOff()
    {
        panel.SetActive(false);
        window.gameObject.SetActive(false);
        message.SetActive(false);

        foreach (FreeFirefly Temp in GetComponentsInChildren<FreeFirefly>())
        {
            Destroy(Temp.gameObject);
        }
    }

    public static void ShowLevelComplete(OnContinueEvent onContinue, OnRetryEvent onRetry)
    {
        LevelCompleteM3 levelComplete = GameObject.Find("LevelComplete").GetComponent<LevelCompleteM3>();
        levelComplete.OnContinue = onContinue;
        levelComplete.OnRetry = onRetry;
        levelComplete.TurnOn();
    }
    public static void ShowLevelCompleteExtraDelay(OnContinueEvent onContinue, OnRetryEvent onRetry, float delay)
    {
        LevelCompleteM3 levelComplete = GameObject.Find("LevelComplete").GetComponent<LevelCompleteM3>();
        levelComplete.OnContinue = onContinue;
        levelComplete.OnRetry = onRetry;
        levelComplete.TurnOn(delay);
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
    string GetTooltipText(int tooltipIndex){
        switch (tooltipIndex)
        {
            case 1: return "OKYES";
            default: return "OKYES";
        }
    }


}
