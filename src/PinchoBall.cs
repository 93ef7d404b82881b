/*
 * Holds a ball's type, removal mark and grid position; row and column default to -1.
 */
using UnityEngine;
using UnityEngine.UI;

public class PinchoBall : MonoBehaviour
{
    public PinchoBallType Type { get; set; }
    public bool MarkedForRemoval { get; set; }
    public int Row { get; set; } = -1;
    public int Column { get; set; } = -1;
}
