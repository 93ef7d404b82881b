/*
 * Holds a grid row and column, plus a flag defaulting to true.
 */
using UnityEngine;

public class Leaf : MonoBehaviour
{
	public int Row;
	public int Column;
	public bool RestoreFixedOfCoveredObject { get; set; } = true;
}
