/*
 * General helpers: whether the pointer is over a UI element (so a click there is not a board
 * click), removing a suffix from a name, shuffling an index array in place, and whether a wall
 * stands between two neighbouring board cells.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public static class Utilities
{
    public static bool IsPointerOverUIObject()
    {
        return EventSystem.current.IsPointerOverGameObject();
    }

    /// <summary>
    /// "cat #1" with suffix " #1" gives "cat"; a string without the suffix comes back unchanged.
    /// </summary>
    public static string RemoveFromEnd(string s, string suffix)
    {
        return s.EndsWith(suffix) ? s.Substring(0, s.Length - suffix.Length) : s;
    }

    /// <summary>
    /// Fisher-Yates shuffle, in place.
    /// </summary>
    public static void Reshuffle(int[] array)
    {
        for (int i = array.Length - 1; i > 0; i--)
        {
            int j = Random.Range(0, i + 1);
            (array[i], array[j]) = (array[j], array[i]);
        }
    }

    /// <summary>
    /// The cells must be orthogonal neighbours. A solid or a breakable wall on the side of from
    /// that faces to blocks the move.
    /// </summary>
    public static bool WallBlocksMovement(SessionBoard board, (int row, int col) from, (int row, int col) to)
    {
        WallType side = to.row > from.row ? WallType.Up
                      : to.row < from.row ? WallType.Down
                      : to.col > from.col ? WallType.Right
                      : WallType.Left;
        return board.HasWall(from.row, from.col, side);
    }
}
