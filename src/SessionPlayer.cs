/*
 * Runs the player's side of a boss battle: BuildLayout reads the layout's boss type and either
 * sets up the avatar and energy or hides every battle widget. Once active, the shooter and heal
 * handlers call Damage and Heal to move energy between zero and maxEnergy. When energy hits zero,
 * Damage plays the defeat effects and reports to oracle.OnDefeat. CountTurn builds heal and
 * attack-boost charges from match sizes, the click handlers spend them, and Update enables each
 * button only at full charge. The hit shake tween is kept in seqHit so hits never stack and
 * Deactivate can stop it.
 */
using UnityEngine;
using U = UnityEngine;
using U_UI = UnityEngine.UI;
using DG.Tweening;

public class SessionPlayer : MonoBehaviour
{
    //----------------------------------------------------
    // refs

    public SessionBoard board;
    public Oracle oracle;

    public SessionBattleAvatar avatar;
    public SessionFillBar energyBar;
    public SessionFillBar healBar;
    public SessionFillBar attackBoostBar;
    public U_UI.Button buttonHeal;
    public U_UI.Button buttonAttackBoost;
    public U_UI.Text attackBoostTextCaption;
    public GameObject attackBoostIcon;
    public U_UI.Text healTextCaption;
    public GameObject defeatDebris;

    public GameObject CaptionBg1;
    public GameObject CaptionBg2;

    //----------------------------------------------------
    // props

    public SessionBoss.Type currentBossType { get; set; }
    
    public int maxEnergy { get; set; }
    public int energy { get; set; }

    /// <summary>
    /// Resting boost value; CountTurn drops attackBoost back to it when the boosted turns run out,
    /// and Update offers a new boost only while attackBoost equals it.
    /// </summary>
    public float minAttackBoost { get; set; } = 1.0f;

    public float maxAttackBoost { get; set; }
    public float maxHealFactor { get; set; }

    /// <summary>
    /// Starts at the profile default and is replaced by the active profile's battle_attack on
    /// Activate; GetRegularAttackWeight hands it out, while the other three weights stay fixed.
    /// </summary>
    private int CandyAttackWeight = SessionPlayerProfile.PlayerProfile.DEFAULT_BATTLE_ATTACK;
    private int ShooterAttackWeight = 200;
    private int WeaknessHitWeight = 500;
    private int ChainDestroyedWeight = 1000;

    // current
    public float attackBoost { get; set; }
    public bool activated { get; set; } = false;

    //----------------------------------------------------
    // private

    // each count to 100
    private float healCharge;
    /// <summary>
    /// Charges run from 0 to 1, clamped in CountTurn; Update treats anything above 0.999 as full.
    /// </summary>
    private float attackBoostCharge;
    // delta factor * match size
    private float healDelta;
    private float attackBoostDelta;
    // count turns with attack boost on, when done, deplete it
    private int attackBoostTurns;
    // attack boost active for a max number of turns
    private int maxAttackBoostTurns;
    // hit animation
    private Sequence seqHit = null;

    //----------------------------------------------------
    // API
    
    public void BuildLayout()
    {
        // The layout's boss type decides the whole battle side: None hides every battle widget,
        // and any other type sets it up.
        currentBossType = board.layout.boss; 
        if(currentBossType == SessionBoss.Type.NONE)
        {
            this.Deactivate();
        }
        else
        {
            this.Activate();
        }
    }
    private void Position()
    {

        // same position as board
        this.gameObject.transform.position = new Vector3(-0.3f - board.CENTER_OFFSET_X, -4.2f - board.CENTER_OFFSET_Y, 0);
    }
    private void Activate()
    {
        this.Position();
        this.CreateAvatar();
        this.CreateEnergy();
        this.CreateAttackBoostSM2();
        // activated is set only after avatar, energy and boost are ready; the attack weight is
        // then read from the profile, falling back to the default without one.
        this.activated = true;
        // init
        this.CandyAttackWeight = SessionPlayerProfile.active != null ? SessionPlayerProfile.active.battle_attack : SessionPlayerProfile.PlayerProfile.DEFAULT_BATTLE_ATTACK; 
    }
    private void Deactivate()
    {
        this.avatar.gameObject.SetActive(false);
        this.energyBar.Deactivate();
        this.energyBar.gameObject.SetActive(false);
        this.healBar.Deactivate();
        this.healBar.gameObject.SetActive(false);
        this.attackBoostBar.Deactivate();
        this.attackBoostBar.gameObject.SetActive(false);
        this.buttonHeal.gameObject.SetActive(false);
        this.buttonAttackBoost.gameObject.SetActive(false);
        this.attackBoostTextCaption.gameObject.SetActive(false);
        this.attackBoostIcon.SetActive(false);
        this.healTextCaption.gameObject.SetActive(false);
        this.defeatDebris.SetActive(false);
        this.CaptionBg1.SetActive(false);
        this.CaptionBg2.SetActive(false);
        this.activated = false;

        // needs kill
        if (this.seqHit != null)
        {
            // Killing without completing runs the OnKill callback set in SimpleHitSFX, which
            // restores the avatar's scale.
            this.seqHit.Kill(false);
            this.seqHit = null;
        }
    }

