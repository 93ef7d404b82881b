/*
 * Mirrors a level's stars in the UI. Each entry in the board layout's star list has one empty
 * object and one collected object at the same index in the empty and star arrays. BuildLayout
 * resets everything from the current board and profile. UpdateStarCount later switches on only
 * newly captured stars and the completion marker.
 */
using System.Collections.Generic;
using UnityEngine;

public class StarDisplay : MonoBehaviour
{
    public GameObject emptyCompletion;
    public GameObject starCompletion;

    public GameObject[] empty;
    public GameObject[] star;

    public SessionBoard board;

    public void BuildLayout() {
        emptyCompletion.SetActive(false);
        starCompletion.SetActive(false);

        foreach(GameObject g in empty) {
            g.SetActive(false);
        }

        foreach(GameObject g in star) {
            g.SetActive(false);
        }

        int id = -1;

        // A star still on the board counts as not yet collected. id counts layout entries from 0,
        // so both arrays need at least as many entries as layout.Star.
        foreach((int row, int col, int bonus, int penalty) in board.layout.Star) {
            id++;
            if (board.analyzer.IsStarOnBoard(row, col)) {
                ActivateEmptyStar(id);
            }
            else {
                ActivateGotStar(id);
            }
        }

        // Looks up GetLevel() minus one in the profile, so level 3 checks index 2. Level 0, or no
        // active profile, shows the empty completion marker.
        if ((SessionPlayerProfile.active != null) && (board.analyzer.oracle.GetLevel() > 0) && (SessionPlayerProfile.active.IsLevelCompleted(board.analyzer.oracle.GetLevel()-1))) {
            emptyCompletion.SetActive(false);
            starCompletion.SetActive(true);
        }
        else {
            emptyCompletion.SetActive(true);
            starCompletion.SetActive(false);
        }
    }

    void ActivateEmptyStar(int index) {
        empty[index].SetActive(true);
    }

    void ActivateGotStar(int index) {
        star[index].SetActive(true);
    }

    /// <summary>
    /// Only turns things on: a star already shown as collected is never reverted, and the
    /// completion marker is only ever switched from empty to star.
    /// </summary>
    public void UpdateStarCount(bool levelCompleted = false) {
        List<(int row, int col)> stars = board.analyzer.GetAllCapturedStars();

        int id = -1;
        foreach ((int row, int col, int bonus, int penalty) in board.layout.Star) {
            id++;

            bool isCollected = stars.Contains((row, col));
            bool isCollectedAlready = star[id].activeSelf;
            if (isCollected && (isCollectedAlready == false)) {
                empty[id].SetActive(false);
                ActivateGotStar(id);
            }
        }

        if (levelCompleted && !starCompletion.activeSelf) {
            emptyCompletion.SetActive(false);
            starCompletion.SetActive(true);
        }
    }
}
