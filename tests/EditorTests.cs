using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Job 48: the level editor (BoardLayoutEditor) on the Session scene. Every test works in a temporary copy of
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
}
