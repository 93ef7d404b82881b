// The dialogue popup, the story and the mode select, with the typewriter
// that the dialogues type through.
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class StoryTests
{
    /// <summary>
    /// Loads game content and resets the loop before building a fresh dialogue rig. typewritersound
    /// is set through the type, so the setting is shared across tests.
    /// </summary>
    static StoryScene.DialogueRig Popup()
    {
        GameContent.Use();
        EngineLoop.Reset();
        SessionPlayerProfile.PlayerProfile.typewritersound = 1;
        return StoryScene.BuildDialogues();
    }

    // Frames until the line on screen has typed out (Continue, or the answers for a question).
    static void Type(StoryScene.DialogueRig d)
    {
        // Steps at most 300 frames and stops as soon as Continue or the answers show; the cap
        // stops a line that never finishes from looping forever.
        for (int i = 0; i < 300 && !d.Continue.activeSelf && !d.Picker.IsActive(); i++) EngineLoop.Step();
    }

    /// <summary>
    /// Returns the three answer labels in picker order.
    /// </summary>
    static string[] Answers(StoryScene.DialogueRig d) =>
        new[] { d.Picker.Answer1TextMesh.text, d.Picker.Answer2TextMesh.text, d.Picker.Answer3TextMesh.text };

    [Fact]
    public void PopupTypesEachLineATapCompletesOrAdvancesItAndTheEndCallsOnDone()
    {
        // {0} is filled with the active profile's id, which gives "Hello, ANNA.".
        var d = Popup();
        StoryScene.Player("ANNA");
        int done = 0;
        d.Popup.AddMessage(DialogCharacter.MADISON, "Hello, {0}.");
        d.Popup.AddMessage(DialogCharacter.ARKADIUSZ, "(Tap to go on.)");
        d.Popup.AddMessage("The end.");
        d.Sys.Begin(() => done++);

        // After one Step the full text is set but not all of it is visible. characterCount + 1
        // more frames are enough to type it out and show Continue.
        EngineLoop.Step();
        Assert.Equal("Hello, ANNA.", d.Text.text);
        Assert.Equal("Madison", d.Title.text);
        Assert.True(d.Portraits[0].activeSelf);
        Assert.True(d.Text.maxVisibleCharacters < d.Text.textInfo.characterCount);
        Assert.False(d.Continue.activeSelf);
        EngineLoop.Run(d.Text.textInfo.characterCount + 1);
        Assert.True(d.Continue.activeSelf);

        // On a finished line ForceComplete moves to the next message; on a line still typing it
        // reveals every character, as the second call here does.
        d.Popup.ForceComplete();
        Assert.Equal("...", d.Title.text);
        Assert.True(d.Portraits[1].activeSelf);
        Assert.False(d.Portraits[0].activeSelf);
        d.Popup.ForceComplete();
        Assert.Equal(d.Text.textInfo.characterCount, d.Text.maxVisibleCharacters);
        Assert.True(d.Continue.activeSelf);

        // A message with no character hides the title box and every portrait. Two more calls
        // finish and close the popup, and done has then run exactly once.
        d.Popup.ForceComplete();
        Assert.Equal("The end.", d.Text.text);
        Assert.False(d.Title.transform.parent.gameObject.activeSelf);
        Assert.DoesNotContain(d.Portraits, p => p.activeSelf);
        d.Popup.ForceComplete();
        d.Popup.ForceComplete();
        Assert.False(d.Popup.gameObject.activeSelf);
        Assert.Equal(1, done);
    }

    [Fact]
    public void CorrectAnswerAwardsItsLootAndScoreRepliesAndShowsTheRewardLine()
    {
        var d = Popup();
        var profile = StoryScene.Player("ANNA");
        // Answers Two, Three and Ten, with 2 as the correct index that ClickedAnswer(2) matches
        // below, plus the replies for a right and a wrong answer.
        var question = new DialogQuestion("Two", "Three", "Ten", 2, "Right.", "No.");
        d.Popup.AddMessage(DialogCharacter.LEWIS, "How many?", question, LootAction.HP);
        d.Popup.AddMessage(DialogCharacter.MADISON, "Next.");
        d.Sys.Begin();
        // While this question is pending, the Skip button is hidden and calling Skip does not
        // close the popup.
        Assert.False(d.Skip.activeSelf);
        d.Popup.Skip();
        Assert.True(d.Popup.gameObject.activeSelf);

        Type(d);
        Assert.True(d.Picker.IsActive());
        Assert.Equal(new[] { "Two", "Three", "Ten" }, Answers(d));
        Assert.Equal("HP up", d.LootCaption.text);

        d.Popup.ClickedAnswer(2);
        Assert.True(d.Correct.activeSelf);
        Assert.False(d.Picker.IsActive());
        Assert.False(d.Loot.IsActive());

        // Seventy frames let the correct mark hide and the reply start. Energy goes from 1000 to
        // 1100 and score to 1000, the same figures the reward line shows.
        EngineLoop.Run(70);
        Assert.False(d.Correct.activeSelf);
        Assert.Equal("Right.", d.Text.text);
        Assert.Equal("Lewis", d.Title.text);
        Assert.Equal(1100, profile.battle_energy);
        Assert.Equal(1000, profile.score);
        Assert.True(d.Reward.gameObject.activeSelf);
        Assert.Equal("<b>You got more energy!</b>: 1000 >> <#00FF29>1100</color>", d.Reward.text);

        // Once the reply has typed out, ForceComplete moves on to "Next." and hides the reward
        // line.
        Type(d);
        d.Popup.ForceComplete();
        Assert.Equal("Next.", d.Text.text);
        Assert.False(d.Reward.gameObject.activeSelf);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void SkipJumpsToTheNextQuestionAWrongAnswerGivesNothingAndSkipThenCloses()
    {
        var d = Popup();
        var profile = StoryScene.Player("ANNA");
        int done = 0;
        // Loads the ending-2 dialogue from the game's strings; a single Skip jumps straight to its
        // question.
        DialogueStrings.Load("ending-2", d.Popup);
        d.Sys.Begin(() => done++);

        d.Popup.Skip();
        Assert.Equal("Which of these rewards makes your attacks stronger?", d.Text.text);
        Assert.Equal("Thelma", d.Title.text);
        Assert.True(d.Picker.IsActive());
        Assert.Equal(new[] { "HP", "Attack", "Loading speed" }, Answers(d));
        Assert.Equal("ATTACK up", d.LootCaption.text);

        // Answer 1 is wrong here: Wrong shows, the reply corrects it, attack stays 2 and score
        // stays 0, and no reward line appears.
        d.Popup.ClickedAnswer(1);
        Assert.True(d.Wrong.activeSelf);
        EngineLoop.Run(70);
        Assert.Equal("No, it is Attack.", d.Text.text);
        Assert.Equal(2, profile.battle_attack);
        Assert.Equal(0, profile.score);
        Assert.False(d.Reward.gameObject.activeSelf);

        // With no question left, Skip closes the popup and calls done once.
        d.Popup.Skip();
        Assert.False(d.Popup.gameObject.activeSelf);
        Assert.Equal(1, done);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void TypingSoundFollowsTheDialogueSoundButtons()
    {
        var d = Popup();
        StoryScene.Player("ANNA");
        // Sounds are turned off before Begin, and the buttons show it. Typing sound is detected
        // through Debug.Lines entries that contain TypeWriter.
        d.Sys.DeactivateSounds();
        d.Popup.AddMessage("Quiet.");
        d.Popup.AddMessage("Loud.");
        d.Sys.Begin();
        Assert.True(d.AudioOff.activeSelf);
        Assert.False(d.AudioOn.activeSelf);
        Debug.Lines.Clear();
        Type(d);
        Assert.DoesNotContain(Debug.Lines, l => l.Contains("TypeWriter"));

        // Turning sounds back on takes effect on the next line.
        d.Sys.ActivateSounds();
        d.Popup.ForceComplete();
        Type(d);
        Assert.Contains(Debug.Lines, l => l.Contains("TypeWriter"));
    }

    /// <summary>
    /// Registers the build before the scene loads and sets the static group request. One Step then
    /// lets the scene start through its initializer.
    /// </summary>
    static StoryController OpenStory(int group)
    {
        StoryController story = null;
        StoryScene.OnLoad("Story", () => story = StoryScene.BuildStory());
        StoryController.RequestedSceneGroup = group;
        SceneManager.GotoScene(Scene.Story);
        EngineLoop.Step();
        return story;
    }

    [Fact]
    public void StorySceneOpensTheRequestedGroupAndTheFirstHideoutEndUnlocksTheStore()
    {
        GameContent.Use();
        EngineLoop.Reset();
        StoryScene.Player("TIM");
        var story = OpenStory(StoryController.HIDEOUT);
        // Opening HIDEOUT stores lastStorySeen as 2 as soon as the story opens.
        Assert.Equal(2, SessionPlayerProfile.ReadPlayer("TIM").lastStorySeen);
        Assert.True(story.backgrounds[13].activeSelf);
        Assert.True(story.texts[10].gameObject.activeSelf);
        Assert.Equal("Fairy Lucy", story.charNameBox.text.text);
        Assert.True(story.decorations[0].activeSelf);

        // Each GotoNext hides the current text and shows the next one with its own name. Past the
        // last page, the first HIDEOUT run goes to Store and unlocks it, and a second run goes to
        // M3 instead.
        story.GotoNext();
        Assert.False(story.texts[10].gameObject.activeSelf);
        Assert.True(story.texts[11].gameObject.activeSelf);
        Assert.Equal("Fairy Sammy", story.charNameBox.text.text);
        story.GotoNext();
        Assert.Equal(Scene.Store, SceneManager.state);
        Assert.True(SessionPlayerProfile.ReadPlayer("TIM").store_unlocked);

        story = OpenStory(StoryController.HIDEOUT);
        story.GotoNext();
        story.GotoNext();
        Assert.Equal(Scene.M3, SceneManager.state);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void EachGroupLeadsOnByWhichGroupEndedAndAnOutOfRangeRequestPlaysTheEndingUnsaved()
    {
        GameContent.Use();
        EngineLoop.Reset();
        StoryScene.Player("MARY");
        var story = StoryScene.BuildStory();
        // Reuses one StoryController. It sets the state and the group, restarts with Hajimete, and
        // advances up to 10 times until the state leaves Story; the state returned shows where
        // that group leads.
        Scene End(int group)
        {
            SceneManager.state = Scene.Story;
            StoryController.RequestedSceneGroup = group;
            story.Hajimete();
            for (int i = 0; i < 10 && SceneManager.state == Scene.Story; i++) story.GotoNext();
            return SceneManager.state;
        }

        Assert.Equal(Scene.ModeSelect, End(StoryController.PROLOGUE));
        Assert.Equal(Scene.M3, End(1));
        // Group 17 is out of range and leads to ThanksForPlaying; lastStorySeen still reads 1
        // afterwards.
        Assert.Equal(Scene.ThanksForPlaying, End(17));
        Assert.Equal(1, SessionPlayerProfile.ReadPlayer("MARY").lastStorySeen);
    }

    [Fact]
    public void ModeSelectStartsTheOpeningMusicAndMarksCompletedLessons()
    {
        GameContent.Use();
        EngineLoop.Reset();
        // No profile is active here, and the scene still starts without exceptions.
        SessionPlayerProfile.active = null;
        TutorialSelectButton lesson = null;
        StoryScene.OnLoad("ModeSelect", () => lesson = StoryScene.BuildModeSelect());
        SceneManager.GotoScene(Scene.ModeSelect);
        EngineLoop.Step();

        Assert.True(GameObject.Find("opening").GetComponent<AudioSource>().isPlaying);
        lesson.SetCompleted(true);
        Assert.True(lesson.completed.gameObject.activeSelf);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // The lesson button starts the academy at its first lesson; the direct button plays the levels.
    [Fact]
    public void ModeSelectButtonsStartTheAcademyOrTheLevels()
    {
        GameContent.Use();
        EngineLoop.Reset();
        var profile = StoryScene.Player("NEW");
        profile.lastTutorial = 3;
        // Each click reloads ModeSelect through OnLoad, steps one frame, clicks the button by name
        // and checks that the click sound is playing.
        void Click(string button)
        {
            StoryScene.OnLoad("ModeSelect", () => StoryScene.BuildModeSelect());
            SceneManager.GotoScene(Scene.ModeSelect);
            EngineLoop.Step();
            EventSystem.Click(GameObject.Find(button));
            Assert.True(GameObject.Find("GlobalClickSound1").GetComponent<AudioSource>().isPlaying);
        }

        SessionScene session = null;
        // Session is built when it loads, so ShowTutorial's scene change has a board to check.
        // lastTutorial goes from 3 to 1, and the board gets the BASIC lesson.
        StoryScene.OnLoad("Session", () => { session = SessionScene.Build(); session.Root.SetActive(true); });
        Click("ShowTutorial");
        EngineLoop.Run(2);
        Assert.Equal((true, 1), (profile.inTutorialMode, profile.lastTutorial));
        Assert.Equal(CatAcademy.Lesson.BASIC, session.Board.layout.catAcademyLesson);

        // PlayDirect goes to M3 with tutorial mode off.
        Click("PlayDirect");
        Assert.Equal(Scene.M3, SceneManager.state);
        Assert.False(profile.inTutorialMode);
        Assert.Empty(EngineLoop.Exceptions);
    }
}
