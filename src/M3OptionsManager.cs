/*
 * Runs the match-3 options panel. Show loads the player's options and stats into the controls, the
 * slider edits the held options, and Apply saves them to the profile and tells shapesManager to
 * reload them. Cancel, reset and exit all go through ApplyConfigureOptions before closing.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

public class M3OptionsManager : MonoBehaviour
{
    public Oracle shapesManager;
    public GameObject container;
    public Slider sliderHints;
    public GameObject buttonSelectLevel;
    public GameObject buttonSlowAction;
    public TMP_Text labelAttack;
    public TMP_Text labelHP;
    public TMP_Text labelPowerRate;

    public SessionPlayerProfile.M3Config M3Options = new SessionPlayerProfile.M3Config();

    public void Show() {
        M3Options = SessionPlayerProfile.active.m3Config;

        sliderHints.value = M3Options.hintSpeed;
        
        container.SetActive(true);

        labelAttack.text = SessionPlayerProfile.active.battle_attack.ToString();
        labelHP.text = SessionPlayerProfile.active.battle_energy.ToString();
        labelPowerRate.text = SessionPlayerProfile.active.battle_power_rate.ToString();

        buttonSelectLevel.SetActive(false);
        buttonSlowAction.SetActive(false);
    }
    public void ApplyConfigureOptions() {
        SessionPlayerProfile.active.m3Config = M3Options;
        SessionPlayerProfile.WriteActivePlayer();
        shapesManager.UpdateConfigureOptions();
    }
    public void CancelConfigureOptions() {
        shapesManager.ResetHints();
        ApplyConfigureOptions();
        container.SetActive(false);
    }
    public void AdjustPotentialMatchesSpeed(float value) {
        // Slider values below 0.1 become 0; others are truncated, so 2.7 becomes 2.
        M3Options.hintSpeed = value < 0.1f ? 0 : (int)value;
    }
    public void ResetLevel() {
        CancelConfigureOptions();
        shapesManager.RetryLevel();
        shapesManager.ResumePlay();
    }
    public void ExitLevel() {
        CancelConfigureOptions();
        shapesManager.PausePlay();
        // All tweens are killed before the scene change, so none keeps running on objects the menu
        // scene no longer has.
        DOTween.KillAll();
        SceneManager.GotoMainMenu();
    }
}
