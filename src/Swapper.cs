/*
 * The board's swap input. A left click on a piece picks it and marks its cell with the cell
 * selector; a click on an orthogonal neighbour with no wall between then swaps the two, and a click
 * anywhere else picks that piece instead or drops the pick. A click on a power-up on the board fires
 * it instead. Both pieces glide to each other's cell while their cells are locked. A swap that makes
 * no match, brings no key next to a door and no golden egg onto its target glides back. Free
 * swappers are fixed pieces that swap with any neighbour without a match (the single-use kind then
 * leaves the board); the match-restricted kind can be picked only while the swap area finds a match
 * for it. A kept swap counts as a move and leaves its two cells and its matched cells for the
 * analyzer, which makes the power-up at a swapped cell and destroys the matched pieces as the
 * player's match. There is no input while a power-up is armed, during a swap, or while this object
 * is inactive.
 */
using System.Linq;
using DG.Tweening;
using UnityEngine;

public class Swapper : MonoBehaviour
{
    public SessionBoard board;

    // Moves made in this level
    public int swapCount { get; private set; }

    // Power-ups on the board fired in this level
    public int powerUpCount { get; private set; }

    private GameState state = GameState.IDLE;
    private GameObject sourceCell;

    /// <summary>
    /// The two pieces of the swap in progress, both null when there is none.
    /// </summary>
    private GameObject swappingA, swappingB;
    private Sequence swapSequence;

    /// <summary>
    /// { row1, col1, row2, col2 } of the last kept swap, -1 when cleared.
    /// </summary>
    private readonly int[] lastSwapped = { -1, -1, -1, -1 };

    /// <summary>
    /// Cells matched by the last kept swap, ended by a row of -1.
    /// </summary>
    private static readonly (int, int)[] NO_MATCHES = { (-1, -1) };
    private (int, int)[] lastSwapMatches = NO_MATCHES;

    public void BuildLayout()
    {
        swapSequence?.Kill();
        swappingA = swappingB = null;
        state = GameState.IDLE;
        sourceCell = null;
        swapCount = 0;
        powerUpCount = 0;
        ClearLastSwapped();
        ClearLastSwapMatches();
    }

    public GameState GetState()
    {
        return state;
    }

    public GameObject GetSourceCell()
    {
        return sourceCell;
    }

    public bool IsSwappingShape(GameObject go)
    {
        return swappingA != null && (go == swappingA || go == swappingB);
    }

    public int[] GetLastSwapped()
    {
        return lastSwapped;
    }

    public void ClearLastSwapped()
    {
        for (int i = 0; i < lastSwapped.Length; i++)
        {
            lastSwapped[i] = -1;
        }
    }

    public (int, int)[] GetLastSwapMatches()
    {
        return lastSwapMatches;
    }

    public void ClearLastSwapMatches()
    {
        lastSwapMatches = NO_MATCHES;
    }

    public bool IsShapeInLastSwapMatches(GameObject go)
    {
        Shape shape = go.GetComponent<Shape>();
        return lastSwapMatches.TakeWhile(cell => cell.Item1 > -1).Contains((shape.Row, shape.Column));
    }

    public void CancelSelection()
    {
        sourceCell = null;
        state = GameState.IDLE;
        board.cellSelector.Deactivate();
    }

    // Picks the free swapper that a power-up has just placed, so the next click swaps it
    public void SelectFreeSwapper(int row, int col)
    {
        Select(board[row, col]);
    }

    private void Select(GameObject piece)
    {
        sourceCell = piece;
        state = GameState.SelectionStarted;
        Vector3 position = board.GetBackground(piece.GetComponent<Shape>().Row, piece.GetComponent<Shape>().Column).transform.position;
        board.cellSelector.Activate(position.x, position.y);
    }

    void Update()
    {
        // Clicks over UI elements are not board clicks, and an armed power-up takes the click itself
        if (!Input.GetMouseButtonDown(0) || Utilities.IsPointerOverUIObject() || board.powerUps.IsActivated() || swappingA != null)
        {
            return;
        }

        GameObject piece = GetPieceUnderMouse();

        if (piece != null && (piece.GetComponent<PowerUpBasicShape>() != null || piece.GetComponent<PowerUpBasicBattle>() != null))
        {
            // Cancelled first: the free swapper power-up selects the piece it puts in this cell
            CancelSelection();
            if (piece.GetComponent<PowerUpBasicShape>() != null)
            {
                piece.GetComponent<PowerUpBasicShape>().PIBAction(board);
            }
            else
            {
                piece.GetComponent<PowerUpBasicBattle>().PIBAction(board);
            }
            powerUpCount++;
        }
        else if (piece != null && state == GameState.SelectionStarted && IsOnBoard(sourceCell) && IsNeighbour(sourceCell, piece) && CanSwap(sourceCell, piece))
        {
            Swap(sourceCell, piece);
            CancelSelection();
        }
        else if (piece != null && piece != sourceCell && CanPick(piece))
        {
            Select(piece);
        }
        else
        {
            CancelSelection();
        }
    }

    private GameObject GetPieceUnderMouse()
    {
        Vector2 worldMousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        // A zero-direction cast returns every collider under the mouse point
        foreach (RaycastHit2D hit in Physics2D.RaycastAll(worldMousePos, Vector2.zero))
        {
            if (hit.collider && IsOnBoard(hit.collider.gameObject))
            {
                return hit.collider.gameObject;
            }
        }

        return null;
    }

    // A piece still in its cell, not one that is leaving the board
    private bool IsOnBoard(GameObject piece)
    {
        Shape shape = piece.GetComponent<Shape>();
        return shape != null && board.IsCellInRange(shape.Row, shape.Column) && board[shape.Row, shape.Column] == piece;
    }

