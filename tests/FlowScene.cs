// Test fixtures for the scene flow and the menus: the objects of the MainMenu and SysDialogues scenes, a level
// with the timed skip button and the prologue, wired as the inspector would; a hook that builds a scene's
// objects when the stand-in loads it; and a clean profile folder for each test.
using System;
using System.IO;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using USM = UnityEngine.SceneManagement.SceneManager;

/// <summary>
/// Shared fixtures for the flow tests. They act on static game state (profiles, the scene state,
/// the engine loop and the sceneLoaded event), so every test starts with Fresh.
/// </summary>
public static class FlowScene
{
    /// <summary>A clean engine and profile folder, no player loaded, scene state Boot.</summary>
    public static void Fresh()
    {
        GameContent.Use();
        EngineLoop.Reset();
        // The log is emptied so that warning checks in a test see only that test's lines;
        // Program.Install runs last, once the profiles and the scene state have been put back.
        Debug.Lines.Clear();
        // Directory.GetFiles lists only top-level files and throws if the profile folder is
        // missing, so that folder must exist before the first test; any subfolders are left in
        // place.
        foreach (string f in Directory.GetFiles(SessionPlayerProfile.PLAYER_PROFILE_DIRECTORY)) File.Delete(f);
        // The list and both references are cleared as well as the files, so nothing read in an
        // earlier test is left in memory.
        SessionPlayerProfile.all.Clear();
        SessionPlayerProfile.active = null;
        SessionPlayerProfile.master = null;
        SceneManager.state = Scene.Boot;
        Program.Install();
    }

    /// <summary>Saves profiles and the master as a previous run left them, then loads them as Boot does.</summary>
    public static void Saved(string activeId, params SessionPlayerProfile.PlayerProfile[] players)
    {
        // Players are written before the master, and both are written before Hajimete, which then
        // finds them on disk. activeId need not name a written player; the missing-player test
        // relies on this.
        foreach (var p in players) SessionPlayerProfile.WritePlayer(p);
        SessionPlayerProfile.WriteMaster(new SessionPlayerProfile.Master { active_id = activeId });
        SessionPlayerProfile.Hajimete();
    }

    /// <summary>
    /// The subtype defaults to -1 and the scene to Logo. For example, Player("ANNA", Scene.Half, 3)
    /// makes Play resume Half with level 3 requested.
    /// </summary>
    public static SessionPlayerProfile.PlayerProfile Player(string id, Scene scene = Scene.Logo, int subtype = -1)
        => new SessionPlayerProfile.PlayerProfile { id = id, scene = scene, lastSceneSubtypeRequested = subtype };

    /// <summary>
    /// The file name is the id followed by IKI_EXT, inside the profile folder. Tests check this
    /// path after creating or deleting a player.
    /// </summary>
    public static string ProfilePath(string id) => Path.Combine(SessionPlayerProfile.PLAYER_PROFILE_DIRECTORY, id + SessionPlayerProfile.IKI_EXT);

    /// <summary>Builds a scene's objects when the stand-in loads the Unity scene of that name.</summary>
    public static void When(string unityScene, Action build)
    {
        // Each call adds a new handler to the static sceneLoaded event. A handler ignores scenes
        // with other names and builds again on every load of its own.
        USM.sceneLoaded += (scene, mode) =>
        {
            if (scene.name != unityScene) return;
            // The build runs while the loaded scene is active, and the previous active scene is
            // restored afterwards, so the caller sees no change in which scene is active.
            var was = USM.GetActiveScene();
            USM.SetActiveScene(scene);
            build();
            USM.SetActiveScene(was);
        };
    }

    public static bool Loaded(string unityScene) => USM.GetSceneByName(unityScene).isLoaded;

    /// <summary>
    /// Converts seconds to frames at 60 per second, truncating, then adds one frame. For example,
    /// Seconds(1.5f) runs 91 frames.
    /// </summary>
    public static void Seconds(float s) => EngineLoop.Run((int)(s * 60f) + 1);

