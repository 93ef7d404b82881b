/*
 * Helpers of the session scenes: bit flags in a byte (stars, completion, tutorials), a reverse
 * dictionary lookup, the Manhattan distance between cells, a shuffled copy of any list, and the
 * search for a potential move that the idle hint shows. A potential move is given as three pieces:
 * the two that already stand in line, then the one that moves. The mover either steps sideways
 * into the line, or steps along it into a one-cell gap.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class UtilitySessions
{
    public static bool IsBitSet(byte value, int bit)
    {
        return (value & (1 << bit)) != 0;
    }

    public static void SetBit(ref byte value, int bit)
    {
        value |= (byte)(1 << bit);
    }

    /// <summary>
    /// The first key holding the value, or default(K) when none does.
    /// </summary>
    public static K KeyByValue<K, V>(Dictionary<K, V> dictionary, V value)
    {
        foreach (KeyValuePair<K, V> pair in dictionary)
        {
            if (EqualityComparer<V>.Default.Equals(pair.Value, value))
            {
                return pair.Key;
            }
        }
        return default(K);
    }

    public static int Manhattan((int, int) a, (int, int) b)
    {
        return Math.Abs(a.Item1 - b.Item1) + Math.Abs(a.Item2 - b.Item2);
    }

    /// <summary>
    /// A new list with the items in random order; the source is left as it is.
    /// </summary>
    public static List<T> Shuffle<T>(this IEnumerable<T> source)
    {
        List<T> list = new List<T>(source);
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = UnityEngine.Random.Range(0, i + 1);
            (list[i], list[j]) = (list[j], list[i]);
        }
        return list;
    }

    /// <summary>
    /// Tries the cells as movers in the given order and returns the first move found, or null
    /// when the board has none.
    /// </summary>
    public static IEnumerable<GameObject> GetOneMatchExt(List<(int, int)> cellOrder, SessionBoard board)
    {
        foreach ((int row, int col) in cellOrder)
        {
            List<GameObject> move = FindMove(board, row, col);
            if (move != null)
            {
                return move;
            }
        }
        return null;
    }

    /// <summary>
    /// The stored cells are still a move when their mover (the last cell) still finds the same
    /// move, with the same pieces in the same cells.
    /// </summary>
    public static bool IsValidPotentialMatch(SessionBoard board, List<Tuple<int, int>> cells)
    {
        if (cells.Count == 0)
        {
            return false;
        }

        Tuple<int, int> mover = cells[cells.Count - 1];
        List<GameObject> move = FindMove(board, mover.Item1, mover.Item2);
        if (move == null || move.Count != cells.Count)
        {
            return false;
        }

        foreach (GameObject piece in move)
        {
            Shape shape = piece.GetComponent<Shape>();
            if (!cells.Contains(Tuple.Create(shape.Row, shape.Column)))
            {
                return false;
            }
        }
        return true;
    }

    private static readonly (int, int)[] Directions = { (1, 0), (0, 1), (-1, 0), (0, -1) };

    /// <summary>
    /// Looks for a step of the piece at (row, col) onto a neighbour it may swap with (no wall in
    /// between, another type) that lines it up with two pieces of its type: both on one side or one
    /// on each side across the step, or the two cells straight beyond the neighbour.
    /// </summary>
    private static List<GameObject> FindMove(SessionBoard board, int row, int col)
    {
        if (!IsPlayable(board, row, col))
        {
            return null;
        }

        Shape shape = board[row, col].GetComponent<Shape>();

        foreach ((int dr, int dc) in Directions)
        {
            (int row, int col) dest = (row + dr, col + dc);
            if (!board.IsMatchableCell(dest.row, dest.col) || board[dest.row, dest.col].GetComponent<Shape>().IsSameType(shape)
                || Utilities.WallBlocksMovement(board, (row, col), dest))
            {
                continue;
            }

            // (er, ec) runs across the step
            int er = dc, ec = dr;
            (int, int)[][] lines =
            {
                new[] { dest, (dest.row + er, dest.col + ec), (dest.row + 2 * er, dest.col + 2 * ec) },
                new[] { (dest.row - 2 * er, dest.col - 2 * ec), (dest.row - er, dest.col - ec), dest },
                new[] { (dest.row - er, dest.col - ec), dest, (dest.row + er, dest.col + ec) },
                new[] { dest, (dest.row + dr, dest.col + dc), (dest.row + 2 * dr, dest.col + 2 * dc) },
            };

            foreach ((int, int)[] line in lines)
            {
                List<GameObject> move = new List<GameObject>();
                foreach ((int r, int c) in line)
                {
                    if ((r, c) == dest)
                    {
                        continue;
                    }
                    if (!IsPlayable(board, r, c) || !board[r, c].GetComponent<Shape>().IsSameType(shape))
                    {
                        break;
                    }
                    move.Add(board[r, c]);
                }

                if (move.Count == 2 && !Utilities.WallBlocksMovement(board, line[0], line[1]) && !Utilities.WallBlocksMovement(board, line[1], line[2]))
                {
                    move.Add(board[row, col]);
                    return move;
                }
            }
        }
        return null;
    }

    private static bool IsPlayable(SessionBoard board, int row, int col)
    {
        return board.IsMatchableCell(row, col) && !board.IsSpecial(row, col);
    }
}
