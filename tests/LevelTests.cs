/*
 * Drives the match-3 "Session" scene through xUnit facts, from level start through swaps, goals,
 * stars and coins to the victory and defeat windows, the mode intros and the menus. Each fact
 * builds its level through Level, acts by calling scene and window handlers or by feeding input,
 * steps the engine loop, and asserts on scene objects and on the profile read back from storage.
 * Every fact shares the one profile name and static state such as SessionPlayerProfile.active and
 * SceneManager.state, so the assembly-wide switch that turns off test parallelization keeps facts
 * from running over each other. Each fact ends with NoExceptions.
 */
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Goal = SessionGoalManager.SessionGoalType;
using Mode = SessionPlayerProfile.M3Config.M3Mode;
using Profile = SessionPlayerProfile.PlayerProfile;

// A match-3 level in the "Session" scene, from its start through play to its end windows and menus.
public class LevelTests
{
    /// <summary>
    /// Profile name used by every fact; Level writes it and Saved reads it back by this name.
    /// </summary>
    const string Id = "TESTER";

    /// <summary>
    /// GameContent.Use comes first so the working directory and the save folder exist before the
    /// profile is written. The engine loop is reset before the profile and the scene are set up.
    /// The setup callback runs after lastM3level is assigned, so it can override it; a null setup
    /// leaves only the level set.
    /// </summary>
    static SessionScene Level(int level = 1, Action<Profile> setup = null)
    {
        GameContent.Use();
        EngineLoop.Reset();
        SessionScene.UseProfile(Id, p => { p.lastM3level = level; setup?.Invoke(p); });
        return SessionScene.Play();
    }

    /// <summary>
    /// Reads the profile from storage on every access, so facts that check several fields keep one
    /// read in a local. Active is the profile in memory instead.
    /// </summary>
    static Profile Saved => SessionPlayerProfile.ReadPlayer(Id);
    static Profile Active => SessionPlayerProfile.active;
    /// <summary>
    /// Passing true also searches inactive children; on a goal container the first text found is
    /// the first goal's counter.
    /// </summary>
    static string Text(GameObject g) => g.GetComponentInChildren<TMP_Text>(true).text;

    /// <summary>
    /// The message lists every exception caught by the engine loop, so a failure shows what was
    /// thrown during play.
    /// </summary>
    static void NoExceptions() => Assert.True(EngineLoop.Exceptions.Count == 0, string.Join("\n", EngineLoop.Exceptions));

    [Fact]
    public void LevelStartBuildsTheSavedLevelAndRecordsIt()
    {
        // Starting level 3 with only level 2 visited raises the visited record to 3, as checked
        // below.
        var s = Level(3, p => p.maxM3levelVisited = 2);
        s.Settle();

        Assert.Equal((9, 9), (s.Board.Rows, s.Board.Columns));
        Assert.True(s.IsSettled());
        Assert.Equal("3", s.Oracle.lblLevel.text);
        Assert.Equal("0/20", Text(s.Board.goals.Container));
        // The active background is found through OracleData.backgroundMap by level number.
        Assert.True(s.Oracle.background.backgrounds[OracleData.backgroundMap[3]].activeSelf);
        Assert.Equal((3, 3), (Saved.lastM3level, Saved.maxM3levelVisited));
        // The centre piece must draw above the cell-border corners.
        Assert.True(s.Board[4, 4].GetComponent<SpriteRenderer>().sortingOrder > SortingOrders.CELL_BORDER_CORNER);
        NoExceptions();
    }

    [Fact]
    public void AnAcademyLessonStartsFromTheProfileAndLeavesTheLevelRecordAlone()
    {
        // With tutorial mode on, lastTutorial 2 selects the CRATES lesson even though level 5 is
        // stored.
        var s = Level(5, p => { p.inTutorialMode = true; p.lastTutorial = 2; });

        Assert.Equal(CatAcademy.Lesson.CRATES, s.Board.layout.catAcademyLesson);
        Assert.Equal(5, s.Board.GetShapeCount(ShapeType.Crate));
        Assert.Equal("Lesson 2", s.Oracle.lblLevel.text);
        Assert.True(s.Oracle.background.backgrounds[SessionsBackground.BACKGROUND_TUTORIAL].activeSelf);
        // A lesson shows neither the skip button nor the More Options button.
        Assert.False(s.Oracle.btnSkipLevel.activeSelf || s.Oracle.btnMoreOptions.activeSelf);
        // The visited record stays at 1 although lastM3level was set to 5, because a lesson does
        // not record a level visit.
        Assert.Equal(1, Saved.maxM3levelVisited);
        NoExceptions();
    }

    [Fact]
    public void TheSkipButtonUnlocksAfterItsCooldown()
    {
        var s = Level();
        var skip = s.Oracle.btnSkipLevel.GetComponent<Button>();
        // After 44 steps of 1f the skip button is still locked and its loading indicator shows.
        EngineLoop.Run(44, 1f);
        Assert.False(skip.interactable);
        Assert.True(s.Oracle.btnSkipLevelLoading.activeSelf);

        // Two more steps, 46 in all, unlock it: the cooldown ends between those two counts.
        EngineLoop.Run(2, 1f);
        Assert.True(skip.interactable);
        Assert.Equal(1f, s.Oracle.btnSkipLevel.GetComponent<Image>().color.a);
        Assert.False(s.Oracle.btnSkipLevelLoading.activeSelf);
        NoExceptions();
    }

