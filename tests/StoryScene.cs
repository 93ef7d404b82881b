// Test fixtures for the dialogue, story and mode-select tests: the SysDialogues, Story and ModeSelect
// scenes built in code as the inspector wires them (objects wired while inactive, then woken).
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using LoadSceneMode = UnityEngine.SceneManagement.LoadSceneMode;
using USceneManager = UnityEngine.SceneManagement.SceneManager;

public static class StoryScene
{
    /// <summary>
    /// Holds the built dialogue objects so tests can read labels, portraits and buttons directly.
    /// Most fields are the same objects that BuildDialogues assigns to the PopupText, Answers,
    /// LootBox and SysDialogues fields.
    /// </summary>
    public sealed class DialogueRig
    {
        public SysDialogues Sys;
        public PopupText Popup;
        public TMP_Text Text, Title, Reward, LootCaption;
        public Answers Picker;
        public LootBox Loot;
        public GameObject Continue, Skip, AudioOn, AudioOff, Correct, Wrong;
        public GameObject[] Portraits;
        public AudioSource Music;
    }

    /// <summary>Builds a scene's objects when it loads, as its scene file holds them, before the loader's initializers run.</summary>
    public static void OnLoad(string scene, Action build)
    {
        // The handler starts as null so the lambda can refer to itself and unsubscribe. It acts
        // once, on the first load whose name matches, and ignores every other scene.
        UnityAction<UnityEngine.SceneManagement.Scene, LoadSceneMode> handler = null;
        handler = (loaded, mode) =>
        {
            if (loaded.name != scene) return;
            USceneManager.sceneLoaded -= handler;
            // The loaded scene is made active while build runs, so new GameObjects are created in
            // it rather than in the previously active scene. The previous scene is restored
            // afterwards.
            var before = USceneManager.GetActiveScene();
            USceneManager.SetActiveScene(loaded);
            build();
            USceneManager.SetActiveScene(before);
        };
        USceneManager.sceneLoaded += handler;
    }

    /// <summary>
    /// Makes a fresh profile with only its id set, makes it active and writes it, so later
    /// ReadPlayer calls find it.
    /// </summary>
    public static SessionPlayerProfile.PlayerProfile Player(string id)
    {
        var profile = new SessionPlayerProfile.PlayerProfile { id = id };
        SessionPlayerProfile.active = profile;
        SessionPlayerProfile.WritePlayer(profile);
        return profile;
    }

    public static GameObject Root(string name)
    {
        // Roots start inactive, so components added while wiring do not run Awake or OnEnable
        // before their fields are set. Each Build method activates its root last.
        var go = new GameObject(name, typeof(RectTransform));
        go.SetActive(false);
        return go;
    }

