// Test helper: builds the objects of the minigame scenes (Half, RoomPuzzle, Boxtrap, Pincho) as the
// inspector wires them, and drives the pointer and clock.
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class MinigameScene
{
    /// <summary>
    /// Rebuilds the shared state the tests rely on. It loads GameContent, resets EngineLoop and
    /// adds a camera so Camera.main resolves. It then replaces SessionPlayerProfile.active with a
    /// new profile and returns that same instance, so tests read coin and score changes straight
    /// from it.
    /// </summary>
    public static SessionPlayerProfile.PlayerProfile Profile(string id, int coins = 0)
    {
        GameContent.Use();
        EngineLoop.Reset();
        MainCamera();
        return SessionPlayerProfile.active = new SessionPlayerProfile.PlayerProfile { id = id, coins = coins };
    }

    /// <summary>
    /// Camera.main finds a camera by this tag, and ClickWorld goes through Camera.main.
    /// </summary>
    public static void MainCamera() => new GameObject("Main Camera", typeof(Camera)).tag = "MainCamera";

    /// <summary>
    /// Parents with worldPositionStays false, so the child keeps its default local transform. The
    /// active flag is applied after parenting. Creating an object inactive lets callers wire fields
    /// before Unity runs Awake and OnEnable on its components.
    /// </summary>
    public static GameObject Obj(string name, Component parent = null, bool active = true, params Type[] types)
    {
        var go = new GameObject(name, types);
        if (parent != null) go.transform.SetParent(parent.transform, false);
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// The RectTransform is added alongside T, so UI components sit in a UI layout rather than a
    /// plain Transform.
    /// </summary>
    public static T UI<T>(string name, Component parent = null) where T : Component
        => Obj(name, parent, true, typeof(RectTransform), typeof(T)).GetComponent<T>();

    public static Text Text(string name, Component parent = null) => UI<Text>(name, parent);
    public static TMP_Text Tmp(string name, Component parent = null) => UI<TextMeshProUGUI>(name, parent);

    /// <summary>
    /// Converts seconds to frames at 60 per second, rounded up, then adds two frames. For example,
    /// Wait(1) runs 62 steps and Wait(4) runs 242.
    /// </summary>
    public static void Wait(float seconds) => EngineLoop.Run((int)Math.Ceiling(seconds * 60) + 2);

    /// <summary>A left click at a screen point, pressed for one frame and released on the next.</summary>
    public static void ClickScreen(Vector3 screen)
    {
        Input.MoveMouse(screen);
        Input.Press(KeyCode.Mouse0);
        // The button stays down for one whole step, so code polling that frame sees the press. The
        // release then gets its own step.
        EngineLoop.Step();
        Input.Release(KeyCode.Mouse0);
        EngineLoop.Step();
    }

    /// <summary>
    /// Projects the object's world position through Camera.main, so MainCamera (called by Profile)
    /// must exist first.
    /// </summary>
    public static void ClickWorld(GameObject go) => ClickScreen(Camera.main.WorldToScreenPoint(go.transform.position));

    /// <summary>
    /// Reads the stored profile by id, not the in-memory active one, so assertions check what was
    /// actually persisted.
    /// </summary>
    public static SessionPlayerProfile.PlayerProfile Saved(string id) => SessionPlayerProfile.ReadPlayer(id);

    // ---- Half
    public static HalfLoader Halves()
    {
        var go = Obj("HalfLoader", null, false);
        var h = go.AddComponent<HalfLoader>();
        h.LabelLevel = Text("LabelLevel");
        h.LabelObjects = Text("LabelObjects");
        h.LabelTutorial = Text("LabelTutorial");
        // The box template carries HalfHover and a 2D collider. It is left inactive, as are the
        // other prefabs here.
        h.BoxNormalPrefab = Obj("BoxNormal", null, false, typeof(HalfHover), typeof(BoxCollider2D));
        h.BoxSelectedPrefab = Obj("BoxSelected", null, false);
        h.ConfirmPanel = Obj("ConfirmPanel");
        h.ImageQuit = Obj("ImageQuit");
        h.MatchParticlesPrefab = Obj("MatchParticles", null, false);
        h.overlay = Obj("overlay");
        // Every LevelComplete field is a child of lc, so the whole window hangs under one object.
        var lc = Obj("LevelComplete").AddComponent<LevelCompleteHalf>();
        lc.window = UI<Image>("window", lc);
        lc.message = Tmp("message", lc).gameObject;
        lc.panel = Obj("panel", lc);
        lc.LabelLevel = Tmp("LabelLevel", lc);
        lc.LabelScorePlus = Tmp("LabelScorePlus", lc);
        lc.LabelScoreTotal = Tmp("LabelScoreTotal", lc);
        lc.overlay = Obj("overlay", lc);
        lc.bkParticles = Obj("bkParticles", lc);
        h.LevelComplete = lc;
        // The Retry button is a child of the loader, which is how transform.Find("Retry") reaches
        // it. Its click calls RetryLevel.
        UI<Button>("Retry", h).onClick.AddListener(h.RetryLevel);
        go.SetActive(true);
        return h;
    }

    // ---- RoomPuzzle
    public static Sprite Blank(int w, int h) => Sprite.Create(new Texture2D(w, h), new Rect(0, 0, w, h), new Vector2(0.5f, 0.5f));

    /// <summary>
    /// Builds a puzzle scene with photoCount photos, each a blank 350 by 350 sprite.
    /// </summary>
    public static PuzzleManager Puzzle(int photoCount)
    {
        var go = Obj("PuzzleManager", null, false);
        var pm = go.AddComponent<PuzzleManager>();
        pm.completedImage = UI<Image>("completedImage");
        pm.container = UI<Canvas>("Canvas");
        pm.ConfirmPanel = Obj("ConfirmPanel");
        pm.WindowQuit = Obj("WindowQuit");
        pm.WindowReset = Obj("WindowReset");
        pm.WindowSkip = Obj("WindowSkip");
        pm.WindowHelp = Obj("WindowHelp", null, false);
        pm.overlay = Obj("overlay");
        pm.clickToContinue = Obj("clickToContinue");
        pm.labelCoins = Tmp("labelCoins");
        pm.labelPrizeCoins = Tmp("labelPrizeCoins");
        pm.controlButtons = new[] { UI<Button>("ButtonCheck"), UI<Button>("ButtonReset") };
        pm.BorderLeft = UI<Image>("BorderLeft");
        pm.BorderRight = UI<Image>("BorderRight");
        pm.BorderTop = UI<Image>("BorderTop");
        pm.BorderBot = UI<Image>("BorderBot");
        pm.photos = new SpriteRenderer[photoCount];
        for (int i = 0; i < photoCount; i++)
        {
            pm.photos[i] = Obj("photo" + i, null, true, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
            pm.photos[i].sprite = Blank(350, 350);
        }
        // The tile prefab: PuzzleTile and DraggablePiece over the image, border, highlight and arrow.
        var tile = UI<PuzzleTile>("Tile");
        // DraggablePiece sits on the same object as PuzzleTile, so every copy of the prefab
        // carries both.
        tile.gameObject.AddComponent<DraggablePiece>();
        tile.image = UI<Image>("image", tile);
        tile.border = UI<Image>("border", tile);
        tile.hl = UI<Image>("hl", tile);
        tile.arrow = Obj("arrow", tile, false, typeof(RectTransform)).GetComponent<RectTransform>();
        // The template itself stays active at the root, outside container, so Tiles never counts
        // it.
        pm.prefabTile = tile.gameObject;

        // Wired like LevelCompleteHalf, plus a GotoHideout button.
        var lc = Obj("LevelComplete").AddComponent<LevelCompletePuzzle>();
        lc.window = UI<Image>("window", lc);
        lc.message = Tmp("message", lc).gameObject;
        lc.panel = Obj("panel", lc);
        lc.LabelLevel = Tmp("LabelLevel", lc);
        lc.LabelScorePlus = Tmp("LabelScorePlus", lc);
        lc.LabelScoreTotal = Tmp("LabelScoreTotal", lc);
        lc.overlay = Obj("overlay", lc);
        lc.bkParticles = Obj("bkParticles", lc);
        lc.GotoHideoutButton = Obj("GotoHideout", lc);
        pm.levelComplete = lc;
        go.SetActive(true);
        return pm;
    }

    /// <summary>
    /// Searches only under container, so tiles placed elsewhere, such as the root-level template,
    /// are excluded.
    /// </summary>
    public static PuzzleTile[] Tiles(PuzzleManager pm) => pm.container.GetComponentsInChildren<PuzzleTile>();

    /// <summary>
    /// Routes the click through EventSystem.Click on the component's GameObject.
    /// </summary>
    public static void ClickUI(Component c) => UnityEngine.EventSystems.EventSystem.Click(c.gameObject);

    /// <summary>Moves every tile home with the player's two clicks: the tile, then the one in its slot.</summary>
    public static void Solve(PuzzleManager pm)
    {
        // The tile array is fetched once, but curPos is read live. The second lookup runs after
        // the first click, so it finds whichever tile occupies the target slot at that moment.
        var tiles = Tiles(pm);
        foreach (var t in tiles)
            if (t.curPos != t.TargetPosition)
            {
                ClickUI(t);
                ClickUI(Array.Find(tiles, u => u.curPos == t.TargetPosition));
            }
    }

    // ---- Boxtrap
    public static BoxtrapLevelSelect Boxtrap()
    {
        // LabelLevel and LabelScore are the canvas's first two children. PopScore copies spawned
        // into the same canvas follow them.
        var canvas = UI<Canvas>("Canvas");
        var ui = Obj("UIController", null, false).AddComponent<BoxtrapUIController>();
        ui.Menu = Obj("Menu");
        ui.SelectLevelButton = Obj("SelectLevelButton");
        ui.LabelLevel = Text("LabelLevel", canvas);
        ui.LabelScore = Text("LabelScore", canvas);
        ui.PopScorePrefab = Obj("PopScore", null, false, typeof(RectTransform), typeof(Text));
        ui.Board = Obj("Board").AddComponent<BoxtrapBoard>();
        // The level select and its panel both start inactive. Only the select is switched on here.
        var select = Obj("LevelSelect", null, false).AddComponent<BoxtrapLevelSelect>();
        select.panel = Obj("panel", null, false);
        select.board = ui.Board;
        select.field = UI<Dropdown>("Dropdown");
        select.uicontroller = ui;
        ui.gameObject.SetActive(true);
        select.gameObject.SetActive(true);
        return select;
    }

    /// <summary>The scene's skip button, as SkipButton.Awake expects it wired.</summary>
    public static SkipButton Skip()
    {
        // The button stays inactive until every field is assigned.
        var go = Obj("SkipButton", null, false);
        var skip = go.AddComponent<SkipButton>();
        skip.button = UI<Button>("Button", skip);
        skip.Modelo = UI<Image>("Modelo", skip);
        skip.TxtPct = Text("TxtPct", skip);
        skip.TxtLoading = Text("TxtLoading", skip);
        skip.TxtSkip = Text("TxtSkip", skip);
        go.SetActive(true);
        return skip;
    }

    // ---- Pincho
    public static LevelCompletePincho PinchoComplete()
    {
        // Unlike the other builders, the component is added to an already active object, so its
        // fields are set after its Awake has run. Start comes later, on a step.
        var lc = Obj("LevelComplete").AddComponent<LevelCompletePincho>();
        Obj("LevelCompletePanel", lc, false);
        lc.window = UI<Image>("window", lc);
        // The window starts hidden.
        lc.window.gameObject.SetActive(false);
        lc.message = Tmp("message", lc).gameObject;
        lc.LabelScorePlus = Tmp("LabelScorePlus", lc);
        lc.LabelScoreTotal = Tmp("LabelScoreTotal", lc);
        lc.VictoryParticles1 = Obj("p1", lc);
        lc.VictoryParticles2 = Obj("p2", lc);
        lc.VictoryParticles3 = Obj("p3", lc);
        return lc;
    }
}
