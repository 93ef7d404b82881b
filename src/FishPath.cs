/*
 * Sits on fish path and loop path tiles. Counter is the number of moves left before the analyzer
 * turns the tile back into a plain one.
 */
using UnityEngine;

public class FishPath : MonoBehaviour
{
    public int Counter { get; set; }
}
