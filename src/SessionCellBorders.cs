/*
 * Draws the outline of the visible playing area from pooled per-cell border sets. BuildLayout
 * returns the previous layout to the pools and fetches one SessionCellBorder per grid cell with
 * every piece hidden. It places each set's pieces just outside a visible cell or just inside a
 * hidden one, then switches on only the edges and corners on the boundary between visible and
 * hidden cells. It must run again after every visibility change, which is why the reveal and hide
 * code in SessionCallbacks ends with it.
 */
using System.Collections.Generic;
using UnityEngine;

public class SessionCellBorders : MonoBehaviour
{
    public SessionBoard board;
    public SuperPool cellBorderPool;
    public SuperPool[] borderPools;
    /// <summary>
    /// Grid of border sets, one per cell, rebuilt with the board's current Rows and Cols on each
    /// layout pass.
    /// </summary>
    SessionCellBorder[,] cellBorders;
    /// <summary>
    /// Every set taken from the pool since the last rebuild; emptied back into the pool at the
    /// start of the next one.
    /// </summary>
    List<SessionCellBorder> bufferOnUse = new List<SessionCellBorder>();

    /// <summary>
    /// Fetches a border set from the pool. A pooled object may still carry pieces from earlier use,
    /// so only empty slots are filled from borderPools. Pool 0 feeds bot, 1 left, 2 right, 3 top
    /// and 4 to 7 the corners, which differs from the slot order inside SessionCellBorder for the
    /// four edges.
    /// </summary>
    SessionCellBorder GetCellBorder()
    {
        GameObject cellBorderObj = cellBorderPool.GetObject();
        SessionCellBorder cellBorder = cellBorderObj.GetComponent<SessionCellBorder>();
     
        if (cellBorder.bot == null)
        {
            cellBorder.bot = GetBorder(0);
        }

        if (cellBorder.left == null)
        {
            cellBorder.left = GetBorder(1);
        }

        if (cellBorder.right == null)
        {
            cellBorder.right = GetBorder(2);
        }

        if (cellBorder.top == null)
        {
            cellBorder.top = GetBorder(3);
        }

        if (cellBorder.bot_left == null)
        {
            cellBorder.bot_left = GetBorder(4);
        }

        if (cellBorder.bot_right == null)
        {
            cellBorder.bot_right = GetBorder(5);
        }

        if (cellBorder.top_left == null)
        {
            cellBorder.top_left = GetBorder(6);
        }

        if (cellBorder.top_right == null)
        {
            cellBorder.top_right = GetBorder(7);
        }

        // Sorting orders are reset on every fetch, since a reused piece may carry another order;
        // corners use CELL_BORDER_CORNER, edges CELL_BORDER_NON_CORNER.
        cellBorder.bot.GetComponent<SpriteRenderer>().sortingOrder = SortingOrders.CELL_BORDER_NON_CORNER;
        cellBorder.left.GetComponent<SpriteRenderer>().sortingOrder = SortingOrders.CELL_BORDER_NON_CORNER;
        cellBorder.right.GetComponent<SpriteRenderer>().sortingOrder = SortingOrders.CELL_BORDER_NON_CORNER;
        cellBorder.top.GetComponent<SpriteRenderer>().sortingOrder = SortingOrders.CELL_BORDER_NON_CORNER;

        cellBorder.bot_left.GetComponent<SpriteRenderer>().sortingOrder = SortingOrders.CELL_BORDER_CORNER;
        cellBorder.bot_right.GetComponent<SpriteRenderer>().sortingOrder = SortingOrders.CELL_BORDER_CORNER;
        cellBorder.top_left.GetComponent<SpriteRenderer>().sortingOrder = SortingOrders.CELL_BORDER_CORNER;
        cellBorder.top_right.GetComponent<SpriteRenderer>().sortingOrder = SortingOrders.CELL_BORDER_CORNER;

        // Parenting the pieces under the set means they are shown, hidden and reparented together
        // with it, as BuildLayout does with the set.
        cellBorder.SetCornersParent(cellBorderObj);

        return cellBorder;
    }

    GameObject GetBorder(int index)
    {
        return borderPools[index].GetObject();
    }

    /// <summary>
    /// Returns every set from the last build to its pool; the pieces are children of the set, so
    /// they are not returned one by one.
    /// </summary>
    void ClearBufferOnUse()
    {
        foreach (var item in bufferOnUse)
        {
            item.gameObject.ReturnToSuperPool();
        }
        bufferOnUse.Clear();

    }

