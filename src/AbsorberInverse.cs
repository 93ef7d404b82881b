/*
 * A magnet piece that pushes instead of pulls: it finds the first unlocked, visible, absorbable
 * piece along its facing and slides it away toward the board edge it faces. Absorb drives
 * FindAbsorbable, then FindAbsorbableTarget, then RepelAbsorberCoroutine, which tweens the piece
 * with DOTween and replaces whatever held the landing cell. Unlike Absorber, it does not skip leaf
 * cells. UP and DOWN change the row, RIGHT and LEFT the column; cStep is the row step and rStep
 * the column step.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;


public class AbsorberInverse : MonoBehaviour
{
    /// <summary>
    /// Each value times -90 gives the rotation; RotateRight and RotateLeft rely on this order and
    /// wrap from 3 to 0 and back.
    /// </summary>
    public enum Direction
    {
        UP,
        RIGHT,
        DOWN,
        LEFT
    }

    public Direction direction;

    public void SetDirection(Direction direction)
    {
        this.direction = direction;
        gameObject.GetComponent<NeoCharger>().SetRotation(0, 0, -90 * (int)direction);
    }

    public void RotateRight()
    {
        int d = (int)direction;
        d++;
        if (d > 3) d = 0;
        SetDirection((Direction)d);
    }

    public void RotateLeft()
    {
        int d = (int)direction;
        d--;
        if (d < 0) d = 3;
        SetDirection((Direction)d);
    }

    /// <summary>
    /// Walks outward from the magnet, its own cell first, and returns the first unlocked, non-null
    /// Absorbable piece in a visible cell, or null at the board edge or the edge cell (cMax, cMin).
    /// </summary>
    public GameObject FindAbsorbable(SessionBoard board)
    {
        int originalRow = GetComponent<Shape>().Row;
        int originalColumn = GetComponent<Shape>().Column;

        int cMax = originalRow;
        int cMin = originalColumn;
        int cStep = 0;
        int rStep = 0;

        switch (direction)
        {
            case Direction.UP:
                cMax = board.layout.Rows - 1;
                cStep = 1;
                break;
            case Direction.RIGHT:
                cMin = board.layout.Cols - 1;
                rStep = 1;
                break;
            case Direction.DOWN:
                cMax = 0;
                cStep = -1;
                break;
            case Direction.LEFT:
                cMin = 0;
                rStep = -1;
                break;
        }

        // Starting one step back makes the first checked cell the magnet's own one.
        int row = originalRow - cStep;
        int col = originalColumn - rStep;
        while (true)
        {
            row += cStep; col += rStep;

            // chequeo out of bounds
            if (!board.IsCellInRange(row, col))
                return null;

            if (board.IsVisibleCell(row, col))
            {
                if (!board.IsLocked(row, col) &&
                    board[row, col] != null &&
                    board[row, col].GetComponent<Shape>().Type == ShapeType.Absorbable)
                    return board[row, col];
            }

            // chequeo condicin de break
            if (row == cMax && col == cMin)
                return null;
        }
    }

    /// <summary>
    /// Walks from the edge cell back toward the magnet and returns the first visible cell met, the
    /// farthest one reachable, or (-1,-1) when there is none.
    /// </summary>
    public (int, int) FindLastCellReached(SessionBoard board)
    {
        int originalRow = GetComponent<Shape>().Row;
        int originalColumn = GetComponent<Shape>().Column;

        int cMax = originalRow;
        int cMin = originalColumn;
        int cStep = 0;
        int rStep = 0;

        switch (direction)
        {
            case Direction.UP:
                cMax = board.layout.Rows - 1;
                cStep = 1;
                break;
            case Direction.RIGHT:
                cMin = board.layout.Cols - 1;
                rStep = 1;
                break;
            case Direction.DOWN:
                cMax = 0;
                cStep = -1;
                break;
            case Direction.LEFT:
                cMin = 0;
                rStep = -1;
                break;
        }

        int row = cMax;
        int col = cMin;

        while (row != originalRow || col != originalColumn)
        {
            if (!board.IsCellInRange(row, col))
            {
                return (-1, -1);
            }

            if (board.IsVisibleCell(row, col))
            {
                return (row, col);
            }

            row -= cStep;
            col -= rStep;
        }

        return (-1, -1);
    }

    (int, int) FindAbsorbableTarget(SessionBoard board, GameObject absorbable)
    {
        // Finds where the piece is pushed to: the cell before the first blocker between the piece
        // and the edge it moves toward. A cell blocks when it is out of range, hidden, or holds a
        // piece that is neither regular nor a power-up; regular pieces and power-ups can be
        // replaced on landing.
        int targetRow = absorbable.GetComponent<Shape>().Row;
        int targetCol = absorbable.GetComponent<Shape>().Column;

        int cMax = targetRow;
        int cMin = targetCol;
        int cStep = 0;
        int rStep = 0;

        switch (direction)
        {
            case Direction.UP:
                cStep = 1;
                cMax = board.layout.Rows - 1;
                break;
            case Direction.RIGHT:
                rStep = 1;
                cMin = board.layout.Cols - 1;
                break;
            case Direction.DOWN:
                cStep = -1;
                cMax = 0;
                break;
            case Direction.LEFT:
                rStep = -1;
                cMin = 0;
                break;
        }

        // The steps are flipped so that subtracting them below moves away from the magnet and
        // adding them steps back toward it.
        cStep *= -1;
        rStep *= -1;

        int row = targetRow;
        int col = targetCol;

        // Example, 8 rows, magnet facing UP, piece at (4,5): (4,5), (5,5) and (6,5) pass and the
        // loop ends at the edge (7,5). If (6,5) blocked instead, the result would step back to
        // (5,5).
        while (row != cMax || col != cMin)
        {
            if (!board.IsCellInRange(row, col) || !board.IsVisibleCell(row, col) || (board[row, col] != null && board[row, col] != absorbable && !ShapeTypeUtilities.IsRegularShape(board[row, col].GetComponent<Shape>().Type) && !board.IsPowerUp(row, col)))
            {
                row += cStep;
                col += rStep;
                break;
            }
            row -= cStep;
            col -= rStep;
        }

        // Checks the final cell, which the loop leaves untested when it reaches the edge; if (7,5)
        // is hidden the target becomes (6,5). A piece already at the edge gets its own cell as
        // target.
        if (!board.IsCellInRange(row, col) || !board.IsVisibleCell(row, col) || (board[row, col] != null && board[row, col] != absorbable && !ShapeTypeUtilities.IsRegularShape(board[row, col].GetComponent<Shape>().Type) && !board.IsPowerUp(row, col)))
        {
            row += cStep;
            col += rStep;
        }

        return (row, col);
    }

    /// <summary>
    /// The piece leaves its cell at once but is written into the target only after the tween, so
    /// the target keeps its previous piece until then.
    /// </summary>
    System.Collections.IEnumerator RepelAbsorberCoroutine(SessionBoard board, GameObject absorbable, int targetRow, int targetCol)
    {
        int row, col;
        int originalRow = absorbable.GetComponent<Shape>().Row;
        int originalCol = absorbable.GetComponent<Shape>().Column;

        row = originalRow;
        col = originalCol;

        // Si es la misma celda salgo ya
        if (row == targetRow && col == targetCol) yield break;

        // Remuevo el objeto absorbido
        board.Remove(absorbable);

        int originalSortingOrder = absorbable.GetComponent<SpriteRenderer>().sortingOrder; ;
        // Raises the piece above others while it moves, then restores its order.
        absorbable.GetComponent<SpriteRenderer>().sortingOrder = SortingOrders.CANDY_SWAP;

        absorbable.GetComponent<Shape>().Assign(targetRow, targetCol);
        // The target stays locked during the move so FindAbsorbable ignores it.
        board.SetLocked(targetRow, targetCol, true);

        // Muevo el objeto hacia la posicin del absorbedor
        float duration = Constants.AnimationDuration + 0.5f;

        GameObject background = board.GetBackground(targetRow, targetCol);
        absorbable.transform.DOMove(background.transform.position, duration).SetEase(Ease.InQuad);

        yield return new WaitForSeconds(duration);
        absorbable.GetComponent<SpriteRenderer>().sortingOrder = originalSortingOrder;
        board.SetLocked(targetRow, targetCol, false);

        // Lleo la celda donde se encontraba el absorbedor con el objeto absorbido
        GameObject old = board[targetRow, targetCol];
        // A regular piece at the target is sent out and pooled; any other piece leaves with the
        // power-up exit.
        board[targetRow, targetCol] = absorbable;

        if (old != null)
        {
            if (ShapeTypeUtilities.IsRegularShape(old.GetComponent<Shape>().Type))
            {
                // Si hay una pieza deben desaparecer de esa celda
                board.candyOut.GetOut(old);
                old.ReturnToSuperPool();
            }
            else
            {
                board.candyOut.ShowExit_PowerUp(old);
            }
        }

        board.UpdateElectricalWalls();
    }

    /// <summary>
    /// Same push, except the target cell is replaced and its piece removed before the tween starts.
    /// </summary>
    System.Collections.IEnumerator RepelAbsorberCoroutineOld(SessionBoard board, GameObject absorbable, int targetRow, int targetCol)
    {
        int row, col;
        int originalRow = absorbable.GetComponent<Shape>().Row;
        int originalCol = absorbable.GetComponent<Shape>().Column;

        row = originalRow; col = originalCol;

        // Si es la misma celda salgo ya
        if (row == targetRow && col == targetCol)
            yield break;

        // Remuevo el objeto absorvido
        board.Remove(absorbable);

        GameObject old = board[targetRow, targetCol];
        board[targetRow, targetCol] = absorbable;

        if (old != null)
        {
            if (ShapeTypeUtilities.IsRegularShape(old.GetComponent<Shape>().Type))
            {
                // Si hay una pieza deben desaparecer de esa celda
                board.candyOut.GetOut(old);
                old.ReturnToSuperPool();
            }
            else
            {
                board.candyOut.ShowExit_PowerUp(old);
            }
        }

        int originalSortingOrder = absorbable.GetComponent<SpriteRenderer>().sortingOrder; ;
        absorbable.GetComponent<SpriteRenderer>().sortingOrder = SortingOrders.CANDY_SWAP;

        absorbable.GetComponent<Shape>().Assign(targetRow, targetCol);
        board.SetLocked(targetRow, targetCol, true);

        // Muevo el objeto hacia la posicin del absorbedor
        float duration = Constants.AnimationDuration + 0.5f;

        GameObject background = board.GetBackground(targetRow, targetCol);
        absorbable.transform.DOMove(background.transform.position, duration).SetEase(Ease.InQuad);

        yield return new WaitForSeconds(duration);
        absorbable.GetComponent<SpriteRenderer>().sortingOrder = originalSortingOrder;
        board.SetLocked(targetRow, targetCol, false);

        board.UpdateElectricalWalls();
    }

    /// <summary>
    /// With nothing found only the charge is set; otherwise the repel sound plays and the piece
    /// moves unless its target is its current cell.
    /// </summary>
    public void Absorb(SessionBoard board)
    {
        var absorbable = FindAbsorbable(board);

        if (absorbable == null)
        {
            gameObject.GetComponent<NeoCharger>().SetCharge(0.95f);
            return;
        }

        board.sound.PlaySoundMisc(SessionsAudioManager.MiscType.REPELLER);

        var target = FindAbsorbableTarget(board, absorbable);

        // This holds when the piece already sits at the edge or is blocked right next to it.
        if (board[target.Item1, target.Item2] == absorbable) return;

        StartCoroutine(RepelAbsorberCoroutine(board, absorbable, target.Item1, target.Item2));
    }
}