    /// <summary>
    /// Components are added after SetActive, so under an inactive root they wait until the root
    /// wakes. Passing active as false keeps a child hidden even after that.
    /// </summary>
    public static GameObject Child(GameObject parent, string name, bool active = true, params Type[] components)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent.transform, false);
        go.SetActive(active);
        foreach (var c in components) go.AddComponent(c);
        return go;
    }

    static TMP_Text Label(GameObject parent, string name, bool active = true) =>
        Child(parent, name, active, typeof(TextMeshProUGUI)).GetComponent<TMP_Text>();

    /// <summary>
    /// Gives the source a one-sample clip and sets it to loop; BuildStory turns looping back off
    /// for its sounds.
    /// </summary>
    public static AudioSource Music(GameObject parent, string name)
    {
        var source = Child(parent, name, true, typeof(AudioSource)).GetComponent<AudioSource>();
        source.clip = AudioClip.Create(name, 1, 1, 1, false);
        source.loop = true;
        return source;
    }

    /// <summary>
    /// Adds a SuperInitializer whose HajimeteEvent calls the given start method; loading the scene
    /// starts these fixtures through it.
    /// </summary>
    static SuperInitializer Initializer(GameObject root, UnityAction hajimete)
    {
        var init = root.AddComponent<SuperInitializer>();
        init.HajimeteEvent = new UnityEvent();
        init.HajimeteEvent.AddListener(hajimete);
        return init;
    }

    /// <summary>The SysDialogues scene's root: its dialogue popup with portraits, typewriter, answer picker, loot box and buttons.</summary>
    public static DialogueRig BuildDialogues()
    {
        // A SoundManager with an empty clip list is woken before the dialogue root is built.
        var sound = Root("SoundManager");
        sound.AddComponent<SoundManager>().clips = new AudioClip[0];
        sound.SetActive(true);

        var root = Root("SysDialogues");
        var r = new DialogueRig { Sys = root.AddComponent<SysDialogues>() };
        var dialog = Child(root, "Dialog");
        r.Popup = dialog.AddComponent<PopupText>();
        // Seven portraits in this order. The tests expect index 0 to show for MADISON and index 1
        // for ARKADIUSZ.
        r.Portraits = new[] { "Madison", "Arkadiusz", "Avril", "Jake", "Lewis", "Medussa", "Thelma" }
            .Select(n => Child(dialog, n)).ToArray();
        r.Popup.CharacterObjects = r.Portraits;
        // Title is a child of TitleBox; a test checks that this box, the title's parent, is hidden
        // for a line with no character.
        r.Popup.TitleLabel = r.Title = Label(Child(dialog, "TitleBox"), "Title");
        // One object carries both the TMP text and TypewriterText, and it is handed to the popup
        // as a GameObject.
        var typewriter = Child(dialog, "Typewriter", true, typeof(TextMeshProUGUI), typeof(TypewriterText));
        r.Text = typewriter.GetComponent<TMP_Text>();
        r.Popup.TextMeshTypeWriter = typewriter;
        r.Popup.ButtonContinue = r.Continue = Child(dialog, "Continue");
        r.Popup.ButtonSkip = r.Skip = Child(dialog, "Skip");

        // The picker starts inactive, and so do Correct and Wrong. Those two sit beside the picker
        // under Dialog, not inside it, so hiding the picker leaves them visible.
        var picker = Child(dialog, "Answers", false);
        r.Popup.AnswersPicker = r.Picker = picker.AddComponent<Answers>();
        r.Picker.Answer1TextMesh = Label(picker, "Answer1");
        r.Picker.Answer2TextMesh = Label(picker, "Answer2");
        r.Picker.Answer3TextMesh = Label(picker, "Answer3");
        r.Picker.ImageCorrect = r.Correct = Child(dialog, "Correct", false);
        r.Picker.ImageWrong = r.Wrong = Child(dialog, "Wrong", false);

        var box = Child(dialog, "LootBox", false);
        r.Popup.Loot = r.Loot = box.AddComponent<LootBox>();
        // One inactive Loot per action, captioned with the action name plus " up". For example HP
        // gives "HP up", the caption the tests expect.
        r.Loot.loots = new[] { LootAction.HP, LootAction.ATTACK, LootAction.POWERUP }.Select(a =>
        {
            var loot = Child(box, a.ToString(), false).AddComponent<Loot>();
            loot.Action = a;
            loot.Caption = a + " up";
            return loot;
        }).ToArray();
        r.Loot.caption = r.LootCaption = Label(box, "Caption");
        r.Loot.value = Label(box, "Value");
        r.Popup.LastRewardText = r.Reward = Label(dialog, "Reward");

        r.Sys.Dialog = r.Popup;
        r.Sys.ASStandard = r.Music = Music(root, "Dialogue Music");
        r.Sys.ButtonAudioOn = r.AudioOn = Child(root, "AudioOn");
        r.Sys.ButtonAudioOff = r.AudioOff = Child(root, "AudioOff");
        // Everything is wired before the root wakes.
        root.SetActive(true);
        return r;
    }

    /// <summary>
    /// Makes count active children named name plus index, for example Text0 to Text31, each with
    /// the given component.
    /// </summary>
    static GameObject[] Many(GameObject root, string name, int count, Type component) =>
        Enumerable.Range(0, count).Select(i => Child(root, name + i, true, component)).ToArray();

    /// <summary>The Story scene: a StoryController with every picture, text, effect and sound its groups index, started by the scene's SuperInitializer.</summary>
    public static StoryController BuildStory()
    {
        // Array sizes are 14 backgrounds, 32 texts, 10 characters and 9 extras. The tests index up
        // to background 13 and text 11, so smaller arrays would put those indices out of range.
        var root = Root("Story");
        var story = root.AddComponent<StoryController>();
        story.backgrounds = Many(root, "Background", 14, typeof(Image));
        story.texts = Many(root, "Text", 32, typeof(TextMeshProUGUI)).Select(g => g.GetComponent<TMP_Text>()).ToArray();
        story.characters = Many(root, "Character", 10, typeof(Image));
        story.extra = Many(root, "Extra", 9, typeof(Image));
        story.frame = Child(root, "Frame");
        var name = Child(root, "CharName");
        story.charNameBox = name.AddComponent<CharNameBox>();
        story.charNameBox.text = Label(name, "Name");
        story.decorations = new[] { Child(root, "Decoration", false) };
        // Three looping music tracks and four sounds set not to loop.
        story.musics = new[] { Music(root, "story"), Music(root, "story-dark"), Music(root, "story-ending") };
        story.sounds = Enumerable.Range(0, 4).Select(i => Music(root, "Sound" + i)).ToArray();
        foreach (var sound in story.sounds) sound.loop = false;
        // Hajimete is wired to the initializer, so loading the scene starts the story; a test that
        // builds the story directly calls Hajimete itself.
        Initializer(root, story.Hajimete);
        root.SetActive(true);
        return story;
    }

    /// <summary>The ModeSelect scene: the tutorial selector with its buttons, the global click sound and the opening music.</summary>
    public static TutorialSelectButton BuildModeSelect()
    {
        var root = Root("ModeSelect");
        var selector = root.AddComponent<TutorialSelector>();
        // The buttons call ShowTutorial and PlayDirect through onClick, so clicks sent by tests
        // reach them. The tests find these buttons and the GlobalClickSound1 and opening sources
        // by GameObject name, so those names must stay.
        selector.buttonShowTutorial = Child(root, "ShowTutorial", true, typeof(Button));
        selector.buttonShowTutorial.GetComponent<Button>().onClick.AddListener(selector.ShowTutorial);
        selector.buttonPlayDirect = Child(root, "PlayDirect", true, typeof(Button));
        selector.buttonPlayDirect.GetComponent<Button>().onClick.AddListener(selector.PlayDirect);
        Music(root, "GlobalClickSound1");
        Music(root, "opening");
        var lesson = Child(root, "Lesson1").AddComponent<TutorialSelectButton>();
        // Completed starts hidden; the tests expect SetCompleted(true) to show it.
        lesson.completed = Child(lesson.gameObject, "Completed", false, typeof(Image)).GetComponent<Image>();
        Initializer(root, selector.Hajimete);
        root.SetActive(true);
        return lesson;
    }
}
