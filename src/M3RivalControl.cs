/*
 * Says what makes a battle rival attack: a timed AI loop, the AI at full fury, or the player.
 */
public enum M3RivalControl
{
    AIContinuous,
    AIFuryMax,
    Player
}
