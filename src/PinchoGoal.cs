/*
 * Base for goals that record conquered candies, report when they are reached and bind to a UI
 * object.
 */
using UnityEngine;

public abstract class PinchoGoal
{
    public PinchoGoalType type;
    // Check if the goal conditions are reached
    public abstract bool Reached();
    // Candy reached goal checker
    public abstract void Conquered(GameObject candy);
    // UI
    public abstract void SetUI(GameObject ui);
}
