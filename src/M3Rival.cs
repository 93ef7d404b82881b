/*
 * Drives one combatant's portrait panel in a battle. It shows a name and icon, keeps energy and
 * fury as clamped integers mirrored into labels and fill bars, and triggers attacks through the
 * BattleManager. SetBattleManager must come before either SetCharacter, and SetParameters must
 * come before Restart or any energy or fury change, since those read these references. Restart
 * refills energy, empties fury and, under continuous AI control, starts a timed attack loop. In
 * the other control modes, attacks come from outside through AttackWithDelay, and hit numbers
 * float up over the icon with a DOTween sequence.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using TMPro;
using DG.Tweening;

public class M3Rival : MonoBehaviour
{

    public M3RivalControl Control;
    public M3BattleRivalParameters Params;

    public Image Icon;
    public TMP_Text Name;
    public Image EnergyBg;
    public Image EnergyFill;

    public TMP_Text EnergyCaption;
    public TMP_Text EnergyLabel;

    public Image FuryBg;
    public Image FuryFill;

    public TMP_Text FuryCaption;
    public TMP_Text FuryLabel;

    public Sprite JakeIcon;
    public Sprite AvrilIcon;
    public Sprite LewisIcon;
    public Sprite ThelmaIcon;
    public Sprite ArkadiuszIcon;
    public Sprite MedussaIcon;
    public Sprite PlayerIcon;

    public TMP_Text HitPointsLabel;

    private BattleManager battleManager;

    private int Energy;
    private int Fury;

    private Coroutine aiControlRoutine;
    private Sequence hitSequence;

    void Awake()
    {

    }

    public void SetBattleManager(BattleManager battleManager)
    {
        this.battleManager = battleManager;
    }

    /// <summary>
    /// Index 0 of the manager's rival names is the player's own name; enemies use indices 1 to 6.
    /// </summary>
    public void SetCharacter()
    {
        Name.text = battleManager.GetRivalName(0);
        Icon.sprite = PlayerIcon;
    }

    /// <summary>
    /// Both battles against the same opponent share one icon; a battle that is not listed falls
    /// back to the player icon.
    /// </summary>
    private Sprite GetEnemyIcon(BattleType battle)
    {
        switch (battle)
        {
            case BattleType.Jake1:
            case BattleType.Jake2:
                return JakeIcon;
            case BattleType.Avril1:
            case BattleType.Avril2:
                return AvrilIcon;
            case BattleType.Lewis1:
            case BattleType.Lewis2:
                return LewisIcon;
            case BattleType.Thelma1:
            case BattleType.Thelma2:
                return ThelmaIcon;
            case BattleType.Arkadiusz:
                return ArkadiuszIcon;
            case BattleType.Medussa:
                return MedussaIcon;
        }

        return PlayerIcon;
    }

    /// <summary>
    /// Mirrors the grouping in GetEnemyIcon, so both switches must change together; a battle that
    /// is not listed gets an empty name.
    /// </summary>
    private string GetName(BattleType battle)
    {
        switch (battle)
        {
            case BattleType.Jake1:
            case BattleType.Jake2:
                return battleManager.GetRivalName(1);
            case BattleType.Avril1:
            case BattleType.Avril2:
                return battleManager.GetRivalName(2);
            case BattleType.Lewis1:
            case BattleType.Lewis2:
                return battleManager.GetRivalName(3);
            case BattleType.Thelma1:
            case BattleType.Thelma2:
                return battleManager.GetRivalName(4);
            case BattleType.Arkadiusz:
                return battleManager.GetRivalName(5);
            case BattleType.Medussa:
                return battleManager.GetRivalName(6);
        }

        return "";
    }

    public void SetCharacter(BattleType battle)
    {
        Name.text = GetName(battle);
        Icon.sprite = GetEnemyIcon(battle);
    }

    public void SetParameters(M3BattleRivalParameters parameters)
    {
        Params = parameters;
    }

    public void Restart()
    {
        SetEnergy(Params.MaxEnergy);
        Fury = 0;
        UpdateFuryWidgets();

        if (aiControlRoutine != null)
        {
            this.StopCoroutine(aiControlRoutine);
            aiControlRoutine = null;
        }

        switch (Control)
        {
            case M3RivalControl.AIContinuous:
                aiControlRoutine = this.StartCoroutine(AIControl());
                break;

            case M3RivalControl.AIFuryMax:
                // attack will be triggered externally
                break;

            case M3RivalControl.Player:
                // attack will be triggered externally
                break;
        }

        Icon.gameObject.SetActive(true);
    }

    /// <summary>
    /// Attacks at once, then every five seconds, for as long as the coroutine keeps running on this
    /// component.
    /// </summary>
    IEnumerator AIControl()
    {
        while(true)
        {
            battleManager.EnemyAttack(Params.Attack);

            yield return new WaitForSeconds(5f);
        }
    }

    public int GetEnergy()
    {
        return Energy;
    }

    public void SetEnergy(int newEnergy)
    {
        // Keeps energy within 0 to MaxEnergy: with MaxEnergy 100, SetEnergy(-20) gives 0 and
        // SetEnergy(130) gives 100.
        Energy = Mathf.Clamp(newEnergy, 0, Params.MaxEnergy);

        UpdateEnergyWidgets();
    }

    private void UpdateEnergyWidgets()
    {
        EnergyLabel.text = Energy.ToString();
        // Multiplying by 1.0f forces float division; with MaxEnergy 120 and Energy 30 the bar
        // fills 0.25, where integer division would give 0.
        EnergyFill.fillAmount = (Energy * 1.0f)/Params.MaxEnergy;
    }

    private void UpdateFuryWidgets()
    {
        FuryLabel.text = Fury.ToString();
        FuryFill.fillAmount = (Fury * 1.0f)/Params.MaxFury;
    }

    public void IncreaseFury()
    {
        // Adds FuryFillRate per call, capped at MaxFury: with rate 15 and max 100, the seventh
        // call gives 100 rather than 105.
        Fury = Mathf.Clamp(Fury + Params.FuryFillRate, 0, Params.MaxFury);

        UpdateFuryWidgets();
    }

    public void LowerFury(int decrease)
    {
        Fury = Mathf.Clamp(Fury - decrease, 0, Params.MaxFury);

        UpdateFuryWidgets();
    }

    /// <summary>
    /// True once fury sits at the cap, which IncreaseFury reaches exactly because of its clamp.
    /// </summary>
    public bool IsFuryMax()
    {
        return Fury >= Params.MaxFury;
    }

    public void DepleteFury()
    {
        // Subtracting the full maximum always lands at 0 after clamping, whatever the current
        // fury.
        LowerFury(Params.MaxFury);
    }

    public bool CanAttack()
    {
        return Energy > 0;
    }

    public void AttackWithDelay(float delay)
    {
        this.StartCoroutine(AttackDelayed(delay));
    }

    /// <summary>
    /// Makes a single attack after the wait, whatever the Control mode.
    /// </summary>
    public IEnumerator AttackDelayed(float delay)
    {
        yield return new WaitForSeconds(delay);
        battleManager.EnemyAttack(Params.Attack);
    }

    /// <summary>
    /// Hides all four fury widgets, while the fury value itself is still tracked.
    /// </summary>
    public void DisableFury()
    {
        FuryLabel.gameObject.SetActive(false);
        FuryCaption.gameObject.SetActive(false);
        FuryBg.gameObject.SetActive(false);
        FuryFill.gameObject.SetActive(false);
    }

    public void ShowFloatingHit(int hit)
    {
        // The label starts on the icon and rises 1.2 world units above it over 2.5 seconds.
        float yPos = Icon.transform.position.y + 1.2f;

        HitPointsLabel.text = hit.ToString();
        HitPointsLabel.transform.position = Icon.transform.position;
        HitPointsLabel.gameObject.SetActive(true);


        Sequence previous = hitSequence;
        Sequence sequence = DOTween.Sequence();
        hitSequence = sequence;
        if (previous != null && previous.IsActive())
        {
            previous.Kill();
        }
        sequence.Append(HitPointsLabel.transform.DOMoveY(yPos, 2.5f));

        // DOTween kills a finished sequence by default, so this hides the label when the rise ends
        // or when the tween is killed early.
        sequence.OnKill(() =>
            {
                if (hitSequence == sequence)
                {
                    HitPointsLabel.gameObject.SetActive(false);
                }
            });

        sequence.Play();
    }
}
