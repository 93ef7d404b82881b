/*
 * Draws glass tube walls around every RoyalPath cell of the board, using pooled sprite parts.
 * BuildLayout first returns the previous containers to their pool and takes one container for each
 * cell. It then places that container's walls, corners and fill around the cell background.
 * Finally it switches on the fill and the walls each path cell needs, based on its four
 * neighbours. IsTubeOpening reads the walls that BuildLayout switched on, so its answer only means
 * something after a layout has been built for the current board.
 */
using System.Collections.Generic;
using UnityEngine;

public class SessionTubeBorders : MonoBehaviour
{
    public SessionBoard board;
    /// <summary>
    /// Indexed [row, col] like the board and replaced in full by every BuildLayout call, so it is
    /// null until the first build.
    /// </summary>
    private SessionTubeBorder[,] cellBorders; // Containers for every border created
    public SuperPool cellBorderPool; // Pool of containers for the border. NOT NECCESSARILY SIZE OF ROW*COL
    public SuperPool fillPool; // Pool of the backgrounds, NOT NECCESSARILY SIZE OF ROW*COL

    /// <summary>
    /// Twelve pools, one per wall slot, in the order listed above GetBorder; an array with fewer
    /// entries makes GetBorder throw an index error.
    /// </summary>
    public SuperPool[] borderPools; // Pool of the walls separators, NOT NECCESSARILY SIZE OF ROW*COL

    /// <summary>
    /// Every container handed out since the last build, so the next build can give all of them back
    /// to cellBorderPool at once.
    /// </summary>
    private List<SessionTubeBorder> bufferOnUse = new List<SessionTubeBorder>();

    /// <summary>
    /// 5.1875 / 16 = 0.32421875 world units.
    /// </summary>
    private float BORDER_TILE_WIDTH = 5.1875f / 16.0f; // normal tube width, 16 is pixels per unit
    private float BORDER_TILE_HEIGHT = 5.1875f / 16.0f; // normal tube height, 16 is pixels per unit

    /// <summary>
    /// Takes one container from cellBorderPool and fills only its empty slots from the matching
    /// pools. A container that comes back from the pool therefore keeps the parts it already holds
    /// instead of drawing new ones.
    /// </summary>
    private SessionTubeBorder GetCellBorder()
    {
        GameObject cellBorderBlueprint;
        SessionTubeBorder cellBorder;
        cellBorderBlueprint = cellBorderPool.GetObject();
        cellBorder = cellBorderBlueprint.GetComponent<SessionTubeBorder>();

        // NOT USING POOL OBJECTS FOR TUBE COMPONENTS IN ORDER TO RETRIEVE EACH ONE PROPERLY (NO INDEXES NEEDED)
        if (cellBorder.bot == null)
            cellBorder.bot = GetBorder(0);
        if (cellBorder.left == null)
            cellBorder.left = GetBorder(1);
        if (cellBorder.right == null)
            cellBorder.right = GetBorder(2);
        if (cellBorder.top == null)
            cellBorder.top = GetBorder(3);
        if (cellBorder.bot_left == null)
            cellBorder.bot_left = GetBorder(4);
        if (cellBorder.bot_right == null)
            cellBorder.bot_right = GetBorder(5);
        if (cellBorder.top_left == null)
            cellBorder.top_left = GetBorder(6);
        if (cellBorder.top_right == null)
            cellBorder.top_right = GetBorder(7);

        // Special walls are the ones that are short, meaning they were supposed to be filled by another path, but nothing could fill it
        if (cellBorder.special_bot == null)
            cellBorder.special_bot = GetBorder(8);
        if (cellBorder.special_left == null)
            cellBorder.special_left = GetBorder(9);
        if (cellBorder.special_right == null)
            cellBorder.special_right = GetBorder(10);
        if (cellBorder.special_top == null)
            cellBorder.special_top = GetBorder(11);

        if (cellBorder.fill == null)
            cellBorder.fill = fillPool.GetObject();

        // Layers are set on every retrieval, new or reused. Straight walls go at
        // CELL_TUBE_NON_CORNER, corners two below CELL_TUBE_CORNER and special walls at
        // CELL_TUBE_CORNER. The fill goes one below the straight walls so it stays behind them.
        cellBorder.bot.GetComponent<SpriteRenderer>().sortingOrder = SortingOrders.CELL_TUBE_NON_CORNER;
        cellBorder.left.GetComponent<SpriteRenderer>().sortingOrder = SortingOrders.CELL_TUBE_NON_CORNER;
        cellBorder.right.GetComponent<SpriteRenderer>().sortingOrder = SortingOrders.CELL_TUBE_NON_CORNER;
        cellBorder.top.GetComponent<SpriteRenderer>().sortingOrder = SortingOrders.CELL_TUBE_NON_CORNER;
        cellBorder.bot_left.GetComponent<SpriteRenderer>().sortingOrder = SortingOrders.CELL_TUBE_CORNER - 2;
        cellBorder.bot_right.GetComponent<SpriteRenderer>().sortingOrder = SortingOrders.CELL_TUBE_CORNER - 2;
        cellBorder.top_left.GetComponent<SpriteRenderer>().sortingOrder = SortingOrders.CELL_TUBE_CORNER - 2;
        cellBorder.top_right.GetComponent<SpriteRenderer>().sortingOrder = SortingOrders.CELL_TUBE_CORNER - 2;

        cellBorder.special_bot.GetComponent<SpriteRenderer>().sortingOrder = SortingOrders.CELL_TUBE_CORNER;
        cellBorder.special_left.GetComponent<SpriteRenderer>().sortingOrder = SortingOrders.CELL_TUBE_CORNER;
        cellBorder.special_right.GetComponent<SpriteRenderer>().sortingOrder = SortingOrders.CELL_TUBE_CORNER;
        cellBorder.special_top.GetComponent<SpriteRenderer>().sortingOrder = SortingOrders.CELL_TUBE_CORNER;

        cellBorder.fill.GetComponent<SpriteRenderer>().sortingOrder = SortingOrders.CELL_TUBE_NON_CORNER - 1;

        cellBorder.SetCornersParent(cellBorderBlueprint);

        return cellBorder;
    }

