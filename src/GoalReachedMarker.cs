/*
 * Marks a goal icon as done. The goal calls SetReached once, the first time the goal is reached,
 * which shows the done mark; IsReachedMarked tells whether that has happened.
 */
using UnityEngine;

public class GoalReachedMarker : MonoBehaviour
{
    public GameObject mark;
    private bool reached;

    public bool IsReachedMarked()
    {
        return reached;
    }

    public void SetReached()
    {
        reached = true;
        mark.SetActive(true);
    }
}
