/*
 * Redraws a text readout of the playfield grid every frame, one line per row.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PinchoDebug : MonoBehaviour
{
    public PinchoPlayfield playfield;

    void Start()
    {
    }

    void Update()
    {
        GetComponent<Text>().text = GetArrayContents(playfield);
    }

    public static string GetArrayContents(PinchoPlayfield playfield)
    {
        string s = string.Empty;

        // Rows print from the highest index down. Each ball shows its zero-padded row and column,
        // the first two letters of its type name, and a star when its parent group isn't fallable.
        // For example, a ball at row 3, column 5 begins 03-05.
        for (int row = playfield.Rows - 1; row >= 0; row--)
        {
            for (int col = 0; col < playfield.Cols; col++)
            {
                if (playfield.grid[row, col] == null)
                {
                    s += "NULL      |";
                    continue;
                }
                PinchoBall candy = playfield.grid[row, col].GetComponent<PinchoBall>();
                s += candy.Row.ToString("D2") + "-" + candy.Column.ToString("D2");
                s += candy.Type.ToString().Substring(0, 2);
                s += candy.transform.parent.GetComponent<PinchoGroup>().Fallable ? "" : "*";
                s += " | ";
            }
            s += Environment.NewLine;
        }
        return s;
    }

}
