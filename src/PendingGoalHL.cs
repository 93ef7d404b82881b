/*
 * The board cell a pooled missing-goal marker points at; the boss marker uses -1, -1.
 */
using UnityEngine;

public class PendingGoalHL : MonoBehaviour
{
    public int Row;
    public int Col;
}
