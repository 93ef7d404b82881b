using System;
using System.IO;
using System.Linq;
using NoSuchStudio.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using USM = UnityEngine.SceneManagement.SceneManager;
using static FlowScene;

// Splashes, logo, timed skip, prologue, the main menu and its player panels, menu
// dialogues, quit, language and sound; and the scene flow that loads each scene and starts its objects.
public class FlowTests
{
    static byte[] Png(int width)
    {
        var d = new byte[24];
        new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R' }.CopyTo(d, 0);
        d[19] = (byte)width;
        d[23] = 1;
        return d;
    }

    static bool Warned(string text) => Debug.Lines.Any(l => l.StartsWith("Warning") && l.Contains(text));

    // Through Boot's hand-over: with a branding folder the splashes play in name order (a file that is
    // no image keeps the previous one on screen for its turn), and the player's saved scene survives them.
    [Fact]
    public void SplashesShowEachBrandingImageThenHandOverToTheLogo()
    {
        Fresh();
        Saved("ANNA", Player("ANNA", Scene.Half, 2));
        string root = Directory.GetCurrentDirectory();
        string dir = Path.Combine(Path.GetTempPath(), "flow-splash-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(dir, "branding"));
        File.WriteAllBytes(Path.Combine(dir, "branding", "2.png"), Png(22));
        File.WriteAllBytes(Path.Combine(dir, "branding", "1.png"), Png(11));
        File.WriteAllText(Path.Combine(dir, "branding", "3.png"), "not an image");
        File.WriteAllText(Path.Combine(dir, "branding", "readme.txt"), "not an image");
        RawImage raw = null;
        When("Splashes", () =>
        {
            var r = Root("Splashes");
            raw = Add<RawImage>(r, "RawImage");
            Add<SplashLoader>(r, "Loader");
            r.SetActive(true);
        });
        try
        {
            Directory.SetCurrentDirectory(dir);
            SceneManager.GotoNextScene();
            EngineLoop.Step();
            Assert.Equal(Scene.Splashes, SceneManager.state);
            Assert.Equal(11, raw.texture.width);
            Seconds(2.8f);
            Assert.Equal(22, raw.texture.width);
            Seconds(2.8f);
            Assert.Equal(Scene.Splashes, SceneManager.state);
            Assert.Equal(22, raw.texture.width);
            Seconds(2.8f);
        }
        finally
        {
            Directory.SetCurrentDirectory(root);
            Directory.Delete(dir, true);
        }
        Assert.Equal(Scene.CalreVikLogo, SceneManager.state);
        Assert.True(Loaded("MainMenu") && Loaded("Start") && !Loaded("Splashes"));
        Assert.Equal(Scene.Half, SessionPlayerProfile.ReadPlayer("ANNA").scene);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // The logo and its loader: MainMenu and Start load together, both scenes' initialisers run, and
    // the logo fades in and unloads Start after 3 s, leaving the menu.
    [Fact]
    public void LogoFadesThenUnloadsStartOverTheLoadedMenu()
    {
        Fresh();
        var menu = Menu.OnLoad();
        bool startInitialised = false;
        var image = LogoOnLoad(() => startInitialised = true);
        SceneManager.GotoNextScene();
        EngineLoop.Step();
        Assert.Equal(Scene.CalreVikLogo, SceneManager.state);
        Assert.True(startInitialised);
        Assert.False(menu.ChangePlayer.gameObject.activeSelf);
        Assert.False(menu.Heavy[0].activeSelf);
        Seconds(1.5f);
        Assert.Equal(1f, image().color.a, 3);
        Seconds(1.3f);
        Assert.True(Loaded("Start"));
        Seconds(0.3f);
        Assert.False(Loaded("Start"));
        Assert.True(Loaded("MainMenu"));
        Assert.Equal(Scene.MainMenu, SceneManager.state);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // The back button loads build index 0, Boot: Boot runs again in the same process and the game goes on
    // through the logo to the main menu.
    [Fact]
    public void BackButtonStartsTheGameAgainThroughBootToTheMenu()
    {
        Fresh();
        Saved("ANNA", Player("ANNA", Scene.M3));
        var m = LoadMenu();
        LogoOnLoad();
        EventSystem.Click(m.Back.gameObject);
        EngineLoop.Step();
        Assert.Contains(Debug.Lines, l => l.Contains("Boot completed"));
        Assert.Equal(Scene.CalreVikLogo, SceneManager.state);
        Seconds(3.5f);
        Assert.Equal(Scene.MainMenu, SceneManager.state);
        Assert.True(Loaded("MainMenu") && !Loaded("Start"));
        Assert.Equal("Welcome back, ANNA!", m.Welcome.text);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // The bars fill, the skip button unlocks after 15 s, and skipping asks for confirmation first.
    [Fact]
    public void SkipButtonUnlocksAfterItsWaitAndSkipsOnceConfirmed()
    {
        Fresh();
        SceneManager.state = Scene.Half;
        var s = new SkipLevel(true);
        Seconds(7.5f);
        Assert.Equal(1f, s.Bar.ModeloHorizontal.fillAmount);
        Assert.Equal("100", s.Bar.txtCircular.text);
        Assert.StartsWith("5", s.Skip.TxtPct.text);
        Assert.False(s.Skip.button.interactable);
        Seconds(7.6f);
        Assert.True(s.Skip.button.interactable && s.Skip.TxtSkip.gameObject.activeSelf);
        Assert.False(s.Window.activeSelf);
        EventSystem.Click(s.Skip.gameObject);
        Assert.True(s.Window.activeSelf);
        EventSystem.Click(s.No.gameObject);
        Assert.False(s.Window.activeSelf);
        Assert.Equal(Scene.Half, SceneManager.state);
        EventSystem.Click(s.Skip.gameObject);
        EventSystem.Click(s.Yes.gameObject);
        Assert.Equal(Scene.M3, SceneManager.state);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // The skip's branches: K ends the wait at once, and with no confirmation window a click skips directly.
    [Fact]
    public void PressingKUnlocksAtOnceAndWithoutAWindowTheClickSkips()
    {
        Fresh();
        SceneManager.state = Scene.BoxPuzzle;
        var s = new SkipLevel(false);
        EngineLoop.Step();
        Input.Press(KeyCode.K);
        EngineLoop.Run(3);
        Assert.True(s.Skip.button.interactable);
        Input.Release(KeyCode.K);
        EventSystem.Click(s.Skip.gameObject);
        Assert.Equal(Scene.M3, SceneManager.state);
    }

    // Three texts typed with the player's name, Next shown once typing ends, then the next scene.
    [Fact]
    public void PrologueTypesThreeTextsWithThePlayersNameThenMovesOn()
    {
        Fresh();
        Saved("ANNA", Player("ANNA"));
        SceneManager.state = Scene.Splashes;
        var p = new PrologueRoom();
        EngineLoop.Step();
        Assert.Equal("Hello, ANNA. Something strange is happening in the village.", p.Text.text);
        Assert.False(p.Next.activeSelf);
        Seconds(1.5f);
        Assert.True(p.Next.activeSelf);
        p.Prologue.NextMessage();
        Assert.StartsWith("The fairies", p.Text.text);
        Assert.False(p.Next.activeSelf);
        p.Prologue.ForceComplete();
        Assert.True(p.Next.activeSelf);
        p.Prologue.NextMessage();
        Assert.StartsWith("Match the candies", p.Text.text);
        Assert.Equal(Scene.Splashes, SceneManager.state);
        p.Prologue.NextMessage();
        Assert.Equal(Scene.CalreVikLogo, SceneManager.state);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void PrologueSkipLeavesAtOnce()
    {
        Fresh();
        Saved("ANNA", Player("ANNA"));
        SceneManager.state = Scene.Splashes;
        var p = new PrologueRoom();
        EngineLoop.Step();
        p.Prologue.Skip();
        Assert.Equal(Scene.CalreVikLogo, SceneManager.state);
    }

    // In the main-menu state the menu starts its music, shows the logo and turns the heavy objects on.
    [Fact]
    public void MainMenuStartsItsMusicAndTurnsItsObjectsOn()
    {
        Fresh();
        var m = Menu.OnLoad();
        SceneManager.GotoScene(Scene.MainMenu);
        EngineLoop.Step();
        Assert.True(m.Music.isPlaying);
        Assert.Equal(SessionPlayerProfile.DEFAULT_MUSIC_VOLUME, m.Music.volume);
        Assert.Equal(Color.white, m.Logo.GetComponent<SpriteRenderer>().color);
        Assert.True(m.Fachada.Blood.activeSelf && m.CanvasUI.activeSelf);
        Assert.True(m.Heavy.All(h => h.activeSelf));
        Assert.Empty(EngineLoop.Exceptions);
    }

    // Through the scene loader: the panel makes the master's player active, applies its screen and
    // music settings and greets it.
    [Fact]
    public void MenuLoadMakesTheSavedPlayerActiveAndGreetsIt()
    {
        Fresh();
        var bob = Player("BOB");
        bob.globalConfig.Fullscreen = false;
        bob.globalConfig.WindowWidth = 1280;
        bob.globalConfig.WindowHeight = 720;
        bob.globalConfig.MusicVolume = 0.3f;
        Saved("BOB", Player("ANNA"), bob);
        var m = Menu.OnLoad();
        SceneManager.GotoScene(Scene.MainMenu);
        EngineLoop.Step();
        Assert.Equal("BOB", SessionPlayerProfile.active.id);
        Assert.Equal("Welcome back, BOB!", m.Welcome.text);
        Assert.True(m.Frame.activeSelf && m.Change.lblIfNotYou.activeSelf && m.ChangePlayer.gameObject.activeSelf);
        Assert.False(m.Play.interactable);
        Assert.Equal((1280, 720, false), (Screen.width, Screen.height, Screen.fullScreen));
        Assert.Equal(0.3f, m.Music.volume);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void MasterNamingAMissingPlayerFallsBackToTheFirstAndIsRewritten()
    {
        Fresh();
        Saved("GONE", Player("ZOE"), Player("ANNA"));
        var m = Menu.OnLoad();
        SceneManager.GotoScene(Scene.MainMenu);
        EngineLoop.Step();
        Assert.Equal("ANNA", SessionPlayerProfile.active.id);
        Assert.Equal("ANNA", SessionPlayerProfile.ReadMaster().active_id);
        Assert.Equal("Welcome back, ANNA!", m.Welcome.text);
    }

    static Menu LoadMenu()
    {
        var m = Menu.OnLoad();
        SceneManager.GotoScene(Scene.MainMenu);
        EngineLoop.Step();
        return m;
    }

    // One toggle per saved player, the active one selected; a click moves the selection.
    [Fact]
    public void PlayerListShowsEverySavedPlayerWithTheActiveOneSelected()
    {
        Fresh();
        Saved("BOB", Player("BOB"), Player("ANNA"));
        var m = LoadMenu();
        EventSystem.Click(m.ChangePlayer.gameObject);
        Assert.True(m.PlayersPanel.activeSelf);
        Assert.Equal(new[] { "ANNA", "BOB" }, m.Entries.GetComponentsInChildren<Text>().Select(t => t.text));
        Assert.True(m.Entry("BOB").GetComponent<Toggle>().isOn);
        Assert.True(m.Play.interactable && m.Delete.interactable);
        EventSystem.Click(m.Entry("ANNA"));
        Assert.True(m.Entry("ANNA").GetComponent<Toggle>().isOn);
        Assert.False(m.Entry("BOB").GetComponent<Toggle>().isOn);
        m.Players.ClosePlayers();
        Assert.False(m.PlayersPanel.activeSelf);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // From an empty save: the window offers a default name, keeps it upper case, and Enter creates the
    // player, who starts the story from its first scene.
    [Fact]
    public void FirstPlayerIsCreatedWithEnterAndStartsTheStory()
    {
        Fresh();
        SessionPlayerProfile.Hajimete();
        StoryController.RequestedSceneGroup = 7;
        var m = LoadMenu();
        Assert.False(m.ChangePlayer.gameObject.activeSelf);
        m.Change.ShowPlayersWindow();
        Assert.True(m.PlayersCreate.activeSelf);
        EngineLoop.Step();
        Assert.Equal("PLAYER1", m.Name.text);
        m.Name.text = "zoe";
        EngineLoop.Step();
        Assert.Equal("ZOE", m.Name.text);
        Input.Press(KeyCode.Return);
        EngineLoop.Step();
        Assert.True(File.Exists(ProfilePath("ZOE")));
        Assert.Equal("ZOE", SessionPlayerProfile.ReadMaster().active_id);
        Assert.Equal(Scene.Story, SceneManager.state);
        Assert.Equal(0, StoryController.RequestedSceneGroup);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // The new player's rules: an empty name is ignored, a taken name asks to play as that player, No returns to the
    // window and Cancel to the list.
    [Fact]
    public void TakenNameOffersToPlayAsThatPlayer()
    {
        Fresh();
        Saved("ANNA", Player("ANNA", Scene.Half, 4));
        var m = LoadMenu();
        m.Change.ShowPlayersWindow();
        m.Players.CreateNewPlayer();
        EngineLoop.Step();
        m.Name.text = "";
        m.OK.onClick.Invoke();
        Assert.True(m.PlayersCreate.activeSelf);
        m.Players.CreateNewPlayerNo();
        Assert.True(m.PlayersPanel.activeSelf && !m.PlayersCreate.activeSelf);
        m.Players.CreateNewPlayer();
        m.Name.text = "ANNA";
        EventSystem.Click(m.OK.gameObject);
        Assert.True(m.PlayersDuplicated.activeSelf && !m.PlayersCreate.activeSelf);
        Assert.Equal("A player named ANNA already exists. Play as ANNA?", m.DuplicatedText.text);
        m.Players.PlayAsDuplicatedNo();
        Assert.True(m.PlayersCreate.activeSelf);
        m.Name.text = "ANNA";
        EventSystem.Click(m.OK.gameObject);
        m.Players.PlayAsDuplicatedYes();
        Assert.Equal(Scene.Half, SceneManager.state);
        Assert.Single(Directory.GetFiles(SessionPlayerProfile.PLAYER_PROFILE_DIRECTORY, "*.iki"));
    }

    // Play resumes the selected player's saved scene, handing its saved level to that scene's loader.
    [Fact]
    public void PlayResumesTheSelectedPlayersSavedScene()
    {
        Fresh();
        Saved("BOB", Player("ANNA", Scene.Half, 3), Player("BOB", Scene.Story, 5));
        HalfLoader.RequestedLevel = 0;
        var m = LoadMenu();
        EventSystem.Click(m.ChangePlayer.gameObject);
        EventSystem.Click(m.Entry("ANNA"));
        EventSystem.Click(m.Play.gameObject);
        Assert.Equal("ANNA", SessionPlayerProfile.ReadMaster().active_id);
        Assert.Equal(3, HalfLoader.RequestedLevel);
        Assert.Equal(Scene.Half, SceneManager.state);
        EngineLoop.Step();
        Assert.True(Loaded("Half") && !Loaded("MainMenu"));
        Assert.Empty(EngineLoop.Exceptions);
    }

    // Delete asks first; Yes removes the file and rebuilds the list around the remaining player.
    [Fact]
    public void DeletingTheSelectedPlayerAsksThenRebuildsTheList()
    {
        Fresh();
        Saved("BOB", Player("ANNA"), Player("BOB"));
        var m = LoadMenu();
        EventSystem.Click(m.ChangePlayer.gameObject);
        EventSystem.Click(m.Delete.gameObject);
        Assert.True(m.PlayersDelete.activeSelf && !m.PlayersPanel.activeSelf);
        Assert.Equal("Delete the player BOB? This cannot be undone.", m.DeletionText.text);
        m.Players.ConfirmDeletionNo();
        Assert.True(m.PlayersPanel.activeSelf && File.Exists(ProfilePath("BOB")));
        EventSystem.Click(m.Delete.gameObject);
        m.Players.ConfirmDeletionYes();
        EngineLoop.Step();
        Assert.False(File.Exists(ProfilePath("BOB")));
        Assert.True(m.PlayersPanel.activeSelf && !m.PlayersDelete.activeSelf);
        Assert.Equal(1, m.EntryCount());
        Assert.True(m.Entry("ANNA").GetComponent<Toggle>().isOn);
        Assert.Equal("ANNA", SessionPlayerProfile.active.id);
        Assert.Equal("Welcome back, ANNA!", m.Welcome.text);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // The old journey button resumes the active player as Play does: a player who never played starts
    // the story, a saved scene gets its saved level; with no players it opens the create window.
    [Fact]
    public void JourneyResumesTheActivePlayersSceneWithItsLevel()
    {
        Fresh();
        Saved("ANNA", Player("ANNA", Scene.Half, 6), Player("BOB"));
        var m = LoadMenu();
        EventSystem.Click(m.Journey.gameObject);
        Assert.Equal((Scene.Half, 6), (SceneManager.state, HalfLoader.RequestedLevel));
        SessionPlayerProfile.SetActivePlayer("BOB");
        m = LoadMenu();
        StoryController.RequestedSceneGroup = 5;
        EventSystem.Click(m.Journey.gameObject);
        Assert.Equal(Scene.Story, SceneManager.state);
        Assert.Equal(0, StoryController.RequestedSceneGroup);
    }

    [Fact]
    public void JourneyWithoutPlayersOpensTheCreateWindow()
    {
        Fresh();
        SessionPlayerProfile.Hajimete();
        var m = LoadMenu();
        EventSystem.Click(m.Journey.gameObject);
        Assert.True(m.PlayersCreate.activeSelf);
    }

    // A dialogue button asks for its room and loads the dialogue scene, where the room starts; a correct
    // answer's reward is saved, and the end returns to the main menu, which reloads the player with it.
    [Fact]
    public void FrontHouseButtonPlaysTheDialogueAndItsRewardOutlastsTheReturnToTheMenu()
    {
        Fresh();
        Saved("ANNA", Player("ANNA"));
        var m = LoadMenu();
        var d = Dialogue.OnLoad();
        EventSystem.Click(m.FrontHouse.gameObject);
        EngineLoop.Step();
        Assert.True(d.Popup.gameObject.activeSelf);
        Assert.Equal("Madison", d.Title.text);
        Assert.Equal("Here we are, in front of the house.", d.Line.text);
        Seconds(0.6f);
        Assert.True(d.Music.isPlaying);
        d.Popup.Skip();
        d.Popup.ClickedAnswer(2);
        Seconds(1.2f);
        d.Popup.Skip();
        Assert.False(d.Popup.gameObject.activeSelf);
        EngineLoop.Step();
        Assert.False(Loaded("SysDialogues"));
        Assert.True(Loaded("MainMenu"));
        Assert.Equal((1100, 1000), (SessionPlayerProfile.active.battle_energy, SessionPlayerProfile.active.score));
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void PrologueButtonOpensThePrologueRoom()
    {
        Fresh();
        Saved("ANNA", Player("ANNA"));
        var m = LoadMenu();
        var d = Dialogue.OnLoad();
        EventSystem.Click(m.Prologue.gameObject);
        EngineLoop.Step();
        Assert.Equal("So this is the village everyone talks about.", d.Line.text);
    }

    [Fact]
    public void EndingDialogueStartsAtOnceWhenItsSceneIsLoaded()
    {
        Fresh();
        Saved("ANNA", Player("ANNA"));
        var m = LoadMenu();
        var d = Dialogue.OnLoad();
        USM.LoadSceneAsync("SysDialogues", UnityEngine.SceneManagement.LoadSceneMode.Additive);
        EngineLoop.Step();
        Assert.False(d.Popup.gameObject.activeSelf);
        m.Fachada.StartEnding2();
        Assert.Equal("We made it to the end.", d.Line.text);
    }

    // The replay selector lists the levels reached and plays the chosen one.
    [Fact]
    public void ReplaySelectorListsReachedLevelsAndPlaysTheChosenOne()
    {
        Fresh();
        var anna = Player("ANNA");
        anna.maxM3levelVisited = 4;
        anna.inTutorialMode = true;
        Saved("ANNA", anna);
        var m = LoadMenu();
        m.Fachada.ShowReplayM3Selector();
        Assert.True(m.Replay.panel.activeSelf);
        Assert.Equal(new[] { "1", "2", "3", "4" }, m.Replay.field.options.Select(o => o.text));
        m.Replay.field.value = 2;
        m.Replay.GotoLevel();
        Assert.Equal(3, SessionPlayerProfile.active.lastM3level);
        Assert.False(SessionPlayerProfile.active.inTutorialMode);
        Assert.Equal(Scene.M3, SceneManager.state);
    }

    // A clicked text link opens its address; each menu visit lights one more candle.
    [Fact]
    public void LinkOpensItsAddressAndEachVisitLightsOneMoreCandle()
    {
        Fresh();
        var r = Root("Menu");
        var link = Add<LinkHandler>(r, "Credits");
        link.GetComponent<TMP_Text>().text = "Made by <link=\"https://example.org/studio\">us</link>";
        var candles = new[] { Child(r, "C1"), Child(r, "C2"), Child(r, "C3") };
        r.AddComponent<CandleManager>().candles = candles;
        SessionPlayerProfile.PlayerProfile.CandlesOn = 1;
        r.SetActive(true);
        EngineLoop.Step();
        EventSystem.Click(link.gameObject);
        Assert.Equal("https://example.org/studio", Application.LastOpenedURL);
        Assert.Equal(new[] { true, true, false }, candles.Select(c => c.activeSelf));
    }

    // Quitting asks first and pauses; No resumes, Yes quits.
    [Fact]
    public void QuitAsksForConfirmationWhilePaused()
    {
        Fresh();
        var r = Root("Global");
        var confirm = Add<ConfirmQuit>(r, "ConfirmQuit");
        confirm.container = Child(confirm.gameObject, "Window");
        r.SetActive(true);
        var m = LoadMenu();
        m.Fachada.QuitGame();
        Assert.True(confirm.container.activeSelf);
        Assert.Equal(0f, Time.timeScale);
        Assert.False(Application.HasQuit);
        confirm.ConfirmQuitNo();
        Assert.False(confirm.container.activeSelf);
        Assert.Equal(1f, Time.timeScale);
        m.Fachada.QuitGame();
        confirm.ConfirmQuitYes();
        Assert.True(Application.HasQuit);
    }

    // A language toggle that starts on sets the language; the log filter silences the service.
    [Fact]
    public void LanguageToggleSetsTheLanguageAndTheLogFilterSilencesIt()
    {
        Fresh();
        var r = Root("Options");
        var es = Add<Toggle>(r, "Spanish");
        es.isOn = true;
        Set(es.gameObject.AddComponent<LanguageToggle>(), "_language", "es");
        var de = Add<Toggle>(r, "German");
        Set(de.gameObject.AddComponent<LanguageToggle>(), "_language", "de");
        Set(r.AddComponent<LogLevelManager>(), "localizationFilter", LogType.Warning);
        r.SetActive(true);
        EngineLoop.Step();
        Assert.Equal((Locale)"es", LocalizationService.CurrentLanguage);
        de.GetComponent<LanguageToggle>().OnToggleClick(false);
        Assert.Equal((Locale)"es", LocalizationService.CurrentLanguage);
        de.GetComponent<LanguageToggle>().OnToggleClick(true);
        Assert.Equal((Locale)"de", LocalizationService.CurrentLanguage);
        Assert.DoesNotContain(Debug.Lines, l => l.Contains("Current language"));
    }

    // Sounds load as the scene wakes and play by name, now or later; UI buttons use them.
    [Fact]
    public void SoundsPlayByNameOnceLoaded()
    {
        Fresh();
        var r = Root("Menu");
        var sounds = r.AddComponent<SoundManager>();
        sounds.clips = new[] { AudioClip.Create("PointerEnter", 100, 1, 1000, false), AudioClip.Create("PointerDown", 100, 1, 1000, false) };
        var button = Add<Button>(r, "Button");
        button.gameObject.AddComponent<UIButtonSoundEvent>();
        r.SetActive(true);
        EventSystem.Enter(button.gameObject);
        EventSystem.Down(button.gameObject);
        Assert.False(Warned("Sound not found"));
        sounds.PlaySoundDelayed("missing", 1f);
        Seconds(0.9f);
        Assert.False(Warned("Sound not found: missing"));
        Seconds(0.2f);
        Assert.True(Warned("Sound not found: missing"));
    }

    // New music replaces the playing track after a 0.5 s fade; the same track goes on; an unknown
    // name stops the music.
    [Fact]
    public void NewMusicCrossfadesFromThePlayingTrack()
    {
        Fresh();
        var r = Root("Music");
        var menu = Music(r, "Menu", "menu-theme");
        var battle = Music(r, "Battle", "battle-theme");
        r.SetActive(true);
        SessionsAudioManager.PlayNewMusic("Menu");
        Assert.True(menu.isPlaying);
        SessionsAudioManager.PlayNewMusic("Battle");
        Seconds(0.3f);
        Assert.True(menu.isPlaying && !battle.isPlaying);
        Seconds(0.3f);
        Assert.True(!menu.isPlaying && battle.isPlaying);
        Assert.Equal(SessionPlayerProfile.DEFAULT_MUSIC_VOLUME, battle.volume);
        SoundManager.PlayNewMusic(battle);
        Seconds(1f);
        Assert.True(battle.isPlaying);
        SessionsAudioManager.SetMusicVolume(0.2f);
        Assert.Equal(0.2f, menu.volume);
        SoundManager.PlayNewMusic("nothing");
        Assert.False(battle.isPlaying);
    }
}
