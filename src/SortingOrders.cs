/// <summary>
/// Holds the sorting-order numbers that stack board tiles, pieces, borders, walls and effects,
/// where higher values draw on top. Some are defined from others rather than as literals, and
/// several share a value: HINT and CANDY_SWAP are both 10, and WALL, CANDY_PADLOCK and
/// WALL_ELECTRICAL are all 100. The fields are static but not readonly or const, so any code can
/// change them at runtime.
/// </summary>
public static class SortingOrders {
    public static int BACKGROUND_TILE = 0;
    public static int CANDY_OUT_EXPLOSION = 1;
    public static int CELL_BORDER_NON_CORNER = BACKGROUND_TILE + 1;
    public static int CELL_BORDER_CORNER = CELL_BORDER_NON_CORNER + 1;
    public static int CANDY = CELL_BORDER_CORNER + 1;
    public static int POWER_UP_ON_BOARD = CANDY;
    public static int CANDY_PADLOCK = 100;
    public static int LEAF = 101;
    public static int SHAPES_BAR_BACKGROUND = CANDY + 1;
    public static int SHAPES_BAR_FILL = SHAPES_BAR_BACKGROUND + 1;
    public static int HINT = 10;
    public static int CANDY_SWAP = 10;
    public static int EXTRA = CANDY;
    public static int WALL = 100;
    public static int HL_SWAP_AREA = 12;
    public static int AVATAR_MOVE = 13;
    public static int WALL_ELECTRICAL = 100;
    public static int CANDY_OUT = 120;
    public static int CANNON_BALL = 121;
    public static int BATTLE_BULLET = 122;
    public static int TELEPORTED = 123;
    public static int CELL_TUBE_NON_CORNER = 130;
    public static int CELL_TUBE_CORNER = CELL_TUBE_NON_CORNER + 1;
    public static int ABOVE_ALL = 200;
}
