/*
 * Reports a cell as trapped when the loop search can't reach it from outside the board.
 */
using System.Collections.Generic;
using UnityEngine;

public class PathFinderLoop : MonoBehaviour
{
    public SessionBoard board;
    public bool IsTrapped((int, int) dest)
    {
        return BFSBoardPathFinderLoop.BFS(board, dest) < 0;
    }

    public Stack<(int, int)> GetPathStack((int, int) dest)
    {
        return BFSBoardPathFinderLoop.GetPath((dest.Item1 + 1, dest.Item2 + 1));
    }
}
