/*
 * One story level in the level picker: a button with the level number, a lock, a completion mark
 * and the level's optional stars. A level is open once the active player has visited it, or
 * always when no player is active. Clicking closes the picker and plays the level.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LevelPickerEntry : MonoBehaviour
{
    public TMP_Text caption;
    public Button button;
    public GameObject lockIcon;
    public GameObject completed;
    /// <summary>
    /// One empty and one collected object per optional star slot, as in StarDisplay.
    /// </summary>
    public GameObject[] empty;
    public GameObject[] star;

    private Oracle oracle;
    private int level;

    /// <summary>
    /// level is 1-based; the profile's per-level slots are read at level - 1.
    /// </summary>
    public void SetLevel(Oracle oracle, int level)
    {
        this.oracle = oracle;
        this.level = level;
        caption.text = level.ToString();
        button.onClick.AddListener(Click);
    }

    public void UpdateLevelVisited()
    {
        SetUnlocked(SessionPlayerProfile.active == null || level <= SessionPlayerProfile.active.maxM3levelVisited);
    }

    public void UpdateCompletion()
    {
        completed.SetActive(SessionPlayerProfile.active != null && SessionPlayerProfile.active.IsLevelCompleted(level - 1));
    }

    /// <summary>
    /// Star index 0 is the completion star, so optional slot i is star index i + 1.
    /// </summary>
    public void UpdateStars()
    {
        int n = OracleData.starsPerLevel[level - 1];
        for (int i = 0; i < star.Length; i++)
        {
            bool got = SessionPlayerProfile.active != null && SessionPlayerProfile.active.HasStar(level - 1, i + 1);
            empty[i].SetActive(i < n && !got);
            star[i].SetActive(i < n && got);
        }
    }

    public void ForceUnlock()
    {
        SetUnlocked(true);
    }

    private void SetUnlocked(bool unlocked)
    {
        button.interactable = unlocked;
        lockIcon.SetActive(!unlocked);
    }

    public void Click()
    {
        oracle.HideLevelSelectionWindow();
        oracle.GotoLevel(level);
    }
}
