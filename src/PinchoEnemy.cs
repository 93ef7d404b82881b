/*
 * Marks an enemy prefab that a falling-balls level places on its playfield.
 */
using UnityEngine;

public class PinchoEnemy : MonoBehaviour
{
}
