/*
 * Tracks a charge from 0 to 1 that grows as candies are removed and pays for six powers.
 * QuickBlast, MindCross, Square3x3 and Xeno are armed: their cost is held, the buttons lock and
 * the highlighters switch to targeting. PowerUsed then keeps the cost, or CancelPower refunds it.
 * Wrath and Healing act at once through the battle manager and keep their cost immediately. Button
 * availability is recomputed from the charge and the board state.
 */
using UnityEngine;
using UnityEngine.UI;

public class PowerUpManager : MonoBehaviour
{
    public GameObject container;
    /// <summary>
    /// Filled in Start from the children BTN1/Button1 to BTN6/Button6; button slot i pairs with
    /// PowerThreshold[i].
    /// </summary>
    GameObject[] Buttons = new GameObject[6];
    public GameObject ButtonCancel;
    public Image ChargeLevelBar;
    public PowerUp ActivePowerUp { get; set; } = PowerUp.None;
    private float _ChargeLevel;
    /// <summary>
    /// Every write is clamped to 0..1 and mirrored to the bar, so overspending stops at zero and
    /// refunds cannot exceed a full bar.
    /// </summary>
    public float ChargeLevel
    {
        get
        {
            return _ChargeLevel;
        }
        set
        {
            _ChargeLevel = Mathf.Clamp(value, 0f, 1f);
            if (ChargeLevelBar != null)
            {
                ChargeLevelBar.fillAmount = _ChargeLevel;
            }
        }
    }
    private const int WRATH_ATTACK = 50;
    private const int HEALING_HEAL = 50;
    /// <summary>
    /// Cost and unlock level of each power. The array is indexed by button slot in
    /// UpdateButtonsState and by the PowerUp value when a power is activated.
    /// </summary>
    private float[] PowerThreshold = new float[6] { 0.20f, 0.38f, 0.50f, 0.70f, 0.85f, 0.95f };
    private int PowerCounter = 0;
    public TMPro.TMP_Text PowerUpUnlockerText;

    public BattleManager battleManager;
    public MouseHL mouseHL;
    public BoardCellHL boardCellHL;
    public Oracle shapesManager;
    public SoundManager soundManager;

    void Start()
    {
        PowerCounter = 0;
        if (container != null)
        {
            for (int i = 1; i <= 6; i++)
            {
                Buttons[i - 1] = container.transform.Find(string.Format("BTN{0}", i)).Find(string.Format("Button{0}", i)).gameObject;
            }
        }
        ButtonCancel.SetActive(false);

        ChargeLevel = 0f;

        UpdateButtonsState();
        UpdatePowerUpLoadingSpeedLabel();
    }

    public void CandyRemoved()
    {
        if (!container.activeSelf)
        {
            return;
        }
        // Each removed candy adds loading speed × 0.00005. At speed 100 that is 0.005, so 40
        // candies reach the 0.20 needed for the first button. No charge is gained while the
        // power-up container is hidden.
        ChargeLevel += SessionPlayerProfile.active.battle_power_rate * 0.00005f;
        UpdateButtonsState();
    }

    public void DoQuickBlast()
    {
        ActivatePower(PowerUp.QuickBlast);
    }

    public void DoMindCross()
    {
        ActivatePower(PowerUp.MindCross);
    }

    public void Do3x3()
    {
        ActivatePower(PowerUp.Square3x3);
    }

    public void DoXeno()
    {
        ActivatePower(PowerUp.Xeno);
    }

    public void DoWrath()
    {
        ActivatePowerImmediate(PowerUp.Wrath);
    }

    public void DoHealing()
    {
        ActivatePowerImmediate(PowerUp.Healing);
    }

    /// <summary>
    /// Cost taken by the armed power. CancelPower refunds it unless PowerUsed clears it first.
    /// </summary>
    private float ChargeInHold = 0;

    public void CancelPower()
    {
        ButtonCancel.SetActive(false);
        // Refund example: with charge at 0.60, arming a 0.50 power leaves 0.10 with 0.50 held, and
        // cancelling restores 0.60.
        ChargeLevel += ChargeInHold;
        ChargeInHold = 0;
        UpdateButtonsState();
        ActivePowerUp = PowerUp.None;
        mouseHL.Deactivate();
        boardCellHL.Deactivate();
    }

    public bool IsPowerActivated()
    {
        return ActivePowerUp != PowerUp.None;
    }

    public PowerUp GetActivePowerUp()
    {
        return ActivePowerUp;
    }