    /// <summary>
    /// Border tile size used by SetDefaultPosition; half of it is added to, or taken from, half a
    /// cell.
    /// </summary>
    float BORDER_TILE_WIDTH = 0.32421875f;
    float BORDER_TILE_HEIGHT = 0.32421875f;

    /* THIS SETES THE BORDERS TO BE OUTSIDE A GIVEN CELL */
    void SetDefaultExternalPosition(int row, int col)
    {
        SetDefaultPosition(row, col, this.BORDER_TILE_WIDTH, BORDER_TILE_HEIGHT);
    }
    /// <summary>
    /// Same placement with the tile size negated, pulling each piece inward so it lies inside the
    /// cell.
    /// </summary>
    void SetDefaultInternalPosition(int row, int col)
    {
        SetDefaultPosition(row, col, -this.BORDER_TILE_WIDTH, -BORDER_TILE_HEIGHT);
    }
    /// <summary>
    /// Places all eight pieces around the cell's background centre. Each edge sits half a cell plus
    /// half the given border size from the centre, scaled by the cell scale, and corners combine
    /// both offsets. With a scale of 1, a positive border centres edge pieces 0.162109375 beyond
    /// the cell's edge and a negative one the same distance inside it.
    /// </summary>
    void SetDefaultPosition(int row, int col, float borderWidth, float borderHeight)
    {

        // GetBackground must return an object for every cell in the grid, because its position is
        // read without a null check.
        GameObject background = board.GetBackground(row, col);
        Vector3 cellScale = board.GetCellScale();

        float border_x = ((SessionBoard.CELL_WIDTH * 0.5f + borderWidth * 0.5f)) * cellScale.x;
        float border_y = ((SessionBoard.CELL_HEIGHT * 0.5f + borderHeight * 0.5f)) * cellScale.y;

        var _cellBorder = cellBorders[row, col];

        _cellBorder.SetScale(cellScale);

        _cellBorder.top.transform.position = new Vector2(background.transform.position.x, background.transform.position.y + border_y);
        _cellBorder.bot.transform.position = new Vector2(background.transform.position.x, background.transform.position.y - border_y);
        _cellBorder.left.transform.position = new Vector2(background.transform.position.x - border_x, background.transform.position.y);
        _cellBorder.right.transform.position = new Vector2(background.transform.position.x + border_x, background.transform.position.y);

        _cellBorder.bot_left.transform.position = new Vector2(background.transform.position.x - border_x, background.transform.position.y - border_y);
        _cellBorder.bot_right.transform.position = new Vector2(background.transform.position.x + border_x, background.transform.position.y - border_y);
        _cellBorder.top_left.transform.position = new Vector2(background.transform.position.x - border_x, background.transform.position.y + border_y);
        _cellBorder.top_right.transform.position = new Vector2(background.transform.position.x + border_x, background.transform.position.y + border_y);
    }