    [Fact]
    public void ASwapRemovesTheMatchAndTheBoardRefillsAndCascades()
    {
        var s = Level();
        s.Settle();
        // FindSwap returns two neighbouring cells whose swap makes a match on the settled board.
        var (r1, c1, r2, c2) = s.FindSwap();
        s.SwapCells(r1, c1, r2, c2);
        s.Settle();

        Assert.Equal(1, s.Board.swapper.swapCount);
        // At least three pieces are counted; cascades after the refill can add more.
        Assert.True(s.Board.analyzer.candyCount >= 3);
        Assert.True(s.IsSettled());
        NoExceptions();
    }

    [Fact]
    public void ASwapThatMatchesNothingGlidesBackAndIsNoMove()
    {
        var s = Level();
        s.Settle();
        s.ArrangeLine(5, 2, 3, ShapeType.Pink);
        GameObject a = s.Board[1, 1], b = s.Board[1, 2];
        // The swap must leave both pieces in their own cells, moved back onto their cell
        // backgrounds, with no move counted.
        s.SwapCells(1, 1, 1, 2);

        Assert.Same(a, s.Board[1, 1]);
        Assert.Same(b, s.Board[1, 2]);
        Assert.Equal(s.Board.GetBackground(1, 1).transform.position, a.transform.position);
        Assert.Equal(0, s.Board.swapper.swapCount);
        NoExceptions();
    }

    [Fact]
    public void AClickPicksAPieceAFarClickPicksAnotherAndASecondClickDropsIt()
    {
        var s = Level();
        s.Settle();
        s.ArrangeLine(5, 2, 3, ShapeType.Pink);
        GameObject selector = s.Board.cellSelector.transform.GetChild(0).gameObject;
        // The first click makes (2,2) the source and moves the selector onto that cell's
        // background.
        s.ClickCell(2, 2);
        Assert.Same(s.Board[2, 2], s.Board.swapper.GetSourceCell());
        Assert.True(selector.activeSelf);
        Assert.Equal(s.Board.GetBackground(2, 2).transform.position, selector.transform.position);

        // (4,4) is not next to (2,2), so the click picks a new source instead of swapping.
        s.ClickCell(4, 4);
        Assert.Same(s.Board[4, 4], s.Board.swapper.GetSourceCell());
        // Clicking the source again clears it and hides the selector.
        s.ClickCell(4, 4);
        Assert.Null(s.Board.swapper.GetSourceCell());
        Assert.False(selector.activeSelf);

        // While the pointer is over the More Options button, a click on the board selects nothing.
        UnityEngine.EventSystems.EventSystem.Enter(s.Oracle.btnMoreOptions);
        s.ClickCell(2, 2);
        Assert.Null(s.Board.swapper.GetSourceCell());
        NoExceptions();
    }

    [Fact]
    public void CandiesOfTwoCrossingRunsAreRemovedOnce()
    {
        var s = Level();
        s.Settle();
        // The board is painted with no matches first, so only the purples placed next can match.
        s.PaintNoMatch();
        // An L: (2,1) (2,2) and (3,3) (4,3) wait for a purple at (2,3), which comes from (1,3).
        foreach (var (r, c) in new[] { (2, 1), (2, 2), (3, 3), (4, 3), (1, 3) }) s.PutCandy(r, c, ShapeType.Purple);
        s.SwapCells(1, 3, 2, 3);

        // The row run (2,1)(2,2)(2,3) and the column run (2,3)(3,3)(4,3) share (2,3): counted
        // twice they would give 6, counted once 5.
        Assert.Equal(5, s.Board.analyzer.candyCount);
        // Five pieces in one frame pay one coin each, so 5.
        Assert.Equal(5, s.Board.analyzer.coins);
        NoExceptions();
    }

    // Coins - only a frame with five or more matched pieces pays, one coin each, shown on top of the profile's.
    [Fact]
    public void FiveMatchedPiecesPayFiveCoinsAndThreePayNone()
    {
        var s = Level(1, p => p.coins = 100);
        s.Settle();
        // A run of three pays nothing.
        s.MatchLine(3, 1, 3, ShapeType.Pink);
        Assert.Equal(0, s.Board.analyzer.coins);

        s.Settle();
        s.MatchLine(3, 1, 5, ShapeType.Pink);
        // A run of five pays at least five; cascades may add more.
        Assert.True(s.Board.analyzer.coins >= 5);
        // The label shows the profile's 100 plus the coins of this play, for example "105" for
        // five coins.
        Assert.Equal((100 + s.Board.analyzer.coins).ToString(), s.Oracle.lblCoins.text);
        NoExceptions();
    }

    // Only the pieces of the player's own match count, once their trail reaches the icon.
    [Fact]
    public void TheGoalCountsThePlayersMatchedPiecesOfItsColour()
    {
        var s = Level();
        s.Settle();
        s.MatchLine(3, 1, 3, ShapeType.Purple);
        s.Settle();
        // 120 frames let the pieces' trails reach the goal icon before the counter is read.
        SessionScene.Frames(120);

        // Level 1's first goal counts purple, so three purples give "3/20" and the goal is not yet
        // reached.
        Assert.Equal("3/20", Text(s.Board.goals.Container));
        Assert.False(s.Board.goals.Reached());
        NoExceptions();
    }

