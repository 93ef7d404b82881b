/*
 * Drives the older match-3 generation end to end: each fact builds a fresh scene or a few bare
 * objects, calls controllers directly or through simulated clicks, advances the engine loop by a
 * set number of frames and then asserts on visible objects, label texts and the profile saved on
 * disk. Old() is the shared entry for the scene tests: it loads game content, resets the engine
 * loop, writes a profile under one fixed id that starts at level 1, and plays the scene. The tip
 * and demo-path tests skip the scene and wire their own components with Wired before those
 * components first wake. Every fact ends by asserting that the engine loop recorded no exceptions.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The older match-3 generation: rival battles, charge powers, swap hints and tips.
public class OldGenerationTests
{
    /// <summary>
    /// Creates the object inactive, so the component's Awake and OnEnable do not run when it is
    /// added; they run only on the SetActive(true) below, after wire has filled its fields.
    /// </summary>
    static T Wired<T>(string name, Action<T> wire) where T : MonoBehaviour
    {
        var go = new GameObject(name);
        go.SetActive(false);
        T c = go.AddComponent<T>();
        wire(c);
        go.SetActive(true);
        return c;
    }

    /// <summary>
    /// setup runs after lastM3level is set to 1, so a test may override the starting level as well
    /// as add its own values.
    /// </summary>
    static OldGenerationScene Old(Action<SessionPlayerProfile.PlayerProfile> setup = null)
    {
        GameContent.Use();
        EngineLoop.Reset();
        // The id OLDGEN is the one the tests later read back with ReadPlayer to check what the
        // scene saved.
        SessionScene.UseProfile("OLDGEN", p => { p.lastM3level = 1; setup?.Invoke(p); });
        return OldGenerationScene.Play();
    }

    /// <summary>
    /// On failure the message lists every recorded exception, one per line, so an error thrown
    /// inside a frame is visible in the test report.
    /// </summary>
    static void NoExceptions() => Assert.True(EngineLoop.Exceptions.Count == 0, string.Join("\n", EngineLoop.Exceptions));

    // A rival battle beside the board. The hero's Wrath power and the enemy's full fury hit
    // after the attack effect; healing is capped; a defeated hero stops the board and the lose window's retry
    // restarts the level.
    [Fact]
    public void RivalBattleFightsUntilTheLoseWindowAndRetries()
    {
        // With a power rate of 20000 one removed candy is expected to fill the charge to exactly
        // 1, and the hero starts the battle with 50 energy.
        var o = Old(p => { p.battle_energy = 50; p.battle_power_rate = 20000; });
        var b = o.Battle;
        // The battle avatars stay hidden until a battle type is set and the battle is restarted.
        Assert.False(o.Hero.gameObject.activeSelf);
        b.SetBattle(BattleType.Avril1);
        b.Restart();
        Assert.True(o.Hero.gameObject.activeSelf && o.Enemy.gameObject.activeSelf);
        Assert.Equal(("Avril", "avril", "You", "player"), (o.Enemy.Name.text, o.Enemy.Icon.sprite.name, o.Hero.Name.text, o.Hero.Icon.sprite.name));
        Assert.Equal(("100", "50"), (o.Enemy.EnergyLabel.text, o.Hero.EnergyLabel.text));
        Assert.False(o.Hero.FuryLabel.gameObject.activeSelf);

        o.Powers.CandyRemoved();
        Assert.True(o.Powers.ChargeLevel == 1f);
        // Wrath does not change the enemy's energy at once; the hit lands only after frames have
        // run.
        o.Powers.DoWrath();
        Assert.Equal(100, o.Enemy.GetEnergy());
        EngineLoop.Run(35);
        // After 35 frames the enemy is down from 100 to 50 and its label shows the hit as -50.
        Assert.Equal((50, "-50"), (o.Enemy.GetEnergy(), o.Enemy.HitPointsLabel.text));
        // Firing Wrath takes the charge from 1 down to 0.15.
        Assert.Equal(0.15f, o.Powers.ChargeLevel, 3);

        // Two conquered calls and 40 frames: one full fury round of the enemy, as the first steps
        // below show it.
        void EnemyFury()
        {
            b.Conquered(null);
            b.Conquered(null);
            EngineLoop.Run(40);
        }
        // A single conquered call leaves the hero at 50, so the fury is not yet full.
        b.Conquered(null);
        EngineLoop.Run(40);
        Assert.Equal(50, o.Hero.GetEnergy());
        b.Conquered(null);
        EngineLoop.Run(40);
        // The second call fills the fury: the hero takes 30 (50 to 20) and the enemy's fury
        // counter goes back to 0.
        Assert.Equal((20, "0"), (o.Hero.GetEnergy(), o.Enemy.FuryLabel.text));
        // Healing adds up to a cap of the starting energy: 20 + 15 = 35, then 35 + 100 stops at
        // 50.
        b.HeroHeal(15);
        Assert.Equal(35, o.Hero.GetEnergy());
        b.HeroHeal(100);
        Assert.Equal(50, o.Hero.GetEnergy());
        // Two more fury rounds of 30 each use up the hero's 50 energy and end the battle.
        EnemyFury();
        EnemyFury();
        Assert.True(b.IsEnemyVictory());
        GameObject lost = o.YouLost.transform.Find("LevelYouLostPanel").gameObject;
        Assert.True(lost.activeSelf);
        // The defeat stops play by hiding the board's swapper.
        Assert.False(o.S.Board.swapper.gameObject.activeSelf);
        // A defeated hero cannot be healed back: energy stays at 0.
        b.HeroHeal(20);
        Assert.Equal(0, o.Hero.GetEnergy());

        // The row count is changed by hand so that the check after the retry shows the level was
        // read again from LevelGateway rather than kept.
        o.S.Board.layout.Rows = 4;
        o.YouLost.OnRetryClick();
        EngineLoop.Step();
        Assert.False(lost.activeSelf);
        Assert.Equal(LevelGateway.Read(1).Rows, o.S.Board.Rows);
        Assert.True(o.S.Board.swapper.gameObject.activeSelf);
        NoExceptions();
    }

    // The win window. Star 1 is kept from an earlier clear, star 2 is earned by staying within the
    // level's move target and star 3 is lost to a used power; Continue runs the caller's action and clears up.
    [Fact]
    public void WinWindowAwardsStarsAndContinues()
    {
        // Level 0's star 1 is marked as got before the scene starts, so the window shows it as
        // kept from an earlier clear.
        var o = Old(p => p.SetGotStar(0, 1));
        // Any matching swap will do; it makes exactly one move for the move count and the move
        // target.
        var (r1, c1, r2, c2) = o.S.FindSwap();
        o.S.SwapCells(r1, c1, r2, c2);
        // One used power is counted, which is what costs star 3.
        o.Powers.PowerUsed();
        bool continued = false, retried = false;
        // The two flags record which of the window's callbacks ran.
        LevelCompleteM3.ShowLevelComplete(() => continued = true, () => retried = true);
        // 300 frames give the window time to open and its animations to finish before anything is
        // checked.
        EngineLoop.Run(60 * 5);

        var c = o.Complete;
        Assert.True(c.window.gameObject.activeSelf);
        Assert.Equal(new[] { true, true, false }, new[] { c.Star1, c.Star2, c.Star3 }.Select(g => g.activeSelf));
        // Level 1 of 100, one move against a target of 20, and one power-up used.
        Assert.Equal(("1/100", "1", "20", "1"), (c.LevelTrack.text, c.Moves.text, c.MovesTarget.text, c.PowerUpsCount.text));
        var saved = SessionPlayerProfile.ReadPlayer("OLDGEN");
        // The saved profile holds the same stars the window shows.
        Assert.Equal(new[] { true, true, false }, new[] { 1, 2, 3 }.Select(i => saved.HasStar(0, i)));
        // The window spawns 25 fireflies under itself; Continue must remove them all.
        Assert.Equal(25, c.GetComponentsInChildren<FreeFirefly>().Length);

        c.OnContinueClick();
        EngineLoop.Step();
        Assert.True(continued && !retried);
        Assert.False(c.window.gameObject.activeSelf);
        Assert.Empty(c.GetComponentsInChildren<FreeFirefly>());
        NoExceptions();
    }

    // The old options panel shows the player's settings and stats; a hint speed set on its slider is
    // saved and applied to the board's hint interval, 0 turns hints off; Exit goes to the main menu.
    [Fact]
    public void OldOptionsPanelSavesTheHintSpeed()
    {
        // Hint speed 10 and the battle stats are set before the scene starts, so the panel reads
        // them from the profile when shown.
        var o = Old(p => { p.m3Config.hintSpeed = 10; p.battle_attack = 7; p.battle_energy = 300; p.battle_power_rate = 4; });
        var m = o.Options;
        m.Show();
        Assert.True(m.container.activeSelf);
        Assert.Equal(10f, m.sliderHints.value);
        Assert.Equal(("7", "300", "4"), (m.labelAttack.text, m.labelHP.text, m.labelPowerRate.text));
        // The level-select button stays hidden in this panel.
        Assert.False(m.buttonSelectLevel.activeSelf);

        // 5.7 is stored as 5: the fraction is dropped, not rounded.
        m.AdjustPotentialMatchesSpeed(5.7f);
        // Even Cancel closes the panel with the speed set on the slider already saved and applied,
        // as the next checks show.
        m.CancelConfigureOptions();
        Assert.False(m.container.activeSelf);
        Assert.Equal(5, SessionPlayerProfile.ReadPlayer("OLDGEN").m3Config.hintSpeed);
        // Speed 5 gives the board's hint highlighter an interval of 15.
        Assert.Equal(15f, o.S.Board.potentialMatchesHL.interval);
        // 0.05 drops to 0, and Apply with speed 0 deactivates the board's potential-match finder.
        m.AdjustPotentialMatchesSpeed(0.05f);
        m.ApplyConfigureOptions();
        Assert.False(o.S.Board.potentialMatches.gameObject.activeSelf);

        // Exit takes effect one frame later, when the scene manager reports the main menu.
        m.ExitLevel();
        EngineLoop.Step();
        Assert.Equal(Scene.MainMenu, SceneManager.state);
        NoExceptions();
    }

    // The level select lists levels 1 to 100 and plays the chosen one on the board at once.
    [Fact]
    public void LevelSelectPlaysTheChosenLevel()
    {
        var o = Old();
        var sel = o.Select;
        // The dropdown has one option per level, 100 in all.
        Assert.Equal(100, sel.field.options.Count);
        sel.Show();
        Assert.True(sel.panel.activeSelf);
        // The dropdown value is zero-based: value 4 picks level 5.
        sel.field.value = 4;
        sel.GotoLevel();
        EngineLoop.Step();
        Assert.False(sel.panel.activeSelf);
        Assert.Equal(5, o.S.Oracle.GetLevel());
        Assert.Equal(LevelGateway.Read(5).Rows, o.S.Board.Rows);
        Assert.True(o.S.Board.swapper.gameObject.activeSelf);
        // The chosen level becomes the profile's lastM3level on disk.
        Assert.Equal(5, SessionPlayerProfile.ReadPlayer("OLDGEN").lastM3level);
        NoExceptions();
    }

    // Charge grows with removed candies; arming a power drops a half-made selection, takes its cost,
    // locks the buttons and shows its cursor and cell highlights; Cancel refunds, PowerUsed keeps the cost.
    [Fact]
    public void ChargePowersArmCancelAndSpend()
    {
        // A power rate of 1000 sets how much each removed candy adds to the charge; the unlocker
        // text shows the rate itself.
        var o = Old(p => p.battle_power_rate = 1000);
        var pm = o.Powers;
        Assert.Equal("1000", pm.PowerUpUnlockerText.text);
        // Nine removed candies charge enough to enable the first two of the six power buttons
        // only.
        for (int i = 0; i < 9; i++) pm.CandyRemoved();
        Assert.Equal(new[] { true, true, false, false, false, false }, Enumerable.Range(0, 6).Select(i => o.PowerButton(i).interactable));

        // A click on one cell starts a selection; arming a power must drop it.
        o.S.ClickCell(2, 2);
        Assert.Equal(GameState.SelectionStarted, o.S.Board.swapper.GetState());
        pm.DoMindCross();
        Assert.Equal(GameState.IDLE, o.S.Board.swapper.GetState());
        // Arming Mind Cross takes its cost straight away: the charge goes from 0.45 to 0.07, a
        // cost of 0.38.
        Assert.Equal(0.07f, pm.ChargeLevel, 3);
        Assert.All(Enumerable.Range(0, 6), i => Assert.False(o.PowerButton(i).interactable));
        // Mind Cross uses mouse highlight widget 2 as its cursor, and the cancel button appears.
        Assert.True(pm.ButtonCancel.activeSelf && o.MouseHL.widgets[2].activeSelf);
        // The mouse is moved onto cell (2,2) and one frame passes so the highlights follow it.
        Input.MoveMouse(o.S.Camera.WorldToScreenPoint(o.S.Board.GetBackground(2, 2).transform.position));
        EngineLoop.Step();
        int rows = o.S.Board.Rows, cols = o.S.Board.Columns;
        // The highlights cover the hovered cell's whole row and column, the crossing cell counted
        // once: on a 7 by 7 board that is 7 + 7 - 1 = 13.
        Assert.Equal(rows + cols - 1, CountActive("cellHL"));

        // Cancel refunds the cost (back to 0.45), hides the cursor and every cell highlight, and
        // enables the buttons again.
        pm.CancelPower();
        Assert.Equal(0.45f, pm.ChargeLevel, 3);
        Assert.False(o.MouseHL.widgets[2].activeSelf);
        Assert.Equal(0, CountActive("cellHL"));
        Assert.True(o.PowerButton(1).interactable);

        pm.DoMindCross();
        // PowerUsed keeps the cost: the charge stays at 0.07, the power counter becomes 1, widget
        // 2's extra object shows and the power is no longer armed.
        pm.PowerUsed();
        Assert.Equal((0.07f, 1), ((float)Math.Round(pm.ChargeLevel, 3), pm.GetPowerCounter()));
        Assert.True(o.MouseHL.extraWidgets[2].activeSelf);
        Assert.False(pm.IsPowerActivated());
        NoExceptions();
    }

    /// <summary>
    /// Counts every transform whose name starts with the prefix and is active in the hierarchy; the
    /// template under the scene's inactive Prefabs root is never active in the hierarchy, so only
    /// live pooled instances count.
    /// </summary>
    static int CountActive(string prefix) => UnityEngine.Object.FindObjectsOfType<Transform>().Count(t => t.name.StartsWith(prefix) && t.gameObject.activeInHierarchy);

    /// <summary>
    /// Edits the live layout, has the editor re-apply it the way its tile-set dropdown does, then
    /// runs frames until the board is still.
    /// </summary>
    static void Relayout(SessionScene s, Action<BoardLayout> edit)
    {
        edit(s.Board.layout);
        s.Editor.OnTilesetChanged(s.Board.layout.TileSet);
        s.Settle();
    }

    /// <summary>
    /// Returns the active swap-hint arrow within 0.01 units of the point, or null;
    /// FindObjectsOfType skips inactive objects, so hidden pooled arrows are never found.
    /// </summary>
    static GameObject ShownArrow(Vector3 at) => UnityEngine.Object.FindObjectsOfType<SpriteRenderer>()
        .Select(r => r.gameObject).FirstOrDefault(g => g.name.StartsWith("swapHint") && (g.transform.position - at).magnitude < 0.01f);

    // Arrows point out the swap that brings a key beside a door and the one that puts an egg on its
    // target, and go when the key does; the picked cell is outlined until the pick is dropped.
    [Fact]
    public void SwapHintsPointAtKeyAndEggMovesAndThePickIsOutlined()
    {
        var o = Old();
        var s = o.S;
        // A key at (2,3) with a door two rows above it at (4,3), and an egg at (1,1) with its
        // target next to it at (1,2).
        Relayout(s, l => { l.SimpleKey.Add((2, 3)); l.Door.Add((4, 3)); l.Egg.Add((1, 1)); l.EggTarget.Add((1, 2)); });
        GameObject key = s.Board[2, 3], egg = s.Board[1, 1];
        // The key's arrow sits half a unit above the key, on the side of the door.
        Assert.NotNull(ShownArrow(key.transform.position + new Vector3(0f, 0.5f, 0f)));
        // The egg's arrow sits half a unit to the right of the egg, on the side of its target.
        Assert.NotNull(ShownArrow(egg.transform.position + new Vector3(0.5f, 0f, 0f)));
        // Exactly these two arrows are shown and no others.
        Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<SpriteRenderer>().Count(r => r.name.StartsWith("swapHint")));

        // A first click on (0,0) picks the cell and the outline moves onto its tile; a second
        // click on the same cell drops the pick.
        s.ClickCell(0, 0);
        Assert.True(o.SourceHover.activeSelf);
        Assert.Equal(s.Board.GetBackground(0, 0).transform.position, o.SourceHover.transform.position);
        s.ClickCell(0, 0);
        Assert.False(o.SourceHover.activeSelf);

        // With key and egg gone, the key hint manager hides and no arrow is left.
        Relayout(s, l => { l.SimpleKey.Clear(); l.Egg.Clear(); });
        Assert.False(s.Board.analyzer.swapKeyHint.gameObject.activeSelf);
        Assert.Equal(0, UnityEngine.Object.FindObjectsOfType<SpriteRenderer>().Count(r => r.name.StartsWith("swapHint")));
        NoExceptions();
    }

    // The shadow destroyer's first tip stays open while its charger is alone in column 4 and row 3
    // and no move is made, and slides away after the first move.
    [Fact]
    public void ShadowDestroyerTipClosesAfterTheFirstMove()
    {
        var o = Old();
        var s = o.S;
        // One charger is placed at row 3, column 4, alone in that row and column.
        Relayout(s, l => l.Absorber.Add((3, 4, 0)));
        // The tip is built inactive and its manager field is set before Activate, so it wakes
        // already wired.
        var tip = new GameObject("ShadowTip");
        tip.SetActive(false);
        tip.AddComponent<TutorialBox>();
        tip.AddComponent<ShadowDestroyerFirstTutorial>().shapesManager = s.Oracle;
        tip.GetComponent<TutorialBox>().Activate();
        EngineLoop.Run(60);
        Assert.True(tip.activeSelf);

        // Any matching swap counts as the first move.
        var (r1, c1, r2, c2) = s.FindSwap();
        s.SwapCells(r1, c1, r2, c2);
        EngineLoop.Run(60);
        Assert.False(tip.activeSelf);
        // DeactivatedOnce records that the tip closed through its own deactivation.
        Assert.True(tip.GetComponent<TutorialBox>().DeactivatedOnce);
        NoExceptions();
    }

    // The tips close each other, slide away on their timers, and the right-click tip retires for good.
    [Fact]
    public void TipsOpenCloseAndRetire()
    {
        GameContent.Use();
        EngineLoop.Reset();
        // Eighteen tip boxes; the manager picks its tips by their index in this array.
        var tips = Enumerable.Range(0, 18).Select(i => new GameObject("Tip" + i).AddComponent<TutorialBox>()).ToArray();
        var manager = Wired<TutorialManager>("Tutorials", m => m.Tutorials = tips);
        Assert.All(tips, t => Assert.False(t.IsActivated()));

        // Insufficient charge opens tip 17, which has slid to a height of -3.4 after 60 frames.
        manager.NotifyChargeInsufficient(null);
        EngineLoop.Run(60);
        Assert.True(tips[17].IsActivated());
        Assert.Equal(-3.4f, tips[17].transform.position.y, 3);

        // Opening tip 14 closes tip 17; tip 14 then closes on its own timer within 900 frames.
        manager.NotifyShadowDestroyerFailed();
        EngineLoop.Run(60);
        Assert.False(tips[17].IsActivated());
        Assert.True(tips[14].IsActivated());
        EngineLoop.Run(60 * 15);
        Assert.False(tips[14].IsActivated());

        // The charged tip is placed from the charger's position: a charger at (1,2) puts tip 13 at
        // (3.3, 3.15), an offset of (2.3, 1.15); the vectors are compared as strings to avoid
        // float noise.
        var charger = new GameObject("Charger").AddComponent<NeoCharger>();
        charger.transform.position = new Vector3(1f, 2f, 0f);
        manager.NotifyChargeableCharged(charger);
        EngineLoop.Run(60);
        Assert.Equal(new Vector3(3.3f, 3.15f, 0f).ToString(), tips[13].transform.position.ToString());
        // Hiding the tip for a different charger leaves tip 13 open.
        manager.HideChargeableCharged(new GameObject("Other").AddComponent<NeoCharger>());
        EngineLoop.Run(60);
        Assert.True(tips[13].IsActivated());
        // Activating the charger closes tip 13 at once, without a frame passing.
        manager.NotifyChargeableActivated();
        Assert.False(tips[13].IsActivated());
        // After that, the same charger charging again does not reopen the tip.
        manager.NotifyChargeableCharged(charger);
        Assert.False(tips[13].IsActivated());
        Assert.Empty(EngineLoop.Exceptions);
    }

    // The trap minigame's tips appear at 2, 5.5 and 9 s with a tap animation on the canvas; Deactivate clears all.
    [Fact]
    public void BoxtrapTipsPlayInSequenceAndStop()
    {
        GameContent.Use();
        EngineLoop.Reset();
        // The tap animation is cloned under the object named CanvasUI, which already has one
        // child.
        var canvas = new GameObject("CanvasUI");
        new GameObject("Other").transform.SetParent(canvas.transform);
        var tap = new GameObject("Tap");
        tap.SetActive(false);
        var boxes = Enumerable.Range(1, 3).Select(i => new GameObject("Box" + i).AddComponent<TutorialBox>().gameObject).ToArray();
        var manager = Wired<BoxtrapTutorialManager>("BoxtrapTutorial", m =>
        {
            m.TutorialBox1 = boxes[0]; m.TutorialBox2 = boxes[1]; m.TutorialBox3 = boxes[2];
            m.TutorialAnimationPrefab = tap;
        });
        // One frame lets the manager wake before it is activated.
        EngineLoop.Step();
        manager.Activate();
        // After 130 frames only the first box shows; after 420 more, all three do.
        EngineLoop.Run(130);
        Assert.Equal(new[] { true, false, false }, boxes.Select(b => b.activeSelf));
        EngineLoop.Run(420);
        Assert.Equal(new[] { true, true, true }, boxes.Select(b => b.activeSelf));
        // The canvas now has two children, the tap clone first and the existing child after it.
        Assert.Equal(2, canvas.transform.childCount);
        GameObject shown = canvas.transform.GetChild(0).gameObject;
        Assert.Equal("Tap(Clone)", shown.name);

        manager.Deactivate();
        Assert.All(boxes, b => Assert.False(b.activeSelf));
        // Deactivate hides the boxes at once; the tap clone is destroyed within 70 frames, and a
        // destroyed Unity object compares equal to null.
        EngineLoop.Run(70);
        Assert.True(shown == null);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // The help book's demo path puts its tiles on the pseudo board's cells, shows them one by one, and loops.
    [Fact]
    public void PseudoPathShowsTilesInTurnAndLoops()
    {
        GameContent.Use();
        EngineLoop.Reset();
        var board = new GameObject("PseudoBoard").AddComponent<PseudoBoard>();
        // A 2 by 3 pseudo board with its six cells as children.
        board.rows = 2; board.cols = 3;
        for (int i = 0; i < 6; i++) new GameObject("Cell" + i).transform.SetParent(board.transform);
        var special = new GameObject("Fish");
        special.AddComponent<Image>();
        special.AddComponent<SessionSequentiable>();
        var path = Wired<PseudoLoopPath>("Path", p =>
        {
            p.board = board;
            p.candyOut = new GameObject("CandyOut").AddComponent<CandyOut>();
            // Each entry is a "row,col" string; here the two tiles go to opposite corners of the
            // board.
            p.rowCol = new[] { "0,0", "1,2" };
            p.specialObject = special;
            p.specialObjectRowCol = "1,1";
            for (int i = 0; i < 2; i++) new GameObject("Tile" + i).transform.SetParent(p.transform);
        });
        Transform a = path.transform.GetChild(0), b = path.transform.GetChild(1);

        EngineLoop.Step();
        // After one frame the two tiles sit on their cells at mirror positions, both still hidden.
        Assert.Equal(new Vector3(-50f, -25f, 0f), a.position);
        Assert.Equal(new Vector3(50f, 25f, 0f), b.position);
        Assert.False(a.gameObject.activeSelf);
        // The first tile shows after 15 frames and the second 10 frames after it.
        EngineLoop.Run(15);
        Assert.True(a.gameObject.activeSelf);
        Assert.False(b.gameObject.activeSelf);
        EngineLoop.Run(10);
        Assert.True(b.gameObject.activeSelf);
        EngineLoop.Run(60);
        // The special object is fading out by then: its alpha has dropped below 1.
        Assert.True(special.GetComponent<Image>().color.a < 1f);
        EngineLoop.Run(57);
        // 57 frames later the path has looped back to its start and the first tile is hidden
        // again.
        Assert.False(a.gameObject.activeSelf);
        Assert.Empty(EngineLoop.Exceptions);
    }
}