    /// <summary>
    /// Rebuilds the whole outline from scratch rather than patching it, so it gives the same result
    /// however many visibility changes came before.
    /// </summary>
    public void BuildLayout()
    {
        ClearBufferOnUse();

        int rows = board.layout.Rows;
        int cols = board.layout.Cols;

        // A fresh grid each time lets Rows and Cols differ between calls.
        cellBorders = new SessionCellBorder[rows, cols];

        for (int row = 0; row < rows; ++row )
        {
            for (int col = 0; col < cols; ++col )
            {
                cellBorders[row, col] = GetCellBorder();
                cellBorders[row, col].transform.SetParent( this.gameObject.transform );
                bufferOnUse.Add( cellBorders[row, col] );
                // Every piece starts hidden; the second pass only ever turns pieces on.
                cellBorders[row,col].Activate(false);

                // Visible cells carry their border outside their own area and hidden cells inside
                // theirs, so the inner corners drawn by a hidden cell land against its visible
                // neighbours.
                if (board.IsVisibleCell(row, col) )
                {
                    SetDefaultExternalPosition(row, col);
                }
                else
                {
                    SetDefaultInternalPosition(row, col);
                }

                
                
            }
        }
        
        // Second pass decides which pieces show. Row + 1 is treated as top and row - 1 as bottom,
        // and neighbours outside the grid count as hidden.
        for (int row = 0; row < rows; ++row )
        {
            for (int col = 0; col < cols; ++col )
            {
                bool existTop = board.IsCellInRange(row + 1, col) && board.IsVisibleCell(row + 1, col);
                bool existLeft = board.IsCellInRange(row     , col - 1) && board.IsVisibleCell(row, col - 1);
                bool existRight = board.IsCellInRange(row     , col + 1) && board.IsVisibleCell(row, col + 1);
                bool existBot = board.IsCellInRange(row - 1, col) && board.IsVisibleCell(row - 1, col);

                bool existTopLeft = board.IsCellInRange(row + 1, col - 1) && board.IsVisibleCell(row + 1, col - 1);
                bool existTopRight = board.IsCellInRange(row + 1, col + 1) && board.IsVisibleCell(row + 1, col + 1);

                bool existBotLeft = board.IsCellInRange(row - 1, col - 1) && board.IsVisibleCell(row - 1, col - 1);
                bool existBotRight = board.IsCellInRange(row - 1, col + 1) && board.IsVisibleCell(row - 1, col + 1);

                // A visible cell shows each edge that faces a hidden neighbour, and an outer
                // corner only when the three neighbours around that corner are all hidden. For
                // example, with the cells above and to the right hidden but the one above-right
                // visible, no top_right corner is drawn.
                if (board.IsVisibleCell(row,col) )
                {
                    if ( existLeft == false )
                    {
                        cellBorders[row, col].left.SetActive(true);
                    }
                    if ( existRight == false )
                    {
                        cellBorders[row, col].right.SetActive(true);
                    }
                    if ( existTop == false )
                    {
                        cellBorders[row, col].top.SetActive(true);
                    }
                    if ( existBot == false )
                    {
                        cellBorders[row, col].bot.SetActive(true);
                    }

                    if ( existTop == false && existTopRight == false && existRight == false)
                    {
                        cellBorders[row, col].top_right.SetActive(true);
                    }
                    if ( existTop == false && existTopLeft == false && existLeft == false)
                    {
                        cellBorders[row, col].top_left.SetActive(true);
                    }

                    if ( existBot == false && existBotRight == false &&  existRight == false)
                    {
                        cellBorders[row, col].bot_right.SetActive(true);
                    }
                    if ( existBot == false && existBotLeft == false && existLeft == false)
                    {
                        cellBorders[row, col].bot_left.SetActive(true);
                    }
                }
                else
                {

                    // A hidden cell shows an inner corner wherever two adjacent sides are visible,
                    // whatever the diagonal cell is; visible cells above and to the left, for
                    // example, give it a top_left piece.
                    if ( existTop && existLeft ) 
                    {
                        cellBorders[row, col].top_left.SetActive(true);
                    }

                    if ( existTop && existRight ) 
                    {
                        cellBorders[row, col].top_right.SetActive(true);
                    }

                    if ( existBot && existLeft ) 
                    {
                        cellBorders[row, col].bot_left.SetActive(true);
                    }

                    if ( existBot && existRight ) 
                    {
                        cellBorders[row, col].bot_right.SetActive(true);
                    }
                }              
            }
        }

    }