    [Fact]
    public void AnyColourGoalCountsEveryRegularPiece()
    {
        var s = Level();
        // Replaces the level's goals with any colour to 4 and purple to 1.
        s.SetGoals((Goal.ANY_COLOR, 4), (Goal.PURPLE, 1));
        s.Settle();
        s.MatchLine(3, 1, 3, ShapeType.Pink);
        SessionScene.Frames(120);

        // Three pinks count toward any colour, 3/4, but not toward purple, 0/1.
        Assert.Equal(new[] { "3/4", "0/1" }, s.Board.goals.Container.GetComponentsInChildren<TMP_Text>().Select(t => t.text));
        NoExceptions();
    }

    [Fact]
    public void AGoalWithoutACountAsksForEveryPieceOfItsKindOnTheBoard()
    {
        var s = Level(1, p => { p.inTutorialMode = true; p.lastTutorial = 2; });
        // A crate goal with a count of 0 takes the number of crates on the lesson 2 board, five as
        // the lesson fact shows, giving "0/5".
        s.SetGoals((Goal.CRATE, 0));

        Assert.Equal("0/5", Text(s.Board.goals.Container));
        NoExceptions();
    }

    [Fact]
    public void ReachingTheGoalWinsAndPaysTheCompletionStar()
    {
        var s = Level(1, p => p.coins = 1000);
        s.SetGoals((Goal.PURPLE, 3));
        s.Settle();
        // Three purples reach the goal of 3, which wins at once and turns off the swapper so input
        // stops.
        s.MatchLine(3, 1, 3, ShapeType.Purple);

        Assert.True(s.Oracle.victoryWindow.gameObject.activeSelf);
        Assert.Equal("Well done!", s.Oracle.victoryMessage.GetComponent<TMP_Text>().text);
        Assert.False(s.Board.swapper.gameObject.activeSelf);
        var saved = Saved;
        Assert.True(saved.IsNormalCompleted(0) && saved.HasStar(0, 0) && !saved.HasStar(0, 1));
        // 1000 held, plus 50 for completing, plus 100 for the new completion star: 1150.
        Assert.Equal(1000 + 50 + 100, saved.coins);
        // The next level becomes 2, the scene stays M3 and one move is recorded for level index 0.
        Assert.Equal((2, Scene.M3, 1), (saved.lastM3level, saved.scene, saved._data_moves[0]));
        SessionScene.Frames(300);
        // After 300 frames the bonus label has counted up to 150, that is 50 plus 100.
        Assert.Equal("150", s.Oracle.victoryWindow.gotBonusCoins.text);
        Assert.True(s.Board.goals.Container.GetComponentInChildren<GoalReachedMarker>().IsReachedMarked());
        NoExceptions();
    }

    // The star opens upwards, so a match of the player's in the cell above takes it.
    [Fact]
    public void AMatchBesideTheStarsOpenSideTakesItAndTheDisplayShowsIt()
    {
        var s = Level();
        s.Settle();
        Assert.True(s.Board.starDisplay.empty[0].activeSelf);
        Assert.True(s.Board.starDisplay.emptyCompletion.activeSelf);
        // A pink run in row 1 captures the star reported at (0,1); the level label stays "1".
        s.MatchLine(1, 0, 3, ShapeType.Pink);

        Assert.Contains((0, 1), s.Board.analyzer.GetAllCapturedStars());
        Assert.True(s.Board.starDisplay.star[0].activeSelf);
        Assert.False(s.Board.starDisplay.empty[0].activeSelf);
        Assert.Equal("1", s.Oracle.lblLevel.text);
        NoExceptions();
    }

    [Fact]
    public void WinningWithEveryStarPaysEachNewStarAndGivesABonusPowerUp()
    {
        // Zero coins make the payout readable on its own; an unlocked store makes the hideout and
        // purchase items show in the victory window.
        var s = Level(1, p => { p.coins = 0; p.store_unlocked = true; });
        s.SetGoals((Goal.PINK, 3));
        s.Settle();
        s.MatchLine(1, 0, 3, ShapeType.Pink);
        SessionScene.Frames(200);

        var saved = Saved;
        Assert.True(saved.HasStar(0, 0) && saved.HasStar(0, 1));
        // 50 for completing plus 100 for each of the two new stars, the completion star and the
        // board star: 250.
        Assert.Equal(50 + 2 * 100, saved.coins);
        Assert.Equal("You are awesome!", s.Oracle.victoryMessage.GetComponent<TMP_Text>().text);
        // One bonus power-up is added to the dashboard.
        Assert.Equal(1, Active.powerupDashboard.Sum());
        Assert.True(s.Board.starDisplay.starCompletion.activeSelf);
        // Two star sprites are pooled, one per star won.
        Assert.Equal(2, s.Oracle.stars.starsPool.GetComponentsInChildren<SpriteRenderer>().Length);
        var win = s.Oracle.victoryWindow;
        Assert.True(win.buttonHideout.activeSelf && win.purchasesAvailable.activeSelf);
        Assert.Equal("250", win.totalCoins.text);
        NoExceptions();
    }

