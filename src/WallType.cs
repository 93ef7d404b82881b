/*
 * Names the side of a cell a wall stands on, or None. Level files store it as an int beside the
 * cell (BoardLayout.Wall and WallBreakable), so the numbers are fixed. A board tile keeps only Up
 * and Right walls; a Down or Left wall is stored as the Up or Right wall of the neighbour.
 */
public enum WallType
{
    None = 0,
    Up = 1,
    Right = 2,
    Down = 3,
    Left = 4
}
