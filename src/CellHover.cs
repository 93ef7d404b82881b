/*
 * Follows the mouse over the board. Each frame it finds the cell under the pointer through the
 * colliders of its piece or its tile. When the cell or the piece in it changes, the old hover is
 * unloaded: its line highlight is cancelled and its hint hidden. While a cell is hovered, the board
 * draws its line highlight (absorbers, teleports, royal jumpers and attractors; repeats are ignored
 * there), and the hovered piece's hint builds up: a board power-up's hint for its current form, or
 * the piece's own HintHover, such as a battle shooter's. Board power-ups pause their auto-morph
 * while hovered.
 */
using UnityEngine;

public class CellHover : MonoBehaviour
{
    public SessionBoard board;

    private int hoverRow = -1, hoverCol = -1;
    private GameObject hoverPiece;

    public void BuildLayout()
    {
        hoverRow = hoverCol = -1;
        hoverPiece = null;
    }

    public bool IsHovering(int row, int col)
    {
        return row == hoverRow && col == hoverCol;
    }

    public void UnloadCurrentHover()
    {
        if (board.IsHighlightWithLine())
        {
            board.CancelHighlightWithLine();
        }

        Hint(hoverPiece, false);
        hoverRow = hoverCol = -1;
        hoverPiece = null;
    }

    void Update()
    {
        (int row, int col) = GetCellUnderMouse();
        if (row != hoverRow || col != hoverCol || (row > -1 && board[row, col] != hoverPiece))
        {
            UnloadCurrentHover();
            hoverRow = row;
            hoverCol = col;
            hoverPiece = row > -1 ? board[row, col] : null;
        }

        if (hoverRow < 0)
        {
            return;
        }

        board.HighlightWithLine(hoverRow, hoverCol);
        // Each call adds one frame of waiting before the hint shows
        Hint(hoverPiece, true);
    }

    private (int, int) GetCellUnderMouse()
    {
        Vector2 worldMousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        // A zero-direction cast returns every collider under the mouse point
        foreach (RaycastHit2D hit in Physics2D.RaycastAll(worldMousePos, Vector2.zero))
        {
            if (!hit.collider)
            {
                continue;
            }

            Shape shape = hit.collider.GetComponent<Shape>();
            if (shape != null && board.IsCellInRange(shape.Row, shape.Column) && board[shape.Row, shape.Column] == shape.gameObject)
            {
                return (shape.Row, shape.Column);
            }

            BackgroundTile tile = hit.collider.GetComponent<BackgroundTile>();
            if (tile != null && tile.Visible && board.GetBackground(tile.Row, tile.Column) == tile.gameObject)
            {
                return (tile.Row, tile.Column);
            }
        }

        return (-1, -1);
    }

    private static void Hint(GameObject piece, bool show)
    {
        if (piece == null)
        {
            return;
        }

        if (piece.GetComponent<PowerUpBasicShape>() != null)
        {
            if (show) piece.GetComponent<PowerUpBasicShape>().ShowHint(); else piece.GetComponent<PowerUpBasicShape>().HideHint();
        }
        else if (piece.GetComponent<PowerUpBasicBattle>() != null)
        {
            if (show) piece.GetComponent<PowerUpBasicBattle>().ShowHint(); else piece.GetComponent<PowerUpBasicBattle>().HideHint();
        }
        else if (piece.GetComponent<HintHover>() != null)
        {
            if (show) piece.GetComponent<HintHover>().ShowHint(); else piece.GetComponent<HintHover>().HideHint();
        }
    }
}