    [Fact]
    public void AWinWithMovesLeftPaysTenCoinsForEachAndShowsThem()
    {
        // The moves intro is closed before play so the match counts as a move.
        var s = Level(1, p => { p.coins = 0; p.m3Config.mode = Mode.LimitedMoves; });
        s.Oracle.OnWinLimitedMovesClose();
        s.SetGoals((Goal.PURPLE, 3));
        s.Settle();
        s.MatchLine(3, 1, 3, ShapeType.Purple);

        // Level 1 allows 20 moves; one is used, leaving 19, paid at 10 each: 50 + 100 + 190 = 340.
        Assert.Equal(50 + 100 + 19 * 10, Saved.coins);
        // The win is recorded as a limited-moves completion, not a normal one.
        Assert.True(Saved.IsLimitedMovesCompleted(0) && !Saved.IsNormalCompleted(0));
        var extra = s.Oracle.victoryWindow.extraCoins;
        Assert.True(extra.gameObject.activeSelf);
        Assert.Equal(("Moves", "19", "190"), (extra.remainingCaption.text, Text(extra.remaining.gameObject), Text(extra.awarded.gameObject)));
        NoExceptions();
    }

    [Fact]
    public void ReplayingAWonLevelPaysOnlyTheCompletionCoins()
    {
        // The level is already completed and its completion star already held, so no star is new.
        var s = Level(1, p => { p.coins = 0; p.setNormalCompleted(0); p.SetGotStar(0, 0); });
        s.SetGoals((Goal.PURPLE, 3));
        s.Settle();
        s.MatchLine(3, 1, 3, ShapeType.Purple);

        // Only the 50 for completing is paid.
        Assert.Equal(50, Saved.coins);
        NoExceptions();
    }

    [Fact]
    public void ALaterDefeatCannotUndoAVictory()
    {
        var s = Level();
        s.SetGoals((Goal.PURPLE, 3));
        s.Settle();
        s.MatchLine(3, 1, 3, ShapeType.Purple);
        // A defeat arriving after the win must not open the defeat window or close the victory
        // window.
        s.Oracle.OnDefeat(Oracle.DefeatType.Moves);

        Assert.False(s.Oracle.defeatWindow.gameObject.activeSelf);
        Assert.True(s.Oracle.victoryWindow.gameObject.activeSelf);
        NoExceptions();
    }

    [Fact]
    public void NextAfterAWinPlaysTheFollowingLevelInPlace()
    {
        var s = Level();
        s.SetGoals((Goal.PURPLE, 3));
        s.Settle();
        s.MatchLine(3, 1, 3, ShapeType.Purple);
        // The scene object is reused: level 2 is built in the same scene, as its 8 by 8 board
        // shows.
        s.Oracle.GotoNextLevel();
        s.Settle();

        Assert.Equal((8, 8), (s.Board.Rows, s.Board.Columns));
        Assert.Equal("2", s.Oracle.lblLevel.text);
        Assert.False(s.Oracle.victoryWindow.gameObject.activeSelf);
        // Input is enabled again on the new level.
        Assert.True(s.Board.swapper.gameObject.activeSelf);
        Assert.Equal(2, Saved.lastM3level);
        NoExceptions();
    }

    [Fact]
    public void WinningTheLevelBeforeAStoryGoesToThatStory()
    {
        var s = Level(2);
        s.SetGoals((Goal.GREEN, 3));
        s.Settle();
        s.MatchLine(3, 1, 3, ShapeType.Green);
        // Going on from level 2 opens story group 1 instead of level 3, saving level 3 as the next
        // level and 1 as the requested story.
        s.Oracle.GotoNextLevel();

        Assert.Equal(Scene.Story, SceneManager.state);
        Assert.Equal(1, StoryController.RequestedSceneGroup);
        Assert.Equal((Scene.Story, 3, 1), (Saved.scene, Saved.lastM3level, Saved.lastSceneSubtypeRequested));
        NoExceptions();
    }

    [Fact]
    public void AStoryAlreadyPassedIsNotReplayed()
    {
        // With level index 2, the level after the story, already completed, going on skips the
        // story.
        var s = Level(2, p => p.setNormalCompleted(2));
        s.SetGoals((Goal.GREEN, 3));
        s.Settle();
        s.MatchLine(3, 1, 3, ShapeType.Green);
        s.Oracle.GotoNextLevel();

        Assert.Equal(Scene.M3, Saved.scene);
        // Level 3 is played in place, with the 9 rows seen in the first fact.
        Assert.Equal((9, "3"), (s.Board.Rows, s.Oracle.lblLevel.text));
        NoExceptions();
    }

    [Fact]
    public void WinningTheLastLevelGoesToTheEnding()
    {
        // Level 90 is the last: the picker lists 90 entries.
        var s = Level(90);
        s.SetGoals((Goal.PINK, 3));
        s.Settle();
        s.MatchLine(3, 1, 3, ShapeType.Pink);
        s.Oracle.GotoNextLevel();

        Assert.Equal(Scene.Story, SceneManager.state);
        Assert.Equal(StoryController.ENDING, StoryController.RequestedSceneGroup);
        // The next level is not moved past 90.
        Assert.Equal(90, Saved.lastM3level);
        NoExceptions();
    }

