/*
 * Fills the victory screen with level results and coin totals, then animates it in. One of
 * SetBasic, SetLimitedMoves, SetTimed or SetTutorial fills the labels and picks a layout by
 * toggling each label's parent row, then passes the level to the bonus power-up. SlideUp and
 * StartBonusCoinsCounter are called afterwards to animate. The setter stores the bonus coin
 * amount, and a delayed counter shows it later. A random power-up is granted on slide-up only when
 * all the level's stars are earned.
 */
using DG.Tweening;
using Effekseer;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using static VictoryExtraCoins;

public class SessionWindowVictory : MonoBehaviour
{
    public PowerDashboard dashboard;
    public TMP_Text level;
    public TMP_Text levelTutorial;
    public TMP_Text moves;
    public TMP_Text targetMoves;
    public TMP_Text time;
    public TMP_Text targetTime;
    public TMP_Text matchedIconsCount;
    public TMP_Text powerUpCount;
    public TMP_Text gotBonusCoins;
    public TMP_Text gotEarnedCoins;
    public GameObject buttonHideout;
    public BonusPowerUp bonusPowerUp;
    public TMP_Text totalCoins;
    public GameObject totalCoinsIcon;
    public EffekseerEmitter hideoutSFX;
    public VictoryExtraCoins extraCoins;
    public GameObject purchasesAvailable;
    private Vector3 hideoutbuttonScale = new Vector3(1.05f, 1, 1);

    /// <summary>
    /// Holds the amount between the setter and DelayedCounter, which runs later and needs the value
    /// the setter received.
    /// </summary>
    int bonusCoins;

    public void SetBasic(int level, int moves, int matchedIcons, int powerUpCount, int coins, int bonusCoins) {
        this.level.text = level.ToString();
        this.moves.text = moves.ToString();
        this.matchedIconsCount.text = matchedIcons.ToString();
        this.powerUpCount.text = powerUpCount.ToString();
        this.gotEarnedCoins.text = coins.ToString();
        // Starts the bonus label's counter at 0. The real amount is set only later, by
        // DelayedCounter.
        this.gotBonusCoins.GetComponent<NumberCounter>().SetStartValue(0);
        this.bonusCoins = bonusCoins;
        // Without an active profile the total reads 0, though the layout then hides it because the
        // hideout button is off.
        this.totalCoins.text = SessionPlayerProfile.active != null ? SessionPlayerProfile.active.coins.ToString() : "0";
        LayoutBasic();
        ProcessBonusPowerUp(level);
    }

    public void SetLimitedMoves(int level, int moves, int matchedIcons, int powerUpCount, int targetMoves, int coins, int bonusCoins) {
        this.level.text = level.ToString();
        this.moves.text = moves.ToString();
        this.matchedIconsCount.text = matchedIcons.ToString();
        this.powerUpCount.text = powerUpCount.ToString();
        this.targetMoves.text = targetMoves.ToString();
        this.gotEarnedCoins.text = coins.ToString();
        this.gotBonusCoins.GetComponent<NumberCounter>().SetStartValue(0);
        this.bonusCoins = bonusCoins;
        this.totalCoins.text = SessionPlayerProfile.active != null ? SessionPlayerProfile.active.coins.ToString() : "0";
        LayoutLimitedMoves();
        ProcessBonusPowerUp(level);
    }

    public void SetTimed(int level, int moves, int matchedIcons, int powerUpCount, int time, int targetTime, int coins, int bonusCoins) {
        this.level.text = level.ToString();
        this.moves.text = moves.ToString();
        this.matchedIconsCount.text = matchedIcons.ToString();
        this.powerUpCount.text = powerUpCount.ToString();
        this.time.text = SessionsTimer.GetTimeFormatted(time);
        this.targetTime.text = SessionsTimer.GetTimeFormatted(targetTime);
        this.gotEarnedCoins.text = coins.ToString();
        this.gotBonusCoins.GetComponent<NumberCounter>().SetStartValue(0);
        this.bonusCoins = bonusCoins;
        this.totalCoins.text = SessionPlayerProfile.active != null ? SessionPlayerProfile.active.coins.ToString() : "0";
        LayoutTimed();
        ProcessBonusPowerUp(level);
    }