    // Index of the list corresponds to the component place withing the SessionTubeBorder class
    // Index 0 = bot, 1 = left, 2 = right, 3 = top, 4 = bot_left, 5 = bot_right, 6 = top_left, 7 = top_right
    // 8 = special_bot, 9 = special_left, 10 = special_right, 11 = special_top
    private GameObject GetBorder(int index)
    {
        return borderPools[index].GetObject();
    }

    /// <summary>
    /// Returns each tracked container through ReturnToSuperPool, then empties the list so a later
    /// call cannot return the same container twice.
    /// </summary>
    private void ClearBufferOnUse()
    {
        foreach (SessionTubeBorder bouse in bufferOnUse)
        {
            bouse.gameObject.ReturnToSuperPool();
        }
        bufferOnUse.Clear();
    }

    private void SetDefaultExternalPosition(int row, int col)
    {
        SetDefaultPosition(row, col, BORDER_TILE_WIDTH, BORDER_TILE_HEIGHT);
    }

    private void SetDefaultInternalPosition(int row, int col)
    {
        SetDefaultPosition(row, col, -BORDER_TILE_WIDTH, -BORDER_TILE_HEIGHT);
    }

    /// <summary>
    /// Places every part of the container for (row, col) relative to that cell's background. Edges
    /// sit half a scaled cell from the centre and corners at both half offsets. Special walls sit a
    /// further 5% of a cell inward. For a cell 1 unit high at scale 1, the top wall is 0.5 above
    /// the centre and special_top is 0.45 above it.
    /// </summary>
    private void SetDefaultPosition(int row, int col, float borderWidth, float borderHeight)
    {
        GameObject bkg = board.GetBackground(row, col);
        Vector3 scale = board.GetCellScale();
        SessionTubeBorder ctb = cellBorders[row, col];

        float offsetX = (SessionBoard.CELL_WIDTH * 0.50f) * scale.x;
        float offsetY = (SessionBoard.CELL_HEIGHT * 0.50f) * scale.y;

        ctb.SetScale(scale);

        ctb.top.transform.position = new Vector2(bkg.transform.position.x, bkg.transform.position.y + offsetY);

        ctb.bot.transform.position = new Vector2(bkg.transform.position.x, bkg.transform.position.y - offsetY);

        ctb.left.transform.position = new Vector2(bkg.transform.position.x - offsetX, bkg.transform.position.y);

        ctb.right.transform.position = new Vector2(bkg.transform.position.x + offsetX, bkg.transform.position.y);


        ctb.bot_left.transform.position = new Vector2(bkg.transform.position.x - offsetX, bkg.transform.position.y - offsetY);

        ctb.bot_right.transform.position = new Vector2(bkg.transform.position.x + offsetX, bkg.transform.position.y - offsetY);

        ctb.top_left.transform.position = new Vector2(bkg.transform.position.x - offsetX, bkg.transform.position.y + offsetY);

        ctb.top_right.transform.position = new Vector2(bkg.transform.position.x + offsetX, bkg.transform.position.y + offsetY);

        ctb.special_top.transform.position = new Vector2(bkg.transform.position.x, bkg.transform.position.y + offsetY - (SessionBoard.CELL_HEIGHT * 0.05f * scale.y));

        ctb.special_bot.transform.position = new Vector2(bkg.transform.position.x, bkg.transform.position.y - offsetY + (SessionBoard.CELL_HEIGHT * 0.05f * scale.y));

        ctb.special_left.transform.position = new Vector2(bkg.transform.position.x - offsetX + (SessionBoard.CELL_WIDTH * 0.05f * scale.x), bkg.transform.position.y);

        ctb.special_right.transform.position = new Vector2(bkg.transform.position.x + offsetX - (SessionBoard.CELL_WIDTH * 0.05f * scale.x), bkg.transform.position.y);

        // The fill sits exactly on the cell centre.
        ctb.fill.transform.position = new Vector2(bkg.transform.position.x, bkg.transform.position.y);
    }

