/*
 * Runs a level's boss. BuildLayout reads the boss type from the board layout and either tears
 * everything down or activates it, loading energy, attack countdown, weak-point chain and stats
 * from the definitions entry for that type. During play, bullets call Damage, which removes
 * matching chain items for bonus damage and lowers energy until the boss is defeated and the goal
 * is reported. Each turn, CountTurn lowers the attack countdown, fires a weighted random attack
 * when it runs out, picks a movement, and rebuilds the chain after its refill wait. While a move
 * tween is running, damage and attacks are both blocked.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using static SessionBossChainItem;

public class SessionBoss : MonoBehaviour
{
    /// <summary>
    /// Values index definitions as value minus one, so NONE (0) has no entry and TYPE_1 reads
    /// definitions[0].
    /// </summary>
    public enum Type
    {
        NONE,
        TYPE_1,
        TYPE_2,
        TYPE_3,
        TYPE_4,
        TYPE_5,
        TYPE_6,
        TYPE_7,
    }                   

    public enum AvatarType
    {
        TYPE_1,
        TYPE_2,
        TYPE_3,
        TYPE_4,
        TYPE_5,
        TYPE_6,
        TYPE_7,
    }

    /// <summary>
    /// Selects which item types a chain may contain: TYPE_12 allows items TYPE_1 and TYPE_2,
    /// TYPE_123 all three.
    /// </summary>
    public enum ChainType
    {
        NONE,
        TYPE_1,
        TYPE_12,
        TYPE_123,
    }

    public enum AttackType
    {
        NONE,
        RIVAL_ONLY,
        RIVAL_AND_1_SHOOTER,
        RIVAL_AND_ALL_SHOOTERS,
        BOMB,
        FRONTAL_BLAST
    }

    /// <summary>
    /// The boss picks one of these at random after each attack; NONE is a valid pick that leaves it
    /// in place.
    /// </summary>
    public enum MovementType
    {
        NONE,
        RANDOM_FIXED_POSITIONS,
        CHASE_CAT
    }

    public Type currentBossType { get; set; }

    public SessionBoard board;
    public SessionBossChain chain;
    public SessionBattleAvatar avatar;
    public SessionFillBar energyBar;
    public GameObject nextAttackObject;
    public GameObject defeatDebris;
    public Effekseer.EffekseerEmitter effActivation;
    public Effekseer.EffekseerEmitter effBigHit;
    public Effekseer.EffekseerEmitter effFrontalBlastBegin;
    public Effekseer.EffekseerEmitter effFrontalRegularAttackBegin;
    public GameObject aura;
    /// <summary>
    /// One entry per boss type except NONE, in enum order; every stat getter below reads
    /// definitions[(int)currentBossType - 1].
    /// </summary>
    public Boss[] definitions;

    public AvatarType avatarType { get; set; }
    public int maxEnergy { get; set; } = 0;             // For boss' energy bar
    public int energy { get; set; } = 0;                // For boss' energy bar
    public int maxNextAttack { get; set; } = 0;          // For boss' attack delay
    public int nextAttackDeltaByTurn { get; set; } = 0; // For boss' attack pace
    public int nextAttack { get; set; } = 0;             // For boss' attack pace
    public int attackPower { get; set; } = 0;           // Power for boss' attacks
    public float shooterAttackPower { get; set; } = 0;  // Power for shooters attacks
    /// <summary>
    /// Turns between the chain being emptied and a new chain being built; copied from the
    /// definition on activation.
    /// </summary>
    public int defaultChainRefillWaitingTurns { get; set; } = 0;
    public bool activated { get; set; } = false;

    /// <summary>
    /// Copy of the definition's movement list, rebuilt on every activation.
    /// </summary>
    private List<MovementType> movements = new List<MovementType>();

    private Text nextAttackText;
    /// <summary>
    /// Three slots at one height: index 1 is the home spot set by Position, and 0 and 2 lie five
    /// units to its left and right.
    /// </summary>
    private Vector2[] validPositions = new Vector2[3];
    /// <summary>
    /// The current move tween; while it is set and unfinished, IsMoving is true and blocks damage
    /// and attacks.
    /// </summary>
    private Sequence moveSequence = null;
    private Coroutine moveCoroutine = null;
    /// <summary>
    /// Index into validPositions of the slot that random movement last chose.
    /// </summary>
    private int curPosition = 1;
    /// <summary>
    /// Turns left until the chain is rebuilt; zero means no refill is pending.
    /// </summary>
    private int chainRefillWaitingTurns = 0;

    /// <summary>
    /// Item sets per ChainType; GetRandomChainItem draws uniformly from the selected set.
    /// </summary>
    private readonly SessionBossChainItem.ChainItemType[] chainSet1 = new SessionBossChainItem.ChainItemType[]
    {
        SessionBossChainItem.ChainItemType.TYPE_1
    };

    private readonly SessionBossChainItem.ChainItemType[] chainSet12 = new SessionBossChainItem.ChainItemType[]
    {
        SessionBossChainItem.ChainItemType.TYPE_1,
        SessionBossChainItem.ChainItemType.TYPE_2
    };

    private readonly SessionBossChainItem.ChainItemType[] chainSet123 = new SessionBossChainItem.ChainItemType[]
    {
        SessionBossChainItem.ChainItemType.TYPE_1,
        SessionBossChainItem.ChainItemType.TYPE_2,
        SessionBossChainItem.ChainItemType.TYPE_3
    };

    public void BuildLayout()
    {
        currentBossType = board.layout.boss;
        if (currentBossType == Type.NONE)
        {
            Deactivate();
        }
        else
        {
            Activate();
        }

        // This runs after Activate, so a move tween or pending move left from an earlier layout
        // cannot drag the boss away from the position just set.
        if (moveCoroutine != null)
        {
            StopCoroutine(moveCoroutine);
            moveCoroutine = null;
        }

        if (moveSequence != null)
        {
            moveSequence.Kill();
            moveSequence = null;
        }
    }

    private void Position()
    {
        // The home position is a fixed offset from the board centre, and the three movement slots
        // are derived from it.
        this.gameObject.transform.position = new Vector3
        (
            -0.35f - board.CENTER_OFFSET_X,
            3.2f - board.CENTER_OFFSET_Y,
            0
        );

        validPositions[1] = new Vector2(this.gameObject.transform.position.x, this.gameObject.transform.position.y);
        validPositions[0] = new Vector2(this.gameObject.transform.position.x - 5f, this.gameObject.transform.position.y);
        validPositions[2] = new Vector2(this.gameObject.transform.position.x + 5f, this.gameObject.transform.position.y);
        // Random movement starts from the middle slot.
        curPosition = 1;
    }

    private void Activate()
    {
        Position();
        CreateAvatar();
        CreateChain();
        CreateEnergy();
        CreateNextAttack();
        CreateChainRefiller();
        ShowActivationParticles();
        activated = true;

        movements.Clear();

        // BuildLayout only calls Activate for types other than NONE, so the index type minus one
        // is at least 0.
        foreach (MovementType movement in definitions[(int)currentBossType - 1].Movements)
        {
            movements.Add(movement);
        }

        aura.SetActive(true);
        aura.GetComponentInChildren<ParticleSystem>().Play();
    }

    private void Deactivate()
    {
        avatar.gameObject.SetActive(false);
        chain.DestroyChain();
        chain.gameObject.SetActive(false);
        energyBar.Deactivate();
        energyBar.gameObject.SetActive(false);
        nextAttackObject.SetActive(false);
        defeatDebris.SetActive(false);
        effActivation.Stop();
        effBigHit.Stop();
        effFrontalBlastBegin.Stop();
        effFrontalRegularAttackBegin.Stop();
        aura.SetActive(false);
        activated = false;

        // Killing the hit and shake tweens runs their OnKill callbacks, which restore the avatar's
        // scale and position and clear these fields.
        if (seqHit != null)
        {
            seqHit.Kill();
            seqHit = null;
        }

        if (seqShake != null)
        {
            seqShake.Kill();
            seqShake = null;
        }
    }

    private void CreateAvatar()
    {
        avatar.gameObject.SetActive(true);
        avatar.Activate(GetBossAvatarIndex());
        // Attack powers are loaded here, so they are set each time the avatar is created.
        attackPower = GetAttackPower();
        shooterAttackPower = GetShooterAttackPower();
        ShowDefeatDebris();
    }

    private void CreateChain()
    {
        int minChainSize = GetMinChainSize();
        // A minimum size of zero or less means this boss has no chain; the chain is hidden and no
        // items are built.
        if (minChainSize <= 0)
        {
            chain.gameObject.SetActive(false);
            return;
        }

        chain.gameObject.SetActive(true);
        chain.DestroyChain();

        int maxChainSize = GetMaxChainSize();
        // The max is raised to the min, so an inverted definition still gives a valid range.
        maxChainSize = Mathf.Max(maxChainSize, minChainSize);
        // The int upper bound of Random.Range is exclusive, hence the +1: min 2 and max 4 give a
        // size of 2, 3 or 4.
        int chainSize = UnityEngine.Random.Range(minChainSize, maxChainSize + 1);

        for (int j = 0; j < chainSize; j++)
        {
            // Each item is drawn independently, so repeated types are allowed.
            chain.AddToChain(GetRandomChainItem());
        }
    }

    private void CreateEnergy()
    {
        maxEnergy = GetMaxEnergy();
        energy = maxEnergy;
        energyBar.SetFill(energy);
        energyBar.Activate();
        energyBar.gameObject.SetActive(true);
    }

    private void CreateNextAttack()
    {
        nextAttackObject.SetActive(true);
        nextAttackText = nextAttackObject.GetComponentInChildren<Text>();
        maxNextAttack = GetMaxNextAttack();
        nextAttackDeltaByTurn = GetNextAttackDeltaByTurn();
        // The countdown starts full and is shown as a plain number.
        nextAttack = maxNextAttack;
        nextAttackText.text = string.Format("{0}", nextAttack);
    }

    private void CreateChainRefiller()
    {
        // Clears any refill still pending from an earlier boss.
        chainRefillWaitingTurns = 0;
        defaultChainRefillWaitingTurns = GetMaxChainRefillTurns();
    }

    private void ShowActivationParticles()
    {
        effActivation.Play();
        board.sound.PlaySoundMisc(SessionsAudioManager.MiscType.BOSS_APPEARS);
    }

    public void ShowBigHit()
    {
        effBigHit.Play();
    }
    
    public void ShowFrontalBlastBeginSFX()
    {
        effFrontalBlastBegin.Play();
    }

    public void ShowRegularAttackBeginSFX()
    {
        effFrontalRegularAttackBegin.Play();
    }

    public void SimpleHitSFX()
    {
        // Flash (shake heavily when cat hits the boss) 
        // Sound and vibration
        board.sfx1.PlayRandomOffset(SFX1.Types.BATTLE_HIT_BOSS, gameObject, 0.5f);

        if (avatarType == AvatarType.TYPE_7)
        {
            board.sound.PlaySoundMisc(SessionsAudioManager.MiscType.BATTLE_HIT_BOSS_WITCH);
        }
        else
        {
            board.sound.PlaySoundBossWasHit();
        }

        // Only one scale shake runs at a time; a hit that arrives while it runs plays its sounds
        // but starts no new shake.
        if (seqHit == null)
        {
            seqHit = DOTween.Sequence();
            seqHit.Append(avatar.gameObject.transform.DOShakeScale(0.5f, 0.2f, 10, 90, true));
            // DOTween sequences auto-kill by default, so OnKill also runs when the shake finishes,
            // resetting the scale and clearing seqHit after every shake.
            seqHit.OnKill(() =>
            {
                avatar.gameObject.transform.localScale = Vector3.one;
                seqHit = null;
            });
            seqHit.Play();
        }
    }

    private Sequence seqHit;
    private Sequence seqShake;
    private Vector3 beforeSakePos;

    public void Shake()
    {
        if (seqShake == null)
        {
            // Records the start position so OnKill can put the avatar back after the position
            // shake.
            beforeSakePos.x = avatar.gameObject.transform.position.x;
            beforeSakePos.y = avatar.gameObject.transform.position.y;
            beforeSakePos.z = avatar.gameObject.transform.position.z;

            seqShake = DOTween.Sequence();
            seqShake.Append(avatar.gameObject.transform.DOShakePosition(0.5f, 0.7f, 20, 90, false, true));
            seqShake.OnKill(() =>
            {
                seqShake = null;
                avatar.gameObject.transform.position = beforeSakePos;
            });
            seqShake.Play();
        }
    }

    public void ShowDefeatDebris()
    {
        defeatDebris.SetActive(true);
    }

    /// <summary>
    /// Returns false when no damage is applied: the goals are already reached, an oracle timer or
    /// move counter has run out, or the boss is mid-move. Otherwise the player's attack boost
    /// scales the hit, so 10 damage with a boost of 1.5 becomes 15.
    /// </summary>
    public bool Damage(int totalDamage)
    {
        bool oracleAction = board.analyzer.oracle.IsShowingTimer() && board.analyzer.oracle.timer.IsExpired() ||
            board.analyzer.oracle.IsShowingMoveCounter() && board.analyzer.oracle.moveCounter.IsExpired();

        if (board.goals.Reached() || oracleAction)
        {
            return false;
        }

        if (IsMoving())
        {
            Debug.Log("Moving, no damage. Hit: " + totalDamage);
            return false;
        }

        totalDamage = Mathf.RoundToInt(totalDamage * board.player.attackBoost);

        // Holding Left Ctrl and H makes the hit big enough that the clamp below always drops
        // energy to zero.
        if (Input.GetKey(KeyCode.LeftControl) && Input.GetKey(KeyCode.H))
        {
            totalDamage = int.MaxValue; // avoid +1 histeresis
            Debug.Log("Boss damaged by cheat");
        }

        // Energy stays between 0 and maxEnergy, and the bar receives the remaining fraction: 45 of
        // 200 gives 0.225.
        energy = Mathf.Clamp(energy - totalDamage, 0, maxEnergy);
        energyBar.SetFill(((float)energy) / maxEnergy);
        // Defeat effects and the conquered-boss goal fire only while the player is still alive.
        if (IsDefeated() && !board.player.IsDefeated())
        {
            board.sound.PlaySoundMisc(SessionsAudioManager.MiscType.BOSS_DEFEATED);
            board.sfx1.Play(SFX1.Types.BIG_EXPLOSION_1, gameObject);
            board.sfx1.ShakeScreen();
            avatar.Deactivate();
            ShowDefeatDebris();
            aura.SetActive(false);
            board.goals.ConqueredBoss();
        }

        return true;
    }

    /// <summary>
    /// Entry point for bullets. If the front chain item matches the bullet type, it is removed and
    /// the player's weakness weight is added. Removing the last item also adds the chain-destroyed
    /// weight and starts the refill wait. With attack 10, weakness weight 5 and chain weight 20, a
    /// hit on the final item deals 35. A miss deals only the attack value.
    /// </summary>
    public void Damage(int attack, BattleBullet.BattleBulletType bulletType)
    {
        int totalDamage = attack;

        // A boss on the move or past the goals takes no damage below, so its chain is left whole.
        // IsEmpty is checked before GetFirst, which reads the first item and needs a non-empty
        // chain.
        if (!IsMoving() && !board.goals.Reached() && !chain.IsEmpty() && SessionBossChainItem.IsWeakTo(chain.GetFirst(), bulletType))
        {
            board.sfx1.ShakeScreen();
            totalDamage += board.player.GetWeaknessHitWeight();
            chain.RemoveFirstFromChain();

            if (chain.IsEmpty())
            {
                board.sfx1.Play(SFX1.Types.BATTLE_CHAIN_DESTROYED, gameObject);
                board.sound.PlaySoundMisc(SessionsAudioManager.MiscType.BATTLE_CHAIN_DESTROYED);
                totalDamage += board.player.GetChainDestroyedWeight();
                RequestChainRefill();
            }
            else
            {
                board.sfx1.Play(SFX1.Types.BATTLE_CHAIN_HIT, gameObject);
                board.sound.PlaySoundMisc(SessionsAudioManager.MiscType.BATTLE_CHAIN_HIT);
            }
        }
        else
        {
            board.sfx1.Play(SFX1.Types.BATTLE_BULLET_HIT_BUT_NO_CHAIN, gameObject);
            board.sound.PlaySoundMisc(SessionsAudioManager.MiscType.BATTLE_BULLET_HIT_BUT_NO_CHAIN);
            SimpleHitSFX();
        }

        // The bool result is dropped, so a hit that Damage(int) blocks still plays the sounds
        // above.
        Damage(totalDamage);
    }

    public bool IsDefeated()
    {
        // Energy is clamped at zero, so exactly zero means defeated.
        return energy == 0;
    }

    public bool IsAlmostDefeated()
    {
        // True below 10% of max energy: with a max of 200, an energy of 19 counts but 20 does not.
        return ((float)energy) / maxEnergy < 0.1f;
    }

    public void CountTurn()
    {
        // A defeated boss neither attacks nor refills its chain.
        if (IsDefeated())
        {
            return;
        }

        // With maxNextAttack 10 and delta 3, the counter goes 7, 4, 1, then -2, which triggers an
        // attack and resets the display to 10.
        nextAttack -= nextAttackDeltaByTurn; // DELTA

        if (nextAttack <= 0)
        {
            nextAttack = maxNextAttack;
            // The countdown resets even when Attack returns early because the boss is moving, so
            // that attack is skipped until the next full countdown.
            Attack();
        }

        nextAttackText.text = string.Format("{0}", nextAttack);

        // This wait counts down only after RequestChainRefill sets it, and reaching zero builds a
        // fresh chain. If the definition's wait is zero, the counter stays at zero and no refill
        // happens.
        if (chainRefillWaitingTurns > 0)
        {
            chainRefillWaitingTurns--;

            if (chainRefillWaitingTurns == 0)
            {
                CreateChain();
            }
        }
    }

    private void RequestChainRefill()
    {
        chainRefillWaitingTurns = defaultChainRefillWaitingTurns;
    }

    /// <summary>
    /// Weighted pick: probabilities are summed in order, and the first entry whose running total
    /// exceeds a roll in 0 to 1 wins. With weights 0.5, 0.3 and 0.2, a roll of 0.65 picks the
    /// second entry. If the roll is not below the total, the last entry is used; an empty list
    /// gives null.
    /// </summary>
    private Boss.AttackDefinition GetRandomAttack()
    {
        float rolled = UnityEngine.Random.value;
        float total = 0;
        int count = definitions[(int)currentBossType - 1].attackDefinition.Length;

        for (int i = 0; i < count; i++)
        {
            total += definitions[(int)currentBossType - 1].attackDefinition[i].probability;
            if (rolled < total)
            {
                return definitions[(int)currentBossType - 1].attackDefinition[i];
            }
        }

        if (count <= 0)
        {
            return null;
        }

        return definitions[(int)currentBossType - 1].attackDefinition[count - 1];
    }

    private void Attack()
    {
        if (IsMoving())
        {
            return;
        }
        
        Boss.AttackDefinition attack = GetRandomAttack();
        // A null attack maps to NONE, which fires nothing but still lets the boss move below.
        AttackType type = AttackType.NONE;
        if (attack != null)
        {
            type = attack.type;
        }

        switch (type)
        {
            // Only RIVAL_ONLY and FRONTAL_BLAST use the definition's magnitude; the other rival
            // attacks use attackPower.
            case AttackType.RIVAL_ONLY: AttackRival(attack.magnitude); break;
            case AttackType.RIVAL_AND_1_SHOOTER: AttackRival(); Attack1Shooter(); break;
            case AttackType.RIVAL_AND_ALL_SHOOTERS: AttackRival(); AttackAllShooters(); break;
            case AttackType.BOMB:
            {
                if (AttackBomb())
                {
                    board.sound.PlaySoundMisc(SessionsAudioManager.MiscType.BOSS_ATTACK_BOMB);
                }
                break;
            }
            case AttackType.FRONTAL_BLAST: AttackFrontalBlast(attack.magnitude); break;
        }

        if (movements.Count > 0)
        {
            // After every attack, one movement is chosen uniformly from the list.
            int movementIndex = UnityEngine.Random.Range(0, movements.Count);
            MovementType movement = movements[movementIndex];

            switch (movement)
            {
                case MovementType.NONE:
                    break;

                case MovementType.RANDOM_FIXED_POSITIONS:
                    MoveRandomPosition();
                    break;

                case MovementType.CHASE_CAT:
                    MoveTowardsCat();
                    break;
            }
        }
    }

    private void AttackRival()
    {
        AttackRival(attackPower);
    }

    private void AttackRival(int power)
    {
        ShowRegularAttackBeginSFX();
        // The hit lands 0.8 seconds after the start effect plays.
        StartCoroutine(AttackRivalWithDelay(power, 0.8f));
    }

    private IEnumerator AttackRivalWithDelay(int power, float delay)
    {
        yield return new WaitForSeconds(delay);

        GameObject avatar = board.GetAnyShape(ShapeType.Avatar);
        // Skipped if there is no avatar shape on the board or if it is being moved at that moment.
        if (avatar != null && !board.analyzer.IsMovingAvatar())
            board.candyOut.FireBattleEnemyAttack(avatar, board.GetPlayerAsTarget(), power);
    }

    private void Attack1Shooter()
    {
        // The order is shuffled, so the one living shooter that gets hit is random; killed
        // shooters are passed over.
        foreach (GameObject shooter in board.GetAllShapes(ShapeType.BattleShooter).Shuffle())
        {
            if (!shooter.GetComponent<BattleShooter>().IsKilled())
            {
                board.candyOut.FireBattleEnemyShooterAttack(shooter, shooterAttackPower);
                break;
            }
        }
    }

    private void AttackAllShooters()
    {
        List<GameObject> shooters = board.GetAllShapes(ShapeType.BattleShooter);
        // Every living shooter is hit once, in random order.
        foreach (GameObject shooter in shooters.Shuffle())
        {
            if (!shooter.GetComponent<BattleShooter>().IsKilled())
            {
                board.candyOut.FireBattleEnemyShooterAttack(shooter, shooterAttackPower);
            }
        }
    }

    private bool AttackBomb()
    {
        // At most seven boss bombs can be on the board, and at the cap nothing is fired. The
        // result tells Attack whether to play the bomb sound.
        if (board.GetShapeCount(ShapeType.BossBomb) >= 7)
        {
            return false;
        }

        GameObject shape = board.GetRandomRegularShapeTarget();
        if (shape != null)
        {
            GameObject background = board.GetBackground(shape.GetComponent<Shape>().Row, shape.GetComponent<Shape>().Column);
            board.sound.PlaySoundMisc(SessionsAudioManager.MiscType.BOSS_ATTACK);
            // The bomb travels from the boss to the background cell under the chosen shape.
            board.candyOut.FireBattleEnemyBombAttack(board.GetBossAsTarget(), background);
        }

        return (shape != null);
    }

    private void AttackFrontalBlast()
    {
        AttackFrontalBlast(attackPower);
    }

    private void AttackFrontalBlast(int power)
    {
        (int, int) rowCol = board.FindSameColumnBottomCell(avatar.gameObject.transform.position.x);
        int avatarRow = rowCol.Item1;
        int avatarCol = rowCol.Item2;

        // A row or column of -1 means no bottom cell lies in the boss's column, so no blast is
        // fired.
        if (avatarRow > -1 && avatarCol > -1)
        {
            ShowFrontalBlastBeginSFX();
            board.candyOut.FireBattleEnemyFrontalBlastAttack(avatarRow, avatarCol, power);
        }
    }

    private int GetMinChainSize()
    {
        return definitions[(int)currentBossType - 1].MinChainSize;
    }

    private int GetMaxChainSize()
    {
        return definitions[(int)currentBossType - 1].MaxChainSize;
    }

    private SessionBossChainItem.ChainItemType GetRandomChainItem()
    {
        SessionBossChainItem.ChainItemType[] allItems = GetAllChainItems();
        return allItems[UnityEngine.Random.Range(0, allItems.Length)];
    }

    public SessionBossChainItem.ChainItemType[] GetAllChainItems()
    {
        SessionBossChainItem.ChainItemType[] allItems;
        // A ChainType of NONE or any unlisted value falls back to the TYPE_1 set.
        switch (definitions[(int)currentBossType - 1].ChainType)
        {
            case ChainType.TYPE_1: allItems = chainSet1; break;
            case ChainType.TYPE_12: allItems = chainSet12; break;
            case ChainType.TYPE_123: allItems = chainSet123; break;
            default: allItems = chainSet1; break;
        }

        return allItems;
    }

    private int GetBossAvatarIndex()
    {
        return Mathf.Clamp((int)definitions[(int)currentBossType - 1].Avatar, 0, avatar.GetCount());
    }

    private int GetMaxEnergy()
    {
        return definitions[(int)currentBossType - 1].MaxEnergy;
    }

    private int GetMaxNextAttack()
    {
        return definitions[(int)currentBossType - 1].NextAttackDelay;
    }

    private int GetNextAttackDeltaByTurn()
    {
        return definitions[(int)currentBossType - 1].NextAttackDelta;
    }

    private int GetMaxChainRefillTurns()
    {
        return definitions[(int)currentBossType - 1].ChainRefillWaitingTurns;
    }

    private int GetAttackPower()
    {
        return definitions[(int)currentBossType - 1].AttackPower;
    }

    private float GetShooterAttackPower()
    {
        return definitions[(int)currentBossType - 1].ShooterAttackPower;
    }

    private void MoveTowardsCat()
    {
        (int, int) rowCol = board.analyzer.GetAvatarRowCol();
        int avatarRow = rowCol.Item1;
        int avatarCol = rowCol.Item2;

        // Moves horizontally to the avatar's column at the shared slot height and leaves
        // curPosition unchanged; if there is no avatar (-1), the boss does not move.
        if (avatarRow > -1 && avatarCol > -1)
        {
            GameObject background = board.GetBackground(avatarRow, avatarCol);
            MoveAvatar(background.transform.position.x, validPositions[0].y);
        }
    }

    private void MoveRandomPosition()
    {
        int pos = UnityEngine.Random.Range(0, validPositions.Length);
        // A roll on the current slot steps to the next one and wraps, so from slot 2 a roll of 2
        // goes to 0, and every pick ends on a different slot.
        if (pos == curPosition)
        {
            pos++;
            if (pos >= validPositions.Length)
            {
                pos = 0;
            }
        }

        if (pos != curPosition)
        {
            curPosition = pos;
            Debug.Log(string.Format("Boss movement to pos {0}", curPosition));
            // The move starts 1.5 seconds later, and IsMoving stays false until the tween begins.
            moveCoroutine = StartCoroutine(MoveAvatarWithDelay(validPositions[curPosition].x, validPositions[curPosition].y, 1.5f));
        }
    }

    private IEnumerator MoveAvatarWithDelay(float x, float y, float delay)
    {
        yield return new WaitForSeconds(delay);
        MoveAvatar(x, y);
    }

    private Vector2 targetAvatarPos;

    private void MoveAvatar(float x, float y)
    {
        // A defeated boss stays where it is.
        if (IsDefeated()) return;

        targetAvatarPos.Set(x, y);
        moveSequence = DOTween.Sequence();

        moveSequence.Append(this.gameObject.transform.DOMove(targetAvatarPos, 1.0f));
        // Clearing moveSequence on completion and on kill makes IsMoving false again.
        moveSequence.OnComplete(() => {
            moveSequence = null;
        });
        moveSequence.OnKill(() => 
        {
            moveSequence = null;
        });

        moveSequence.Play();
    }

    private bool IsMoving()
    {
        return (moveSequence != null && !moveSequence.IsComplete());
    }
}
