/*
 * Checks the top-bar boosters and the power-ups that 4-matches leave, on level 1 of a battle scene
 * whose profile holds booster stocks 2, 1, 1 and 0 and has morphing off. Each fact starts from
 * Level(), which plays the scene, settles it and repaints it with Calm so that no cascade or
 * reshuffle moves pieces under the test. MakePowerUp then swaps in a line of four on row 3 and
 * settles, leaving the power-up at (3,3). Assertions read the stock label on each dashboard
 * button, the active profile's stock array, which cells are empty right after a tap, and which
 * power the board has armed.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Power = PowerUps.Power;
using Profile = SessionPlayerProfile.PlayerProfile;

// The boosters of the top bar and the power-ups that long matches leave on the board.
public class PowerUpTests
{
    /// <summary>
    /// On failure the message lists every recorded exception, one per line.
    /// </summary>
    static void NoExceptions() => Assert.True(EngineLoop.Exceptions.Count == 0, string.Join("\n", EngineLoop.Exceptions));

    static SessionScene Level(System.Action<Profile> setup = null)
    {
        // setup runs last, so a test may change the stocks or the morph setting set here.
        var s = BattleScene.Play(1, p => { p.powerupDashboard = new[] { 2, 1, 1, 0 }; p.m3Config.morphPowerUps = 0; setup?.Invoke(p); });
        s.Settle();
        Calm(s);
        return s;
    }

    /// <summary>Paints a board without matches whose only possible move is at the top left, so it is not reshuffled.</summary>
    static void Calm(SessionScene s) => s.ArrangeLine(5, 0, 3, ShapeType.Pink);

    /// <summary>
    /// Reads the stock count from the Text under dashboard button i.
    /// </summary>
    static string Stock(SessionScene s, int i) => s.Board.powerUpsDashboard.powerUpButtons[i].GetComponentInChildren<Text>().text;
    /// <summary>
    /// One flag per given cell, true where the cell is empty.
    /// </summary>
    static bool[] Free(SessionScene s, params (int r, int c)[] cells) => cells.Select(x => s.Board.IsFreeCell(x.r, x.c)).ToArray();
    /// <summary>Row r and column c of the 7x7 board, but for the column's top cell, which the refill may take in the same frame.</summary>
    static (int, int)[] Cross(int r, int c) => Enumerable.Range(0, 7).Select(i => (r, i)).Concat(Enumerable.Range(0, 6).Select(i => (i, c))).ToArray();

    /// <summary>A 4-match whose swapped piece lands at (3,3), where the power-up is made.</summary>
    static GameObject MakePowerUp(SessionScene s)
    {
        // MatchLine(3, 1, 4) leaves its gap at column 1 + 4 / 2 = 3: pieces at (3,1), (3,2), (3,4)
        // and (4,3), and the swap brings the last one down to (3,3).
        s.MatchLine(3, 1, 4, ShapeType.Pink);
        s.Settle();
        return s.Board[3, 3];
    }

    [Fact]
    public void ABoosterFromTheBarBlastsTheRowAndColumnOfTheClickedCell()
    {
        var s = Level();
        Assert.True(s.Board.powerUpsDashboard.container.activeSelf);
        Assert.Equal("2", Stock(s, 0));

        // Selecting booster 0 arms the cross destroyer, shows cursor entry 0 and takes one from
        // the stock at once, in the label and the profile alike.
        s.Board.powerUpsDashboard.SelectPower(0);
        Assert.True(s.Board.powerUps.IsActivated(Power.DESTROYER_CROSS));
        Assert.True(s.Board.powerUps.mouseHL.entries[0].main.activeSelf);
        Assert.Equal(("1", 1), (Stock(s, 0), SessionPlayerProfile.active.powerupDashboard[0]));
        // The cursor follows the hovered cell's tile.
        s.Hover(3, 4);
        Assert.Equal(s.Board.GetBackground(3, 4).transform.position.x, s.Board.powerUps.mouseHL.entries[0].main.transform.position.x, 3);

        // The tap clears the whole row 3 and column 4 in that frame; (2,2), outside the cross,
        // keeps its piece.
        s.Tap(3, 4);
        Assert.All(Free(s, Cross(3, 4)), Assert.True);
        Assert.False(s.Board.IsFreeCell(2, 2));
        // Firing disarms the booster and hides the cursor.
        Assert.False(s.Board.powerUps.IsActivated());
        Assert.False(s.Board.powerUps.mouseHL.gameObject.activeSelf);
        s.Settle();
        Assert.True(s.IsSettled());
        NoExceptions();
    }

    [Fact]
    public void TheSquareBoosterBlastsTheNineCellsAroundTheClick()
    {
        var s = Level();
        // Booster 1 is the 3 by 3 destroyer.
        s.Board.powerUpsDashboard.SelectPower(1);
        s.Tap(2, 4);

        // The tapped cell and its neighbours are cleared; cells two steps away keep their pieces.
        Assert.All(Free(s, (1, 3), (1, 5), (3, 3), (3, 5), (2, 4)), Assert.True);
        Assert.All(Free(s, (0, 4), (2, 2), (4, 4), (2, 6)), Assert.False);
        NoExceptions();
    }

    [Fact]
    public void ARightClickDisarmsTheBoosterAndGivesItBack()
    {
        var s = Level();
        // Arming booster 2 takes its only unit, leaving 0.
        s.Board.powerUpsDashboard.SelectPower(2);
        Assert.Equal("0", Stock(s, 2));
        // A right click (Mouse1) disarms instead of firing: the cell keeps its piece and the unit
        // is given back.
        s.Tap(2, 4, KeyCode.Mouse1);

        Assert.False(s.Board.powerUps.IsActivated());
        Assert.False(s.Board.IsFreeCell(2, 4));
        Assert.Equal(("1", 1), (Stock(s, 2), SessionPlayerProfile.active.powerupDashboard[2]));
        NoExceptions();
    }

    [Fact]
    public void PressingTheArmedBoosterAgainOrAnotherOneRefundsItAndAnEmptyOneArmsNothing()
    {
        var s = Level();
        var dash = s.Board.powerUpsDashboard;
        // Slot 3 holds 0, so selecting it arms nothing.
        dash.SelectPower(3);
        Assert.False(s.Board.powerUps.IsActivated());

        // Selecting the armed booster again disarms it and refunds the unit, back to 2.
        dash.SelectPower(0);
        dash.SelectPower(0);
        Assert.False(s.Board.powerUps.IsActivated());
        Assert.Equal("2", Stock(s, 0));

        // Switching from booster 0 to booster 1 refunds the first and takes the second: 2, 0, 1,
        // 0.
        dash.SelectPower(0);
        dash.SelectPower(1);
        Assert.True(s.Board.powerUps.IsActivated(Power.DESTROYER_3X3));
        Assert.Equal(new[] { 2, 0, 1, 0 }, SessionPlayerProfile.active.powerupDashboard);

        // Selecting the empty slot 3 while booster 1 is armed disarms it and refunds its unit.
        dash.SelectPower(3);
        Assert.False(s.Board.powerUps.IsActivated());
        Assert.Equal(new[] { 2, 1, 1, 0 }, SessionPlayerProfile.active.powerupDashboard);
        NoExceptions();
    }

    [Fact]
    public void TheFreeSwapperBoosterTurnsTheCellIntoASelectedFreeSwapperThatSwapsWithoutAMatch()
    {
        // Slot 3 is given one unit so the free swapper can be armed.
        var s = Level(p => p.powerupDashboard[3] = 1);
        s.Board.powerUpsDashboard.SelectPower(3);
        s.Tap(2, 4);

        // The tapped cell becomes a single-use free swapper that is already the swapper's source
        // cell.
        Assert.Equal(ShapeType.FreeSwapperSingleUse, s.TypeAt(2, 4));
        Assert.Same(s.Board[2, 4], s.Board.swapper.GetSourceCell());
        var neighbour = s.Board[2, 5];
        // Clicking a neighbour swaps them even though no match results: after 60 frames the
        // neighbour's piece sits at (2,4).
        s.ClickCell(2, 5);
        SessionScene.Frames(60);
        Assert.Same(neighbour, s.Board[2, 4]);
        NoExceptions();
    }

    [Fact]
    public void WithoutPowerUpsTheBarIsHiddenAndLongMatchesLeaveNothing()
    {
        var s = Level();
        // With no power-ups allowed, the bar hides; Calm repaints after the re-settle so the
        // 4-match can be set up again.
        s.Editor.OnAllowedPowerUpsChanged((int)BoardLayout.AllowedPowerUps.NONE);
        s.Settle();
        Assert.False(s.Board.powerUpsDashboard.container.activeSelf);
        Calm(s);
        Assert.Null(MakePowerUp(s).GetComponent<PowerUpBasicShape>());
        NoExceptions();
    }

    [Fact]
    public void AMatchOfFourLeavesACrossBombOnTheSwappedCellAndAClickFiresIt()
    {
        var s = Level();
        var pu = MakePowerUp(s);
        // A new power-up shows its first form.
        Assert.True(pu.GetComponent<PowerUpBasicShape>().shapes[0].activeSelf);

        // The board is calmed before the tap so only the power-up clears cells.
        Calm(s);
        s.Tap(3, 3);
        Assert.All(Free(s, Cross(3, 3)), Assert.True);
        // Firing it counts one power-up in the swapper.
        Assert.Equal(1, s.Board.swapper.powerUpCount);
        // After refilling, (3,3) holds a plain piece again.
        s.Settle();
        Assert.Null(s.Board[3, 3].GetComponent<PowerUpBasicShape>());
        NoExceptions();
    }

    [Fact]
    public void WithoutGeneratedPowerUpsALongMatchLeavesNoneOutsideABattle()
    {
        // With generation off the 4-match leaves no power-up on a normal board.
        var s = Level(p => p.m3Config.generatePowerUps = false);
        Assert.Null(MakePowerUp(s).GetComponent<PowerUpBasicShape>());

        // Once the battle starts the same 4-match leaves one anyway.
        s.Fight();
        Calm(s);
        Assert.NotNull(MakePowerUp(s).GetComponent<PowerUpBasicShape>());
        NoExceptions();
    }

    [Fact]
    public void APowerUpChangesFormOnItsTimerButNotWhileHovered()
    {
        // Morphing is turned on only after the power-up exists, so it starts in its first form;
        // the mouse is parked far off the board so no cell is hovered.
        var s = Level(p => p.m3Config.morphSpeed = 1);
        var shapes = MakePowerUp(s).GetComponent<PowerUpBasicShape>().shapes;
        SessionPlayerProfile.active.m3Config.morphPowerUps = 1;
        Input.MoveMouse(new Vector3(-5000, -5000));
        // After 62 frames the power-up has changed to its second form.
        SessionScene.Frames(62);
        Assert.True(shapes[1].activeSelf);

        // While the cell is hovered the form does not change, even over 120 frames.
        s.Hover(3, 3);
        SessionScene.Frames(120);
        Assert.True(shapes[1].activeSelf);
        NoExceptions();
    }

    [Fact]
    public void TheSingleCellFormArmsTheCursorAndTheNextClickDestroysOnlyThatCell()
    {
        var s = Level(p => { p.m3Config.morphPowerUps = 1; p.m3Config.morphSpeed = 1; });
        var pu = MakePowerUp(s).GetComponent<PowerUpBasicShape>();
        Input.MoveMouse(new Vector3(-5000, -5000));
        // Steps up to 400 frames until the third form, the single-cell one, shows, then turns
        // morphing off so it stays.
        for (int i = 0; i < 400 && !pu.shapes[2].activeSelf; i++) EngineLoop.Step();
        SessionPlayerProfile.active.m3Config.morphPowerUps = 0;
        Calm(s);

        // Tapping it arms the single-cell destroyer and takes the power-up piece off (3,3).
        s.Tap(3, 3);
        Assert.True(s.Board.powerUps.IsActivated(Power.DESTROYER_SINGLE_CELL));
        Assert.False(s.Board[3, 3] == pu.gameObject);
        s.Settle();
        Calm(s);
        // The next tap clears only the tapped cell; its neighbours keep their pieces and the power
        // is disarmed.
        s.Tap(1, 5);
        Assert.Equal(new[] { true, false, false }, Free(s, (1, 5), (1, 4), (0, 5)));
        Assert.False(s.Board.powerUps.IsActivated());
        NoExceptions();
    }

    [Fact]
    public void HoveringAPowerUpShowsTheHintOfItsFormUnlessHintsAreOff()
    {
        var s = Level();
        // Hint i belongs to form i of a basic power-up.
        var hints = s.Board.powerUpsInBoard.basicHints;
        MakePowerUp(s);
        s.Hover(3, 3);
        // After 100 frames of hovering, the hint of the first form shows; hovering another cell
        // hides it at once.
        SessionScene.Frames(100);
        Assert.True(hints[0].activeSelf);
        s.Hover(1, 5);
        Assert.False(hints[0].activeSelf);

        // With hover hints off in the profile, the same hover shows nothing.
        SessionPlayerProfile.active.m3Config.powerupsHoverHints = false;
        s.Hover(3, 3);
        SessionScene.Frames(100);
        Assert.False(hints[0].activeSelf);
        NoExceptions();
    }
}
