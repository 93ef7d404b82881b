/*
 * The kinds of goal a falling-balls level can set. The level data (PlayfieldLevelGoal) expresses
 * one: clearing a number of balls of one colour.
 */
public enum PinchoGoalType
{
    BALLS
}