    private void ActivatePower(PowerUp power)
    {
        if (!shapesManager.board.IsPowerUpAllowed())
        {
            soundManager.PlaySound("power-failed");
            return;
        }
        // A half-made selection on the board is cleared so the next tap targets the power.
        if (shapesManager.board.swapper.GetState() == GameState.SelectionStarted)
        {
            shapesManager.board.swapper.CancelSelection();
        }
        ActivePowerUp = power;
        // All power buttons lock while a power is armed; only Cancel is offered.
        SetButtonsActive(false);
        ButtonCancel.SetActive(true);
        // The cost is taken when the power is armed, not when it is used.
        float ChargeThreshold = PowerThreshold[(int)power];
        HoldUpCharge(ChargeThreshold);
        mouseHL.Activate(power);
        boardCellHL.Activate(power);
        soundManager.PlaySound("power-clicked");
    }

    private void ActivatePowerImmediate(PowerUp power)
    {
        switch (power)
        {
            case PowerUp.Wrath:
                {
                    soundManager.PlaySound("power-5");
                    battleManager.HeroAttack(WRATH_ATTACK);
                    float ChargeThreshold = PowerThreshold[(int)power];
                    HoldUpCharge(ChargeThreshold);
                    // PowerUsed runs straight away, so the held cost is dropped and the charge
                    // stays spent.
                    PowerUsed();
                }
                break;
            case PowerUp.Healing:
                {
                    soundManager.PlaySound("power-6");
                    battleManager.HeroHeal(HEALING_HEAL);
                    float ChargeThreshold = PowerThreshold[(int)power];
                    HoldUpCharge(ChargeThreshold);
                    PowerUsed();
                }
                break;
            default:
                Debug.LogWarning("Use ActivatePower instead for this power up: " + power);
                break;
        }
    }

    private void HoldUpCharge(float ActivatedPowerCharge)
    {
        ChargeLevel -= ActivatedPowerCharge;
        ChargeInHold = ActivatedPowerCharge;
    }

    private void DissipateHoldCharge()
    {
        ChargeInHold = 0;
    }

    public void PowerUsed()
    {
        PowerCounter++;
        mouseHL.ActivateExtra();
        boardCellHL.Deactivate();
        // The hold is cleared before CancelPower, so its refund adds nothing. CancelPower then
        // resets the buttons and the highlighters.
        DissipateHoldCharge();
        CancelPower();
    }

    public void UpdateButtonsState()
    {
        for (int i = 0; i < 3; i++)
        {
            // A button is usable only when the charge is strictly above its threshold. Slots 0 to
            // 2 also need a board that is not clear, slot 3 additionally needs no single-use
            // chargers, and slots 4 and 5 need a battle.
            var active = _ChargeLevel > PowerThreshold[i] && shapesManager.board.IsColumnChangeAllowed();
            Buttons[i].GetComponent<Button>().interactable = active;
        }
        Buttons[3].GetComponent<Button>().interactable = _ChargeLevel > PowerThreshold[3] && shapesManager.board.IsColumnChangeAllowed() && shapesManager.board.GetChargableCount(ChargerType.SingleUse) == 0;
        Buttons[4].GetComponent<Button>().interactable = _ChargeLevel > PowerThreshold[4] && shapesManager.board.IsInBattle();
        Buttons[5].GetComponent<Button>().interactable = _ChargeLevel > PowerThreshold[5] && shapesManager.board.IsInBattle();
    }

    public void UpdatePowerUpLoadingSpeedLabel()
    {
        PowerUpUnlockerText.text = SessionPlayerProfile.active.battle_power_rate.ToString();
    }

    private void SetButtonsActive(bool activeState)
    {
        for (int i = 0; i < 3; i++)
        {
            // Same conditions as UpdateButtonsState, with the charge test replaced by activeState.
            Buttons[i].GetComponent<Button>().interactable = activeState && shapesManager.board.IsColumnChangeAllowed();
        }
        Buttons[3].GetComponent<Button>().interactable = activeState && shapesManager.board.IsColumnChangeAllowed() && shapesManager.board.GetChargableCount(ChargerType.SingleUse) == 0;
        Buttons[4].GetComponent<Button>().interactable = activeState && shapesManager.board.IsInBattle();
        Buttons[5].GetComponent<Button>().interactable = activeState && shapesManager.board.IsInBattle();
    }

    public void Restart()
    {
        // An armed power is refunded on restart; the charge level itself is not reset.
        if (IsPowerActivated())
        {
            CancelPower();
        }
        PowerCounter = 0;
        UpdateButtonsState();
        UpdatePowerUpLoadingSpeedLabel();
    }


    public void SetVisible(bool visible)
    {
        container.SetActive(visible);
    }

    public int GetPowerCounter()
    {
        return PowerCounter;
    }
}
