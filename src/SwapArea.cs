/*
 * Answers whether a cell has a swap that makes a match: HasMatchForSwap tries, on the board itself
 * and undoing it at once, the swap of the piece in the cell with each orthogonal matchable neighbour
 * that no wall separates from it, and reports whether the neighbour then forms a run of at least
 * Constants.MinimumMatches. The match-restricted free swappers are usable only while it holds.
 */
using System.Linq;
using UnityEngine;

public class SwapArea : MonoBehaviour
{
    public SessionBoard board;

    // Keeps no state between layouts
    public void BuildLayout()
    {
    }

    public bool HasMatchForSwap(int row, int col)
    {
        GameObject piece = board[row, col];
        foreach ((int r, int c) in new[] { (row + 1, col), (row - 1, col), (row, col + 1), (row, col - 1) })
        {
            if (!board.IsMatchableCell(r, c) || Utilities.WallBlocksMovement(board, (row, col), (r, c)))
            {
                continue;
            }

            GameObject neighbour = board[r, c];
            board.Swap(piece, neighbour);
            bool match = board.GetMatches(neighbour).MatchedCandy.Any();
            board.Swap(piece, neighbour);

            if (match)
            {
                return true;
            }
        }

        return false;
    }
}