    /// <summary>
    /// Must run after the board layout is set, because it sizes the grid from board.layout and
    /// reads each cell's visibility and background type.
    /// </summary>
    public void BuildLayout()
    {
        // Old containers are returned before the grid is replaced, because cellBorders is
        // overwritten below and bufferOnUse is the only list still holding them.
        ClearBufferOnUse();
        int rows = board.layout.Rows;
        int cols = board.layout.Cols;

        cellBorders = new SessionTubeBorder[rows, cols];

        for (int i = 0; i < rows; i++)
        {
            for (int j = 0; j < cols; j++)
            {
                // First pass: every cell gets a container, whether it is a path cell or not and
                // visible or not. Each container is parented under this object and recorded for
                // the next rebuild, so IsTubeOpening can index any neighbour that is in range.
                cellBorders[i, j] = GetCellBorder();
                cellBorders[i, j].transform.SetParent(this.gameObject.transform);
                bufferOnUse.Add(cellBorders[i, j]);
                cellBorders[i, j].Activate(false);
                if (board.IsVisibleCell(i, j))
                {
                    SetDefaultExternalPosition(i, j);
                }
                else
                {
                    SetDefaultInternalPosition(i, j);
                }
            }
        }

        // Second pass: only RoyalPath cells show anything. A neighbour counts as joined when it is
        // in range, visible and also RoyalPath. The in-range test comes first so the other calls
        // never get an index off the board. Row + 1 is treated as the top neighbour and row - 1 as
        // the bottom.
        for (int row = 0; row < rows; row++)
        {
            for (int col = 0; col < cols; col++)
            {
                if (board.IsBackgroundType(row, col, BackgroundTileType.RoyalPath))
                {
                    // The fill is switched on for every RoyalPath cell, including hidden ones; the
                    // walls below are shown only for visible cells.
                    cellBorders[row, col].fill.SetActive(true);
                    bool top_edge = board.IsCellInRange(row + 1, col) && board.IsVisibleCell(row + 1, col) && board.IsBackgroundType(row + 1, col, BackgroundTileType.RoyalPath);
                    bool left_edge = board.IsCellInRange(row, col - 1) && board.IsVisibleCell(row, col - 1) && board.IsBackgroundType(row, col - 1, BackgroundTileType.RoyalPath);
                    bool right_edge = board.IsCellInRange(row, col + 1) && board.IsVisibleCell(row, col + 1) && board.IsBackgroundType(row, col + 1, BackgroundTileType.RoyalPath);
                    bool bot_edge = board.IsCellInRange(row - 1, col) && board.IsVisibleCell(row - 1, col) && board.IsBackgroundType(row - 1, col, BackgroundTileType.RoyalPath);
                    bool topleft_corner = board.IsCellInRange(row + 1, col - 1) && board.IsVisibleCell(row + 1, col - 1) && board.IsBackgroundType(row + 1, col - 1, BackgroundTileType.RoyalPath);
                    bool topright_corner = board.IsCellInRange(row + 1, col + 1) && board.IsVisibleCell(row + 1, col + 1) && board.IsBackgroundType(row + 1, col + 1, BackgroundTileType.RoyalPath);
                    bool botleft_corner = board.IsCellInRange(row - 1, col - 1) && board.IsVisibleCell(row - 1, col - 1) && board.IsBackgroundType(row - 1, col - 1, BackgroundTileType.RoyalPath);
                    bool botright_corner = board.IsCellInRange(row - 1, col + 1) && board.IsVisibleCell(row - 1, col + 1) && board.IsBackgroundType(row - 1, col + 1, BackgroundTileType.RoyalPath);
                    if (board.IsVisibleCell(row, col))
                    {
                        // Each side without a joined neighbour gets a wall. If the cell joins on
                        // the crossing axis (above or below, for a side wall), the full wall is
                        // used; otherwise the cell is a dead end on that side and the shorter
                        // inset wall is used. Example: a lone path cell shows all four special
                        // walls. The middle cell of a horizontal run shows full top and bottom
                        // walls and nothing left or right. The right-hand end of that run shows
                        // special_right plus full top and bottom walls.
                        if (!left_edge)
                        {
                            if ((top_edge) || (bot_edge))
                            {
                                cellBorders[row, col].left.SetActive(true);
                            }
                            else
                            {
                                cellBorders[row, col].special_left.SetActive(true);
                            }
                        }
                        if (!right_edge)
                        {
                            if ((top_edge) || (bot_edge))
                            {
                                cellBorders[row, col].right.SetActive(true);
                            }
                            else
                            {
                                cellBorders[row, col].special_right.SetActive(true);
                            }
                        }
                        if (!top_edge)
                        {
                            if ((left_edge) || (right_edge))
                            {
                                cellBorders[row, col].top.SetActive(true);
                            }
                            else
                            {
                                cellBorders[row, col].special_top.SetActive(true);
                            }
                        }
                        if (!bot_edge)
                        {
                            if ((left_edge) || (right_edge))
                            {
                                cellBorders[row, col].bot.SetActive(true);
                            }
                            else
                            {
                                cellBorders[row, col].special_bot.SetActive(true);
                            }
                        }
                    }
                }
            }
        }
    }

