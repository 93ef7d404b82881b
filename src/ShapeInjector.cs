/*
 * Holds an ordered path of board cells and moves pieces along it toward the last cell. Hajimete
 * copies the given path into this object's own list, and IsCellInPath scans that list linearly.
 * Compact shifts pieces into empty path cells and updates the position, the Shape row and column,
 * and the board grid together.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShapeInjector : MonoBehaviour
{
    public SessionBoard board;
    private readonly List<(int, int)> path = new List<(int, int)>();
    private (int, int) injectionCell;

    public void Hajimete(List<(int,int)> path, (int,int) injectionCell)
    {
        this.path.Clear();
        this.path.AddRange(path);
        this.injectionCell = injectionCell;
    }

    public bool IsCellInPath(int row, int col)
    {
        foreach ((int r, int c) value in path)
        {
            int r = value.r;
            int c = value.c;

            if (row == r && col == c)
            {
                return true;
            }
        }
        
        return false;
    }

    private int GetNextShapeIndex(int startIndex)
    {
        for (int i = startIndex; i >= 0; i--)
        {
            int r = path[i].Item1;
            int c = path[i].Item2;

            if (board[r, c] != null)
            {
                return i;
            }
        }

        return -1;
    }
    
    /// <summary>
    /// Walks the path from its end back to its start, moving the piece in the previous cell forward
    /// whenever the current cell is empty. Because the walk runs backwards, one call closes a
    /// single gap fully: [A, B, empty] becomes [empty, A, B]. It moves each piece at most one step,
    /// though: [A, empty, empty] becomes [empty, A, empty].
    /// </summary>
    public void Compact()
    {
        // Compact shapes from below
        for (int i = path.Count - 1; i > 0; i--)
        {
            int r1 = path[i].Item1;
            int c1 = path[i].Item2;

            if (board[r1, c1] == null)
            {
                GetNextShapeIndex(i - 1);
            }
            
            int r0 = path[i - 1].Item1;
            int c0 = path[i - 1].Item2;

            GameObject candy = board[r0, c0];

            if (board[r1, c1] == null && candy != null)
            {
                // The world position comes from Constants.BottomRight plus column times piece
                // width and row times piece height.
                Vector2 pos = Constants.BottomRight + new Vector2(c1 * Constants.CandySize.x, r1 * Constants.CandySize.y);
                candy.transform.position = pos;
                
                candy.GetComponent<Shape>().Assign(r1, c1);
                board[r1, c1] = candy;
                board[r0, c0] = null;
            }
        }
    }
    
    public void Inject(Shape shape)
    {
    }
}