    private void CreateAvatar()
    {
        this.avatar.gameObject.SetActive(true);
        this.avatar.Activate(0);
        this.defeatDebris.SetActive(true);
    }
    private void CreateEnergy()
    {
        // Energy starts full: both values take the profile's battle_energy, or the default when no
        // profile is active.
        this.energy = this.maxEnergy = this.GetMaxEnergy();
        this.energyBar.SetFill(this.energy);
        this.energyBar.Activate();
        this.energyBar.gameObject.SetActive(true);
    }
    private int GetMaxEnergy()
    {
        if (SessionPlayerProfile.active == null)
        {
            return SessionPlayerProfile.PlayerProfile.DEFAULT_BATTLE_ENERGY;
        }
        else
        {
            return SessionPlayerProfile.active.battle_energy;
        }
    }
    private void CreateHeal()
    {
        this.healCharge = 0;
        if (SessionPlayerProfile.active == null)
        {
            this.healDelta = SessionPlayerProfile.PlayerProfile.DEFAULT_BATTLE_POWER_RATE * 0.001f; // 10% for 3 hits at rank 1
        }
        else
        {
            this.healDelta = SessionPlayerProfile.active.battle_power_rate * 0.001f; // 10% for 3 hits at rank 1
        }
        this.maxHealFactor = 0.25f;
        this.healBar.SetFill(this.healCharge);
        this.healBar.Activate();
        this.healBar.gameObject.SetActive(true);
        this.healTextCaption.text = string.Format("{1} ({0}%)",
            U.Mathf.RoundToInt(this.maxHealFactor * 100),
            MiscStrings.Get("heal-caption"));
    }
    private void CreateAttackBoost()
    {
        this.attackBoostCharge = 0;
        if (SessionPlayerProfile.active == null)
        {
            this.attackBoostDelta = SessionPlayerProfile.PlayerProfile.DEFAULT_BATTLE_POWER_RATE * 0.001f; // 10% for 3 hits at rank 1
        }
        else
        {
            this.attackBoostDelta = SessionPlayerProfile.active.battle_power_rate * 0.001f; // 10% for 3 hits at rank 1
        }
        this.attackBoost = 1.0f;
        this.maxAttackBoost = 1.2f;
        this.attackBoostTurns = 0;
        this.maxAttackBoostTurns = 5;
        this.attackBoostBar.SetFill(this.attackBoostCharge);
        this.attackBoostBar.Activate();
        this.attackBoostBar.gameObject.SetActive(true);
        this.attackBoostTextCaption.text = string.Format("{1} x {0:0.0}",
            this.maxAttackBoost,
            MiscStrings.Get("attack-boost-caption"));
        this.attackBoostIcon.SetActive(false);
    }
    private void CreateAttackBoostSM2()
    {
        this.attackBoost = 1.0f;
        this.maxAttackBoost = 1.2f;
    }
    private void CreateUI()
    {
        this.buttonHeal.gameObject.SetActive(true);
        this.buttonAttackBoost.gameObject.SetActive(true);
        this.attackBoostTextCaption.gameObject.SetActive(true);
        this.healTextCaption.gameObject.SetActive(true);
        this.CaptionBg1.SetActive(true);
        this.CaptionBg2.SetActive(true);
    }