    /// <summary>
    /// Each label sits in a row object, so visibility is set on its parent. Basic mode hides the
    /// tutorial row, the target moves row and both time rows.
    /// </summary>
    void LayoutBasic() {
        this.levelTutorial.transform.parent.gameObject.SetActive(false);
        this.targetMoves.transform.parent.gameObject.SetActive(false);
        this.time.transform.parent.gameObject.SetActive(false);
        this.targetTime.transform.parent.gameObject.SetActive(false);
        // The hideout button appears only with an active profile whose store is unlocked. The
        // total coins label and icon follow its visibility, so the balance is shown only alongside
        // that button.
        this.buttonHideout.SetActive(SessionPlayerProfile.active != null && SessionPlayerProfile.active.IsStoreUnlocked());
        this.totalCoins.gameObject.SetActive(this.buttonHideout.activeSelf);
        this.totalCoinsIcon.SetActive(this.buttonHideout.activeSelf);
        this.level.transform.parent.gameObject.SetActive(true);
        this.powerUpCount.transform.parent.gameObject.SetActive(true);
        this.gotBonusCoins.transform.parent.gameObject.SetActive(true);
        this.gotEarnedCoins.transform.parent.gameObject.SetActive(true);
    }

    /// <summary>
    /// Same as the basic layout, but with the target moves row shown.
    /// </summary>
    void LayoutLimitedMoves() {
        this.levelTutorial.transform.parent.gameObject.SetActive(false);
        this.targetMoves.transform.parent.gameObject.SetActive(true);
        this.time.transform.parent.gameObject.SetActive(false);
        this.targetTime.transform.parent.gameObject.SetActive(false);
        this.buttonHideout.SetActive(SessionPlayerProfile.active != null && SessionPlayerProfile.active.IsStoreUnlocked());
        this.totalCoins.gameObject.SetActive(this.buttonHideout.activeSelf);
        this.totalCoinsIcon.SetActive(this.buttonHideout.activeSelf);
        this.level.transform.parent.gameObject.SetActive(true);
        this.powerUpCount.transform.parent.gameObject.SetActive(true);
        this.gotBonusCoins.transform.parent.gameObject.SetActive(true);
        this.gotEarnedCoins.transform.parent.gameObject.SetActive(true);
    }

    /// <summary>
    /// Same as the basic layout, but the time and target time rows replace the target moves row.
    /// </summary>
    void LayoutTimed() {
        this.levelTutorial.transform.parent.gameObject.SetActive(false);
        this.targetMoves.transform.parent.gameObject.SetActive(false);
        this.time.transform.parent.gameObject.SetActive(true);
        this.targetTime.transform.parent.gameObject.SetActive(true);
        this.buttonHideout.SetActive(SessionPlayerProfile.active != null && SessionPlayerProfile.active.IsStoreUnlocked());
        this.totalCoins.gameObject.SetActive(this.buttonHideout.activeSelf);
        this.totalCoinsIcon.SetActive(this.buttonHideout.activeSelf);
        this.level.transform.parent.gameObject.SetActive(true);
        this.powerUpCount.transform.parent.gameObject.SetActive(true);
        this.gotBonusCoins.transform.parent.gameObject.SetActive(true);
        this.gotEarnedCoins.transform.parent.gameObject.SetActive(true);
    }

    /// <summary>
    /// Tutorial mode hides the regular level row, every coin row, the power-up row and the hideout
    /// button, and levelTutorial replaces the level label. No layout toggles the moves or matched
    /// icons rows.
    /// </summary>
    void LayoutTutorial() {
        this.level.transform.parent.gameObject.SetActive(false);
        this.levelTutorial.transform.parent.gameObject.SetActive(true);
        this.targetMoves.transform.parent.gameObject.SetActive(false);
        this.time.transform.parent.gameObject.SetActive(false);
        this.targetTime.transform.parent.gameObject.SetActive(false);
        this.buttonHideout.SetActive(false);
        this.totalCoins.gameObject.SetActive(false);
        this.totalCoinsIcon.SetActive(false);
        this.powerUpCount.transform.parent.gameObject.SetActive(false);
        this.gotBonusCoins.transform.parent.gameObject.SetActive(false);
        this.gotEarnedCoins.transform.parent.gameObject.SetActive(false);
    }

