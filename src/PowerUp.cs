/*
 * Names the six charged powers of the old match-3 board. The value indexes PowerUpManager's cost
 * table, whose slot i is also button i, so the order must stay as it is; None is outside that
 * range.
 */
public enum PowerUp
{
    QuickBlast = 0,
    MindCross = 1,
    Square3x3 = 2,
    Xeno = 3,
    Wrath = 4,
    Healing = 5,
    None = 6
}
