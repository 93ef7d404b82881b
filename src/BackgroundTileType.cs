/*
 * Names the kind of a board's background tile. Each tile prefab of a BackgroundSet carries its own
 * kind (the default tile is Basic), and Normal is the "no particular tile" value goal code falls
 * back to. The numbers are fixed: tutorial highlight codes from 1000 up are cast to this type after
 * subtracting 1000, so 1004 is Button and 1016 is ButtonDormant. Value 6 is unused.
 */
public enum BackgroundTileType
{
    Normal = 0,
    Tinted = 1,
    Basic = 2,
    GoldenEggTarget = 3,
    Button = 4,
    FishPath = 5,
    ForbidFishPath = 7,
    ElectricalPath = 8,
    Stripe = 9,
    StripeSource = 10,
    TeleportSource = 11,
    TeleportDestination = 12,
    RoyalPath = 13,
    RoyalAttractor = 14,
    RoyalTurnipTarget = 15,
    ButtonDormant = 16,
    LoopPath = 17
}
