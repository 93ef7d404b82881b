/*
 * One minigame level in the minigame picker: a button with the level number, a lock and a
 * completion mark. A level is open once the active player has reached the story level that
 * unlocks it, or always when no player is active. Clicking closes the picker and starts it.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MinigamePickerEntry : MonoBehaviour
{
    public TMP_Text caption;
    public Button button;
    public GameObject lockIcon;
    public GameObject completed;

    private Oracle oracle;
    private OracleData.MinigameType type;
    private int level;

    /// <summary>
    /// level is 1-based within its minigame type.
    /// </summary>
    public void SetLevel(Oracle oracle, OracleData.MinigameType type, int level)
    {
        this.oracle = oracle;
        this.type = type;
        this.level = level;
        caption.text = level.ToString();
        button.onClick.AddListener(Click);
    }

    public void UpdateLevelVisited()
    {
        SetUnlocked(SessionPlayerProfile.active == null || SessionPlayerProfile.active.IsMinigameUnlocked(type, level));
        completed.SetActive(SessionPlayerProfile.active != null && SessionPlayerProfile.active.IsMinigameCompleted(type, level));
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
        oracle.HideMinigameSelectionWindow();
        oracle.GotoMinigameLevel(type, level);
    }
}
