/*
 * Drives a boss fight end to end through BattleScene: each test builds the scene with
 * BattleScene.Play, settles it, turns the level into a fight with a boss definition edited first,
 * then acts through moves, direct Damage calls, shooters or battle power-ups and lets frames run
 * before checking energies, the chain, windows and helper lines. Move, NextAttack and ChainLength
 * read and advance the fight the same way in every test. Each test ends with NoExceptions, so an
 * error logged by the engine loop fails it even when the asserts pass.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Bullet = BattleBullet.BattleBulletType;

// A boss level - the boss and its chain, the player, the helpers and their bombs and fish, the shooters.
public class BattleTests
{
    /// <summary>
    /// EngineLoop collects exceptions raised during frames instead of throwing; the joined list
    /// becomes the failure message.
    /// </summary>
    static void NoExceptions() => Assert.True(EngineLoop.Exceptions.Count == 0, string.Join("\n", EngineLoop.Exceptions));

    /// <summary>
    /// The board settles before Fight edits its layout, and Fight settles again after the boss is
    /// applied.
    /// </summary>
    static SessionScene Fight(System.Action<Boss> def = null, params (int, int)[] shooters)
    {
        var s = BattleScene.Play();
        s.Settle();
        s.Fight(def, shooters);
        return s;
    }

    /// <summary>One player move: a 3-match in the middle rows, away from the cat, then the board settles.</summary>
    static void Move(SessionScene s)
    {
        s.MatchLine(3, 1, 3, ShapeType.Pink);
        s.Settle();
    }

    /// <summary>
    /// The boss shows the moves left before its next attack; with the default NextAttackDelay of 2
    /// a fresh fight reads "2".
    /// </summary>
    static string NextAttack(SessionScene s) => s.Board.boss.nextAttackObject.GetComponentInChildren<Text>().text;
    /// <summary>Chain items in place: broken ones still jumping away carry their exit sequence.</summary>
    static int ChainLength(SessionScene s) =>
        s.Board.boss.chain.GetComponentsInChildren<SessionBossChainItem>().Count(i => i.GetComponent<SessionSequentiable>().exitSequence == null);

    /// <summary>
    /// Puts a battle power-up in the given form at (2,2) as AddPowerUpCandies puts a basic one on a matched cell (the
    /// game itself never asks PowerUpsInBoard for the battle kind).
    /// </summary>
    static void BattlePowerUp(SessionScene s, PowerUpBasicBattle.PIB_BATTLE form)
    {
        // The cell's piece goes back to the pool before the power-up takes its place, and Activate
        // fixes which battle effect a later click on (2,2) triggers.
        s.Board[2, 2].ReturnToSuperPool();
        s.Board[2, 2] = s.Board.powerUpsInBoard.CreatePowerUp(PowerUpsInBoard.PIB.BATTLE, 2, 2);
        s.Board[2, 2].GetComponent<PowerUpBasicBattle>().Activate(form);
    }

    [Fact]
    public void TheBossTakesItsDefinitionAndItsAttackEveryOtherMoveHitsThePlayer()
    {
        var s = Fight();
        var boss = s.Board.boss;
        Assert.True(boss.activated);
        // Default definition: both energies start at 1000 and the chain holds two TYPE_1 items.
        Assert.Equal((1000, 1000), (boss.energy, boss.maxEnergy));
        Assert.Equal("2", NextAttack(s));
        Assert.Equal(2, ChainLength(s));
        Assert.True(boss.avatar.avatars[0].activeSelf && boss.aura.activeSelf);

        Move(s);
        Assert.Equal("1", NextAttack(s));
        // The match hurts the boss but the player is not hit yet: the attack is still one move
        // away.
        Assert.InRange(boss.energy, 0, 994);
        Assert.Equal(1000, s.Board.player.energy);

        Move(s);
        SessionScene.Frames(150);
        Assert.Equal("2", NextAttack(s));
        // The second move triggers the RIVAL_ONLY attack of magnitude 150: 1000 - 150 = 850, and
        // the counter starts again at 2.
        Assert.Equal(850, s.Board.player.energy);
        NoExceptions();
    }

    [Fact]
    public void AShooterFiresItsBulletAtTheBossAndABulletOfTheFrontItemsTypeBreaksThatItem()
    {
        var s = Fight(null, (6, 6));
        var shooter = s.Board[6, 6].GetComponent<BattleShooter>();
        while (shooter.GetBulletType() != Bullet.TYPE_1) shooter.ActivateNextBullet();

        // One TYPE_1 shot: 200 for the hit and 500 for breaking the front TYPE_1 item, leaving 300
        // and one item; the shooter then moves on to TYPE_2.
        shooter.Recharge();
        SessionScene.Frames(90);
        Assert.Equal(1000 - 200 - 500, s.Board.boss.energy);
        Assert.Equal(1, ChainLength(s));
        Assert.Equal(Bullet.TYPE_2, shooter.GetBulletType());

        shooter.Recharge();
        SessionScene.Frames(90);
        // A TYPE_2 bullet does not match the front item, so only the 200 hit lands and the chain
        // keeps its item.
        Assert.Equal(300 - 200, s.Board.boss.energy);
        Assert.Equal(1, ChainLength(s));
        NoExceptions();
    }

    [Fact]
    public void BreakingTheLastChainItemAddsTheChainBonusAndTheChainIsRebuiltAfterItsWait()
    {
        var s = Fight(d => d.MaxEnergy = 5000);
        var boss = s.Board.boss;
        boss.Damage(0, Bullet.TYPE_1);
        boss.Damage(0, Bullet.TYPE_1);
        // Each TYPE_1 hit breaks one item for 500; breaking the last adds the 1000 chain bonus:
        // 5000 - 1000 - 1000 = 3000.
        Assert.Equal(5000 - 500 - 500 - 1000, boss.energy);
        SessionScene.Frames(150);
        Assert.Equal(0, ChainLength(s));

        Move(s);
        // ChainRefillWaitingTurns is 1, so the next move rebuilds the chain at its size of 2.
        Assert.Equal(2, ChainLength(s));
        NoExceptions();
    }

    [Fact]
    public void TheBossBeatenToZeroReachesTheBossGoalAndTheLevelIsWon()
    {
        var s = Fight();
        // The hit is made with LeftControl and H held, which the test expects to bring the boss to
        // zero.
        Input.Press(KeyCode.LeftControl);
        Input.Press(KeyCode.H);
        s.Board.boss.Damage(0, Bullet.TYPE_3);
        Input.Release(KeyCode.LeftControl);
        Input.Release(KeyCode.H);
        SessionScene.Frames(120);

        Assert.True(s.Board.boss.IsDefeated());
        Assert.False(s.Board.boss.avatar.avatars[0].activeSelf || s.Board.boss.aura.activeSelf);
        Assert.True(s.Board.goals.Reached());
        Assert.True(s.Oracle.victoryWindow.gameObject.activeSelf);
        // A defeated boss refuses further damage.
        Assert.False(s.Board.boss.Damage(100));
        NoExceptions();
    }

    [Fact]
    public void AfterAttackingTheBossMovesToAnotherSpotAndTakesNoDamageOnTheWay()
    {
        var s = Fight(d => d.Movements = new[] { SessionBoss.MovementType.RANDOM_FIXED_POSITIONS });
        var boss = s.Board.boss.transform;
        float home = boss.position.x;
        Move(s);
        Move(s);
        // Steps until the boss leaves its spot, at most 300 frames; while it moves, Damage returns
        // false and a matching bullet breaks no chain item.
        for (int i = 0; i < 300 && boss.position.x == home; i++) EngineLoop.Step();
        Assert.False(s.Board.boss.Damage(100));
        int chain = ChainLength(s);
        s.Board.boss.Damage(0, Bullet.TYPE_1);
        Assert.Equal(chain, ChainLength(s));

        SessionScene.Frames(70);
        // The new spot is 5 units away on x, compared at 3 decimal places.
        Assert.Equal(5f, Mathf.Abs(boss.position.x - home), 3);
        Assert.True(s.Board.boss.Damage(100));
        NoExceptions();
    }

    [Fact]
    public void TheBossBeatingThePlayerLosesTheLevelToTheBattle()
    {
        // An attack of 1000 empties the player's 1000 on the second move.
        var s = Fight(d => d.attackDefinition[0].magnitude = 1000);
        Move(s);
        Move(s);
        SessionScene.Frames(250);

        Assert.True(s.Board.player.IsDefeated());
        Assert.True(s.Oracle.defeatWindow.gameObject.activeSelf);
        Assert.True(s.Oracle.defeatWindow.Description[0].activeSelf);
        Assert.False(s.Board.swapper.gameObject.activeSelf);
        Assert.Equal(0f, s.Board.GetAnyShape(ShapeType.Avatar).GetComponent<SpriteRenderer>().color.a);
        Assert.Equal(MiscStrings.Get("battle-fish-7"), s.Board.battleAuxs[0].dialogText.text);
        Assert.Equal(MiscStrings.Get("battle-bomb-7"), s.Board.battleAuxs[1].dialogText.text);

        // Once the player has lost, beating the boss no longer reaches the goal.
        s.Board.boss.Damage(5000);
        Assert.False(s.Board.goals.Reached());
        NoExceptions();
    }

    [Fact]
    public void TheHelpersThrowAFishAndABombOntoTheBoardAndSpeak()
    {
        // The profile's battleAuxRate[0] is set before Play, so the helpers act on the first move.
        var s = BattleScene.Play(1, p => p.battleAuxRate[0] = 500);
        s.Settle();
        s.Fight();
        Move(s);
        SessionScene.Frames(120);

        Assert.Equal(1, s.Board.GetShapeCount(ShapeType.SmellyFish));
        var bomb = s.Board.GetAnyShape(ShapeType.BossBomb);
        // A thrown bomb starts at its limit of 3.
        Assert.Equal("3", BattleScene.Countdown(bomb));
        Assert.Equal(MiscStrings.Get("battle-fish-1"), s.Board.battleAuxs[0].dialogText.text);
        Assert.Equal(MiscStrings.Get("battle-bomb-1"), s.Board.battleAuxs[1].dialogText.text);
        Assert.True(s.Board.battleAuxs[0].actionBar.IsDepleted());
        NoExceptions();
    }

    [Fact]
    public void ABossBombCountsDownHalfAStepPerMoveAndAtZeroBlowsUpItsCell()
    {
        var s = BattleScene.Play();
        s.Settle();
        // The bomb is added to the layout before Fight re-applies it, so it starts on (6,6).
        s.Board.layout.BossBomb.Add((6, 6));
        s.Fight();
        var bomb = s.Board[6, 6];
        for (int i = 0; i < 3; i++) Move(s);
        // Three moves take it 1.5 steps down from 3 and it shows 2; six moves bring it to 0, when
        // it blows up and hides its cell.
        Assert.Equal("2", BattleScene.Countdown(bomb));
        for (int i = 0; i < 3; i++) Move(s);

        Assert.False(s.Board.IsVisibleCell(6, 6));
        Assert.Equal(0, s.Board.GetShapeCount(ShapeType.BossBomb));
        NoExceptions();
    }

    // Shooters (the battle power-up)
    [Fact]
    public void BossHitsKillAShooterAndTheResurrectPowerUpBringsItBack()
    {
        // RIVAL_AND_ALL_SHOOTERS hits the shooter at each attack: the first attack (two moves)
        // only wounds it, the second kills it.
        var s = Fight(d => d.attackDefinition[0].type = SessionBoss.AttackType.RIVAL_AND_ALL_SHOOTERS, (6, 6));
        var shooter = s.Board[6, 6].GetComponent<BattleShooter>();
        Move(s);
        Move(s);
        SessionScene.Frames(120);
        Assert.False(shooter.IsKilled());
        Assert.False(shooter.healthBar.IsMax());
        int logged = Debug.Lines.Count;
        Move(s);
        Move(s);
        SessionScene.Frames(120);
        Assert.True(shooter.IsKilled());
        Assert.True(shooter.killedLook.activeSelf);
        Assert.Contains("Battle shooter destroyed!", Debug.Lines.Skip(logged));

        BattlePowerUp(s, PowerUpBasicBattle.PIB_BATTLE.RESURRECT_RANDOM_SHOOTER);
        s.ClickCell(2, 2);
        Assert.False(shooter.IsKilled());
        Assert.True(shooter.healthBar.IsMax());
        Assert.False(shooter.killedLook.activeSelf);
        NoExceptions();
    }

    [Fact]
    public void TheChargePowerUpMakesEveryLivingShooterFire()
    {
        var s = Fight(null, (6, 0), (6, 6));
        BattlePowerUp(s, PowerUpBasicBattle.PIB_BATTLE.CHARGE_ALL_SHOOTERS);
        s.ClickCell(2, 2);
        SessionScene.Frames(90);

        // With two shooters firing and 200 per hit, the boss is expected at 600 or lower; the used
        // power-up leaves (2,2).
        Assert.InRange(s.Board.boss.energy, 0, 1000 - 400);
        Assert.Null(s.Board[2, 2]?.GetComponent<PowerUpBasicBattle>());
        NoExceptions();
    }
}