    /// <summary>A root held inactive while it is filled, so Awake runs once it is complete, as in a loaded scene.</summary>
    public static GameObject Root(string name)
    {
        var g = new GameObject(name);
        // Components' Awake is held back until the caller turns the finished root on; every
        // builder in this class ends with SetActive(true).
        g.SetActive(false);
        return g;
    }

    public static GameObject Child(GameObject parent, string name, bool active = true)
    {
        // Each child gets a RectTransform so UI components can be added to it. SetParent with
        // false keeps the local position, rotation and scale rather than the world ones.
        var g = new GameObject(name, typeof(RectTransform));
        g.transform.SetParent(parent.transform, false);
        // activeSelf follows the flag, but under an inactive root the child stays inactive in the
        // hierarchy until the root is turned on.
        g.SetActive(active);
        return g;
    }

    public static T Add<T>(GameObject parent, string name, bool active = true) where T : Component
        => Child(parent, name, active).AddComponent<T>();

    /// <summary>
    /// Writes an instance field, public or not, by reflection; it is used for fields such as
    /// _sceneIndex and image. A wrong name gives a null FieldInfo, and SetValue then throws
    /// NullReferenceException.
    /// </summary>
    public static void Set(object target, string field, object value)
        => target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);

    public static AudioSource Music(GameObject parent, string name, string clip)
    {
        var s = Add<AudioSource>(parent, name);
        // Creates a one-second mono clip at 44100 Hz, named after the track.
        s.clip = AudioClip.Create(clip, 44100, 1, 44100, false);
        s.loop = true;
        return s;
    }

    public static SuperInitializer Initializer(GameObject root, params UnityAction[] calls)
    {
        var init = root.AddComponent<SuperInitializer>();
        // A new UnityEvent replaces any existing one, so the given calls are its only listeners.
        // They are invoked in the order passed.
        init.HajimeteEvent = new UnityEvent();
        foreach (var c in calls) init.HajimeteEvent.AddListener(c);
        return init;
    }

    /// <summary>Builds the Start scene when it loads: the logo's fade, its image and text, and its initialiser.</summary>
    public static Func<Image> LogoOnLoad(params UnityAction[] initialise)
    {
        // The image is captured here and set only when Start loads. The returned function reads it
        // late, so it gives null until then.
        Image image = null;
        When("Start", () =>
        {
            var r = Root("Logo");
            var fade = r.AddComponent<StartFade>();
            Set(fade, "image", image = Add<Image>(r, "Image"));
            Set(fade, "text", Add<TextMeshProUGUI>(r, "Text"));
            Initializer(r, initialise);
            r.SetActive(true);
        });
        return () => image;
    }

    /// <summary>The MainMenu scene: menu facade, music, player panels and the replay selector.</summary>
    public class Menu
    {
        /// <summary>
        /// These references stay null until MainMenu loads and Build fills them.
        /// </summary>
        public GameObject Root, Logo, CanvasUI, Frame, PlayersPanel, PlayersCreate, PlayersDuplicated, PlayersDelete, Entries;
        public GameObject[] Heavy;
        public AudioSource Music;
        public SysFachada Fachada;
        public SessionPlayersManager Players;
        public SessionChangePlayer Change;
        public ReplayM3Manager Replay;
        public TMP_Text Welcome, DuplicatedText, DeletionText;
        public TMP_InputField Name;
        public Button Play, Delete, ChangePlayer, OK, FrontHouse, Prologue, Journey, Back;

        /// <summary>Builds the menu when MainMenu loads; the returned holder is filled then.</summary>
        public static Menu OnLoad()
        {
            // The holder is returned at once, before Build runs; tests read its fields only after
            // the load.
            var m = new Menu();
            When("MainMenu", m.Build);
            return m;
        }

        void Build()
        {
            Root = FlowScene.Root("Menu");
            Music = FlowScene.Music(Root, "Audio Source", "menu-theme");
            Logo = Child(Root, "Logo");
            // The logo starts fully transparent, so a change to white shows that the menu
            // displayed it.
            Logo.AddComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
            Heavy = new[] { Child(Root, "Candles"), Child(Root, "Fireflies") };
            CanvasUI = Child(Root, "CanvasUI");

            Change = Add<SessionChangePlayer>(CanvasUI, "Welcome");
            // Frame and Change.frame are one object, a child of Welcome, and the welcome label
            // sits inside it.
            Change.frame = Frame = Child(Change.gameObject, "Frame");
            Welcome = Add<TextMeshProUGUI>(Frame, "LblWelcome");
            Change.lblWelcome = Welcome.gameObject;
            Change.lblIfNotYou = Child(Frame, "LblIfNotYou");
            ChangePlayer = Add<Button>(Change.gameObject, "ButtonChangePlayer");

            Players = Add<SessionPlayersManager>(CanvasUI, "PlayersManager");
            Change.playersManager = Players;
            Players.ButtonChangePlayer = ChangePlayer;
            // The panel starts hidden, as do the create, duplicated and delete windows below.
            // Tests read activeSelf to see which one is shown.
            Players.PlayersPanel = PlayersPanel = Child(CanvasUI, "PlayersPanel", false);
            // The list sits beside the panel: ShowPlayers fills and reads it while the panel is still hidden.
            Entries = Child(CanvasUI, "Entries");
            Players.PlayerEntryContainer = Entries;
            Players.PlayerEntryToggleGroup = Entries.AddComponent<ToggleGroup>();
            Players.ButtonPlay = Play = Add<Button>(PlayersPanel, "Play");
            Players.ButtonDelete = Delete = Add<Button>(PlayersPanel, "Delete");
            // The buttons are wired to the manager's methods, so EventSystem.Click on a button
            // reaches them.
            Play.onClick.AddListener(Players.PlayAsCurrentlySelected);
            Delete.onClick.AddListener(Players.DeleteCurrentlySelected);
            ChangePlayer.onClick.AddListener(Change.ShowPlayersWindow);
            // The entry prefab: an active template kept under an inactive holder, as a prefab sits outside the scene.
            var prefab = Child(Child(Root, "Prefabs", false), "PlayerEntry");
            prefab.AddComponent<Toggle>();
            // The label is a legacy Text, which Entry and the list test read to match an entry to
            // a player id.
            Add<Text>(prefab, "Label");
            Players.PlayerEntryPrefab = prefab;

            Players.PlayersCreate = PlayersCreate = Child(CanvasUI, "PlayersCreate", false);
            var window = PlayersCreate.AddComponent<NewPlayersWindowController>();
            window.manager = Players;
            // One input field serves as the window's field, the manager's field and the Name that
            // tests type into.
            window.inputField = Players.NewPlayerInputField = Name = Add<TMP_InputField>(PlayersCreate, "Name");
            window.buttonOK = OK = Add<Button>(PlayersCreate, "OK");
            OK.onClick.AddListener(Players.CreateNewPlayerYes);
            Players.PlayersDuplicated = PlayersDuplicated = Child(CanvasUI, "PlayersDuplicated", false);
            Players.DuplicatedText = DuplicatedText = Add<TextMeshProUGUI>(PlayersDuplicated, "Text");
            Players.PlayersDelete = PlayersDelete = Child(CanvasUI, "PlayersDelete", false);
            Players.ConfirmDeletionText = DeletionText = Add<TextMeshProUGUI>(PlayersDelete, "Text");

            Replay = Add<ReplayM3Manager>(CanvasUI, "Replay");
            Replay.panel = Child(Replay.gameObject, "Panel", false);
            Replay.field = Add<Dropdown>(Replay.panel, "Levels");

            // The facade gets the logo, a hidden Blood object, the heavy objects and the replay
            // manager; the main-menu test expects Blood and the heavy objects to be on after the
            // menu state starts.
            Fachada = Root.AddComponent<SysFachada>();
            Fachada.Logo = Logo;
            Fachada.Blood = Child(Root, "Blood", false);
            Fachada.HeavyObjects = Heavy;
            Fachada.replayM3Manager = Replay;
            // The buttons are built in order: FrontHouse, then Prologue. Journey and Back are
            // wired directly below.
            FrontHouse = DialogueButton("FrontHouse", Fachada.StartFrontHouse);
            Prologue = DialogueButton("Prologue", Fachada.StartPrologue);
            Journey = Add<Button>(CanvasUI, "Journey");
            Journey.onClick.AddListener(Fachada.StartJourney);
            Back = Add<Button>(CanvasUI, "Back");
            // The BackButton component is added and its OnClick wired in one step.
            Back.onClick.AddListener(Back.gameObject.AddComponent<BackButton>().OnClick);
            // Players.Hajimete is listed before Change.Hajimete, so it is invoked first.
            Initializer(Root, Players.Hajimete, Change.Hajimete);
            // The root is activated last, so every reference above is set before any Awake runs.
            Root.SetActive(true);
        }

        /// <summary>A dialogue button: it asks for its room, then its SceneButton loads the SysDialogues scene.</summary>
        Button DialogueButton(string name, UnityAction start)
        {
            var b = Add<Button>(CanvasUI, name);
            // The room request is added before the SceneButton's OnClick. UnityEvent calls
            // listeners in that order, so start runs before the scene load is asked for.
            b.onClick.AddListener(start);
            var scene = b.gameObject.AddComponent<SceneButton>();
            // The index of SysDialogues in the build list is written into the SceneButton by
            // reflection.
            Set(scene, "_sceneIndex", USM.BuildScenes.IndexOf("SysDialogues"));
            b.onClick.AddListener(scene.OnClick);
            return b;
        }

        public GameObject Entry(string id)
        {
            // Returns the first active entry whose Text reads the id, or null if there is none;
            // inactive children are skipped.
            foreach (Transform t in Entries.transform)
                if (t.gameObject.activeSelf && t.GetComponentInChildren<Text>().text == id) return t.gameObject;
            return null;
        }

        public int EntryCount()
        {
            int n = 0;
            // Only active children are counted. For example, after BOB is deleted from ANNA and
            // BOB, the count is 1.
            foreach (Transform t in Entries.transform) if (t.gameObject.activeSelf) n++;
            return n;
        }
    }

    /// <summary>The SysDialogues scene: the dialogue popup with its portraits, answers and loot box.</summary>
    public class Dialogue
    {
        public SysDialogues Sys;
        public PopupText Popup;
        public TMP_Text Line, Title;
        public AudioSource Music;

        public static Dialogue OnLoad()
        {
            var d = new Dialogue();
            When("SysDialogues", d.Build);
            return d;
        }

        void Build()
        {
            var root = FlowScene.Root("SysDialogues");
            // The sound manager gets an empty clip array, not a null one.
            Add<SoundManager>(root, "Sounds").clips = new AudioClip[0];
            Sys = root.AddComponent<SysDialogues>();
            Sys.ASStandard = Music = FlowScene.Music(root, "Dialogue Music", "dialogue-theme");
            Sys.ButtonAudioOn = Child(root, "AudioOn");
            Sys.ButtonAudioOff = Child(root, "AudioOff");
            Popup = Sys.Dialog = Add<PopupText>(root, "Popup");
            var p = Popup.gameObject;
            // Creates one child per name, under the popup, in the list's order.
            Popup.CharacterObjects = Array.ConvertAll(new[] { "Madison", "Arkadiusz", "Avril", "Jake", "Lewis", "Medussa", "Thelma" }, n => Child(p, n));
            Popup.TitleLabel = Title = Add<TextMeshProUGUI>(Child(p, "TitleBar"), "Title");
            Line = Add<TextMeshProUGUI>(p, "Line");
            // The line carries a TypewriterText, and the same object is given to the popup as its
            // typewriter.
            Line.gameObject.AddComponent<TypewriterText>();
            Popup.TextMeshTypeWriter = Line.gameObject;
            Popup.ButtonContinue = Child(p, "Continue");
            Popup.ButtonSkip = Child(p, "Skip");
            // The answers start hidden. The Correct and Wrong images sit on the popup, beside the
            // answers rather than inside them.
            var answers = Popup.AnswersPicker = Add<Answers>(p, "Answers", false);
            answers.Answer1TextMesh = Add<TextMeshProUGUI>(answers.gameObject, "A1");
            answers.Answer2TextMesh = Add<TextMeshProUGUI>(answers.gameObject, "A2");
            answers.Answer3TextMesh = Add<TextMeshProUGUI>(answers.gameObject, "A3");
            answers.ImageCorrect = Child(p, "Correct", false);
            answers.ImageWrong = Child(p, "Wrong", false);
            // The loot box starts hidden, with no loot entries and with its own caption and value
            // texts.
            var loot = Popup.Loot = Add<LootBox>(p, "Loot", false);
            loot.loots = new Loot[0];
            loot.caption = Add<TextMeshProUGUI>(loot.gameObject, "Caption");
            loot.value = Add<TextMeshProUGUI>(loot.gameObject, "Value");
            Popup.LastRewardText = Add<TextMeshProUGUI>(p, "Reward");
            root.SetActive(true);
        }
    }

    /// <summary>A level with the timed skip button, its progress bars and, optionally, the confirmation window.</summary>
    public class SkipLevel
    {
        public SkipButton Skip;
        public ProgressBar Bar;
        public GameObject Window;
        public Button Yes, No;

        /// <summary>
        /// The level is built at once in the active scene, without a scene load. The root is
        /// activated before the constructor returns, so Awake has already run.
        /// </summary>
        public SkipLevel(bool withConfirmWindow)
        {
            var r = Root("Level");
            var b = Add<Button>(r, "SkipButton");
            Skip = b.gameObject.AddComponent<SkipButton>();
            Skip.button = b;
            b.onClick.AddListener(Skip.OnClick);
            Skip.Modelo = Add<Image>(b.gameObject, "Modelo");
            Skip.TxtPct = Add<Text>(b.gameObject, "Pct");
            Skip.TxtLoading = Add<Text>(b.gameObject, "Loading");
            Skip.TxtSkip = Add<Text>(b.gameObject, "SkipText");
            Skip.soundManager = Add<SoundManager>(r, "Sounds");
            Skip.soundManager.clips = new AudioClip[0];
            Bar = Add<ProgressBar>(r, "Progress");
            Bar.ModeloHorizontal = Add<Image>(Bar.gameObject, "H");
            Bar.ModeloCircular = Add<Image>(Bar.gameObject, "C");
            Bar.txtHorizontal = Add<Text>(Bar.gameObject, "TH");
            Bar.txtCircular = Add<Text>(Bar.gameObject, "TC");
            Bar.TimeInterval = 2f;
            // Without the window, Window, Yes and No stay null; the test that passes false clicks
            // only the skip button.
            if (withConfirmWindow)
            {
                var holder = Add<ConfirmSkipContainer>(r, "IMGConfirmSkip");
                var confirm = Add<ImageConfirmSkip>(holder.gameObject, "Window");
                // holder.Window, holder.Container, confirm.Container and Window are all the same
                // object, which holds the Yes and No buttons.
                holder.Window = holder.Container = confirm.Container = Window = confirm.gameObject;
                confirm.ButtonYes = Yes = Add<Button>(Window, "Yes");
                confirm.ButtonNo = No = Add<Button>(Window, "No");
            }
            r.SetActive(true);
        }
    }

    /// <summary>The prologue: the typewriter text and its Next and Skip buttons, found by name.</summary>
    public class PrologueRoom
    {
        public Prologue Prologue;
        public TMP_Text Text;
        public GameObject Next;

        public PrologueRoom()
        {
            var r = Root("Prologue");
            // The children's names must stay ButtonNext and ButtonSkip for the lookup by name.
            // Only Next is kept in a field, because the tests call Skip directly.
            Next = Child(r, "ButtonNext");
            Child(r, "ButtonSkip");
            Text = Add<TextMeshProUGUI>(r, "Dialogue");
            Text.gameObject.AddComponent<TypewriterText>();
            // Prologue is added after its children exist, and the root turns on last.
            Prologue = r.AddComponent<Prologue>();
            r.SetActive(true);
        }
    }
}
