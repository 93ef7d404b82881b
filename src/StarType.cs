/*
 * Names the kind of a level star. Level files store it as an int (BoardLayout.Star), and the
 * analyzer tests the raw numbers 2 and 3, so the numbers are fixed. A Normal star becomes a Star
 * piece on the board, a Secret one is a flag on the background tile, and an Other star is won at
 * the end of the level rather than by touch.
 */
public enum StarType
{
    None = 0,
    Normal = 1,
    Secret = 2,
    Other = 3
}
