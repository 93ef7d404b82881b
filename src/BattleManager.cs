/*
 * Runs a one-on-one battle between the player's rival and an enemy rival alongside the match-three
 * board. SetBattle configures both rivals from player stats and a per-battle parameter asset, and
 * Restart shows them. Each hit goes through a coroutine that plays the attack effect, waits for
 * its duration, then checks CanAttack again before applying damage. The enemy builds fury through
 * Conquered and attacks when it is full. When the hero runs out of energy, the board stops and the
 * player is offered a skip or a retry.
 */
using System.Collections;
using UnityEngine;

public class BattleManager : MonoBehaviour
{
    public Oracle shapesManager;
    public SessionGoalManager goalManager;
    public GameObject EnemyRival;
    public GameObject PlayerRival;
    public M3BattleRivalParameters BattleJake1;
    public M3BattleRivalParameters BattleJake2;
    public M3BattleRivalParameters BattleAvril1;
    public M3BattleRivalParameters BattleAvril2;
    public M3BattleRivalParameters BattleLewis1;
    public M3BattleRivalParameters BattleLewis2;
    public M3BattleRivalParameters BattleThelma1;
    public M3BattleRivalParameters BattleThelma2;
    public M3BattleRivalParameters BattleArkadiusz;
    public M3BattleRivalParameters BattleMedussa;
    public string[] RivalNames;

    /// <summary>
    /// Rival components fetched in SetBattle; every other method uses them, so SetBattle must run
    /// first.
    /// </summary>
    private M3Rival enemy;
    private M3Rival hero;

    public RivalAttackSFX EnemyAttackSFX;
    public RivalAttackSFX HeroAttackSFX;

    /// <summary>
    /// Heal particles appear this far below the hero icon.
    /// </summary>
    private Vector3 HealParticlesOffset = new Vector3(0, 0.1f, 0);
    public GameObject healParticles;
    public GameObject furyParticles;
    public GameObject EnemyHitParticles;
    public GameObject HeroHitParticles;
    public GameObject EnemyExplodeParticles;
    public GameObject HeroExplodeParticles;
    public ShakeBehavior shaker;
    public SoundManager soundManager;

    private void Awake()
    {
        // Both rivals start hidden until Restart activates them.
        Clear();
    }

    public void Clear()
    {
        EnemyRival.SetActive(false);
        PlayerRival.SetActive(false);
    }

    public void SetBattle(BattleType battle)
    {
        GameObject player = PlayerRival;
        GameObject enemy = EnemyRival;

        hero = player.GetComponent<M3Rival>();
        this.enemy = enemy.GetComponent<M3Rival>();

        hero.DisableFury();
        hero.SetBattleManager(this);
        hero.SetCharacter();
        hero.SetParameters(GetHeroParameters());
        // The hero is player-driven, while the enemy uses AIFuryMax, which Conquered turns into an
        // immediate attack at full fury.
        hero.Control = M3RivalControl.Player;
        hero.Restart();

        this.enemy.SetBattleManager(this);
        this.enemy.SetCharacter(battle);
        this.enemy.SetParameters(GetEnemyParameters(battle));
        this.enemy.Control = M3RivalControl.AIFuryMax;
        this.enemy.Restart();

        // Hit and explosion effects are moved onto each icon and hidden, so a later
        // SetActive(true) plays them in place.
        EnemyHitParticles.transform.position = this.enemy.Icon.transform.position;
        EnemyExplodeParticles.transform.position = this.enemy.Icon.transform.position;
        HeroHitParticles.transform.position = hero.Icon.transform.position;
        HeroExplodeParticles.transform.position = hero.Icon.transform.position;

        EnemyHitParticles.SetActive(false);
        EnemyExplodeParticles.SetActive(false);
        HeroHitParticles.SetActive(false);
        HeroExplodeParticles.SetActive(false);
    }

    private M3BattleRivalParameters GetHeroParameters()
    {
        // The hero gets a fresh parameter instance each battle, built from the active player's
        // attack and HP.
        M3BattleRivalParameters parameters = ScriptableObject.CreateInstance<M3BattleRivalParameters>();
        parameters.Attack = SessionPlayerProfile.active.battle_attack;
        parameters.MaxEnergy = SessionPlayerProfile.active.battle_energy;

        return parameters;
    }

    private M3BattleRivalParameters GetEnemyParameters(BattleType battle)
    {
        switch (battle)
        {
            // Any battle type without its own case, Jake1 included, uses BattleJake1.
            default:
                return BattleJake1;
            case BattleType.Jake2:
                return BattleJake2;

            case BattleType.Avril1:
                return BattleAvril1;
            case BattleType.Avril2:
                return BattleAvril2;

            case BattleType.Lewis1:
                return BattleLewis1;
            case BattleType.Lewis2:
                return BattleLewis2;

            case BattleType.Arkadiusz:
                return BattleArkadiusz;

            case BattleType.Thelma1:
                return BattleThelma1;
            case BattleType.Thelma2:
                return BattleThelma2;

            case BattleType.Medussa:
                return BattleMedussa;
        }
    }

