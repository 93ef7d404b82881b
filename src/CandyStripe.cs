/*
 * Moves the pieces that ride stripes (conveyor belts). BuildLayout traces each stripe from its
 * source cell through the orthogonally connected stripe cells, in order. AnalyzeAndPush, which the
 * analyzer runs on frames without an avatar move, pushes every settled piece that a stripe holds
 * (one that cannot fall off it, such as the repair robot) one cell further along its stripe, away
 * from the source, when that cell is empty. The piece travels through its fall path like a falling
 * piece, so it stays out of matches while it moves. Gravity moves the other pieces on a stripe.
 */
using System.Collections.Generic;
using UnityEngine;

public class CandyStripe : MonoBehaviour
{
    public SessionBoard board;

    /// <summary>
    /// One list per stripe source, the source cell first.
    /// </summary>
    private readonly List<List<(int row, int col)>> stripes = new List<List<(int row, int col)>>();

    public void BuildLayout()
    {
        stripes.Clear();
        foreach ((int row, int col) source in board.layout.StripeSource)
        {
            List<(int row, int col)> stripe = new List<(int row, int col)> { source };
            for (bool grown = true; grown; )
            {
                grown = false;
                (int row, int col) last = stripe[stripe.Count - 1];
                foreach ((int row, int col) next in new[] { (last.row + 1, last.col), (last.row - 1, last.col), (last.row, last.col + 1), (last.row, last.col - 1) })
                {
                    if (board.IsCellInRange(next.row, next.col) && board.IsBackgroundType(next.row, next.col, BackgroundTileType.Stripe) && !stripe.Contains(next))
                    {
                        stripe.Add(next);
                        grown = true;
                        break;
                    }
                }
            }
            stripes.Add(stripe);
        }
    }

    public void AnalyzeAndPush()
    {
        foreach (List<(int row, int col)> stripe in stripes)
        {
            // From the far end back, so each piece moves at most one cell per call
            for (int i = stripe.Count - 2; i >= 0; i--)
            {
                (int row, int col) = stripe[i];
                (int nextRow, int nextCol) = stripe[i + 1];
                if (board.IsFreeCell(row, col) || !board.IsStripeNonFallable(row, col) || board.IsFalling(row, col) || board.IsLocked(row, col) || !board.IsFreeCell(nextRow, nextCol))
                {
                    continue;
                }

                GameObject piece = board[row, col];
                board[row, col] = null;
                board[nextRow, nextCol] = piece;

                Shape shape = piece.GetComponent<Shape>();
                shape.FallPath.Clear();
                shape.FallPath.Add(row, col);
                shape.FallPath.Add(nextRow, nextCol);
                shape.Assign(nextRow, nextCol);
            }
        }
    }
}
