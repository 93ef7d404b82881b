/*
 * Finds a shortest four-way path between two board cells with a breadth-first search, using caller
 * predicates to decide which cells are passable. BFS records each cell's predecessor in a static
 * map, and GetPath walks that map backwards. GetPath must therefore follow the BFS call it belongs
 * to, before any other search reuses the shared state.
 */
using System;
using System.Collections;
using System.Collections.Generic;

internal class BFSBoardPathFinderExt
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

    private static bool[,] visited = new bool[SessionBoard.MAX_ROWS, SessionBoard.MAX_COLS];
    private static Dictionary<(int, int), (int, int)> wherefrom = new Dictionary<(int, int), (int, int)>();

    private static int[] rowNum = { -1, 0, 0, 1 };
    private static int[] colNum = { 0, -1, 1, 0 };

    private static bool IsSafe(int i, int j, SessionBoard board)
    {
        return board.IsCellInRange(i, j);
    }

    private static Stack<(int, int)> path = new Stack<(int, int)>();

    public static int BFS(SessionBoard board, (int, int) src, (int, int) dest, Func<(SessionBoard, int, int), bool> IsSource, Func<(SessionBoard, int, int), bool> IsTarget, Func<(SessionBoard, int, int), bool> IsPath)
    {
        // Both endpoints must satisfy their predicates; otherwise the search is skipped and -1 is
        // reported, the same result as no path.
        if (!IsSource((board, src.Item1, src.Item2)) || !IsTarget((board, dest.Item1, dest.Item2)))
        {
            return -1;
        }
        Array.Clear(visited, 0, visited.Length);
        path.Clear();
        wherefrom.Clear();

        visited[src.Item1, src.Item2] = true;

        Queue<QueueNode> q = new Queue<QueueNode>();

        QueueNode s = new QueueNode(src, 0);
        q.Enqueue(s);

        while (q.Count != 0)
        {
            // The head is checked before it is dequeued, so reaching dest returns its step count,
            // and src equal to dest returns 0.
            QueueNode curr = q.Peek();
            (int, int) pt = curr.pt;

            if (pt.Item1 == dest.Item1 && pt.Item2 == dest.Item2)
            {
                return curr.dist;
            }
            q.Dequeue();
            path.Push((pt.Item1, pt.Item2));

            // Neighbours are tried up, left, right, down. The range check comes first in the
            // condition, so visited is only indexed for cells on the board.
            for (int i = 0; i < 4; i++)
            {
                int row = pt.Item1 + rowNum[i];
                int col = pt.Item2 + colNum[i];
                // Try all cells around: if not safe do not try that cell
                // Source or target are always safe
                // If any other path is safe, go for it.
                if (IsSafe(row, col, board) && (IsPath((board, row, col)) || IsTarget((board, row, col)) || IsSource((board, row, col))) && !visited[row, col])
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

    /// <summary>
    /// Follows predecessors back from dest, pushing each step so that popping yields the route from
    /// the first step after src through to dest; src itself is left out. For the path (0,0), (0,1),
    /// (0,2), the stack pops (0,1) then (0,2). An unreached dest gives an empty stack.
    /// </summary>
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
