/*
 * The cells a falling piece passes, as (row, column) pairs in the order it passes them, starting
 * with the cell it falls from. Collapse and StealCandy record it, and the analyzer turns it into one
 * path tween and clears it.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShapeFallPath : List<(int, int)>
{
    public void Add(int row, int col)
    {
        Add((row, col));
    }

    /// <summary>
    /// Each cell as a vector with the row in x and the column in y.
    /// </summary>
    public List<Vector2> ToVector2Array()
    {
        return ConvertAll(cell => new Vector2(cell.Item1, cell.Item2));
    }
}
