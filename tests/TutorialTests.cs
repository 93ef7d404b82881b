/*
 * Tests drive the game scene frame by frame and check the move and goal hints, the level tutorial
 * overlays and the Cat Academy lessons. Each test builds a scene with Level (level 1 rebuilt with
 * two crate goals and a chosen tutorial) or Lesson (a profile in tutorial mode at a given lesson).
 * It then advances time with SessionScene.Frames or EngineLoop.Step and inspects which sprites are
 * active under the helper pools. Frame counts carry the timing: goal markers and tutorial masks
 * are absent 100 frames after a rebuild and present by 130–160. Every test ends with NoExceptions.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Goal = SessionGoalManager.SessionGoalType;
using Message = TutorialMessages.MessageType;
using Profile = SessionPlayerProfile.PlayerProfile;
using Type = Tutorial.TutorialType;

// The hints that find moves and goals, the level tutorials and the Cat Academy lessons.
public class TutorialTests
{
    /// <summary>
    /// Fails if the engine loop recorded any exception during the test, with all of them joined by
    /// newlines as the message, so one assertion reports every error.
    /// </summary>
    static void NoExceptions() => Assert.True(EngineLoop.Exceptions.Count == 0, string.Join("\n", EngineLoop.Exceptions));

    /// <summary>
    /// Level 1 with crates at (3,3) and (3,5) as its goal, re-applied through the editor's tutorial dropdown once the
    /// first start's goal highlight is over.
    /// </summary>
    static SessionScene Level(Type tutorial, Action<Profile> setup = null)
    {
        var s = BattleScene.Play(1, setup);
        // Waiting out the first start's goal highlight means later marker counts come only from
        // the rebuild below.
        SessionScene.Frames(130);
        var l = s.Board.layout;
        // The two crates match the goal count of 2 set below, so the goal markers are expected at
        // exactly (3,3) and (3,5).
        l.Crate.AddRange(new[] { (3, 3), (3, 5) });
        l.Goals.Clear();
        l.Goals.Add(((int)Goal.CRATE, 2));
        // The layout edits are made before this call so the rebuild it triggers uses them.
        s.Editor.OnTutorialChanged((int)tutorial);
        return s;
    }

    /// <summary>Plays Cat Academy lesson n, as the level editor starts it for a profile in tutorial mode.</summary>
    static SessionScene Lesson(int n, Action<Profile> setup = null)
    {
        // The caller's setup runs after the tutorial fields are set, so it can add completed
        // lessons, as the fourth-lesson test does with completedTutorials.
        var s = BattleScene.Play(1, p => { p.inTutorialMode = true; p.lastTutorial = n; setup?.Invoke(p); });
        s.Settle();
        return s;
    }

    static void Click()
    {
        // Moving the pointer far from the board makes the press land on no piece, so it acts as a
        // plain screen tap.
        Input.MoveMouse(new Vector3(-5000, -5000));
        Input.Press(KeyCode.Mouse0);
        // Press and release each get their own step, so the down and up are seen on separate
        // frames.
        EngineLoop.Step();
        Input.Release(KeyCode.Mouse0);
        EngineLoop.Step();
    }

    /// <summary>The sprites shown under a helper or pool (its pooled objects; parked ones are inactive).</summary>
    static GameObject[] Active(Component holder) => holder.GetComponentsInChildren<SpriteRenderer>().Select(r => r.gameObject).ToArray();
    /// <summary>
    /// Sorted by (row, column) so comparisons against expected cells don't depend on pool order.
    /// </summary>
    static (int, int)[] GoalMarkers(SessionScene s) =>
        s.Board.analyzer.missingGoalHL.hlPool.GetComponentsInChildren<PendingGoalHL>().Select(m => (m.Row, m.Col)).OrderBy(c => c).ToArray();
    /// <summary>
    /// The background tile's world position is the reference every highlight and mask position is
    /// compared with.
    /// </summary>
    static Vector3 At(SessionScene s, int r, int c) => s.Board.GetBackground(r, c).transform.position;
    /// <summary>
    /// Rounding to two decimals lets positions be compared as tuples despite float noise, e.g.
    /// 1.2349 becomes 1.23.
    /// </summary>
    static (float, float) Spot(Vector3 p) => (MathF.Round(p.x, 2), MathF.Round(p.y, 2));

    [Fact]
    public void AfterTheIdleIntervalTheHintMarksTheOnlyPossibleMoveAndAMoveClearsIt()
    {
        // hintSpeed 16 sets the idle interval: nothing is shown at 200 frames but the hint is up
        // by 260.
        var s = Level(Type.NONE, p => p.m3Config.hintSpeed = 16);
        s.Settle();
        // Arranges a single possible move; the expected highlight covers (5,0), (5,2) and (6,1),
        // the three pieces that would form the line.
        var (r1, c1, r2, c2) = s.ArrangeLine(5, 0, 3, ShapeType.Pink);
        var hl = s.Board.potentialMatchesHL;
        SessionScene.Frames(200);
        Assert.Empty(Active(hl));

        SessionScene.Frames(60);
        // Positions are sorted by x, then y, because pooled highlights come in no fixed order.
        var expected = new[] { At(s, 5, 0), At(s, 5, 2), At(s, 6, 1) }.OrderBy(p => p.x).ThenBy(p => p.y);
        Assert.Equal(expected, Active(hl).Select(g => g.transform.position).OrderBy(p => p.x).ThenBy(p => p.y));

        // Swapping the returned cells makes the hinted move, after which the highlight must clear.
        s.SwapCells(r1, c1, r2, c2);
        s.Settle();
        Assert.Empty(Active(hl));
        NoExceptions();
    }

    [Fact]
    public void TheBasicLessonSlidesTheCursorFromThePieceToMoveToItsPlaceAndHintsAtOnce()
    {
        var s = Lesson(1);
        s.ArrangeLine(4, 0, 3, ShapeType.Pink);
        var cursor = s.Oracle.potentialMoveHL.cursor;
        // One step is enough for the cursor to appear on the piece to move, at (5,1).
        EngineLoop.Step();
        Assert.True(cursor.activeSelf);
        Assert.True((At(s, 5, 1) - cursor.transform.position).magnitude < 0.05f);
        // Steps up to 60 frames and passes if the cursor comes within 0.05 of (4,1), its target,
        // on any of them.
        Assert.Contains(Enumerable.Range(0, 60).Select(i => { EngineLoop.Step(); return (At(s, 4, 1) - cursor.transform.position).magnitude; }), d => d < 0.05f);
        // Three pieces are highlighted at once, without the idle delay of the normal hint.
        Assert.Equal(3, Active(s.Board.potentialMatchesHL).Length);
        // The cell and path highlights belong to other lessons and stay off here.
        Assert.False(s.Oracle.potentialCellHL.gameObject.activeSelf || s.Oracle.potentialPathHL.gameObject.activeSelf);
        NoExceptions();
    }

    [Fact]
    public void TheCratesLessonMarksEveryCellBesideACrateAgainAfterOneBreaks()
    {
        var s = Lesson(2);
        var hl = s.Oracle.potentialCellHL;
        (int, int)[] Beside() => s.Board.GetAllShapes(ShapeType.Crate).Select(c => c.GetComponent<Shape>())
            .SelectMany(c => new[] { (c.Row, c.Column + 1), (c.Row, c.Column - 1), (c.Row + 1, c.Column), (c.Row - 1, c.Column) })
            .Where(c => s.Board.IsCellInRange(c.Item1, c.Item2) && s.Board.GetBackground(c.Item1, c.Item2) != null).ToArray();
        // A cell beside two crates appears twice in Beside, so it must also be marked twice for
        // the arrays to be equal.
        Vector3[] Marked() => Active(hl).Select(g => g.transform.position).OrderBy(p => p.x).ThenBy(p => p.y).ToArray();
        Vector3[] Expected() => Beside().Select(c => At(s, c.Item1, c.Item2)).OrderBy(p => p.x).ThenBy(p => p.y).ToArray();
        Assert.NotEmpty(Marked());
        Assert.Equal(Expected(), Marked());

        var crate = s.Board.GetAllShapes(ShapeType.Crate)[0].GetComponent<Shape>();
        // Removing one crate must leave the marks recomputed for the remaining crates after a
        // single step.
        s.Board.analyzer.DestroyedByPowerUp(new[] { crate.gameObject });
        EngineLoop.Step();
        Assert.Equal(Expected(), Marked());
        NoExceptions();
    }

    [Fact]
    public void TheFishPathLessonMarksTheCellsAroundTheCatAndTheFirstFish()
    {
        var s = Lesson(3);
        var cat = s.Board.GetAnyShape(ShapeType.Avatar).GetComponent<Shape>();
        var fish = s.Board.GetAnyShape(ShapeType.SmellyFish).GetComponent<Shape>();
        // Neighbours of the cat and one fish, kept only if matchable and not themselves the cat or
        // a fish.
        var expected = new[] { cat, fish }.SelectMany(c => new[] { (c.Row, c.Column + 1), (c.Row, c.Column - 1), (c.Row + 1, c.Column), (c.Row - 1, c.Column) })
            .Where(c => s.Board.IsMatchableCell(c.Item1, c.Item2) && !s.Board.IsShapeType(c.Item1, c.Item2, ShapeType.Avatar) && !s.Board.IsShapeType(c.Item1, c.Item2, ShapeType.SmellyFish))
            .Select(c => At(s, c.Item1, c.Item2)).OrderBy(p => p.x).ThenBy(p => p.y);
        EngineLoop.Step();

        Assert.Equal(expected, Active(s.Oracle.potentialPathHL.hlPool).Select(g => g.transform.position).OrderBy(p => p.x).ThenBy(p => p.y));
        // The move cursor belongs to the basic lesson and stays off in this one.
        Assert.False(s.Oracle.potentialMoveHL.gameObject.activeSelf);
        NoExceptions();
    }

    // A match beside the cat and the first fish lays the fish path, and the cat walks it to the fish.
    [Fact]
    public void TheFishPathLessonsCatWalksToTheFishOnceAMatchOpensThePath()
    {
        var s = Lesson(3);
        // PaintNoMatch clears existing lines; the pinks at (0,1) and (1,1) plus the one swapped
        // from (2,0) into (2,1) form a pink column 1, rows 0–2.
        s.PaintNoMatch();
        foreach (var (r, c) in new[] { (0, 1), (1, 1), (2, 0) }) s.PutCandy(r, c, ShapeType.Pink);
        s.SwapCells(2, 0, 2, 1);
        s.Settle();

        // After settling, the cell at (0,0) must hold the cat and exactly one fish must remain on
        // the board.
        Assert.Equal(ShapeType.Avatar, s.TypeAt(0, 0));
        Assert.Equal(1, s.Board.GetShapeCount(ShapeType.SmellyFish));
        NoExceptions();
    }

    [Fact]
    public void TwoSecondsIntoALevelEveryMissingCrateGetsAMarkerThatLeavesAfterItsBob()
    {
        var s = Level(Type.NONE);
        // No marker exists 100 frames after the rebuild; one for each crate exists by 130.
        SessionScene.Frames(100);
        Assert.Empty(GoalMarkers(s));
        SessionScene.Frames(30);
        Assert.Equal(new[] { (3, 3), (3, 5) }, GoalMarkers(s));
        var marker = s.Board.analyzer.missingGoalHL.hlPool.GetComponentInChildren<PendingGoalHL>().transform;
        // The marker sits over its cell's x, to three decimals, and above it in y.
        Assert.Equal(At(s, 3, 3).x, marker.position.x, 3);
        Assert.True(marker.position.y > At(s, 3, 3).y);

        // After another 270 frames every marker has finished and left the pool.
        SessionScene.Frames(270);
        Assert.Empty(GoalMarkers(s));
        NoExceptions();
    }

    [Fact]
    public void ABossGoalMarksTheBoss()
    {
        var s = BattleScene.Play();
        s.Settle();
        s.Fight();
        SessionScene.Frames(130);
        var marker = s.Board.analyzer.missingGoalHL.hlPool.GetComponentInChildren<PendingGoalHL>();
        // Row and Col of -1 mean the marker is tied to no board cell; its x follows the boss
        // instead.
        Assert.Equal((-1, -1), (marker.Row, marker.Col));
        Assert.Equal(s.Board.boss.transform.position.x, marker.transform.position.x, 3);
        NoExceptions();
    }

    [Fact]
    public void ALevelTutorialMasksItsPiecesAfterTwoSecondsAndAClickAfterItsPauseClosesIt()
    {
        var s = Level(Type.CRATES);
        var t = s.Board.tutorial;
        SessionScene.Frames(100);
        Assert.False(t.FillScreen.activeSelf);
        SessionScene.Frames(60);
        Assert.True(t.FillScreen.activeSelf);
        // Only the CRATE message is active, and a single mask covers one of the two crates.
        Assert.Equal(new[] { t.messages.messages[(int)Message.CRATE] }, t.messages.messages.Where(m => m.activeSelf));
        var mask = Assert.Single(Active(t.MaskPool)).transform.position;
        Assert.Contains(Spot(mask), new[] { Spot(At(s, 3, 3)), Spot(At(s, 3, 5)) });

        // A click right after opening doesn't close the tutorial, because of its pause.
        Click();
        Assert.True(t.FillScreen.activeSelf);
        SessionScene.Frames(120);
        // While the tutorial is open, no goal markers are shown.
        Assert.Empty(GoalMarkers(s));
        Click();
        Assert.False(t.FillScreen.activeSelf);
        Assert.DoesNotContain(t.messages.messages, m => m.activeSelf);
        Assert.Empty(Active(t.MaskPool));

        // After closing, the goal markers and the welcome message appear.
        SessionScene.Frames(120);
        Assert.Equal(new[] { (3, 3), (3, 5) }, GoalMarkers(s));
        Assert.True(s.Board.contextHelper.welcomeMessage.activeSelf);
        NoExceptions();
    }

    [Fact]
    public void ALevelRebuiltWithinTwoSecondsMasksOnceTwoSecondsAfterTheRebuild()
    {
        var s = Level(Type.CRATES);
        var t = s.Board.tutorial;
        SessionScene.Frames(60);
        // Rebuilding at frame 60 restarts the delay: 100 frames later the overlay is still closed,
        // 160 frames later it is open with a single mask.
        s.Editor.OnTutorialChanged((int)Type.CRATES);
        SessionScene.Frames(100);
        Assert.False(t.FillScreen.activeSelf);
        SessionScene.Frames(60);
        Assert.True(t.FillScreen.activeSelf);
        Assert.Single(Active(t.MaskPool));
        NoExceptions();
    }

    [Fact]
    public void AHiddenStarTutorialShowsOnlyOnALevelWithASecretStar()
    {
        var s = Level(Type.HIDDEN_STAR_1);
        SessionScene.Frames(130);
        // Without a secret star on the board, this tutorial never opens.
        Assert.False(s.Board.tutorial.FillScreen.activeSelf);

        // Adds a secret star at (5,5), then re-applies the tutorial so the rebuild sees it.
        s.Board.layout.Star.Add((5, 5, (int)StarType.Secret, 0));
        s.Editor.OnTutorialChanged((int)Type.HIDDEN_STAR_1);
        SessionScene.Frames(130);
        Assert.True(s.Board.tutorial.messages.messages[(int)Message.HIDDEN_STAR_1].activeSelf);
        NoExceptions();
    }

    [Fact]
    public void ABattleTutorialMasksEachShooterOnceAndThePointBelowTheBoss()
    {
        var s = BattleScene.Play();
        s.Settle();
        // Shooters at (6,0) and (6,6); the expected masks are those two cells plus a point 1.5
        // below the boss, compared as rounded, sorted tuples.
        s.Fight(null, (6, 0), (6, 6));
        s.Editor.OnTutorialChanged((int)Type.BATTLE_2);
        SessionScene.Frames(160);

        var boss = s.Board.boss.transform.position;
        var expected = new[] { At(s, 6, 0), At(s, 6, 6), new Vector3(boss.x, boss.y - 1.5f, 0) }.Select(Spot).OrderBy(p => p);
        Assert.Equal(expected, Active(s.Board.tutorial.MaskPool).Select(m => Spot(m.transform.position)).OrderBy(p => p));
        Assert.True(s.Board.tutorial.messages.messages[(int)Message.BATTLE_2].activeSelf);
        NoExceptions();
    }

    [Fact]
    public void AfterTheTutorialOfATimedLevelTheTimeLimitIntroOpens()
    {
        var s = Level(Type.CRATES, p => p.m3Config.mode = SessionPlayerProfile.M3Config.M3Mode.Timed);
        SessionScene.Frames(150);
        // At 150 frames the tutorial is open and the time-limit intro is still closed; clicking
        // after its pause (270 frames) closes it and opens the intro.
        Assert.False(s.Oracle.winTimedBegin.gameObject.activeSelf);
        SessionScene.Frames(120);
        Click();
        Assert.True(s.Oracle.winTimedBegin.gameObject.activeSelf);
        NoExceptions();
    }

    [Fact]
    public void TheMoonTutorialOpensItsIntroductionFirstUntilLevelOneIsCompleted()
    {
        var s = Level(Type.MOON);
        var t = s.Board.tutorial;
        SessionScene.Frames(130);
        // A profile that hasn't completed level 1 sees the introduction window and overlay before
        // the tutorial.
        Assert.True(t.introWindows[0].activeSelf && s.Oracle.overlay.gameObject.activeSelf);
        Assert.False(t.FillScreen.activeSelf);

        s.Oracle.HideIntroductionWindow();
        Assert.False(t.introWindows[0].activeSelf || s.Oracle.overlay.gameObject.activeSelf);
        Assert.True(t.FillScreen.activeSelf && t.messages.messages[(int)Message.MOON].activeSelf);

        // With level 1 marked completed, the intro is skipped and the tutorial opens directly.
        s = Level(Type.MOON, p => p.setNormalCompleted(0));
        SessionScene.Frames(130);
        Assert.False(s.Board.tutorial.introWindows[0].activeSelf);
        Assert.True(s.Board.tutorial.FillScreen.activeSelf);
        NoExceptions();
    }

    [Fact]
    public void WinningALessonMarksItDoneAndNextPlaysTheFollowingLesson()
    {
        var s = Lesson(1);
        s.SetGoals((Goal.PINK, 3));
        s.Settle();
        // The three-pink line meets the three-pink goal and opens the victory window.
        s.MatchLine(3, 1, 3, ShapeType.Pink);
        Assert.True(s.Oracle.victoryWindow.gameObject.activeSelf);
        s.Oracle.GotoNextLevel();

        var saved = SessionPlayerProfile.ReadPlayer(BattleScene.Id);
        // Completion indexes start at 0, so lesson 1 is index 0 while lastTutorial moves on to 2.
        Assert.True(saved.IsTutorialComplete(0) && saved.inTutorialMode);
        Assert.Equal((2, Scene.M3), (SessionPlayerProfile.active.lastTutorial, SceneManager.state));

        // Two frames let the scene switch finish before the next lesson is played.
        SessionScene.Frames(2);
        var next = SessionScene.Play();
        Assert.Equal(CatAcademy.Lesson.CRATES, next.Board.layout.catAcademyLesson);
        Assert.True(next.Oracle.potentialCellHL.gameObject.activeSelf);
        NoExceptions();
    }

    [Fact]
    public void AfterTheFourthLessonTheAcademyEndsInModeSelect()
    {
        // 0b0111 marks indexes 0–2, lessons 1–3, as complete.
        var s = Lesson(4, p => p.completedTutorials = 0b0111);
        s.SetGoals((Goal.PINK, 3));
        s.Settle();
        s.MatchLine(3, 1, 3, ShapeType.Pink);
        s.Oracle.GotoNextLevel();

        var saved = SessionPlayerProfile.ReadPlayer(BattleScene.Id);
        // Finishing lesson 4 resets lastTutorial to 1, leaves tutorial mode and goes to mode
        // select, with index 3 saved as complete.
        Assert.Equal((1, false, Scene.ModeSelect), (saved.lastTutorial, saved.inTutorialMode, SceneManager.state));
        Assert.True(saved.IsTutorialComplete(3));
        NoExceptions();
    }
}
