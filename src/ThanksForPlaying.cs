/*
 * Fills the end screen with completion percentages for levels, minigames and stars taken from the
 * active profile. It shows a badge for each figure that rounds to 100% and plays the ending music.
 * Returning to the main menu rewrites the saved profile so the next session resumes in M3.
 */
using TMPro;
using UnityEngine;

public class ThanksForPlaying : MonoBehaviour
{
    public TMP_Text LabelCompletion1;
    public TMP_Text LabelCompletion2;
    public TMP_Text LabelCompletion3;

    public AudioSource music;
    public GameObject[] badges;

    private void Start()
    {
        foreach(GameObject badge in badges) { badge.SetActive(false); }

        var profile = SessionPlayerProfile.active;
        if (profile != null)
        {
            // Example: 30 completed out of 40 MAX_LEVELS gives 75.0, shown as 75%; the badges use
            // the same rounding, so 99.6% also earns one.
            float percLevels = profile.GetCompletedLevelCount() * 100.0f / (OracleData.MAX_LEVELS * 1.0f);
            LabelCompletion1.text = $"{Mathf.RoundToInt(percLevels)}%";

            float percMinigames = profile.GetCompletedMinigameCount() * 100.0f / (OracleData.MAX_MINIGAMES * 1.0f);
            LabelCompletion2.text = $"{Mathf.RoundToInt(percMinigames)}%";

            float percStars = profile.GetCollectedStarsCount() * 100.0f / OracleData.MAX_STARS;
            LabelCompletion3.text = $"{Mathf.RoundToInt(percStars)}%";

            // Expects at least three badges, in levels, minigames, stars order; with no active
            // profile all of them stay hidden.
            badges[0].SetActive(Mathf.RoundToInt(percLevels) >= 100);
            badges[1].SetActive(Mathf.RoundToInt(percMinigames) >= 100);
            badges[2].SetActive(Mathf.RoundToInt(percStars) >= 100);
        }

        SessionsAudioManager.PlayNewMusic(music);
    }

    public void OnMainMenu()
    {
        // Scene state already lost, so we have to redefine the next scene properly.
        if (SessionPlayerProfile.active != null)
        {
            Debug.Log("Goto Main Menu. Saved scene: M3.");
            SessionPlayerProfile.active.scene = Scene.M3;
            SessionPlayerProfile.active.lastM3level = 1; // Level # 2.
            SessionPlayerProfile.WriteActivePlayer();
        }

        SceneManager.GotoNextScene();
    }
}
