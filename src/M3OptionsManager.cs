/*
 * Runs the match-3 options panel. Show loads the player's options and stats into the controls, the
 * slider edits the held options, and Apply saves them to ActivePlayer and tells shapesManager to
 * reload them. Cancel, reset and exit all go through ApplyConfigureOptions before closing.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

public class M3OptionsManager : MonoBehaviour
{
    public ShapesManager shapesManager;
    public GameObject container;
    public Slider sliderHints;
    public GameObject buttonSelectLevel;
    public GameObject buttonSlowAction;
    public TMP_Text labelAttack;
    public TMP_Text labelHP;
    public TMP_Text labelPowerRate;

    public Match3Options M3Options = new Match3Options();

    public void Show() {
        M3Options = ActivePlayer.M3Options;

        sliderHints.value = M3Options.PotentialMatchesSpeed;
        
        container.SetActive(true);

        labelAttack.text = ActivePlayer.M3BattleAttack.ToString();
        labelHP.text = ActivePlayer.M3BattleHP.ToString();
        labelPowerRate.text = ActivePlayer.M3PowerUpLoadingSpeed.ToString();

        buttonSelectLevel.SetActive(false);
        buttonSlowAction.SetActive(false);
    }
    public void ApplyConfigureOptions() {
        ActivePlayer.M3Options = M3Options;
        ActivePlayer.Save();
        shapesManager.UpdateConfigureOptions();
    }
    public void CancelConfigureOptions() {
        shapesManager.ResetHints();
        ApplyConfigureOptions();
        container.SetActive(false);
    }
    public void AdjustPotentialMatchesSpeed(float value) {
        // Slider values below 0.1 become 0; others are truncated, so 2.7 becomes 2.
        M3Options.PotentialMatchesSpeed = value < 0.1f ? 0 : (int)value;
    }
    public void ResetLevel() {
        CancelConfigureOptions();
        shapesManager.Restart();
        shapesManager.ResumePlay();
    }
    public void ExitLevel() {
        CancelConfigureOptions();
        shapesManager.StopPlayingMatch3();
        // All tweens are killed before the scene change, so none keeps running on objects the menu
        // scene no longer has.
        DOTween.KillAll();
        SceneManager.GotoMainMenu();
    }
}
