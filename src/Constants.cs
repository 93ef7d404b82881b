/*
 * Fixed numbers shared by the board code: animation times in seconds, the run lengths that make a
 * match and a power-up, and the origin and piece size of the old fixed-size board. The minimum
 * match of three is the rule of the game; the rest are tuning values.
 */
using UnityEngine;

public static class Constants
{
    public static readonly float AnimationDuration = 0.2f;
    // Fall time per cell
    public static readonly float MoveAnimationMinDuration = 0.05f;
    public static readonly float ExplosionDuration = 0.3f;

    public static readonly int MinimumMatches = 3;
    public static readonly int MinimumMatchesForBonus = 4;

    public static readonly Vector2 BottomRight = new Vector2(-2.37f, -4.27f);
    public static readonly Vector2 CandySize = new Vector2(0.7f, 0.7f);

    public static readonly string PinchoGroupName = "PinchoGroup";
}
