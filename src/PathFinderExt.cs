/*
 * Component wrapper that runs the shared path search on its assigned board. GetPathStack returns
 * the route found by the most recent HasPath call.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PathFinderExt : MonoBehaviour
{
    public SessionBoard board;
    public bool HasPath((int, int) src, (int, int) dest, Func<(SessionBoard, int, int), bool> IsSource, Func<(SessionBoard, int, int), bool> IsTarget, Func<(SessionBoard, int, int), bool> IsPath)
    {
        return BFSBoardPathFinderExt.BFS(board, src, dest, IsSource, IsTarget, IsPath) >= 0;
    }

    public Stack<(int,int)> GetPathStack((int, int) dest)
    {
        return BFSBoardPathFinderExt.GetPath(dest);
    }
}
