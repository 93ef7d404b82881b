/*
 * Refills the board from the top. Fill runs every frame after the collapse and the stealing: while
 * new candies are allowed, every column whose top cell is visible, empty, unlocked and not
 * electrified receives a piece in that cell. The piece is the column's pending object, a key the
 * analyzer lifted off the bottom of that column, or else a new random candy. It starts one cell above
 * its tile and glides in marked falling, so it matches only once it is in, and the next collapse
 * carries it down. A column takes at most one piece per MoveAnimationMinDuration, so the pieces
 * entering it stay a cell apart. Cells that cannot be reached from the top are left to stealing.
 */
using DG.Tweening;
using UnityEngine;

public class BoardFiller : MonoBehaviour
{
    public SessionBoard board;

    /// <summary>
    /// Switched off by SessionBoard.BeginRefill and restored by EndRefill.
    /// </summary>
    public bool IsNewCandyAllowed { get; set; } = true;

    private readonly GameObject[] pendingObjects = new GameObject[SessionBoard.MAX_COLS];
    private readonly float[] nextEntryTime = new float[SessionBoard.MAX_COLS];

    public void BuildLayout()
    {
        System.Array.Clear(pendingObjects, 0, pendingObjects.Length);
        System.Array.Clear(nextEntryTime, 0, nextEntryTime.Length);
        IsNewCandyAllowed = true;
    }

    // The object, hidden and off the board, enters the column before any new candy
    public void SetPendingObject(int col, GameObject obj)
    {
        pendingObjects[col] = obj;
    }

    public void Fill()
    {
        if (!IsNewCandyAllowed)
        {
            return;
        }

        int row = board.Rows - 1;
        for (int col = 0; col < board.Columns; col++)
        {
            if (!board.IsVisibleCell(row, col) || !board.IsFreeCell(row, col) || board.IsLocked(row, col) || board.IsForbidden(row, col) || Time.time < nextEntryTime[col])
            {
                continue;
            }
            nextEntryTime[col] = Time.time + Constants.MoveAnimationMinDuration;

            GameObject piece = pendingObjects[col];
            if (piece != null)
            {
                pendingObjects[col] = null;
                piece.SetActive(true);
                piece.GetComponent<Shape>().Assign(row, col);
                board[row, col] = piece;
            }
            else
            {
                board.InstantiateAndPlaceNewCandy(row, col, board.GetRandomCandy());
                piece = board[row, col];
            }

            Vector3 tilePosition = board.GetBackground(row, col).transform.position;
            piece.transform.position = tilePosition + new Vector3(0f, SessionBoard.CELL_HEIGHT * board.GetCellScale().y);
            Shape shape = piece.GetComponent<Shape>();
            shape.IsFalling = true;
            shape.TweenChain.AddAndPlay(piece.transform.DOMove(tilePosition, Constants.MoveAnimationMinDuration));
        }
    }
}