    public void CountTurn(int matchSize)
    {
        
            // debug key: fill charges at once

            if (Input.GetKey(KeyCode.LeftAlt))
            {
                // With both deltas at 1, any match of size 1 or more adds at least 1, which the
                // clamp turns into a full charge.
                this.healDelta = this.attackBoostDelta = 1;
            }
        

        // this increases by default here:
        this.healCharge = U.Mathf.Clamp01(this.healCharge + this.healDelta * matchSize * matchSize);

        // The charge just added grows with the square of the match size: with healDelta 0.01 a
        // 3-match adds 0.09 and a 5-match 0.25, and Clamp01 caps it at 1.
        this.healBar.SetFill(this.healCharge);

        // While a boost is running its charge does not build; each turn instead counts
        // attackBoostTurns down, and reaching zero resets the multiplier and hides the icon.
        if (this.attackBoostTurns == 0) // no boost, this increases by default here
        {
            this.attackBoostCharge = U.Mathf.Clamp01(this.attackBoostCharge + this.attackBoostDelta * matchSize * matchSize); 
            
            this.attackBoostBar.SetFill(this.attackBoostCharge);
        }
        else // decrease boost count and deplete it upon count
        {
            this.attackBoostTurns--;
            if (this.attackBoostTurns == 0)
            {
                this.attackBoost = this.minAttackBoost;
                this.attackBoostIcon.SetActive(false);
            }
        }
    }

    // called by shooter handler
    public bool IsDefeated()
    {
        // Damage clamps energy at 0, so exactly zero marks defeat.
        return this.energy == 0;
    }

    public bool IsAlmostDefeated()
    {
        // Below a quarter of max: with maxEnergy 200, 49 energy gives 0.245 and counts, while 50
        // does not.
        return (this.energy * 1.0f / this.maxEnergy) < 0.25f;
    }

    // called by shooter handler - damage triggers defeat
    public void Damage(int totalDamage)
    {
        // Once either side is defeated, further damage is ignored, so the defeat effects fire a
        // single time.
        if (this.IsDefeated() || this.board.boss.IsDefeated()) { return; }

        if (Input.GetKey(KeyCode.RightControl))
        {
            // With energy kept at 0 or above by the clamp, subtracting int.MaxValue cannot wrap,
            // and the clamp below lands on 0.
            totalDamage = int.MaxValue;
            Debug.Log("Player damaged by cheat");
        }

        // Energy stays within 0..maxEnergy and the bar takes the fraction, so 150 of 200 fills
        // 0.75.
        this.energy = U.Mathf.Clamp(this.energy - totalDamage, 0, this.maxEnergy);
        this.energyBar.SetFill(this.energy * 1.0f / this.maxEnergy);
        if (!this.board.boss.IsDefeated() && this.IsDefeated())
        {
            this.board.sfx1.Play(SFX1.Types.BIG_EXPLOSION_1, this.gameObject);
            this.board.sfx1.ShakeScreen();
            // deactivate avatar
            this.avatar.Deactivate();
            this.defeatDebris.SetActive(true);
            // make bosses idle and talk
            foreach(BattleAux aux in this.board.battleAuxs)
            {
                aux.ShowDefeatTalk();
            }
            // clear friend cat
            U.GameObject cat = this.board.GetAnyShape(ShapeType.Avatar);
            // Any Avatar-type shape still on the board is taken out of the battle before the
            // defeat is reported to the oracle.
            if (cat != null) 
            {
                this.board.candyOut.RemoveCatFromBattle(cat);
            }

            this.oracle.OnDefeat(Oracle.DefeatType.Battle);
        }
        else // simple hit
        {
            this.SimpleHitSFX();
        }
    }

    public void SimpleHitSFX()
    {
        this.board.sfx1.PlayRandomOffset(SFX1.Types.BATTLE_HIT_PLAYER, this.gameObject, 0.5f);
        this.board.sound.PlaySoundPlayerWasHit();
        this.board.sfx1.ShakeScreen();

        // Only one shake tween runs at a time; a hit during the shake still plays sounds and
        // screen shake but does not restart it.
        if (this.seqHit == null)
        {
            this.seqHit = DOTween.Sequence();
            this.seqHit.Append(this.avatar.gameObject.transform.DOShakeScale(0.5f, 0.2f, 10, 90, true));
            // When the tween is killed, including DOTween's automatic kill on completion, the
            // scale returns to one and seqHit clears so the next hit can shake again.
            this.seqHit.OnKill(() =>
            {
                this.avatar.gameObject.transform.localScale = U.Vector3.one;
                this.seqHit = null;
            });
            this.seqHit.Play();
        }
    }