    // This function is in charge of check if a neighbouring tube has a special border facing this cell
    // Returns true if there is one;
    public bool IsTubeOpening(int row, int col)
    {
        // Path cells always give false. For any other cell, a neighbour counts only if it is in
        // range, visible and RoyalPath, and that neighbour's facing special wall must be active.
        // The facing wall is special_left for the cell to the right, special_right for the cell to
        // the left, and so on. The short-circuit && keeps cellBorders from being indexed off the
        // grid.
        bool top_edge = board.IsCellInRange(row + 1, col) && board.IsVisibleCell(row + 1, col) && board.IsBackgroundType(row + 1, col, BackgroundTileType.RoyalPath);
        bool left_edge = board.IsCellInRange(row, col - 1) && board.IsVisibleCell(row, col - 1) && board.IsBackgroundType(row, col - 1, BackgroundTileType.RoyalPath);
        bool right_edge = board.IsCellInRange(row, col + 1) && board.IsVisibleCell(row, col + 1) && board.IsBackgroundType(row, col + 1, BackgroundTileType.RoyalPath);
        bool bot_edge = board.IsCellInRange(row - 1, col) && board.IsVisibleCell(row - 1, col) && board.IsBackgroundType(row - 1, col, BackgroundTileType.RoyalPath);
        if (!board.IsBackgroundType(row, col, BackgroundTileType.RoyalPath))
        {
            if ((right_edge && cellBorders[row, col + 1].special_left.activeSelf) || //A neighbouring tube wall is going to shrink towards this cell
                (left_edge && cellBorders[row, col - 1].special_right.activeSelf) ||
                (top_edge && cellBorders[row + 1, col].special_bot.activeSelf) ||
                (bot_edge && cellBorders[row - 1, col].special_top.activeSelf))
                return true;
            else
                return false;
        }
        else
            return false;
    }

}