    public void SetTutorial(int level, int moves, int matchedIcons) {
        this.levelTutorial.text = level.ToString();
        this.moves.text = moves.ToString();
        this.matchedIconsCount.text = matchedIcons.ToString();
        LayoutTutorial();
        // Tutorial always passes level 1 to the bonus power-up, so a later star check in
        // ShowBonusPowerUp uses index 0.
        ProcessBonusPowerUp(1);
    }

    public void SlideUp(float delay, bool rewardPowerUp) {
        // The callback plays the hideout effect only if the hideout button is showing.
        GetComponent<MovementController>().Move(0, 0, MovementController.MoveType.SlideUpInitialDelay, 0.5f, delay, () => {
            if (this.buttonHideout.activeSelf) {
                this.hideoutSFX.Play();
            }
        });
        Debug.Log("Got victory power-up reward? " + rewardPowerUp);
        // The power-up is granted here rather than in the setters, so it happens when the window
        // is shown. The all-stars check in ShowBonusPowerUp still decides whether anything is
        // given.
        if (rewardPowerUp) {
            ShowBonusPowerUp();
        }
    }

    void ProcessBonusPowerUp(int level) {
        this.bonusPowerUp.Hajimete(level);
    }

    void ShowBonusPowerUp() {
        if (SessionPlayerProfile.active != null) {
            Debug.Log("bonusPowerUp.level (starts at ONE): " + this.bonusPowerUp.level + ", level stars: " + OracleData.starsPerLevel[this.bonusPowerUp.level - 1] + ", got: " + SessionPlayerProfile.active.GetStarCount(this.bonusPowerUp.level - 1) + ", got all? " + OracleData.HasAllStars(this.bonusPowerUp.level - 1));
        }
        // bonusPowerUp.level is one-based while the star data is zero-based, so level 5 is checked
        // at index 4.
        if (OracleData.HasAllStars(this.bonusPowerUp.level - 1)) {
            int bonusPowerUpIndex = this.bonusPowerUp.ActivateRandom();
            // A negative index means no power-up was activated, so nothing is credited.
            if (bonusPowerUpIndex > -1 && SessionPlayerProfile.active != null) {
                // Adds one to the stored dashboard count, saves it to the profile, and copies the
                // same number to the dashboard button so both agree.
                int pc = SessionPlayerProfile.active.GetPowerUpDashboard(bonusPowerUpIndex) + 1;
                SessionPlayerProfile.active.SetPowerUpDashboard(bonusPowerUpIndex, pc);
                this.dashboard.powerUpButtons[bonusPowerUpIndex].GetComponent<PowerUpInDashboard>().count = pc;
            }
        }
    }

    public void ShowExtraCoins(float delay, ExtraType extraType, int remainingLimit, int coins) {
        // Forwards unchanged to VictoryExtraCoins. ExtraType comes from its static import.
        this.extraCoins.Hajimete(delay, extraType, remainingLimit, coins);
    }

    public void StartBonusCoinsCounter(float delay) {
        StartCoroutine(DelayedCounter(delay));

    }

    private IEnumerator DelayedCounter(float delay) {
        // Waits one second more than the given delay before setting the counter.
        yield return new WaitForSeconds(delay + 1);
        // Checks activeSelf of the label itself, not its parent row. A zero or negative bonus
        // leaves the counter at its start value of 0.
        if (this.gotBonusCoins.gameObject.activeSelf && this.bonusCoins > 0) {
            Debug.Log("Start bonus coins counter: " + this.bonusCoins);
            this.gotBonusCoins.GetComponent<NumberCounter>().Value = this.bonusCoins;
        }
    }
}
