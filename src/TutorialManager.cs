/*
 * Coordinates the tutorial tips by index into Tutorials, reacting to game events about chargeable
 * objects and the shadow destroyer. The three index constants must match the array order set in
 * the scene. The right-click tip follows the last charged object until it is dismissed or a
 * chargeable is activated. After that, CanNotifyChargableCharged turns it off, and Restart does
 * not turn it back on. The insufficient-charge and shadow-destroyer tips close each other and hide
 * themselves after a delay.
 */
using UnityEngine;

public class TutorialManager : MonoBehaviour
{
    public TutorialBox[] Tutorials;
    public bool CanNotifyChargableCharged { get; set; } = true;
    private const int ShadowDestroyerFailedTutorialIndex = 14; //if you change tutorials order, please consider to change this value
    private const int ChargableRightClickTutorialIndex = 13; //if you change tutorials order, please consider to change this value
    private const int ChargeInsufficientTutorialIndex = 17; //if you change tutorials order, please consider to change this value
    private NeoCharger LastCharged;

    void Awake()
    {
        Restart();
    }

    /// <summary>
    /// Hides every tip instantly, without tweening, and forgets the last charged object;
    /// CanNotifyChargableCharged and each box's DeactivatedOnce are left as they are.
    /// </summary>
    public void Restart()
    {
        foreach (TutorialBox Tutorial in Tutorials)
        {
            Tutorial.gameObject.SetActive(false);
        }


        LastCharged = null;
    }

    public void Show(int index)
    {
        Tutorials[index].Activate();
    }

    public void Show(int index, float x, float y)
    {
        Tutorials[index].Activate(x, y);
    }
    /// <summary>
    /// x grows by 2.5 and y by 1 minus the rise, so once Activate adds the rise back the box rests
    /// one unit above y; with the default rise of 5 and y = 2, it starts at -2 and ends at 3.
    /// </summary>
    public void ShowBotLeft(int index, float x, float y)
    {
        float up = 2.5f;
        float left = (1.0f - TutorialBox.ActivateVerticalDisplacement);
        Tutorials[index].Activate(x + up, y + left);
    }

    public void Hide(int index)
    {
        Tutorials[index].Deactivate();
    }

    public void HideImmediate(int index)
    {
        Tutorials[index].DeactivateImmediate();
    }

    public void HideDelayed(int index, float delay)
    {
        Tutorials[index].DeactivateDelayed(delay);
    }

    /// <summary>
    /// The insufficient-charge tip is closed before the gate check, so it still closes after the
    /// right-click tip has been retired.
    /// </summary>
    public void NotifyChargeableCharged(NeoCharger chargable)
    {
        //If Charge performed, close this tutorial
        if (Tutorials[ChargeInsufficientTutorialIndex].IsActivated())
        {
            Hide(ChargeInsufficientTutorialIndex);
        }

        if (!CanNotifyChargableCharged)
        {
            return;
        }

        // Once the right-click tip has been dismissed in any way, the gate closes and the tip is
        // never shown again.
        if (Tutorials[ChargableRightClickTutorialIndex].DeactivatedOnce)
        {
            CanNotifyChargableCharged = false;
            return;
        }
        LastCharged = chargable;
        // Places the tip next to the charged object, nudged 0.2 left and 0.15 up, before
        // ShowBotLeft applies its own offset.
        ShowBotLeft(ChargableRightClickTutorialIndex, chargable.gameObject.transform.position.x - 0.2f, chargable.gameObject.transform.position.y + 0.15f);
    }

    public void HideChargeableCharged(NeoCharger chargable)
    {
        // Only the object the tip currently points at may close it.
        if (chargable != LastCharged)
        {
            return;
        }
        if (Tutorials[ChargableRightClickTutorialIndex].IsActivated())
        {
            Tutorials[ChargableRightClickTutorialIndex].Deactivate();
        }
    }

    public void NotifyChargeableActivated()
    {
        if (!CanNotifyChargableCharged)
        {
            return;
        }

        // Activating a chargeable retires the right-click tip at once.
        CanNotifyChargableCharged = false;
        HideImmediate(ChargableRightClickTutorialIndex);
    }

    public void NotifyShadowDestroyerFailed()
    {
        //If Charge performed, close this tutorial
        if (Tutorials[ChargeInsufficientTutorialIndex].IsActivated())
        {
            Hide(ChargeInsufficientTutorialIndex);
        }
        // Shown at a fixed spot and scheduled to slide away after 14 seconds.
        Show(ShadowDestroyerFailedTutorialIndex, 0, -8.4f);
        HideDelayed(ShadowDestroyerFailedTutorialIndex, 14);
    }

    public void NotifyChargeInsufficient(NeoCharger chargable)
    {
        //If the player right-clicked anything, close the shadow destroyer failed tutorial.
        if (Tutorials[ShadowDestroyerFailedTutorialIndex].IsActivated())
        {
            Hide(ShadowDestroyerFailedTutorialIndex);
        }

        // Skips re-showing while the tip is open, so repeated calls don't stack extra 10-second
        // hide timers.
        if (!Tutorials[ChargeInsufficientTutorialIndex].IsActivated())
        {
            Show(ChargeInsufficientTutorialIndex, 0, -8.4f);
            HideDelayed(ChargeInsufficientTutorialIndex, 10);
        }
    }
}
