using System.Linq;
using UnityEngine;
using Xunit;
using static MinigameScene;

// The halves, the photo puzzle, the trap boxes and the falling balls.
public class MinigameTests
{
    static void Pick(params string[] names)
    {
        foreach (string n in names) ClickWorld(GameObject.Find(n));
    }

    // A halves level loads its label's sprites as pairs; a matched half clicked again as it fades
    // stays matched, and matching them all pays and saves.
    [Fact]
    public void HalvesLevelPairedToTheEndPaysTheRewardAndLeavesForM3()
    {
        var player = Profile("HALF", 50);
        var halves = Halves();
        SceneManager.state = Scene.Half;
        HalfLoader.RequestedLevel = 9;
        halves.LoadLevelAccordingToScene();
        Assert.Equal(string.Format(MiscStrings.Get("half-level"), 7), halves.LabelLevel.text);
        Assert.Equal("2", halves.LabelObjects.text);
        Assert.False(halves.overlay.activeSelf);

        Pick("piece1_A", "piece1_B", "piece1_B", "piece2_B", "piece2_A");
        Assert.Equal("0", halves.LabelObjects.text);
        Wait(4);
        Assert.Equal(1050, player.coins);
        Assert.True(Saved("HALF").IsMinigameCompleted(OracleData.MinigameType.Halves, 7));
        Assert.Equal(1050, Saved("HALF").coins);

        halves.LevelComplete.OnContinueClick();
        Assert.Equal(Scene.M3, SceneManager.state);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // A replayed level pays less; hovering a half enlarges it; a wrong second pick and a second
    // click on the same half both drop the selection; retry deals the level again.
    [Fact]
    public void HalvesPicksFollowTheMatchingRules()
    {
        var player = Profile("HALF2");
        player.SetMinigameCompleted(OracleData.MinigameType.Halves, 1);
        var halves = Halves();
        HalfLoader.RequestedLevel = 0;
        halves.LoadLevelAccordingToScene();
        Assert.Equal(string.Format(MiscStrings.Get("half-tutorial"), 100), halves.LabelTutorial.text);
        var icon = GameObject.Find("piece1_A").transform;
        Input.MoveMouse(Camera.main.WorldToScreenPoint(icon.position));
        Wait(0.3f);
        Assert.Equal(0.02f, icon.localScale.x, 4);
        Input.MoveMouse(Vector3.zero);
        EngineLoop.Step();
        Assert.Equal(0.01f, icon.localScale.x, 4);

        Pick("piece1_A", "piece2_B", "piece1_B");
        Assert.Equal("2", halves.LabelObjects.text);
        Pick("piece1_A");
        Assert.Equal("1", halves.LabelObjects.text);
        Pick("piece2_A", "piece2_A", "piece2_B");
        Assert.Equal("1", halves.LabelObjects.text);
        Pick("piece2_A");
        Wait(4);
        Assert.Equal(100, player.coins);

        halves.LevelComplete.OnRetryClick();
        EngineLoop.Step();
        Assert.Equal("2", halves.LabelObjects.text);
        Assert.NotNull(GameObject.Find("piece1_A"));
        Assert.Empty(EngineLoop.Exceptions);
    }

    // A retry in the middle of a level, from its button, leaves only the new deal's frames.
    [Fact]
    public void HalvesRetriedMidLevelShowOnlyTheNewFrames()
    {
        Profile("HALF3");
        var halves = Halves();
        HalfLoader.RequestedLevel = 0;
        halves.LoadLevelAccordingToScene();
        Pick("piece1_A");
        ClickUI(halves.transform.Find("Retry"));
        EngineLoop.Step();

        Assert.Equal(4, Object.FindObjectsOfType<Transform>().Count(t => t.name.StartsWith("Box")));
        Assert.Empty(EngineLoop.Exceptions);
    }

    // The photo is cut into a shuffled 5x5 board; solving it, after a paid hint, reveals
    // the photo and the next click pays the reward less the hint.
    [Fact]
    public void PuzzleSolvedAfterAHintPaysTheRewardLessTheHint()
    {
        var player = Profile("PUZ", 500);
        var puzzle = Puzzle(2);
        SceneManager.state = Scene.BoxPuzzle;
        PuzzleManager.RequestedLevel = 1;
        puzzle.LoadLevelAccordingToScene();
        Assert.Equal(string.Format(MiscStrings.Get("puzzle-coins-award"), 2000), puzzle.labelPrizeCoins.text);
        Assert.Equal(25, Tiles(puzzle).Length);
        Assert.False(PuzzleTile.AreAllInPlace(Tiles(puzzle)));
        Assert.False(puzzle.WindowHelp.activeSelf);

        puzzle.Check();
        Assert.Equal("480", puzzle.labelCoins.text);
        Solve(puzzle);
        Wait(3.2f);
        Assert.True(puzzle.photos[1].gameObject.activeSelf);
        ClickScreen(Vector3.zero);
        Wait(4);
        Assert.Equal(2480, player.coins);
        Assert.Equal(string.Format(MiscStrings.Get("puzzle-coins-plus"), 1980), puzzle.levelComplete.LabelScorePlus.text);
        Assert.True(Saved("PUZ").IsMinigameCompleted(OracleData.MinigameType.Puzzle, 2));
        Assert.False(puzzle.levelComplete.GotoHideoutButton.activeSelf);

        puzzle.levelComplete.OnContinueClick();
        Assert.Equal(Scene.M3, SceneManager.state);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // The first photo opens its help; a repeated hint is free; the lifted copy follows the pointer
    // and clicking the tile again puts it back; clicks during the reveal are ignored; retry deals
    // a new board.
    [Fact]
    public void PuzzleMovesAndHintsFollowTheRules()
    {
        Profile("PUZ2", 100);
        var puzzle = Puzzle(1);
        PuzzleManager.RequestedLevel = 0;
        puzzle.LoadLevelAccordingToScene();
        Assert.True(puzzle.WindowHelp.activeSelf);
        puzzle.HideHelp();

        puzzle.Check();
        puzzle.Check();
        Assert.Equal("80", puzzle.labelCoins.text);

        var tile = System.Array.Find(Tiles(puzzle), t => !t.InPlace());
        int slot = tile.curPos;
        ClickUI(tile);
        Assert.True(puzzle.IsSomeTileSelected());
        Input.MoveMouse(new Vector3(300, 200, 0));
        EngineLoop.Step();
        var lifted = puzzle.GetTileClone(tile).transform;
        Assert.Equal(300, Camera.main.WorldToScreenPoint(lifted.position).x, 1);
        Assert.Equal(200, Camera.main.WorldToScreenPoint(lifted.position).y, 1);
        ClickUI(tile);
        Assert.False(puzzle.IsSomeTileSelected());
        Assert.False(lifted.gameObject.activeSelf);
        Assert.Equal(slot, tile.curPos);
        Assert.Equal(1f, tile.image.color.a);

        Solve(puzzle);
        ClickScreen(Vector3.zero);
        Wait(3.2f);
        Assert.False(puzzle.levelComplete.gameObject.activeSelf);
        ClickScreen(Vector3.zero);
        Assert.True(puzzle.levelComplete.gameObject.activeSelf);

        puzzle.levelComplete.OnRetryClick();
        EngineLoop.Step();
        Assert.Equal(25, Tiles(puzzle).Length);
        Assert.False(PuzzleTile.AreAllInPlace(Tiles(puzzle)));
        Assert.Empty(EngineLoop.Exceptions);
    }

    // A trap level loaded by its key starts the board and the labels; a retry gives back
    // the points of the abandoned attempt; the scene entry starts the skip button's count.
    [Fact]
    public void BoxtrapLevelLoadsAndRetryRestoresTheScore()
    {
        var player = Profile("BOX");
        player.score = 300;
        var select = Boxtrap();
        var ui = select.uicontroller;
        var animation = Obj("TutorialAnimation1").AddComponent<TutorialBox>();
        var tip = Obj("TipBox").AddComponent<TutorialBox>();
        var skip = Skip();
        EngineLoop.Step();
        Assert.Empty(select.field.options);

        string root = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "boxtrap-" + System.Guid.NewGuid().ToString("N"));
        System.IO.Directory.CreateDirectory(root);
        System.IO.File.WriteAllText(System.IO.Path.Combine(root, "Boxtrap3.asset"), "");
        UnityEngine.AddressableAssets.Addressables.ContentRoot = root;
        try
        {
            select.Show();
            select.GotoLevel("Boxtrap3");
        }
        finally { UnityEngine.AddressableAssets.Addressables.ContentRoot = null; }
        Assert.Equal("3", ui.LabelLevel.text);
        Assert.Equal("300", ui.LabelScore.text);
        Assert.Equal("Boxtrap3", select.board.Level.name);
        Assert.False(select.panel.activeSelf);
        Wait(1);
        Assert.True(animation == null && tip != null);
        Assert.False(tip.gameObject.activeSelf);

        player.score += 50;
        var canvas = ui.LabelScore.transform.parent;
        ui.UpdateScore(50, Vector2.zero);
        Assert.Equal("350", ui.LabelScore.text);
        Assert.Equal("50", canvas.GetChild(2).GetComponent<UnityEngine.UI.Text>().text);
        Wait(2.6f);
        Assert.Equal(2, canvas.childCount);
        ui.ShowMenu();
        Assert.False(ui.SelectLevelButton.activeSelf);
        ui.ResetLevel();
        Assert.Equal(300, player.score);
        Assert.Equal("300", ui.LabelScore.text);
        Assert.False(ui.Menu.activeSelf);

        select.LoadLevelAccordingToScene();
        EngineLoop.Run(60);
        Assert.Equal("6%", skip.TxtPct.text);
        ui.ExitLevel();
        Assert.Equal(Scene.MainMenu, SceneManager.state);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // A spawned group of balls shows in the debug readout; the win screen adds 1500
    // points, saves, opens its window and runs the chosen callback; the quit window's No resumes.
    [Fact]
    public void PinchoSpawnsBallsAndTheWinScreenAddsThePoints()
    {
        var player = Profile("PINCHO");
        player.score = 3000;
        var spawner = Obj("Spawner").AddComponent<PinchoSpawner>();
        spawner.transform.position = new Vector3(4, 9, 0);
        spawner.Balls = new[] { Obj("Purple"), Obj("Green") };
        var field = Obj("Playfield", null, false).AddComponent<PinchoPlayfield>();
        field.Rows = 2;
        field.Cols = 2;
        field.gameObject.SetActive(true);
        var debug = UI<UnityEngine.UI.Text>("Debug").gameObject.AddComponent<PinchoDebug>();
        debug.playfield = field;
        spawner.Restart();

        var group = GameObject.Find(Constants.PinchoGroupName);
        Assert.Equal(2, group.transform.childCount);
        var ball = group.transform.GetChild(1).GetComponent<PinchoBall>();
        Assert.Equal(new Vector3(5, 9, 0), ball.transform.position);
        ball.Row = 1;
        ball.Column = 0;
        field.grid[1, 0] = ball.gameObject;
        group.GetComponent<PinchoGroup>().Fallable = false;
        EngineLoop.Step();
        string nl = System.Environment.NewLine;
        Assert.Equal("01-00" + ball.Type.ToString().Substring(0, 2) + "* | NULL      |" + nl + "NULL      |NULL      |" + nl,
            debug.GetComponent<UnityEngine.UI.Text>().text);

        var complete = PinchoComplete();
        EngineLoop.Step();
        bool retried = false;
        LevelCompletePincho.ShowLevelComplete(null, () => retried = true);
        Assert.Equal(4500, player.score);
        Assert.Equal(4500, Saved("PINCHO").score);
        Wait(3.6f);
        Assert.True(complete.window.gameObject.activeSelf);
        complete.OnRetryClick();
        Assert.True(retried);
        Assert.False(complete.window.gameObject.activeSelf);

        var quit = Obj("ConfirmQuit").AddComponent<ConfirmQuitPincho>();
        quit.container = Obj("container");
        EngineLoop.Step();
        bool resumed = false;
        quit.Show(null, () => resumed = true);
        Time.timeScale = 0;
        quit.ConfirmQuitYes();
        quit.ConfirmQuitNo();
        Assert.True(resumed && Time.timeScale == 1 && !quit.container.activeSelf);
        Assert.Empty(EngineLoop.Exceptions);
    }
}