    /// <summary>
    /// Alternative layout pass: every set is placed outside its cell, edges show for visible cells
    /// only, and inner corners are drawn both on hidden cells and on the diagonal neighbours of
    /// visible ones. Unlike BuildLayout, it does not reparent sets to this object and forces the
    /// corner sorting order to 1.
    /// </summary>
    public void BuildLayoutOld()
    {
        ClearBufferOnUse();

        int rows = board.layout.Rows;
        int cols = board.layout.Cols;


        cellBorders = new SessionCellBorder[rows, cols];

        for (int row_i = 0; row_i < rows; ++row_i)
        {
            for (int col_i = 0; col_i < cols; ++col_i)
            {
                cellBorders[row_i, col_i] = GetCellBorder();
                SetDefaultExternalPosition(row_i, col_i);
                bufferOnUse.Add(cellBorders[row_i, col_i]);
                cellBorders[row_i, col_i].Activate(true);
                cellBorders[row_i, col_i].bot_left.SetActive(false);
                cellBorders[row_i, col_i].bot_right.SetActive(false);
                cellBorders[row_i, col_i].top_left.SetActive(false);
                cellBorders[row_i, col_i].top_right.SetActive(false);

                cellBorders[row_i, col_i].bot_left.GetComponent<SpriteRenderer>().sortingOrder = 1;
                cellBorders[row_i, col_i].bot_right.GetComponent<SpriteRenderer>().sortingOrder = 1;
                cellBorders[row_i, col_i].top_left.GetComponent<SpriteRenderer>().sortingOrder = 1;
                cellBorders[row_i, col_i].top_right.GetComponent<SpriteRenderer>().sortingOrder = 1;

            }
        }

        for (int row_i = 0; row_i < rows; ++row_i)
        {
            for (int col_i = 0; col_i < cols; ++col_i)
            {
                bool existTop = board.IsCellInRange(row_i + 1, col_i) && board.IsVisibleCell(row_i + 1, col_i);
                bool existLeft = board.IsCellInRange(row_i, col_i - 1) && board.IsVisibleCell(row_i, col_i - 1);
                bool existRight = board.IsCellInRange(row_i, col_i + 1) && board.IsVisibleCell(row_i, col_i + 1);
                bool existBot = board.IsCellInRange(row_i - 1, col_i) && board.IsVisibleCell(row_i - 1, col_i);

                bool existTopLeft = board.IsCellInRange(row_i + 1, col_i - 1) && board.IsVisibleCell(row_i + 1, col_i - 1);
                bool existTopRight = board.IsCellInRange(row_i + 1, col_i + 1) && board.IsVisibleCell(row_i + 1, col_i + 1);

                bool existBotLeft = board.IsCellInRange(row_i - 1, col_i - 1) && board.IsVisibleCell(row_i - 1, col_i - 1);
                bool existBotRight = board.IsCellInRange(row_i - 1, col_i + 1) && board.IsVisibleCell(row_i - 1, col_i + 1);

                cellBorders[row_i, col_i].top.SetActive(board.IsVisibleCell(row_i, col_i) && !existTop);
                cellBorders[row_i, col_i].left.SetActive(board.IsVisibleCell(row_i, col_i) && !existLeft);
                cellBorders[row_i, col_i].right.SetActive(board.IsVisibleCell(row_i, col_i) && !existRight);
                cellBorders[row_i, col_i].bot.SetActive(board.IsVisibleCell(row_i, col_i) && !existBot);


                // A hidden cell gets an inner corner where two adjacent sides are visible and the
                // diagonal between them is hidden.
                if (board.IsVisibleCell(row_i, col_i) == false)
                {
                    if ( ( existBot == true && existBotRight == false) && existRight == true )
                    {
                        cellBorders[row_i, col_i].bot_right.SetActive(true);
                    }
                    if ( ( existBot == true && existBotLeft == false) && existLeft == true )
                    {
                        cellBorders[row_i, col_i].bot_left.SetActive(true);
                    }

                    if ( ( existTop == true && existTopRight == false) && existRight == true )
                    {
                        cellBorders[row_i, col_i].top_right.SetActive(true);
                    }
                    if ( ( existTop == true && existTopLeft == false) && existLeft == true )
                    {
                        cellBorders[row_i, col_i].top_left.SetActive(true);
                    }



                }
                else
                {
                    if (existBot == false && existBotRight == false && existRight == false)
                    {
                        cellBorders[row_i, col_i].bot_right.SetActive(true);
                    }
                    if (existBot == false && existBotLeft == false && existLeft == false)
                    {
                        cellBorders[row_i, col_i].bot_left.SetActive(true);
                    }

                    if (existTop == false && existTopLeft == false && existLeft == false)
                    {
                        cellBorders[row_i, col_i].top_left.SetActive(true);
                    }

                    if (existTop == false && existTopRight == false && existRight == false)
                    {
                        cellBorders[row_i, col_i].top_right.SetActive(true);
                    }

                    // These write into the diagonal cell's set. existBot and existRight being true
                    // guarantee row_i - 1 and col_i + 1 are in range, and since corners are only
                    // ever turned on in this pass, later cells never switch them off again.
                    if ( ( existBot == true && existBotRight == false) && existRight == true )
                    {
                        cellBorders[row_i - 1, col_i + 1].top_left.SetActive(board.IsVisibleCell(row_i, col_i));
                    }
                    if ( ( existBot == true && existBotLeft == false) && existLeft == true )
                    {
                        cellBorders[row_i - 1, col_i - 1].top_right.SetActive(board.IsVisibleCell(row_i, col_i));
                    }

                    if ( ( existTop == true && existTopLeft == false) && existLeft == true )
                    {
                        cellBorders[row_i + 1, col_i - 1].bot_right.SetActive(board.IsVisibleCell(row_i, col_i));
                    }
                    if ( ( existTop == true && existTopRight == false) && existRight == true )
                    {
                        cellBorders[row_i + 1, col_i + 1].bot_left.SetActive(board.IsVisibleCell(row_i, col_i));
                    }
                }

            }
        }
    }

}
