/*
 * Shows a book of tutorial entries, two per spread, with arrows and page numbers. Opening it
 * pauses the oracle's timer and closing it resumes the timer. The current spread is kept across
 * closing, since nothing resets it.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialBook : MonoBehaviour {
    public Oracle oracle;

    public GameObject book;
    public GameObject buttonPrevious;
    public GameObject buttonNext;

    public Text labelPageNumber1;
    public Text labelPageNumber2;

    public GameObject[] entries;

    /// <summary>
    /// Index n of the current spread: entries 2n and 2n+1 fill the left and right pages.
    /// </summary>
    int curPagePair;

    GameObject  leftPageEntry;
    GameObject  rightPageEntry;

    public void Activate() {
        oracle.board.sound.PlaySoundMisc(SessionsAudioManager.MiscType.WINDOW_SHOW);

        UpdatePages();
        book.SetActive(true);
        // Only a shown, unexpired timer is paused, and Deactivate resumes under the same test.
        if (oracle.IsShowingTimer() && !oracle.timer.IsExpired())
            oracle.timer.Pause();
    }

    public void Deactivate() {
        book.SetActive(false);
        if (oracle.IsShowingTimer() && !oracle.timer.IsExpired())
            oracle.timer.Resume();
    }

    public void GotoNext() {
        // Advances only while the next spread has a left entry; with 5 entries, the last spread is
        // 2.
        if (2 * (curPagePair + 1) < entries.Length) {
            curPagePair++;
            UpdatePages();
        }
    }

    public void GotoPrevious() {
        curPagePair--;
        if (curPagePair < 0)
            curPagePair = 0;
        UpdatePages();
    }

    void HideAll() {
        foreach (var entry in entries)
            entry.SetActive(false);
    }

    void UpdatePages() {
        HideAll();
        leftPageEntry = rightPageEntry = null;

        // With an odd entry count, the last spread has no right entry, yet its labels still read
        // 2n+1 and 2n+2.
        if (2 * curPagePair < entries.Length)
            leftPageEntry = entries[2 * curPagePair];
        if (2 * curPagePair + 1 < entries.Length)
            rightPageEntry = entries[2 * curPagePair + 1];

        if (leftPageEntry != null) {
            leftPageEntry.GetComponent<RectTransform>().localPosition = new Vector3(648, -355);
            leftPageEntry.SetActive(true);
        }
        if (rightPageEntry != null) {
            rightPageEntry.GetComponent<RectTransform>().localPosition = new Vector3(1094, -355);
            rightPageEntry.SetActive(true);
        }

        labelPageNumber1.text = string.Format("{0}", 2 * curPagePair + 1);
        labelPageNumber2.text = string.Format("{0}", 2 * curPagePair + 2);

        UpdateArrows();
    }

    void UpdateArrows() {
        buttonPrevious.SetActive(curPagePair > 0);
        buttonNext.SetActive(2 * (curPagePair + 1) < entries.Length);
    }
}