    // called by heal handler
    public void Heal(int healingFactor)
    {
        // Positive factors raise energy up to maxEnergy; the bar and sounds update even when
        // energy was already full.
        this.energy = U.Mathf.Clamp(this.energy + healingFactor, 0, this.maxEnergy);
        this.energyBar.SetFill(this.energy * 1.0f / this.maxEnergy);
        this.board.sfx1.Play(SFX1.Types.BATTLE_PLAYER_HEALING, this.gameObject);
        this.board.sound.PlaySoundMisc(SessionsAudioManager.MiscType.BATTLE_PLAYER_HEALING);
    }

    // from button handler
    public void OnHealClick()
    {
        // Healing is the charge times maxHealFactor times maxEnergy, rounded, so a full charge
        // with factor 0.25 and max 200 restores 50. The charge is spent whether or not energy was
        // missing.
        int healingFactor = U.Mathf.RoundToInt(this.healCharge * this.maxHealFactor * this.maxEnergy);
        this.healCharge = 0;
        this.healBar.SetFill(this.healCharge);
        this.energy = U.Mathf.Clamp(this.energy + healingFactor, 0, this.maxEnergy);
        this.energyBar.SetFill(this.energy * 1.0f / this.maxEnergy);
        board.sfx1.Play(SFX1.Types.BATTLE_PLAYER_HEALING, this.gameObject);
        this.board.sound.PlaySoundMisc(SessionsAudioManager.MiscType.BATTLE_PLAYER_HEALING);
    }

    public int GetRegularAttackWeight()
    {
        return CandyAttackWeight;
    }
    public int GetShooterAttackWeight()
    {
        return ShooterAttackWeight;
    }
    public int GetWeaknessHitWeight()
    {
        return WeaknessHitWeight;
    }
    public int GetChainDestroyedWeight()
    {
        return ChainDestroyedWeight;
    }

    // from button handler
    public void OnAttackBoostClick()
    {
        // The multiplier scales with charge between 1 and maxAttackBoost: with max 1.2, a full
        // charge gives 1.2 and half a charge 1.1. It lasts maxAttackBoostTurns calls of CountTurn.
        this.attackBoost = U.Mathf.Lerp(1.0f, this.maxAttackBoost, this.attackBoostCharge);
        this.attackBoostCharge = 0;
        this.attackBoostBar.SetFill(this.attackBoostCharge);
        this.attackBoostTurns = this.maxAttackBoostTurns;
        board.sfx1.Play(SFX1.Types.BATTLE_PLAYER_ATTACK_BOOST, this.gameObject);
        board.sound.PlaySoundMisc(SessionsAudioManager.MiscType.BATTLE_PLAYER_ATTACK_BOOST);
        this.attackBoostIcon.SetActive(true);
    }

    //----------------------------------------------------
    // U 

    void Update()
    {
        // based on charge (only charge process sets these to true)
        bool healBtn = this.buttonHeal.interactable;
        // Previous states are read before reassigning, so the sounds below play only on the frame
        // a button turns from disabled to enabled.
        bool attackBoostBtn = this.buttonAttackBoost.interactable;

        // check to enable buttons
        bool healBtnEnable = this.healCharge > 0.999f && this.energy < this.maxEnergy;
        // Heal needs a full charge and missing energy; boost needs a full charge and no boost
        // running, meaning attackBoost is back at minAttackBoost.
        bool attackBoostBtnEnable = this.attackBoostCharge > 0.999f && 
            this.attackBoost == minAttackBoost; 
        
        this.buttonHeal.interactable = healBtnEnable;
        this.buttonAttackBoost.interactable = attackBoostBtnEnable;

        if (!healBtn && this.buttonHeal.interactable)
        {
            board.sfx1.Play(SFX1.Types.BUTTON_PUSH, this.buttonHeal.gameObject);
            board.sound.PlaySoundMisc(SessionsAudioManager.MiscType.BATTLE_PLAYER_ART_BUTTON_REVEALED);
        }
        if(!attackBoostBtn && this.buttonAttackBoost.interactable)
        {
            board.sfx1.Play(SFX1.Types.BUTTON_PUSH, this.buttonAttackBoost.gameObject);
            board.sound.PlaySoundMisc(SessionsAudioManager.MiscType.BATTLE_PLAYER_ART_BUTTON_REVEALED);
        }
    }
}