    private bool IsNeighbour(GameObject a, GameObject b)
    {
        (int, int) cellA = (a.GetComponent<Shape>().Row, a.GetComponent<Shape>().Column);
        (int, int) cellB = (b.GetComponent<Shape>().Row, b.GetComponent<Shape>().Column);
        return UtilitySessions.Manhattan(cellA, cellB) == 1 && !Utilities.WallBlocksMovement(board, cellA, cellB);
    }

    private static bool IsFreeSwapper(ShapeType type)
    {
        return type == ShapeType.FreeSwapper || type == ShapeType.FreeSwapperMR || type == ShapeType.FreeSwapperSingleUse;
    }

    // Free swappers are fixed, so they are picked by type; any other piece must be matchable
    private bool CanPick(GameObject piece)
    {
        Shape shape = piece.GetComponent<Shape>();
        if (IsFreeSwapper(shape.Type))
        {
            return shape.Type != ShapeType.FreeSwapperMR || board.swapArea.HasMatchForSwap(shape.Row, shape.Column);
        }
        return board.IsMatchableCell(shape.Row, shape.Column);
    }

    // At most one of the two may be a free swapper
    private bool CanSwap(GameObject a, GameObject b)
    {
        Shape sa = a.GetComponent<Shape>();
        Shape sb = b.GetComponent<Shape>();
        return (CanPick(a) && board.IsMatchableCell(sb.Row, sb.Column)) || (board.IsMatchableCell(sa.Row, sa.Column) && CanPick(b));
    }

    // A key next to a door or a golden egg on its target, which the analyzer takes out
    private bool IsConveyed(Shape shape)
    {
        return (board.IsAnyKey(shape.Row, shape.Column) && board.neighborMatches.ShapeInNeighbors(shape.Row, shape.Column, ShapeType.Door))
            || (board.IsGoldenEgg(shape.Row, shape.Column) && board.IsGoldenEggTarget(shape.Row, shape.Column));
    }

    private void Swap(GameObject a, GameObject b)
    {
        Shape sa = a.GetComponent<Shape>();
        Shape sb = b.GetComponent<Shape>();
        Vector3 positionA = board.GetBackground(sa.Row, sa.Column).transform.position;
        Vector3 positionB = board.GetBackground(sb.Row, sb.Column).transform.position;

        // The swap is tried on the board and undone at once when it is not kept; the pieces glide
        // there and back while both cells are locked
        board.Swap(a, b);
        bool kept = (IsFreeSwapper(sa.Type) && sa.Type != ShapeType.FreeSwapperMR) || (IsFreeSwapper(sb.Type) && sb.Type != ShapeType.FreeSwapperMR)
                    || board.GetMatches(a).MatchedCandy.Any() || board.GetMatches(b).MatchedCandy.Any() || IsConveyed(sa) || IsConveyed(sb);
        if (!kept)
        {
            board.Swap(a, b);
        }

        swappingA = a;
        swappingB = b;
        board.SetLocked(sa.Row, sa.Column, true);
        board.SetLocked(sb.Row, sb.Column, true);

        SpriteRenderer rendererA = a.GetComponent<SpriteRenderer>();
        SpriteRenderer rendererB = b.GetComponent<SpriteRenderer>();
        int orderA = rendererA != null ? rendererA.sortingOrder : 0;
        int orderB = rendererB != null ? rendererB.sortingOrder : 0;
        if (rendererA != null) rendererA.sortingOrder = SortingOrders.CANDY_SWAP;
        if (rendererB != null) rendererB.sortingOrder = SortingOrders.CANDY_SWAP;

        float duration = Constants.AnimationDuration;
        swapSequence = DOTween.Sequence()
            .Append(a.transform.DOMove(positionB, duration)).Join(b.transform.DOMove(positionA, duration));
        if (!kept)
        {
            swapSequence.Append(a.transform.DOMove(positionA, duration)).Join(b.transform.DOMove(positionB, duration));
        }
        swapSequence.OnComplete(() =>
        {
            if (rendererA != null) rendererA.sortingOrder = orderA;
            if (rendererB != null) rendererB.sortingOrder = orderB;
            EndSwap(sa, sb, kept);
        });
    }

    // Recorded only now, unlocked and with both pieces on the board, since the analyzer clears
    // the matches every frame and destroys the pieces in their cells
    private void EndSwap(Shape sa, Shape sb, bool kept)
    {
        swapSequence = null;
        swappingA = swappingB = null;
        board.SetLocked(sa.Row, sa.Column, false);
        board.SetLocked(sb.Row, sb.Column, false);

        if (!kept)
        {
            return;
        }

        lastSwapped[0] = sa.Row;
        lastSwapped[1] = sa.Column;
        lastSwapped[2] = sb.Row;
        lastSwapped[3] = sb.Column;
        lastSwapMatches = board.GetMatches(sa.gameObject).MatchedCandy.Union(board.GetMatches(sb.gameObject).MatchedCandy)
            .Select(go => (go.GetComponent<Shape>().Row, go.GetComponent<Shape>().Column)).Append((-1, -1)).ToArray();
        swapCount++;

        foreach (Shape shape in new[] { sa, sb })
        {
            if (IsFreeSwapper(shape.Type))
            {
                board.sfx1.Play(SFX1.Types.SWAPPER_ACTIVATED, shape.gameObject);
                if (shape.Type == ShapeType.FreeSwapperSingleUse)
                {
                    board.candyOut.RemoveObjectExt(shape.Row, shape.Column);
                }
            }
        }
    }
}
