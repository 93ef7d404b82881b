/*
 * Marks the cell at the far end of a line highlight (the absorbable an absorber reaches, a teleport
 * destination, a jumper's attractor): Activate places the marker on the cell's background at the
 * board's cell scale and shows it; Deactivate and BuildLayout hide it. Sibling of LineHL.
 */
using UnityEngine;

public class ElementHL : MonoBehaviour
{
    public SessionBoard board;
    public GameObject marker;

    public void BuildLayout()
    {
        Deactivate();
    }

    public void Activate(int row, int col)
    {
        marker.transform.position = board.GetBackground(row, col).transform.position;
        marker.transform.localScale = board.GetCellScale();
        marker.SetActive(true);
    }

    public void Deactivate()
    {
        marker.SetActive(false);
    }
}