    [Fact]
    public void RetryRereadsTheLevelAndSavesM3AsTheScene()
    {
        var s = Level(1, p => p.afterHideoutScene = Scene.Story);
        s.Settle();
        s.MatchLine(3, 1, 3, ShapeType.Pink);
        // Retry must build a new layout object rather than reuse the old one.
        BoardLayout before = s.Board.layout;
        s.Oracle.RetryLevel();

        Assert.NotSame(before, s.Board.layout);
        Assert.Equal(0, s.Board.swapper.swapCount);
        // Retry saves M3 both as the scene and as the scene to return to after the hideout,
        // overwriting the Story set up here.
        Assert.Equal((Scene.M3, Scene.M3), (Saved.scene, Saved.afterHideoutScene));
        NoExceptions();
    }

    /// <summary>
    /// Closes the timed intro so the clock runs, then runs 100 steps of 1f, past level 1's limit of
    /// 1:37 (97 seconds), so time runs out. The coins decide which offers are affordable.
    /// </summary>
    static SessionScene TimedLevelRunOut(int coins)
    {
        var s = Level(1, p => { p.m3Config.mode = Mode.Timed; p.coins = coins; });
        s.Oracle.OnWinTimedClose();
        EngineLoop.Run(100, 1f);
        return s;
    }

    [Fact]
    public void RunningOutOfTimeOpensTheDefeatWindowWithTheTimeOffers()
    {
        var s = TimedLevelRunOut(600);
        var defeat = s.Oracle.defeatWindow;

        // Description[2] is the time-out text, shown with the time offers and the overlay.
        Assert.True(defeat.gameObject.activeSelf && defeat.Description[2].activeSelf && defeat.RetryPanelTime.activeSelf);
        Assert.True(s.Oracle.overlay.gameObject.activeSelf);
        var tiers = defeat.RetryPanelTime.GetComponentsInChildren<ButtonAdvancedRetryEntry>();
        // The time offers cost 500, 1000 and 1500; the moves panel, still inactive, carries the
        // same prices, hence the true passed for inactive children.
        Assert.Equal(new[] { "500", "1000", "1500" }, tiers.Select(t => t.textCost.text));
        Assert.Equal(new[] { "500", "1000", "1500" }, defeat.RetryPanelMoves.GetComponentsInChildren<ButtonAdvancedRetryEntry>(true).Select(t => t.textCost.text));
        // With 600 coins only the 500 tier can be bought.
        Assert.Equal(new[] { true, false, false }, tiers.Select(t => t.GetComponent<Button>().interactable));
        NoExceptions();
    }

    /// <summary>
    /// Level 1 allows 20 moves, so twenty three-piece matches use them all; each settle lets the
    /// board refill before the next match.
    /// </summary>
    static SessionScene MovesLevelRunOut(int coins)
    {
        var s = Level(1, p => { p.m3Config.mode = Mode.LimitedMoves; p.coins = coins; });
        s.Oracle.OnWinLimitedMovesClose();
        s.Settle();
        for (int i = 0; i < 20; i++)
        {
            s.MatchLine(3, 1, 3, ShapeType.Pink);
            s.Settle();
        }
        return s;
    }

    [Fact]
    public void UsingTheLastMoveStopsInputAndOffersMoreMoves()
    {
        var s = MovesLevelRunOut(1000);

        // The counter reads 0 and the swapper is off, so no further swaps are taken.
        Assert.Equal("0", s.Oracle.moveCounter.label.text);
        Assert.False(s.Board.swapper.gameObject.activeSelf);
        Assert.True(s.Oracle.defeatWindow.Description[1].activeSelf && s.Oracle.defeatWindow.RetryPanelMoves.activeSelf);
        // With 1000 coins the 500 and 1000 tiers are affordable and the 1500 tier is not.
        Assert.Equal(new[] { true, true, false }, s.Oracle.defeatWindow.RetryPanelMoves.GetComponentsInChildren<Button>().Select(b => b.interactable));
        NoExceptions();
    }

    [Fact]
    public void BuyingMovesChargesCoinsAndPlayGoesOn()
    {
        var s = MovesLevelRunOut(1000);
        // Ten extra moves cost all 1000 coins, leaving 0.
        s.Oracle.RetryLevelWithExtraMoves(10);

        Assert.Equal((0, 10), (Active.coins, Active.GetExtendMoves(0)));
        // With no coins left in the profile, the label shows only the coins earned in this play.
        Assert.Equal(s.Board.analyzer.coins.ToString(), s.Oracle.lblCoins.text);
        Assert.False(s.Oracle.defeatWindow.gameObject.activeSelf);
        s.MatchLine(3, 1, 3, ShapeType.Pink);
        // The twenty earlier swaps plus this one make 21, and 10 bought moves minus one leave "9".
        Assert.Equal(21, s.Board.swapper.swapCount);
        Assert.Equal("9", s.Oracle.moveCounter.label.text);
        NoExceptions();
    }

    [Fact]
    public void BuyingTimeChargesCoinsAndTheClockRunsAgain()
    {
        var s = TimedLevelRunOut(1200);
        // Passing 3 charges 1000 of the 1200, leaving 200, and adds 180 seconds.
        s.Oracle.RetryLevelWithExtraTime(3);
        EngineLoop.Run(10, 1f);

        Assert.Equal((200, 180), (Active.coins, Active.GetExtendTime(0)));
        Assert.False(s.Oracle.defeatWindow.gameObject.activeSelf);
        Assert.False(s.Oracle.timer.IsExpired());
        // The label shows the time still left: 97 plus 180 minus the seconds elapsed.
        Assert.Equal(SessionsTimer.GetTimeFormatted(97 + 180 - s.Oracle.timer.GetSeconds()), s.Oracle.timer.label.text);
        // At least 97 seconds had passed before the purchase, plus ten more steps, so 107 or more.
        Assert.True(s.Oracle.timer.GetSeconds() >= 107);
        NoExceptions();
    }

