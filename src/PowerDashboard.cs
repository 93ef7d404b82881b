/*
 * Runs the top-bar booster buttons: BuildLayout shows the bar only when the board allows power-ups
 * and loads each button's stock from the active profile, and SelectPower spends, refunds or
 * switches a booster. Button index i stands for the same booster here in Convert2PowerUp and in
 * PowerUps.ConvertToDashboardPower, so powerUpButtons must be ordered cross, 3x3, single cell,
 * free swapper. The armed booster itself is held by PowerUps. Every stock change is written back
 * to the profile under the button's index.
 */
using UnityEngine;
using UnityEngine.UI;

public class PowerDashboard : MonoBehaviour
{
    public SessionBoard board;
    public GameObject container;
    public PowerUps powerUps;

    public GameObject[] powerUpButtons; // En el inspector: Referencia a los botones, en el orden de los poderes

    public void BuildLayout()
    {
        container.SetActive(board.IsPowerUpAllowed());

        int i = 0;
        foreach (GameObject button in powerUpButtons)
        {
            button.GetComponent<PowerUpInDashboard>().hint.SetActive(false);
            // Stock comes from the profile slot with the same index; with no active profile every
            // button shows 0.
            button.GetComponent<PowerUpInDashboard>().count = SessionPlayerProfile.active != null ? SessionPlayerProfile.active.GetPowerUpDashboard(i) : 0;
            i++;
        }
    }

    private PowerUps.Power Convert2PowerUp(int power)
    {
        switch (power)
        {
            case 0:
                return PowerUps.Power.DESTROYER_CROSS;
            case 1:
                return PowerUps.Power.DESTROYER_3X3;
            case 2:
                return PowerUps.Power.DESTROYER_SINGLE_CELL;
            case 3:
                return PowerUps.Power.FREE_SWAPPER_SINGLE_USE;
        }
        return PowerUps.Power.NONE;
    }

    public void SelectPower(int power)
    {
        GameObject buttonGO = powerUpButtons[power];
        PowerUpInDashboard button = buttonGO.GetComponent<PowerUpInDashboard>();

        // Finds which booster, if any, is armed by checking each button's power in order, stopping
        // at the first match; -1 means none is armed.
        int prevPowerActivated = -1;
        for (int i = 0; i < powerUpButtons.Length; i++)
        {
            PowerUps.Power p = Convert2PowerUp(i);
            if (powerUps.IsActivated(p))
            {
                prevPowerActivated = i;
                break;
            }
        }

        if (prevPowerActivated == -1)
        {
            if (button.count <= 0)
            {
                board.sound.PlaySoundMisc(SessionsAudioManager.MiscType.CANCEL_ACTION);
                return;
            }

            PowerUps.Power p = Convert2PowerUp(power);
            board.sound.PlaySoundMisc(SessionsAudioManager.MiscType.POWER_UP_TOP_BAR_SELECTED);
            button.count--;
            powerUps.ActivateNonImmediate(p);

            if (SessionPlayerProfile.active != null)
            {
                SessionPlayerProfile.active.SetPowerUpDashboard(power, button.count);
            }
        }
        else
        {
            PowerUps.Power p = Convert2PowerUp(power);
            // Pressing the armed booster again disarms it and refunds its unit.
            if (power == prevPowerActivated)
            {
                board.sound.PlaySoundMisc(SessionsAudioManager.MiscType.CANCEL_ACTION);
                powerUps.Rollback();
                button.count++;

                if (SessionPlayerProfile.active != null)
                {
                    SessionPlayerProfile.active.SetPowerUpDashboard(power, button.count);
                }
            }
            else
            {
                // Switching: the old booster is disarmed and refunded, then the new one is armed
                // only if it has stock. Example: cross armed with 1 left and 3x3 at 0; pressing
                // 3x3 puts cross back to 2 and leaves nothing armed, though the selected sound
                // still plays.
                powerUps.Rollback();
                board.sound.PlaySoundMisc(SessionsAudioManager.MiscType.POWER_UP_TOP_BAR_SELECTED);
                PowerUpInDashboard p_button = powerUpButtons[prevPowerActivated].GetComponent<PowerUpInDashboard>();
                p_button.count++;
                if (button.count > 0)
                {
                    button.count--;
                    powerUps.ActivateNonImmediate(p);
                }

                if (SessionPlayerProfile.active != null)
                {
                    SessionPlayerProfile.active.SetPowerUpDashboard(power, button.count);
                    SessionPlayerProfile.active.SetPowerUpDashboard(prevPowerActivated, p_button.count);
                }
            }
        }
    }
}
