/*
 * Tracks a button that sleeps for a count, swapping its sprite and showing the count through a
 * NumberRenderer while asleep. Counter has a public setter and nothing here lowers it. IsSleeping
 * treats any positive value as asleep, and UpdateCounterUI must be called to refresh the shown
 * number.
 */
using UnityEngine;

public class ButtonDormant : MonoBehaviour {
    private readonly int BUTTON_AWAKENING_COUNTER = 7;
    public int Counter { get; set; }

    public Sprite AwakeSprite;
    private Sprite SleepSprite;
    public NumberRenderer numberRenderer;

    /// <summary>
    /// Stores the sprite GoSleep will show; the parameterless GoAwake keeps whatever was stored
    /// last.
    /// </summary>
    public void GoAwake(Sprite SleepSprite) {
        this.SleepSprite = SleepSprite;
        GoAwake();
    }

    public void GoAwake() {
        Counter = 0;
        GetComponent<SpriteRenderer>().sprite = AwakeSprite;
        numberRenderer.gameObject.SetActive(false);
    }

    public void GoSleep() {
        // Sleeping starts at 7, which IsSleeping reads as asleep until Counter reaches 0.
        Counter = BUTTON_AWAKENING_COUNTER;
        GetComponent<SpriteRenderer>().sprite = SleepSprite;

        numberRenderer.RenderNumber(Counter);
        numberRenderer.gameObject.SetActive(true);
    }

    public void UpdateCounterUI() {
        numberRenderer.RenderNumber(Counter);
    }

    public bool IsSleeping() {
        return Counter > 0;
    }
}
