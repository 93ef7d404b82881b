/*
 * A cell the analyzer counts down once per manual match; when counter drops below zero the cell
 * is revealed again.
 */
public class UpdatableCell
{
    public int row;
    public int col;
    public int counter;
}
