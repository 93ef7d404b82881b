/*
 * Names every kind of piece that can stand in a board cell. The five regular candy colours come
 * first (0 to 4), so candy prefab i of a CandySet has type i and CandyOut indexes its candy pools by
 * the value. The numbers are fixed: tutorial highlight codes below 1000 are cast to this type, each
 * extra's ExtraSet entry has the same number as its type, and Size, the count of types, stays last.
 */
public enum ShapeType
{
    Blue,
    Green,
    Orange,
    Pink,
    Purple,
    Crate,
    Charger,
    Key,
    StrictKey,
    StrictKeyExt,
    Door,
    GoldenEgg,
    FreeSwapper,
    FreeSwapperMR,
    FreeSwapperSingleUse,
    SmellyFish,
    Avatar,
    Absorber,
    AbsorberInv,
    Absorbable,
    Rock,
    Cannon,
    CannonBall,
    GlobeFish,
    GlobeFish2,
    BattleShooter,
    BattleBullet,
    RoyalAvatar,
    RoyalGoal,
    Star,
    RoyalTurnip,
    RoyalJumper,
    GlobeFish3,
    GlobeFish4,
    BossBomb,
    Size
}
