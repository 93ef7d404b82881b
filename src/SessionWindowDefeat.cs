/*
 * Drives the defeat screen. Activate shows one description and its retry panel: descriptionIndex 0
 * is a plain retry, 1 offers extra moves and 2 offers extra time. The static tables pair each
 * amount with its coin price by position, and panel buttons match tiers by their child order.
 * Start writes the prices onto the buttons once, and each activation re-checks the player's coins
 * so only affordable tiers are enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class SessionWindowDefeat : MonoBehaviour
{
    /// <summary>
    /// Parallel with extraMovesCost, so index i buys extraMoves[i] for extraMovesCost[i]. For
    /// example, 10 moves cost 1000 coins.
    /// </summary>
    static int[] extraMoves = new int[] { 5, 10, 15};
    static int[] extraMovesCost = new int[] { 500, 1000, 1500 };
    static int[] extraTime = new int[] { 1, 3, 5 };
    static int[] extraTimeCost = new int[] { 500, 1000, 1500 };


    public GameObject[] Description;
    public GameObject RetryPanelNormal;
    public GameObject RetryPanelMoves;
    public GameObject RetryPanelTime;

    void Start()
    {
        InitPanels();
    }

    public void Activate(int descriptionIndex) {
        DeactivateAll();
        Description[descriptionIndex].SetActive(true);
        ActivatePanels(descriptionIndex);
    }

    public void DeactivateAll() {
        foreach (GameObject g in Description) {
            g.SetActive(false);
        }
    }

    public void ActivatePanels(int descriptionIndex) {
        RetryPanelNormal.SetActive(false);
        RetryPanelMoves.SetActive(false);
        RetryPanelTime.SetActive(false);
        // With no active profile, coins is zero, so every priced tier button ends up disabled.
        int coins = SessionPlayerProfile.active != null ? SessionPlayerProfile.active.coins : 0;
        switch (descriptionIndex) {
            case 0: // normal
                RetryPanelNormal.SetActive(true);
                break;
            case 1: // extra moves
                ButtonAdvancedRetryEntry[] bUsMoves = RetryPanelMoves.GetComponentsInChildren<ButtonAdvancedRetryEntry>(true);
                for (int i = 0; i < bUsMoves.Length; i++) {
                    Button b = bUsMoves[i].GetComponent<Button>();
                    // Button i maps to tier i + 1. With 700 coins only the first button (500) is
                    // enabled, and the 1000 and 1500 buttons are not. A button past the table's
                    // length costs 0 and stays enabled.
                    b.interactable = coins >= GetExtraMovesCost(i + 1);
                }
                RetryPanelMoves.SetActive(true);
                break;
            case 2: // extra time
                ButtonAdvancedRetryEntry[] bUsTime = RetryPanelTime.GetComponentsInChildren<ButtonAdvancedRetryEntry>(true);
                for (int i = 0; i < bUsTime.Length; i++) {
                    Button b = bUsTime[i].GetComponent<Button>();
                    b.interactable = coins >= GetExtraTimeCost(i + 1);
                }
                RetryPanelTime.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// Runs once from Start, so the shown prices never change afterwards. The counter restarts at 1
    /// for each panel, so the first child button of each panel shows the first tier's price.
    /// </summary>
    public void InitPanels() {
        int index = 1;
        ButtonAdvancedRetryEntry[] bUsMoves = RetryPanelMoves.GetComponentsInChildren<ButtonAdvancedRetryEntry>(true);
        foreach (ButtonAdvancedRetryEntry b in bUsMoves) {
            b.textCost.text = GetExtraMovesCost(index).ToString();
            index++;
        }
        index = 1;
        ButtonAdvancedRetryEntry[] bUsTime = RetryPanelTime.GetComponentsInChildren<ButtonAdvancedRetryEntry>(true);
        foreach (ButtonAdvancedRetryEntry b in bUsTime) {
            b.textCost.text = GetExtraTimeCost(index).ToString();
            index++;
        }
    }

    /// <summary>
    /// Tier index is one-based. An index past the end of the table yields 0 instead of reading out
    /// of range.
    /// </summary>
    int GetExtraMoves(int index) {
        if (index - 1 >= extraMoves.Length) {
            return 0;
        }
        return extraMoves[index - 1];
    }

    int GetExtraMovesCost(int index) {
        if (index - 1 >= extraMovesCost.Length) {
            return 0;
        }
        return extraMovesCost[index - 1];
    }

    int GetExtraTime(int index) {
        if (index - 1 >= extraTime.Length) {
            return 0;
        }
        return extraTime[index - 1];
    }

    int GetExtraTimeCost(int index) {
        if (index - 1 >= extraTimeCost.Length) {
            return 0;
        }
        return extraTimeCost[index - 1];
    }
    /// <summary>
    /// Looks up by amount, not by tier. 10 moves returns 1000, and an amount not in the table
    /// returns 0.
    /// </summary>
    public static int GetCostForMove(int moves) {
        for (int i = 0; i < extraMoves.Length; i++) {
            if (extraMoves[i] == moves) {
                return extraMovesCost[i];
            }
        }
        return 0;
    }

    public static int GetCostForTime(int time) {
        for (int i = 0; i < extraTime.Length; i++) {
            if (extraTime[i] == time) {
                return extraTimeCost[i];
            }
        }
        return 0;
    }
}