    [Fact]
    public void TheTimeLimitIntroHoldsTheClockUntilClicked()
    {
        var s = Level(1, p => p.m3Config.mode = Mode.Timed);
        Assert.True(s.Oracle.winTimedBegin.gameObject.activeSelf);
        // Level 1's timed limit is 97 seconds, shown as 1:37.
        Assert.Equal("Finish the level in 1:37!", s.Oracle.winTimedBegin.text.text);
        EngineLoop.Run(5, 1f);
        // While the intro is open, the clock does not run.
        Assert.Equal(0, s.Oracle.timer.GetSeconds());

        Input.Press(KeyCode.Mouse0);
        // The step between press and release lets the press be seen for a frame, which closes the
        // intro.
        EngineLoop.Step();
        Input.Release(KeyCode.Mouse0);
        EngineLoop.Run(5, 1f);

        Assert.False(s.Oracle.winTimedBegin.gameObject.activeSelf);
        // Five steps after closing give at least 4 seconds, as the closing frame may not count.
        Assert.True(s.Oracle.timer.GetSeconds() >= 4);
        NoExceptions();
    }

    [Fact]
    public void TheMovesLimitIntroShowsTheLimit()
    {
        var s = Level(2, p => p.m3Config.mode = Mode.LimitedMoves);

        // Level 2 allows 35 moves; in moves mode the timer is hidden.
        Assert.Equal("Finish the level in 35 moves!", s.Oracle.winLimitedMovesBegin.text.text);
        Assert.Equal("35", s.Oracle.moveCounter.label.text);
        Assert.False(s.Oracle.timer.gameObject.activeSelf);
        s.Oracle.OnWinLimitedMovesClose();
        Assert.False(s.Oracle.winLimitedMovesBegin.gameObject.activeSelf);
        NoExceptions();
    }

    [Fact]
    public void QuitAsksFirstPausesTheClockAndYesGoesToTheMainMenu()
    {
        var s = Level(1, p => p.m3Config.mode = Mode.Timed);
        s.Oracle.OnWinTimedClose();
        s.Oracle.OnQuitRequest();
        // With the quit window and overlay open, three steps leave the clock at 0.
        EngineLoop.Run(3, 1f);
        Assert.True(s.Oracle.quitWindow.activeSelf && s.Oracle.overlay.gameObject.activeSelf);
        Assert.Equal(0, s.Oracle.timer.GetSeconds());

        s.Oracle.HideQuitConfirmationWindow();
        EngineLoop.Run(3, 1f);
        Assert.False(s.Oracle.quitWindow.activeSelf || s.Oracle.overlay.gameObject.activeSelf);
        // Once the window is hidden, the clock runs again: three steps give 2 seconds or more.
        Assert.True(s.Oracle.timer.GetSeconds() >= 2);

        s.Oracle.OnQuit();
        Assert.Equal(Scene.MainMenu, SceneManager.state);
        NoExceptions();
    }

    [Fact]
    public void SkipMovesOnWithoutCompletingTheLevel()
    {
        var s = Level();
        s.Oracle.OnSkipRequest();
        Assert.True(s.Oracle.skipWindow.activeSelf);
        // Skipping moves on to level 2 and records it as next, but level index 0 stays
        // uncompleted.
        s.Oracle.OnSkip();
        s.Settle();

        Assert.Equal("2", s.Oracle.lblLevel.text);
        Assert.False(s.Oracle.skipWindow.activeSelf);
        Assert.False(Saved.IsLevelCompleted(0));
        Assert.Equal(2, Saved.lastM3level);
        NoExceptions();
    }

    [Fact]
    public void TheHideoutAndResetWindowsLeadToTheStoreAndARestart()
    {
        var s = Level();
        // Confirming the reset closes its window; the hideout confirmation leads to the Store
        // scene.
        s.Oracle.OnResetRequest();
        Assert.True(s.Oracle.resetWindow.activeSelf);
        s.Oracle.OnReset();
        Assert.False(s.Oracle.resetWindow.activeSelf);

        s.Oracle.OnGotoHideoutRequest();
        Assert.True(s.Oracle.gotoHideoutWindow.activeSelf);
        s.Oracle.OnGotoHideout();
        Assert.Equal(Scene.Store, SceneManager.state);
        NoExceptions();
    }

    [Fact]
    public void TheMoreMenuShowsTheHideoutOnlyOnceUnlockedAndOpensTheOtherWindows()
    {
        var s = Level();
        s.Oracle.OnMoreOptionsRequest();
        Assert.True(s.More.gameObject.activeSelf);
        // The hideout button stays hidden while the store is locked.
        Assert.False(s.More.gotoTimHideoutButton.activeSelf);
        s.More.ShowStatusWindow();
        Assert.True(s.Oracle.options.containerStatus.activeSelf);
        s.More.ShowLevelsWindow();
        Assert.True(s.Oracle.levelPicker.PanelLevels.activeSelf);
        s.Oracle.HideMoreOptionsWindow();
        Assert.False(s.More.gameObject.activeSelf);

        // Unlocking in the in-memory profile takes effect the next time the menu opens.
        Active.store_unlocked = true;
        s.Oracle.OnMoreOptionsRequest();
        Assert.True(s.More.gotoTimHideoutButton.activeSelf);
        NoExceptions();
    }

