/*
 * The falling-balls playfield: its size and a grid holding the ball object in each cell, indexed
 * [row, column], or null where the cell is empty. The grid is allocated at Awake from Rows and
 * Cols.
 */
using UnityEngine;

public class PinchoPlayfield : MonoBehaviour
{
    public int Rows;
    public int Cols;
    public GameObject[,] grid;

    void Awake()
    {
        grid = new GameObject[Rows, Cols];
    }
}
