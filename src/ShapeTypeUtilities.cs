/*
 * Tells the regular candies apart from every other piece: only the first
 * SessionBoard.SHAPES_TYPE_COUNT shape types are candies.
 */
public static class ShapeTypeUtilities
{
    public static bool IsRegularShape(ShapeType type)
    {
        return (int)type < SessionBoard.SHAPES_TYPE_COUNT;
    }
}
