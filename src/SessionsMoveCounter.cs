/*
 * The move limit of a limited-moves level. Hajimete sets the maximum (int.MaxValue for none) and
 * Extend adds bought moves. Moves used are the swapper's swap count, read from the board, so the
 * counter shows the moves left and IsExpired tells when none are left; the board polls it.
 */
using TMPro;
using UnityEngine;

public class SessionsMoveCounter : MonoBehaviour
{
    public SessionBoard board;
    public TMP_Text label;

    private int maxMoves = int.MaxValue;

    public void Hajimete(int maxMoves)
    {
        this.maxMoves = maxMoves;
    }

    public void Extend(int moves)
    {
        maxMoves += moves;
    }

    public bool IsExpired()
    {
        return board.swapper.swapCount >= maxMoves;
    }

    public void Show()
    {
        UpdateLabel();
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public bool IsVisible()
    {
        return gameObject.activeSelf;
    }

    private void UpdateLabel()
    {
        label.text = (maxMoves - board.swapper.swapCount).ToString();
    }

    private void Update()
    {
        UpdateLabel();
    }
}
