/*
 * Decides whether the avatar piece can reach a SmellyFish or BossBomb piece over FishPath
 * background tiles, moving only up, down, left and right. BoardPathFinder runs a depth-first
 * search from every avatar cell and keeps the route it found in a static stack. BFSBoardPathFinder
 * searches breadth-first between two given cells and records each cell's predecessor, so GetPath
 * can rebuild the shortest route. Both keep their visited grid and results in static fields shared
 * by all callers, so a result holds only until the next search.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

class BoardPathFinder
{
    /// <summary>
    /// Reset by each public IsPath call; it marks cells already explored, so each cell is entered
    /// at most once per search.
    /// </summary>
    static bool[,] visited = new bool[SessionBoard.MAX_ROWS, SessionBoard.MAX_COLS];

    static bool IsSource(GameObject go)
    {
        return go != null && 
               go.GetComponent<Shape>() != null && 
               go.GetComponent<Shape>().Type == ShapeType.Avatar;
    }

    static bool IsTarget(GameObject go)
    {
        return go != null && 
               go.GetComponent<Shape>() != null && 
               (go.GetComponent<Shape>().Type == ShapeType.SmellyFish ||
                go.GetComponent<Shape>().Type == ShapeType.BossBomb);
    }

    static bool IsFishPath(GameObject go)
    {
        return go != null && 
               go.GetComponent<BackgroundTile>() != null &&
               go.GetComponent<BackgroundTile>().Type == BackgroundTileType.FishPath;
    }

    static bool IsValidForPath(int row, int col, SessionBoard board)
    {
        return IsFishPath(board.GetBackground(row, col)) || 
               IsTarget(board[row, col]) || IsSource(board[row, col]);
    }

    /// <summary>
    /// Starts from each avatar cell that no earlier search has reached. visited is shared across
    /// those searches, so a cell explored from one avatar is not explored again from another.
    /// </summary>
    public static bool IsPath(SessionBoard board, int rows, int cols)
    {
        int row;
        int col;

        // Reset Data Structures
        Array.Clear(visited, 0, visited.Length);
        path.Clear();

        // Compute
        bool found = false;
        for (row = 0; row < rows && !found; ++row)
        {
            for (col = 0; col < cols; ++col)
            {
                if (IsSource(board[row,col]) && !visited[row, col])
                {
                    if (IsPath(board, row, col, visited))
                    {
                        found = true;
                        break;
                    }
                }
            }
        }
        return found;
    }

    static bool IsSafe(int i, int j, SessionBoard board)
    {
        return board.IsCellInRange(i,j);
    }

    static bool IsPath(SessionBoard board, int i, int j, bool[,] visited)
    {
        bool found = false;
        // The range check comes first, so the && short-circuit never indexes the board or visited
        // outside the grid.
        if (IsSafe(i, j, board) && IsValidForPath(i, j, board) && !visited[i, j])
        {
            visited[i, j] = true;

            found = true;
            // Pushing on entry and popping on failure keeps the stack equal to the current route,
            // with the source at the bottom and the target on top. For avatar (2,0), path tile
            // (1,0) and target (0,0), the stack reads (0,0), (1,0), (2,0) from the top.
            path.Push(ValueTuple.Create(i, j));

            if (IsTarget(board[i, j]))
            {
                // Keep the solution path in the stack.
                return true;
            }

            // Move up
            if (IsPath(board, i - 1, j, visited))
            {
                return true;
            }

            // Move left
            if (IsPath(board, i, j - 1, visited))
            {
                return true;
            }

            // Move down
            if (IsPath(board, i + 1, j, visited))
            {
                return true;
            }

            // Move right
            if (IsPath(board, i, j + 1, visited))
            {
                return true;
            }
        }

        // Backtrack: Remove current cell from the solution path
        if (found)
        {
            // Cells stay marked after backtracking, so the search is linear in the cell count. The
            // route kept is the first one found in up, left, down, right order, not necessarily
            // the shortest.
            path.Pop();
        }

        return false;
    }

    public static Stack<(int, int)> path { get; } = new Stack<(int, int)>();
}

class BFSBoardPathFinder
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

    static bool[,] visited = new bool[SessionBoard.MAX_ROWS, SessionBoard.MAX_COLS];
    /// <summary>
    /// Maps each reached cell to the cell it was first reached from. The source never gets an
    /// entry, which is what ends the walk in GetPath.
    /// </summary>
    static Dictionary<(int,int), (int,int)> wherefrom = new Dictionary<(int, int), (int, int)>();
    static int[] rowNum = new[] { -1,0, 0, 1};
    static int[] colNum = new[] {0, -1, 1, 0};

    static bool IsSafe(int i, int j, SessionBoard board)
    {
        return board.IsCellInRange(i,j);
    }

    static bool IsSource(GameObject go)
    {
        return go != null && 
                go.GetComponent<Shape>() != null && 
                go.GetComponent<Shape>().Type == ShapeType.Avatar;
    }

    static bool IsTarget(GameObject go)
    {
        return go != null && 
                go.GetComponent<Shape>() != null && 
                (go.GetComponent<Shape>().Type == ShapeType.SmellyFish || 
                go.GetComponent<Shape>().Type == ShapeType.BossBomb);
    }

    static bool IsFishPath(GameObject go)
    {
        return go != null && 
                go.GetComponent<BackgroundTile>() != null &&
                go.GetComponent<BackgroundTile>().Type == BackgroundTileType.FishPath;
    }

    static bool IsValidForPath(int row, int col, SessionBoard board)
    {
        // Avatar and target cells count as passable even without a FishPath tile, so a route may
        // cross another avatar or target on its way to dest.
        return IsFishPath(board.GetBackground(row, col)) || 
                IsTarget(board[row, col]) || IsSource(board[row, col]);
    }

    /// <summary>
    /// Returns the number of steps from src to dest, or -1 if either end holds the wrong piece or
    /// dest cannot be reached. Source (0,0), path tile (0,1) and target (0,2) give 2.
    /// </summary>
    public static int BFS(SessionBoard board, (int,int) src, (int, int) dest)
    {
        // check that source holds the avatar and destination holds a target
        if (!IsSource(board[src.Item1,src.Item2]) || !IsTarget(board[dest.Item1, dest.Item2])) {
            return -1;
        }
 
        // Mark the source cell as visited
        Array.Clear(visited, 0, visited.Length);
        path.Clear();
        wherefrom.Clear();
        // Cells are marked when enqueued, not when dequeued, so each cell enters the queue at most
        // once and keeps its first, shortest predecessor.
        visited[src.Item1, src.Item2] = true;

        // create a queue for BFS
        Queue<QueueNode> q = new Queue<QueueNode>();

        // Distance of source cell is 0
        QueueNode s = new QueueNode(src, 0);
        q.Enqueue(s);  // Enqueue source cell
 
        // BFS algorithm
        while (q.Count != 0) {
            var curr = q.Peek();
            ValueTuple<int,int> pt = curr.pt;

            // If we have reached the destination cell,
            // we are done
            if (pt.Item1 == dest.Item1 && pt.Item2 == dest.Item2) {
                return curr.dist;
            }

             q.Dequeue();
            path.Push(pt);

            // Otherwise enqueue its adjacent cells
            for (int i = 0; i < 4; i++) {
                int row = pt.Item1 + rowNum[i];
                int col = pt.Item2 + colNum[i];
 
                // if adjacent cell is valid, has path
                // and not visited yet, enqueue it.
                if (IsSafe(row, col, board) && IsValidForPath(row, col, board) && !visited[row, col]) {
                    // mark cell as visited and enqueue it
                    visited[row, col] = true;
                    QueueNode Adjcell = new QueueNode(
                        new ValueTuple<int, int>(row, col), curr.dist + 1);
                    q.Enqueue(Adjcell);

                    wherefrom[new ValueTuple<int, int>(row, col)] =
                        new ValueTuple<int,int>(pt.Item1, pt.Item2);
                }
            }
        }
 
        // Return -1 if destination cannot be reached
        return -1;
    }

    /// <summary>
    /// Walks predecessors back from dest, pushing each cell, so the first step after src ends on
    /// top and dest at the bottom; src is not included. Use it only right after a BFS to the same
    /// dest that returned a distance, since a BFS that fails its first check leaves wherefrom
    /// unchanged.
    /// </summary>
    public static Stack<(int, int)> GetPath((int,int) dest)
    {
        path.Clear();

        ValueTuple<int, int> _dest = dest;
        int r = _dest.Item1;
        int c = _dest.Item2;
        while (wherefrom.ContainsKey(new ValueTuple<int,int>(r,c)))
        {
            path.Push(new ValueTuple<int, int>(r,c));
            var p = wherefrom[new ValueTuple<int, int>(r,c)];
            r = p.Item1;
            c = p.Item2;
        }

        return path;
    }

    static Stack<(int, int)> path = new Stack<(int, int)>();
}

/// <summary>
/// Call HasPath() before GetPathReverseStack, and HasPath(src, dest) before GetPathStack, since
/// each getter reads the static results of the latest search.
/// </summary>
public class PathFinder : MonoBehaviour
{
    public SessionBoard board;

    public bool HasPath()
    {
        return BoardPathFinder.IsPath(board, board.layout.Rows, board.layout.Cols);
    }

    public Stack<(int, int)> GetPathReverseStack()
    {
        return BoardPathFinder.path;
    }

    public bool HasPath((int, int) src, (int, int) dest)
    {
        return BFSBoardPathFinder.BFS(board, src, dest) >= 0;
    }

    public Stack<(int, int)> GetPathStack((int,int) dest)
    {
        return BFSBoardPathFinder.GetPath(dest);
    }
}
