/*
 * Clear-board mode of an old-generation M3Level asset. None, the default, means the level is not a
 * clear-board level.
 */
public enum ClearBoardType
{
    None
}
