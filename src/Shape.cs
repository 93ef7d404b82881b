/*
 * A piece on the board: a candy, an extra such as a crate or key, a power-up or the star. It
 * records its own cell and type, which the board keeps in step with its grid through Assign and
 * SwapRowColumn, plus the flags that decide how it moves: fixed pieces never move, non-fallable
 * (padlocked) pieces do not fall, and some pieces do not fall off a stripe. A falling piece keeps
 * the path it falls along and the chain of tweens that animate it. Reinitialize restores the
 * defaults when the piece goes back to its pool.
 */
using UnityEngine;

public class Shape : MonoBehaviour
{
    /// <summary>
    /// Set on the prefab. Candy prefab i of a CandySet has type i; every other prefab has a type
    /// past the regular candies.
    /// </summary>
    public ShapeType Type;

    /// <summary>
    /// Optional padlock overlay, shown while the piece is not fallable.
    /// </summary>
    public GameObject Padlock;

    public int Row { get; set; }
    public int Column { get; set; }

    public bool IsFixed { get; set; }
    public bool IsFallable { get; set; } = true;
    public bool IsFallableFromStripe { get; set; } = true;
    public bool IsFalling { get; set; }

    public ShapeFallPath FallPath { get; } = new ShapeFallPath();
    public TweenChain TweenChain { get; } = new TweenChain();

    /// <summary>
    /// Records the cell only; the board's grid is left to the caller.
    /// </summary>
    public void Assign(int row, int col)
    {
        Row = row;
        Column = col;
    }

    public void Assign(int row, int col, ShapeType type)
    {
        Assign(row, col);
        Type = type;
    }

    public bool IsSameType(Shape other)
    {
        return Type == other.Type;
    }

    public void SwapRowColumn(Shape other)
    {
        (Row, Column, other.Row, other.Column) = (other.Row, other.Column, Row, Column);
    }

    public void UpdateSprite()
    {
        if (Padlock != null)
        {
            Padlock.SetActive(!IsFallable);
            Padlock.GetComponent<SpriteRenderer>().sortingOrder = SortingOrders.CANDY_PADLOCK;
        }
    }

    public void Reinitialize()
    {
        IsFixed = false;
        IsFallable = true;
        IsFallableFromStripe = true;
        IsFalling = false;
        FallPath.Clear();
        TweenChain.Kill();
        UpdateSprite();
    }
}
