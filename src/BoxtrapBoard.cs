/*
 * The trap minigame's board. It holds the level being played; Restart starts the level and
 * remembers the player's score at that point, and RetryLevel puts the score back to it before
 * starting over, so points won in an abandoned attempt are not kept.
 */
using UnityEngine;

public class BoxtrapBoard : MonoBehaviour
{
    public BoxtrapLevel Level;

    private int scoreAtStart;

    public void Restart()
    {
        scoreAtStart = SessionPlayerProfile.active.score;
    }

    public void RetryLevel()
    {
        SessionPlayerProfile.active.score = scoreAtStart;
        Restart();
    }
}
