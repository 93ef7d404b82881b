using System;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

// The level editor (BoardLayoutEditor) on the Session scene. Every test works in a temporary copy of
// lv/, so the shipped level files are never written.
public class EditorTests
{
    static string root;

    static void InWorkingCopy(Action test)
    {
        GameContent.Use();
        EngineLoop.Reset();
        root = Directory.GetCurrentDirectory();
        string copy = Path.Combine(Path.GetTempPath(), "editor-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(copy, "lv"));
        foreach (string f in Directory.GetFiles(Path.Combine(root, "lv")))
            File.Copy(f, Path.Combine(copy, "lv", Path.GetFileName(f)));
        Directory.SetCurrentDirectory(copy);
        try { test(); }
        finally { Directory.SetCurrentDirectory(root); }
    }

    static T Window<T>(GameObject panel, BoardLayoutEditor editor) where T : Component
    {
        var input = new GameObject("LevelInput").AddComponent<InputField>();
        input.transform.SetParent(panel.transform);
        T window = panel.AddComponent<T>();
        typeof(T).GetField("editor").SetValue(window, editor);
        typeof(T).GetField("levelInput").SetValue(window, input);
        return window;
    }

    static BoardLayout Saved(string file) => Newtonsoft.Json.JsonConvert.DeserializeObject<BoardLayout>(File.ReadAllText(Path.Combine("lv", file)));

    static void NoExceptions() => Assert.True(EngineLoop.Exceptions.Count == 0, string.Join("\n", EngineLoop.Exceptions));

    static void Key(KeyCode key)
    {
        Input.Press(key);
        EngineLoop.Step();
        Input.Release(key);
    }

    /// <summary>Clicks the cell with `button`, holding `digit` if one is given.</summary>
    static void Click(SessionScene s, int row, int col, KeyCode button = KeyCode.Mouse0, KeyCode digit = KeyCode.None)
    {
        if (digit != KeyCode.None) Input.Press(digit);
        s.Tap(row, col, button);
        if (digit != KeyCode.None) Input.Release(digit);
        EngineLoop.Step();
    }

    /// <summary>Clicks the item's button in the level-items panel.</summary>
    static void Pick(SessionScene s, BoardLayoutEditor.BoardItem item)
    {
        string caption = BoardLayoutEditor.GetItemCaption(item);
        foreach (Text text in s.Editor.LevelItemsPanel.GetComponentsInChildren<Text>(true))
            if (text.text == caption) EventSystem.Click(text.gameObject);
    }

    // A layout edit is applied to the board at once; the save window writes it to lv/lv-N and its load
    // button brings it back.
    [Fact]
    public void EditedLevelIsSavedToItsFileAndLoadsBack()
    {
        InWorkingCopy(() =>
        {
            SessionScene.UseProfile("EDITOR", p => { p.lastM3level = 1; p.maxM3levelVisited = 1; });
            var s = SessionScene.Play();
            var e = s.Editor;
            var window = Window<WindowLevelEdit>(e.SaveLoadLevelPanel, e);
            window.Activate();
            Assert.Equal("1", window.levelInput.text);

            var resize = new GameObject("Resize").AddComponent<Button>();
            new GameObject("Caption").AddComponent<Text>().transform.SetParent(resize.transform);
            resize.GetComponentInChildren<Text>().text = "5 x 6";
            e.ResizeBoard(resize);
            e.OffsetXInput.text = "2";
            e.OnEditedOffsetX();
            EngineLoop.Step();
            Assert.Equal((5, 6, 2), (s.Board.Rows, s.Board.Columns, s.Board.layout.Offset_X));
            Assert.Equal("Lv 1 : 5 x 6", e.InfoText.text);

            window.levelInput.text = "7";
            window.Save();
            BoardLayout written = Saved("lv-7");
            Assert.Equal((5, 6, 2), (written.Rows, written.Cols, written.Offset_X));
            var profile = SessionPlayerProfile.ReadPlayer("EDITOR");
            Assert.Equal((7, 7), (profile.lastM3level, profile.maxM3levelVisited));

            e.ReadLevel(2);
            EngineLoop.Step();
            Assert.Equal(Saved("lv-2").Rows, s.Board.Rows);
            window.Load();
            EngineLoop.Step();
            Assert.Equal((7, 5, 6), (s.Oracle.GetLevel(), s.Board.Rows, s.Board.Columns));
            Assert.NotEqual(File.ReadAllText("lv/lv-7"), File.ReadAllText(Path.Combine(root, "lv", "lv-7")));
            NoExceptions();
        });
    }

    // A level or a lesson with no file yet opens on an empty 1x1 board.
    [Fact]
    public void ALevelOrLessonWithNoFileYetOpensOnAnEmptyBoard()
    {
        InWorkingCopy(() =>
        {
            File.Delete("lv/lv-5");
            SessionScene.UseProfile("NEW", p => p.lastM3level = 5);
            var s = SessionScene.Play();
            Assert.Equal("Lv 5 : 1 x 1", s.Editor.InfoText.text);
            NoExceptions();

            EngineLoop.Reset();
            File.Delete("lv/academy-2");
            SessionScene.UseProfile("NEWLESSON", p => { p.inTutorialMode = true; p.lastTutorial = 2; });
            s = SessionScene.Play();
            Assert.Equal("Lv * : 1 x 1", s.Editor.InfoText.text);
            NoExceptions();
        });
    }

    // In academy mode the editor reads and writes lesson files; regular saves are refused and the profile's
    // level is left alone.
    [Fact]
    public void AcademyLessonsAreEditedApartFromTheLevels()
    {
        InWorkingCopy(() =>
        {
            SessionScene.UseProfile("ACADEMY", p => { p.inTutorialMode = true; p.lastTutorial = 1; p.lastM3level = 4; });
            var s = SessionScene.Play();
            var e = s.Editor;
            Assert.Equal(CatAcademy.Lesson.BASIC, s.Board.layout.catAcademyLesson);
            Assert.Equal("Lv * : 7 x 7", e.InfoText.text);

            e.OnBKsetChanged(0);
            e.Write();
            Assert.False(File.Exists("lv/lv-0"));
            var window = Window<WindowAcademyLevelEdit>(e.SaveLoadAcademyLevelPanel, e);
            window.Activate();
            Assert.Equal("1", window.levelInput.text);
            window.levelInput.text = "3";
            window.Save();
            Assert.Equal(Saved("academy-1").Goals, Saved("academy-3").Goals);
            Assert.Equal(4, SessionPlayerProfile.ReadPlayer("ACADEMY").lastM3level);

            e.ReadLevel(2);
            e.ReadAcademyLevel();
            EngineLoop.Step();
            Assert.Equal((0, CatAcademy.Lesson.BASIC), (s.Oracle.GetLevel(), s.Board.layout.catAcademyLesson));
            Assert.Equal(7, s.Board.Rows);
            NoExceptions();
        });
    }

    // The goals window lists the layout's goals as "TYPE count" lines and puts edited lines back in the layout.
    [Fact]
    public void GoalsWindowEditsTheLevelGoals()
    {
        InWorkingCopy(() =>
        {
            SessionScene.UseProfile("GOALS", p => p.lastM3level = 3);
            var s = SessionScene.Play();
            var panel = s.Editor.GoalsLevelPanel;
            var window = panel.AddComponent<WindowLevelGoals>();
            window.goalsInput = new GameObject("Goals").AddComponent<InputField>();
            window.Activate(s.Board.layout);
            Assert.Equal("PINK 20", window.goalsInput.text);

            window.goalsInput.text = "CRATE 0\nGREEN 12\n";
            window.Deactivate();
            s.Editor.OnTilesetChanged(s.Board.layout.TileSet);
            EngineLoop.Step();
            Assert.Equal(2, s.Board.goals.GetGoalCount());
            Assert.Equal(((int)SessionGoalManager.SessionGoalType.GREEN, 12), s.Board.layout.Goals[1]);
            NoExceptions();
        });
    }

    // With the edit panel shown (F3), V hides the cell under the pointer, the up arrow adds a row, F2 writes the
    // level to lv/lv-N and R reloads it from that file.
    [Fact]
    public void EditorKeysHideACellResizeSaveAndReload()
    {
        InWorkingCopy(() =>
        {
            SessionScene.UseProfile("KEYS", p => p.lastM3level = 2);
            var s = SessionScene.Play();
            Key(KeyCode.F3);
            s.Hover(3, 4);
            Key(KeyCode.V);
            Key(KeyCode.UpArrow);
            Assert.False(s.Board.IsVisibleCell(3, 4));
            Assert.Equal(9, s.Board.Rows);

            Key(KeyCode.F2);
            BoardLayout written = Saved("lv-2");
            Assert.Equal(9, written.Rows);
            Assert.Equal(new[] { (3, 4) }, written.Hidden.ToArray());

            s.Hover(3, 4);
            Key(KeyCode.V);
            Key(KeyCode.DownArrow);
            Assert.True(s.Board.IsVisibleCell(3, 4));
            Key(KeyCode.R);
            Assert.Equal(9, s.Board.Rows);
            Assert.False(s.Board.IsVisibleCell(3, 4));
            NoExceptions();
        });
    }

    // An item picked in the level-items panel (F6) is painted with a left click: a crate, a wall on the side
    // of the digit held (1 = up), and an electrical barrier from a first click to a second. A right click
    // takes a crate away. The items are on the board at once and in the file that F2 writes.
    [Fact]
    public void ItemsPickedInThePanelArePaintedOnTheBoardAndSaved()
    {
        InWorkingCopy(() =>
        {
            SessionScene.UseProfile("PAINT", p => p.lastM3level = 1);
            var s = SessionScene.Play();
            Key(KeyCode.F3);
            Key(KeyCode.F6);
            Pick(s, BoardLayoutEditor.BoardItem.CRATE);
            Assert.Equal("CRATE", s.Editor.CurrentItemText.text);
            Click(s, 1, 1);
            Click(s, 1, 5);
            Click(s, 1, 5, KeyCode.Mouse1);
            Pick(s, BoardLayoutEditor.BoardItem.WALL);
            Click(s, 3, 3, digit: KeyCode.Alpha1);
            Pick(s, BoardLayoutEditor.BoardItem.ELECTRICAL_BARRIER);
            Click(s, 5, 1);
            Click(s, 5, 4);

            Assert.Equal((true, false), (s.Board.IsCrate(1, 1), s.Board.IsCrate(1, 5)));
            Assert.True(s.Board.HasWallSolid(3, 3, WallType.Up));
            Assert.True(s.Board.IsBackgroundType(5, 2, BackgroundTileType.ElectricalPath));
            Key(KeyCode.F2);
            BoardLayout written = Saved("lv-1");
            Assert.Equal(new[] { (1, 1) }, written.Crate.ToArray());
            Assert.Equal(new[] { (3, 3, WallType.Up) }, written.Wall.ToArray());
            Assert.Equal(new[] { (5, 1, 5, 4) }, written.WallElectrical.ToArray());
            NoExceptions();
        });
    }

    // With the edit panel hidden, as a player has it, the editor's keys and clicks on the board change nothing.
    [Fact]
    public void WithTheEditPanelHiddenKeysAndClicksEditNothing()
    {
        InWorkingCopy(() =>
        {
            SessionScene.UseProfile("PLAYER", p => p.lastM3level = 1);
            var s = SessionScene.Play();
            Key(KeyCode.F3);
            Key(KeyCode.F6);
            Pick(s, BoardLayoutEditor.BoardItem.CRATE);
            Key(KeyCode.F3);
            Assert.False(s.Editor.EditPanel.activeSelf);

            s.Hover(2, 2);
            Key(KeyCode.V);
            Click(s, 4, 4);
            Key(KeyCode.F2);
            Assert.True(s.Board.IsVisibleCell(2, 2));
            Assert.False(s.Board.IsCrate(4, 4));
            Assert.Empty(s.Board.layout.Crate);
            Assert.Equal(File.ReadAllText(Path.Combine(root, "lv", "lv-1")), File.ReadAllText("lv/lv-1"));
            NoExceptions();
        });
    }
}
