/*
 * Names the old match-3 battles, one per opponent and round. None marks a level without a battle.
 */
public enum BattleType
{
    None = 0,
    Jake1,
    Jake2,
    Avril1,
    Avril2,
    Lewis1,
    Lewis2,
    Thelma1,
    Thelma2,
    Arkadiusz,
    Medussa
}