    [Fact]
    public void OptionsAreSavedOnCloseAndSetTheHintInterval()
    {
        var s = Level();
        s.Oracle.OnOptionsRequest();
        Assert.True(s.Oracle.options.containerOptions.activeSelf);
        // A hint speed of 5.4 is saved as 5, and the highlighter's interval reads 15 for that
        // setting.
        s.Oracle.options.OnHintSpeedChanged(5.4f);
        s.Oracle.options.OnGeneratePowerUpsChanged(false);
        // Closing the window is what saves the options.
        s.Oracle.HideOptionsWindow();

        Assert.Equal((5, false), (Saved.m3Config.hintSpeed, Saved.m3Config.generatePowerUps));
        Assert.Equal(15f, s.Board.potentialMatchesHL.interval);
        Assert.False(s.Oracle.options.containerOptions.activeSelf);

        s.Oracle.OnOptionsRequest();
        // A hint speed of 0.05 turns off both hint objects.
        s.Oracle.options.OnHintSpeedChanged(0.05f);
        s.Oracle.HideOptionsWindow();
        Assert.False(s.Board.potentialMatches.gameObject.activeSelf || s.Board.potentialMatchesHL.gameObject.activeSelf);
        NoExceptions();
    }

    [Fact]
    public void ChangingTheModeAsksAndRestartsTheLevelInTheNewMode()
    {
        var s = Level();
        s.Oracle.OnGameModeRequest();
        Assert.True(s.Oracle.options.containerGameMode.activeSelf);
        // Choosing a new mode and closing asks for confirmation before anything changes.
        s.Oracle.options.OnToggleGameModeChanged((int)Mode.LimitedMoves);
        s.Oracle.options.CloseViaUIButtonClick();
        Assert.True(s.Oracle.windowGamemodeChangedNotification.activeSelf);

        // Confirming saves the mode and restarts level 1 with its 20-move counter showing.
        s.Oracle.HideModeChangedWindowAndReset();
        Assert.Equal(Mode.LimitedMoves, Saved.m3Config.mode);
        Assert.True(s.Oracle.IsShowingMoveCounter());
        Assert.Equal("20", s.Oracle.moveCounter.label.text);
        Assert.False(s.Oracle.windowGamemodeChangedNotification.activeSelf);
        NoExceptions();
    }

    [Fact]
    public void TheStatusWindowShowsTheLevelsStarsAndData()
    {
        // Level 1 has two star slots; only star 0 is held, so the first slot shows a star, the
        // second shows empty and the third shows neither.
        var s = Level(1, p => { p.battle_attack = 4; p.SetGotStar(0, 0); });
        s.Oracle.OnStatusRequest();
        var o = s.Oracle.options;

        Assert.Equal(("4", "1"), (o.labelAttack.text, o.labelLevel.text));
        // At the start of play swaps, blocks and coins are all zero.
        Assert.Equal("Swaps: 0  Blocks: 0  Coins: 0", o.labelData.text);
        Assert.Equal(new[] { true, false, false }, o.stars.Take(3).Select(g => g.activeSelf));
        Assert.Equal(new[] { false, true, false }, o.starsEmpty.Take(3).Select(g => g.activeSelf));
        NoExceptions();
    }

    [Fact]
    public void TheLevelPickerOpensVisitedLevelsAndPlaysOne()
    {
        var s = Level(1, p => p.maxM3levelVisited = 2);
        s.Oracle.OnLevelSelectionRequest();
        var entries = s.Oracle.levelPicker.ContainerLevels.GetComponentsInChildren<LevelPickerEntry>();

        Assert.Equal(90, entries.Length);
        // With level 2 visited, the first two entries are open and the third is locked, with its
        // lock icon.
        Assert.Equal(new[] { true, true, false }, entries.Take(3).Select(e => e.button.interactable));
        Assert.True(entries[2].lockIcon.activeSelf);
        s.Oracle.HideLevelSelectionWindow();
        // Z is held (pressed without release) while the picker reopens, which opens every entry.
        Input.Press(KeyCode.Z);
        s.Oracle.OnLevelSelectionRequest();
        Assert.True(entries.All(e => e.button.interactable));
        // Clicking the entry at index 1 closes the picker and plays level 2, with its 8 rows.
        entries[1].Click();
        s.Settle();

        Assert.False(s.Oracle.levelPicker.PanelLevels.activeSelf);
        Assert.Equal((8, "2"), (s.Board.Rows, s.Oracle.lblLevel.text));
        NoExceptions();
    }

