/*
 * Lays out this object's children as a rows-by-cols grid of 50-unit cells centred on the parent,
 * filling each row left to right in child order. It keeps them so GetCell can return the object at
 * a row and column, so Init must run before GetCell.
 */
using UnityEngine;

public class PseudoBoard : MonoBehaviour
{
    public int rows;
    public int cols;
    private float center_offset_x;
    private float center_offset_y;

    private const float tile_width = 50f;
    private const float tile_height = 50f;

    private GameObject[,] board;

    public void Init()
    {
        board = new GameObject[rows, cols];

        // This is half the grid's span. With 5 columns it is (5-1)*50*0.5 = 100, so columns land
        // at -100, -50, 0, 50 and 100, and rows grow upward in y.
        center_offset_x = (cols - 1) * tile_width * 0.5f;
        center_offset_y = (rows - 1) * tile_height * 0.5f;
        float x = 0;
        float y = 0f;
        float dx = tile_width;
        float dy = tile_height;

        int i = 0;
        int i2 = 0;
        int i3 = 0;
        foreach (Transform t in transform)
        {
            t.gameObject.transform.localPosition = new Vector3(x - center_offset_x,
                y - center_offset_y, 0f);
            x += dx;
            board[i2, i3] = t.gameObject;
            i += 1;
            i3 += 1;
            if (i >= cols)
            {
                i = 0;
                x = 0;
                y += dy;

                i2 += 1;
                i3 = 0;
            }
        }
    }

    public GameObject GetCell(int row, int col)
    {
        int numRows = board.GetLength(0);
        int numCols = board.GetLength(1);

        return board[row, col];
    }
}