    public void Restart()
    {
        EnemyRival.SetActive(true);
        PlayerRival.SetActive(true);

        EnemyAttackSFX.Restart();
        HeroAttackSFX.Restart();

        healParticles.SetActive(false);
        furyParticles.SetActive(false);
    }

    public void HeroAttack(int attack)
    {
        if (!hero.CanAttack())
        {
            return;
        }

        StartCoroutine(HitEnemyAfterSFX(attack));
    }

    private IEnumerator HitEnemyAfterSFX(int attack)
    {
        soundManager.PlaySound("rival-attack");
        HeroAttackSFX.Fire();
        yield return new WaitForSeconds(HeroAttackSFX.speed);

        // The hero may lose the ability to attack during the effect's wait, and then no damage
        // lands.
        if (!hero.CanAttack())
        {
            yield break;
        }

        enemy.SetEnergy(enemy.GetEnergy() - attack);
        // Each landed hero hit also counts toward the goal.
        goalManager.ConqueredBoss();
        shaker.TriggerShake();
        EnemyHitParticles.SetActive(true);
        enemy.ShowFloatingHit(-attack);
        soundManager.PlaySound("rival-hit");
        // Energy at or below zero is the same condition IsHeroVictory checks.
        if (enemy.GetEnergy() <= 0)
        {
            soundManager.PlaySound("rival-explode");
            HeroAttackSFX.ExplodeDefeat();
            EnemyExplodeParticles.SetActive(true);
        }
    }

    public void HeroHeal(int healing)
    {
        // A defeated hero cannot be healed back.
        if (hero.GetEnergy() <= 0)
        {
            return;
        }
        hero.SetEnergy(hero.GetEnergy() + healing);

        // Deactivating first restarts the particles if they are still showing.
        healParticles.SetActive(false);
        healParticles.transform.position = hero.Icon.transform.position - HealParticlesOffset;
        healParticles.SetActive(true);
    }

    public void EnemyAttack(int attack)
    {
        if (!enemy.CanAttack())
        {
            return;
        }

        // The enemy attacks only from a full fury bar.
        if (!enemy.IsFuryMax())
        {
            return;
        }

        StartCoroutine(HitHeroAfterSFX(attack));
    }

    private IEnumerator HitHeroAfterSFX(int attack)
    {
        // Fury is spent before the wait, so a second call during the effect fails the IsFuryMax
        // check instead of stacking another hit.
        enemy.DepleteFury();

        soundManager.PlaySound("rival-attack");
        EnemyAttackSFX.Fire();
        yield return new WaitForSeconds(EnemyAttackSFX.speed);

        if (!enemy.CanAttack())
        {
            yield break;
        }

        hero.ShowFloatingHit(-attack);
        soundManager.PlaySound("rival-hit");
        hero.SetEnergy(hero.GetEnergy() - attack);
        shaker.TriggerShake();
        HeroHitParticles.SetActive(true);
        if (hero.GetEnergy() <= 0)
        {
            soundManager.PlaySound("rival-explode");
            EnemyAttackSFX.ExplodeDefeat();
            HeroExplodeParticles.SetActive(true);

            // The board stops; the loss screen's skip moves to the next level, and its retry
            // restarts and resumes the board.
            shapesManager.PausePlay();

            SoundManager.PlayNewMusic("Audio Source Defeat");
            soundManager.PlaySound("defeat");

            LevelYouLost.ShowYouLost(
                new LevelYouLost.OnSkipEvent(() => { NextLevel(); }),
                new LevelYouLost.OnRetryEvent(() => { RetryBattle(); })
            );

        }
    }

    public void EnemyHeal(int healing)
    {
        enemy.SetEnergy(enemy.GetEnergy() + healing);
    }

    public bool IsHeroVictory()
    {
        return enemy.GetEnergy() <= 0;
    }

    public bool IsEnemyVictory()
    {
        return hero.GetEnergy() <= 0;
    }

    public void Conquered(GameObject candy)
    {
        // Every conquered candy raises enemy fury; the candy argument itself is not read.
        enemy.IncreaseFury();
        if (enemy.Control == M3RivalControl.AIFuryMax && enemy.IsFuryMax())
        {
            enemy.AttackWithDelay(0f);
        }
    }

    public void LowerEnemyFury(int decrease)
    {
        enemy.LowerFury(decrease);
        furyParticles.SetActive(false);
        furyParticles.transform.position = enemy.Icon.transform.position;
        furyParticles.SetActive(true);
    }

    private void NextLevel()
    {
        shapesManager.OnSkip();
    }

    private void RetryBattle()
    {
        shapesManager.RetryLevel();
        shapesManager.ResumePlay();
    }

    public string GetRivalName(int index)
    {
        // index must lie inside RivalNames.
        return RivalNames[index];
    }
}
