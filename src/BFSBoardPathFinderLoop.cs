/*
 * Decides whether a board cell is enclosed by a loop by searching outward from the corner of an
 * imaginary one-cell border around the board. Board cell (r, c) becomes (r+1, c+1) in this padded
 * grid, and the border is always passable. If passable cells lead from the border to dest, dest is
 * open; if dest is walled off by LoopPath tiles, BFS returns -1. Predecessors stay in static state
 * for GetPath, which takes padded coordinates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

internal class BFSBoardPathFinderLoop
{
    public class QueueNode
    {
        public (int, int) pt;
        public int dist;

        public QueueNode((int, int) pt, int dist)
        {
            this.pt = pt;
            this.dist = dist;
        }
    }

    /// <summary>
    /// The two extra rows and columns make room for the border on both sides.
    /// </summary>
    private static bool[,] visited = new bool[SessionBoard.MAX_ROWS + 2, SessionBoard.MAX_COLS + 2];
    private static Dictionary<(int, int), (int, int)> wherefrom = new Dictionary<(int, int), (int, int)>();

    private static int[] rowNum = { -1, 0, 0, 1 };
    private static int[] colNum = { 0, -1, 1, 0 };

    /// <summary>
    /// Border cells pass even though they lie off the board; other cells are shifted back by one
    /// before the range check.
    /// </summary>
    private static bool IsSafe(int i, int j, SessionBoard board)
    {
        // Allow path through imaginary cells
        if (IsImaginaryCell(board, i, j))
        {
            return true;
        }
        return board.IsCellInRange(i - 1, j - 1);
    }

    private static bool IsSource(int row, int col)
    {
        return row == 0 && col == 0;
    }

    /// <summary>
    /// For a 3 by 4 board, the border is rows 0 and 4 across columns 0 to 5, plus columns 0 and 5
    /// across rows 0 to 4.
    /// </summary>
    private static bool IsImaginaryCell(SessionBoard board, int row, int col)
    {
        if ((row == 0 || row == board.layout.Rows + 1) && (col >= 0 && col <= board.layout.Cols + 1))
        {
            return true;
        }
        if ((col == 0 || col == board.layout.Cols + 1) && (row >= 0 && row <= board.layout.Rows + 1))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Cells that are not visible count as open ground. A visible cell is passable only if it has a
    /// BackgroundTile whose type isn't LoopPath, so a missing background or component blocks it.
    /// </summary>
    private static bool IsPath(SessionBoard board, int row, int col)
    {
        if (IsImaginaryCell(board, row, col))
        {
            return true;
        }
        if (!board.IsVisibleCell(row - 1, col - 1))
        {
            return true;
        }
        GameObject background = board.GetBackground(row - 1, col - 1);
        return background != null && background.GetComponent<BackgroundTile>() != null && background.GetComponent<BackgroundTile>().Type != BackgroundTileType.LoopPath;
    }

    private static Stack<(int, int)> path = new Stack<(int, int)>();

    public static int BFS(SessionBoard board, (int, int) dest)
    {
        (int, int) src = (0, 0);
        // dest is a copy, so shifting it into padded coordinates leaves the caller's value
        // unchanged.
        dest.Item1++;
        dest.Item2++;

        Array.Clear(visited, 0, visited.Length);
        path.Clear();
        wherefrom.Clear();

        visited[src.Item1, src.Item2] = true;

        Queue<QueueNode> q = new Queue<QueueNode>();

        QueueNode s = new QueueNode(src, 0);
        q.Enqueue(s);

        while (q.Count != 0)
        {
            QueueNode curr = q.Peek();
            (int, int) pt = curr.pt;

            if (pt.Item1 == dest.Item1 && pt.Item2 == dest.Item2)
            {
                return curr.dist;
            }
            q.Dequeue();
            path.Push((pt.Item1, pt.Item2));

            for (int i = 0; i < 4; i++)
            {
                int row = pt.Item1 + rowNum[i];
                int col = pt.Item2 + colNum[i];
                // Try all cells around: if not safe do not visit that cell
                // If it is a phantom cell (or out of bounds), it is considered safe
                // Source or target are always safe
                // If any other path is safe, go for it.
                if (IsSafe(row, col, board) && (IsPath(board, row, col) || (row == dest.Item1 && col == dest.Item2) || IsSource(row, col)) && !visited[row, col])
                {
                    visited[row, col] = true;
                    QueueNode Adjcell = new QueueNode((row, col), curr.dist + 1);
                    q.Enqueue(Adjcell);
                    wherefrom[(row, col)] = (pt.Item1, pt.Item2); // How did we get to this path element
                }
            }
        }

        return -1;
    }

    public static Stack<(int, int)> GetPath((int, int) dest)
    {
        path.Clear();

        int row = dest.Item1;
        int col = dest.Item2;

        while (wherefrom.ContainsKey((row, col)))
        {
            path.Push((row, col));
            (row, col) = wherefrom[(row, col)];
        }

        return path;
    }
}
