/*
 * A magnet piece that looks along its facing for the first unlocked, visible, absorbable piece not
 * on a leaf cell, then pulls it back toward itself. Absorb is the entry point: FindAbsorbable
 * picks the piece, FindAbsorbableTarget picks the nearest reachable cell next to the magnet, and a
 * coroutine tweens the piece there with DOTween and replaces whatever occupied that cell. UP and
 * DOWN change the row, RIGHT and LEFT the column; cStep holds the row step and rStep the column
 * step.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class Absorber : MonoBehaviour
{
    /// <summary>
    /// The order matters: each value times -90 gives the sprite rotation, and RotateRight and
    /// RotateLeft step through it with wrap-around.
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
        // For example LEFT is 3, giving a rotation of -270 degrees around z.
        gameObject.GetComponent<NeoCharger>().SetRotation(0, 0, -90 * (int) direction);
    }

    public void RotateRight()
    {
        int d = (int) direction;
        d++;
        if (d > 3) d = 0;
        SetDirection((Direction)d);
    }

    public void RotateLeft()
    {
        int d = (int) direction;
        d--;
        if (d < 0) d = 3;
        SetDirection((Direction)d);
    }

    /// <summary>
    /// Walks from the magnet to the edge it faces and returns the first unlocked, non-null,
    /// Absorbable, non-leaf piece in a visible cell, or null when it leaves the board or reaches
    /// the edge cell (cMax, cMin) without a match.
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

        // Starting one step back means the first pass checks the magnet's own cell. On 8 rows, a
        // magnet at (2,5) facing UP checks (2,5) through (7,5).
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
                    board[row, col].GetComponent<Shape>().Type == ShapeType.Absorbable &&
                    !board.IsLeaf(row, col))
                {
                    return board[row, col];
                }
            }

            // chequeo condicin de break
            if (row == cMax && col == cMin)
                return null;
        }
    }

    /// <summary>
    /// Returns the visible cell farthest from the magnet along its facing, by walking from the edge
    /// cell back toward the magnet; (-1,-1) if no visible cell lies between them.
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
        // Finds where the absorbable piece should land: it walks from the piece toward the magnet
        // and stops before the first cell that is out of range, hidden, or holds a piece that is
        // neither regular nor a power-up. Regular pieces and power-ups do not block and can be
        // replaced on landing.
        int targetRow = absorbable.GetComponent<Shape>().Row;
        int targetCol = absorbable.GetComponent<Shape>().Column;
        int originalRow = GetComponent<Shape>().Row;
        int originalCol = GetComponent<Shape>().Column;

        int cStep = 0;
        int rStep = 0;

        switch (direction)
        {
            case Direction.UP:
                cStep = 1;
                break;
            case Direction.RIGHT:
                rStep = 1;
                break;
            case Direction.DOWN:
                cStep = -1;
                break;
            case Direction.LEFT:
                rStep = -1;
                break;
        }

        // The walk stops at the cell next to the magnet, never on the magnet itself.
        originalRow += cStep;
        originalCol += rStep;

        int row = targetRow;
        int col = targetCol;

        // Example, magnet at (2,5) facing UP, piece at (6,5), blocker at (4,5): (6,5) and (5,5)
        // pass, (4,5) blocks, so the result steps back to (5,5). With no blocker the loop ends at
        // (3,5).
        while (row != originalRow || col != originalCol)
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

        // Checks the cell where the walk ended, which the loop does not test when it ends at the
        // magnet's neighbour. If the piece already sits there, the result is its own cell.
        if (!board.IsCellInRange(row, col) || !board.IsVisibleCell(row, col) || (board[row, col] != null && board[row, col] != absorbable && !ShapeTypeUtilities.IsRegularShape(board[row, col].GetComponent<Shape>().Type) && !board.IsPowerUp(row, col)))
        {
            row += cStep;
            col += rStep;
        }

        return (row, col);
    }

    /// <summary>
    /// Takes the piece out of its cell, tweens it to the target, and only writes it into the board
    /// once the tween ends, so until then the target still holds its previous piece.
    /// </summary>
    System.Collections.IEnumerator AttractAbsorberCoroutine(SessionBoard board, GameObject absorbable, int targetRow, int targetCol)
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
        // Draws the moving piece above the others during the tween; the order is restored
        // afterwards.
        absorbable.GetComponent<SpriteRenderer>().sortingOrder = SortingOrders.CANDY_SWAP;

        absorbable.GetComponent<Shape>().Assign(targetRow, targetCol);
        // The target stays locked while the piece travels, so FindAbsorbable skips that cell in
        // the meantime.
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
        // A regular piece already at the target is sent out and returned to the pool; anything
        // else leaves with the power-up exit.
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
    /// Same move, but the target cell is taken over and its piece removed before the tween rather
    /// than after it.
    /// </summary>
    System.Collections.IEnumerator AttractAbsorberCoroutineOld(SessionBoard board, GameObject absorbable, int targetRow, int targetCol)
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
    /// With nothing to attract, only the charge is set; otherwise a sound plays and the piece is
    /// moved unless it already sits on its target.
    /// </summary>
    public void Absorb(SessionBoard board)
    {
        var absorbable = FindAbsorbable(board);

        if (absorbable == null)
        {
            gameObject.GetComponent<NeoCharger>().SetCharge(0.95f);
            return;
        }

        board.sound.PlaySoundMisc(SessionsAudioManager.MiscType.MAGNET);

        var target = FindAbsorbableTarget(board, absorbable);

        // Happens when the piece is next to the magnet already or blocked right where it stands.
        if (board[target.Item1, target.Item2] == absorbable) return;

        StartCoroutine(AttractAbsorberCoroutine(board, absorbable, target.Item1, target.Item2));
    }
}