    [Fact]
    public void TheMinigamePickerListsEachKindAndStartsOne()
    {
        var s = Level(1, p => p.maxM3levelVisited = 12);
        s.Oracle.OnMinigameSelectionRequest();
        var picker = s.Oracle.levelPicker;
        MinigamePickerEntry[] Of(GameObject g) => g.GetComponentsInChildren<MinigamePickerEntry>();

        Assert.True(picker.PanelMinigames.activeSelf && picker.ContainerMinigames.activeSelf);
        // The three minigame groups list 2, 7 and 9 entries.
        Assert.Equal((2, 7, 9), (Of(picker.SubContainerMinigamesHO).Length, Of(picker.SubContainerMinigamesHalves).Length, Of(picker.SubContainerMinigamesPuzzles).Length));
        // With level 12 visited, the first puzzle is open and the second is not.
        Assert.Equal(new[] { true, false }, Of(picker.SubContainerMinigamesPuzzles).Take(2).Select(e => e.button.interactable));
        Of(picker.SubContainerMinigamesPuzzles)[0].Click();

        // The first puzzle starts the BoxPuzzle scene with level 0 requested.
        Assert.Equal(Scene.BoxPuzzle, SceneManager.state);
        Assert.Equal(0, PuzzleManager.RequestedLevel);
        NoExceptions();
    }

    // An open entry of either picker, reached through the More menu, answers a click: a level entry plays its
    // level and a minigame entry starts its scene.
    [Fact]
    public void AClickOnAnOpenPickerEntryPlaysItsLevelOrMinigame()
    {
        var s = Level(1, p => p.maxM3levelVisited = 12);
        // Clicks the More Options button, then the child of the More menu with the given name,
        // such as "Levels" or "Minigames".
        void Open(string window) { EventSystem.Click(s.Oracle.btnMoreOptions); EventSystem.Click(s.More.transform.Find(window).gameObject); }
        Open("Levels");
        EventSystem.Click(s.Oracle.levelPicker.ContainerLevels.GetComponentsInChildren<LevelPickerEntry>()[1].gameObject);
        s.Settle();
        Assert.Equal("2", s.Oracle.lblLevel.text);

        Open("Minigames");
        EventSystem.Click(s.Oracle.levelPicker.SubContainerMinigamesPuzzles.GetComponentInChildren<MinigamePickerEntry>().gameObject);
        Assert.Equal(Scene.BoxPuzzle, SceneManager.state);
        NoExceptions();
    }

    [Fact]
    public void TheHelpBookTurnsPagesInPairsAndHoldsTheClock()
    {
        var s = Level(1, p => p.m3Config.mode = Mode.Timed);
        s.Oracle.OnWinTimedClose();
        // The book is opened after the timed intro closes, so the clock would run if the book did
        // not hold it.
        s.Book.Activate();
        EngineLoop.Run(3, 1f);

        Assert.True(s.Book.book.activeSelf);
        Assert.Equal(0, s.Oracle.timer.GetSeconds());
        // Pages come in pairs: the first spread shows entries 0 and 1.
        Assert.Equal(new[] { true, true, false, false, false }, s.Book.entries.Select(e => e.activeSelf));
        s.Book.GotoNext();
        s.Book.GotoNext();
        // A step after the two page turns is needed before the last spread shows.
        EngineLoop.Step();
        // The last spread holds only entry 4, as pages 5 and 6, with no further page, so the next
        // button is hidden.
        Assert.Equal(new[] { false, false, false, false, true }, s.Book.entries.Select(e => e.activeSelf));
        Assert.Equal(("5", "6"), (s.Book.labelPageNumber1.text, s.Book.labelPageNumber2.text));
        Assert.False(s.Book.buttonNext.activeSelf);
        Assert.Equal("page 5", s.Book.entries[4].GetComponent<TutorialBookEntry>().text.text);

        s.Book.Deactivate();
        EngineLoop.Run(3, 1f);
        Assert.False(s.Book.book.activeSelf);
        // Closing the book lets the clock run again.
        Assert.True(s.Oracle.timer.GetSeconds() >= 2);
        NoExceptions();
    }

    [Fact]
    public void ContextHelpShowsWhatTheBoardHoldsAndRemembersTheChoice()
    {
        var s = Level();
        var help = s.Board.contextHelper;
        Assert.False(help.gameObject.activeSelf);
        Assert.True(help.buttonShow.activeSelf);

        // Showing the helper takes a step before the hide button replaces the show button.
        help.OnShowContextHelper(true);
        EngineLoop.Step();
        Assert.True(help.gameObject.activeSelf && help.buttonHide.activeSelf && !help.buttonShow.activeSelf);
        // The STAR entry is highlighted because the board holds a star, and the CRATE entry is
        // not, since it has no crates.
        Assert.True(help.entries.Single(e => e.type == ContextHelper.ContextHelpType.STAR).hoverEntry.activeSelf);
        Assert.False(help.entries.Single(e => e.type == ContextHelper.ContextHelpType.CRATE).hoverEntry.activeSelf);
        // The choice to show the helper is saved in the profile.
        Assert.True(Saved.m3Config.contextHelp);

        EngineLoop.Run(200);
        var star = help.entries.Single(e => e.type == ContextHelper.ContextHelpType.STAR);
        UnityEngine.EventSystems.EventSystem.Enter(star.hoverEntry);
        // After 120 frames over the star entry its hint appears; leaving hides it without further
        // frames.
        EngineLoop.Run(120);
        Assert.True(star.hintMessage.activeSelf);
        UnityEngine.EventSystems.EventSystem.Exit(star.hoverEntry);
        Assert.False(star.hintMessage.activeSelf);
        NoExceptions();
    }
}
