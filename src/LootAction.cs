/*
 * Names the reward a dialogue answer can give: more battle energy, more attack or a faster
 * power-up charge. NONE means no reward.
 */
public enum LootAction
{
    NONE = 0,
    HP,
    ATTACK,
    POWERUP
}
