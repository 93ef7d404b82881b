// Test fixture: builds the match-3 "Session" scene in code, as its inspector wires it: the level editor, the
// board with its controllers, pools and piece sets, the oracle with its windows, and a main camera. Build()
// returns the wired objects with the scene still asleep; Start() wakes it and runs the first frame, which
// starts the level the profile asks for (BoardLayoutEditor.Start). Prefab templates are active objects under
// an inactive "Prefabs" root, so a test may add components to them before the pools first use them.
using System;
using System.Linq;
using Effekseer;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SessionScene
{
    /// <summary>
    /// Root holds every scene object and stays inactive until Start; Prefabs is the inactive root
    /// for all pool and entry templates.
    /// </summary>
    public GameObject Root, Prefabs;
    public Camera Camera;
    /// <summary>
    /// Shortcuts to the scene's main parts, kept so tests need not search the hierarchy.
    /// </summary>
    public BoardLayoutEditor Editor;
    public SessionBoard Board;
    public Oracle Oracle;
    public TutorialBook Book;
    public MenuMoreOptions More;
    /// <summary>Candy i is ShapeType i; tile i is BackgroundSet.Entry i; extra i is ShapeType i (0 and 1 are the walls).</summary>
    public GameObject[] CandyPrefabs, TilePrefabs, ExtraPrefabs;

    // ---------------------------------------------------------------- profile

    /// <summary>Writes a fresh profile with the given id and makes it the active one (the board re-reads it from disk).</summary>
    public static SessionPlayerProfile.PlayerProfile UseProfile(string id = "TESTER", Action<SessionPlayerProfile.PlayerProfile> setup = null)
    {
        // Scene and afterHideoutScene are set to M3 before setup runs, so setup may still change
        // them.
        var p = new SessionPlayerProfile.PlayerProfile { id = id, scene = Scene.M3, afterHideoutScene = Scene.M3 };
        setup?.Invoke(p);
        // The profile is written to disk and also made active in memory.
        SessionPlayerProfile.WritePlayer(p);
        SessionPlayerProfile.active = p;
        return p;
    }

    // ---------------------------------------------------------------- driving

    /// <summary>Builds the scene and runs its first frame: level lastM3level (or the profile's lesson) starts.</summary>
    public static SessionScene Play()
    {
        // Build leaves the scene asleep; Start wakes it and runs its first frame.
        var s = Build();
        s.Start();
        return s;
    }

    public void Start()
    {
        // Activating Root wakes every component under it at once, all fields already wired; the
        // one Step is the first frame, in which the level starts.
        Root.SetActive(true);
        EngineLoop.Step();
    }

    /// <summary>Loads level n as the level editor does (normal mode) and lets one frame pass.</summary>
    public void LoadLevel(int n)
    {
        // Reads level n through the editor and lets one frame pass for it to take effect.
        Editor.ReadLevel(n);
        EngineLoop.Step();
    }

    /// <summary>
    /// Shorthand for running n frames.
    /// </summary>
    public static void Frames(int n) => EngineLoop.Run(n);

    /// <summary>
    /// Runs frames until the board is still: no empty cell, no falling or locked piece, no match waiting. Fixed
    /// pieces are not asked about locks: a reshuffle (PotentialMatches.RefillBoard) leaves them locked.
    /// </summary>
    public void Settle(int maxFrames = 600)
    {
        // Stops at the first still frame or after maxFrames, whichever comes first; hitting the
        // limit does not fail, so a caller that needs a still board checks IsSettled itself. Two
        // more frames always run afterwards.
        for (int i = 0; i < maxFrames && !IsSettled(); i++) EngineLoop.Step();
        EngineLoop.Run(2);
    }

    public bool IsSettled()
    {
        // Only visible cells are checked: an empty, falling or locked cell means the board is not
        // still, a locked fixed piece does not.
        for (int r = 0; r < Board.Rows; r++)
            for (int c = 0; c < Board.Columns; c++)
                if (Board.IsVisibleCell(r, c) && (Board.IsFreeCell(r, c) || Board.IsFalling(r, c) || (Board.IsLocked(r, c) && !Board.IsFixed(r, c))))
                    return false;
        // With every cell still, the board is settled only if no match is left standing.
        return !HasStandingMatch();
    }

    /// <summary>Points at the cell's tile and clicks the left button for one frame.</summary>
    public void ClickCell(int row, int col)
    {
        // Points the mouse at the tile's screen position as seen by the main camera.
        Input.MoveMouse(Camera.WorldToScreenPoint(Board.GetBackground(row, col).transform.position));
        // The press and the release each take a frame, so a click spans two frames.
        Input.Press(KeyCode.Mouse0);
        EngineLoop.Step();
        Input.Release(KeyCode.Mouse0);
        EngineLoop.Step();
    }

    /// <summary>Clicks two neighbouring cells, lets the swap animation end and the analyzer take the match (if any) in the next frame.</summary>
    public void SwapCells(int r1, int c1, int r2, int c2)
    {
        // The piece is taken before clicking because after the swap the first cell holds a
        // different object.
        GameObject piece = Board[r1, c1];
        ClickCell(r1, c1);
        ClickCell(r2, c2);
        // Waits up to 120 frames while that piece is still being swapped.
        for (int i = 0; i < 120 && Board.swapper.IsSwappingShape(piece); i++) EngineLoop.Step();
        // One more frame lets the analyzer take the match, if any.
        EngineLoop.Step();
    }

    public ShapeType TypeAt(int row, int col) => Board[row, col].GetComponent<Shape>().Type;

    /// <summary>Finds a swap that matches, as (row1, col1, row2, col2), trying every cell against its right and upper neighbour.</summary>
    public (int, int, int, int) FindSwap()
    {
        // Scans row by row from (0,0), trying each cell with its right neighbour first, then its
        // upper one, and returns the first swap that matches.
        for (int r = 0; r < Board.Rows; r++)
            for (int c = 0; c < Board.Columns; c++)
                foreach ((int r2, int c2) in new[] { (r, c + 1), (r + 1, c) })
                {
                    // Both cells must be matchable before a swap is tried.
                    if (!Board.IsMatchableCell(r, c) || !Board.IsMatchableCell(r2, c2)) continue;
                    GameObject a = Board[r, c], b = Board[r2, c2];
                    // The swap is tried on the board data and undone straight after, so the board
                    // is left as it was whether it matches or not.
                    Board.Swap(a, b);
                    bool match = Board.GetMatches(a).MatchedCandy.Any() || Board.GetMatches(b).MatchedCandy.Any();
                    Board.Swap(a, b);
                    if (match) return (r, c, r2, c2);
                }
        // (-1, -1, -1, -1) when no swap on the board matches.
        return (-1, -1, -1, -1);
    }

    public bool HasStandingMatch()
    {
        for (int r = 0; r < Board.Rows; r++)
            for (int c = 0; c < Board.Columns; c++)
                if (Board.IsMatchableCell(r, c) && Board.GetMatches(Board[r, c]).MatchedCandy.Any()) return true;
        return false;
    }

    /// <summary>Replaces the candy in a cell with a candy of the given type, as if the refill had dropped it there.</summary>
    public void PutCandy(int row, int col, ShapeType type)
    {
        // The old piece, if any, goes back to its pool before the cell is cleared and the new
        // candy of that type index is placed.
        Board[row, col]?.ReturnToSuperPool();
        Board[row, col] = null;
        Board.InstantiateAndPlaceNewCandy(row, col, (int)type);
    }

    /// <summary>
    /// Paints a whole board so that no cell matches (a pattern of period 3 in both directions), except what
    /// the caller paints afterwards.
    /// </summary>
    public void PaintNoMatch()
    {
        // Colour (r + c) % 3 puts Blue, Green, Orange along row 0 and Green, Orange, Blue along
        // row 1, so any three cells in a row or column hold three different colours.
        ShapeType[] colours = { ShapeType.Blue, ShapeType.Green, ShapeType.Orange };
        for (int r = 0; r < Board.Rows; r++)
            for (int c = 0; c < Board.Columns; c++)
                if (Board.IsVisibleCell(r, c) && (Board.IsFreeCell(r, c) || ShapeTypeUtilities.IsRegularShape(TypeAt(r, c))))
                    PutCandy(r, c, colours[(r + c) % 3]);
    }

    /// <summary>Replaces the level's goals and re-applies the layout through the editor, as its tile-set dropdown does.</summary>
    public void SetGoals(params (SessionGoalManager.SessionGoalType type, int count)[] goals)
    {
        // Goals are stored in the layout as (type as int, count) pairs.
        Board.layout.Goals.Clear();
        foreach (var g in goals) Board.layout.Goals.Add(((int)g.type, g.count));
        // Re-applying the layout through the editor makes the new goals take effect; one frame
        // lets them show.
        Editor.OnTilesetChanged(Board.layout.TileSet);
        EngineLoop.Step();
    }

    /// <summary>
    /// Paints a board without matches, then a line of `length` pieces of `type` along `row` from `col`, whose
    /// middle piece sits one row up: the returned swap brings it down and completes the line.
    /// </summary>
    public (int, int, int, int) ArrangeLine(int row, int col, int length, ShapeType type)
    {
        PaintNoMatch();
        // The gap is col + length / 2: ArrangeLine(5, 0, 3) fills (5,0) and (5,2), puts the third
        // piece at (6,1) and returns the swap (5,1) with (6,1).
        int gap = col + length / 2;
        for (int c = col; c < col + length; c++)
            if (c != gap) PutCandy(row, c, type);
        // The line's missing piece goes one row up from the gap; for an even length the gap lies
        // right of centre.
        PutCandy(row + 1, gap, type);
        return (row, gap, row + 1, gap);
    }

    /// <summary>Arranges a line and swaps it in.</summary>
    public void MatchLine(int row, int col, int length, ShapeType type)
    {
        var (r1, c1, r2, c2) = ArrangeLine(row, col, length, type);
        // The returned swap is clicked in, so the line matches.
        SwapCells(r1, c1, r2, c2);
    }

    // ---------------------------------------------------------------- building blocks

    GameObject Go(string name, GameObject parent, bool active = true)
    {
        var g = new GameObject(name);
        // worldPositionStays is false, so the child keeps its local position at zero under the
        // parent; with no parent the object stays at the top level.
        if (parent != null) g.transform.SetParent(parent.transform, false);
        // Deactivation comes after parenting, so the object itself is inactive wherever it sits.
        if (!active) g.SetActive(false);
        return g;
    }

    /// <summary>
    /// Creates the object and returns the new component instead of the object.
    /// </summary>
    T Add<T>(string name, GameObject parent, bool active = true) where T : Component => Go(name, parent, active).AddComponent<T>();

    /// <summary>
    /// Names the objects name0, name1 and so on; they are inactive unless asked otherwise.
    /// </summary>
    GameObject[] Many(string name, GameObject parent, int n, bool active = false)
        => Enumerable.Range(0, n).Select(i => Go(name + i, parent, active)).ToArray();

    TMP_Text Label(string name, GameObject parent) => Add<TextMeshProUGUI>(name, parent);

    /// <summary>A label inside its own row object, as the victory window toggles label.transform.parent.</summary>
    TMP_Text RowLabel(string name, GameObject parent) => Label(name, Go(name + "Row", parent));

    /// <summary>
    /// Templates live under the inactive Prefabs root, so they never wake themselves; components
    /// are added in the order given.
    /// </summary>
    GameObject Prefab(string name, params Type[] components)
    {
        var g = Go(name, Prefabs);
        foreach (Type t in components) g.AddComponent(t);
        return g;
    }

    /// <summary>A pooled effect: sprite, particles and an exit sequence holder, which every effect pool's code reads.</summary>
    GameObject Fx(string name) => Prefab(name, typeof(SpriteRenderer), typeof(ParticleSystem), typeof(ParticleSystemRenderer), typeof(SessionSequentiable), typeof(Image));

    SuperPool Pool(string name, GameObject parent, GameObject prefab)
    {
        // Each pool gets its own object under the parent and hands out copies of the given
        // template.
        var pool = Add<SuperPool>(name, parent);
        pool.SetPrefab(prefab);
        return pool;
    }

    /// <summary>
    /// 4410 samples of one channel at 44100 Hz, a clip of a tenth of a second, not streamed.
    /// </summary>
    static AudioClip Clip(string name) => AudioClip.Create(name, 4410, 1, 44100, false);

    /// <summary>
    /// Each source gets its own clip named after it.
    /// </summary>
    AudioSource Sound(string name, GameObject parent, bool loop = false)
    {
        var a = Add<AudioSource>(name, parent);
        a.clip = Clip(name);
        a.loop = loop;
        return a;
    }

    ParticleSystem Particles(string name, GameObject parent)
    {
        // The renderer is added before the particle system on the same object.
        var g = Go(name, parent);
        g.AddComponent<ParticleSystemRenderer>();
        return g.AddComponent<ParticleSystem>();
    }

    EffekseerEmitter Emitter(string name, GameObject parent) => Add<EffekseerEmitter>(name, parent);

    SessionTrails Trails(string name, GameObject parent)
    {
        // Each trail holds its own pool of particle effects under it.
        var t = Add<SessionTrails>(name, parent);
        t.trailParticlesPool = Pool(name + "Pool", t.gameObject, Fx(name + "Particle"));
        return t;
    }

    SessionFillBar FillBar(string name, GameObject parent)
    {
        // The bar's background, fill and mask are three empty children of its object.
        var b = Add<SessionFillBar>(name, parent);
        b.Background = Go("Background", b.gameObject);
        b.Fill = Go("Fill", b.gameObject);
        b.Mask = Go("Mask", b.gameObject);
        return b;
    }

    Button UiButton(string name, GameObject parent)
    {
        // Every UI button gets an Image as well.
        var b = Add<Button>(name, parent);
        b.gameObject.AddComponent<Image>();
        return b;
    }

    // ---------------------------------------------------------------- the scene

    public static SessionScene Build()
    {
        var s = new SessionScene();
        // Tagged MainCamera so Camera.main finds it; at z -10 it looks at the board from in front.
        s.Camera = new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        s.Camera.transform.position = new Vector3(0f, 0f, -10f);
        // Both roots start inactive: templates never wake, and the scene waits for Start.
        s.Prefabs = new GameObject("Prefabs");
        s.Prefabs.SetActive(false);
        s.Root = new GameObject("Session");
        s.Root.SetActive(false);
        // The order matters: BuildBoard creates the Oracle and the board parts, BuildOracle reads
        // the dashboard, level picker, tutorial and sound made there, and BuildEditor needs both
        // the board's analyzer and the Oracle.
        s.BuildSets();
        s.BuildBoard();
        s.BuildOracle();
        s.BuildEditor();
        return s;
    }

    void BuildSets()
    {
        // One candy template per shape type up to SHAPES_TYPE_COUNT, template i typed as ShapeType
        // i.
        CandyPrefabs = Enumerable.Range(0, SessionBoard.SHAPES_TYPE_COUNT).Select(i =>
        {
            var g = Prefab("candy" + i, typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(SessionSequentiable));
            g.AddComponent<Shape>().Type = (ShapeType)i;
            return g;
        }).ToArray();

        // One tile template per BackgroundSet.Entry, in the order Enum.GetValues gives; TileType
        // sets its tile type.
        TilePrefabs = Enum.GetValues(typeof(BackgroundSet.Entry)).Cast<BackgroundSet.Entry>().Select(e =>
        {
            var g = Prefab("tile" + e, typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(GOLink));
            g.AddComponent<BackgroundTile>().Type = TileType(e);
            if (e == BackgroundSet.Entry.SMELLY_BACKGROUND) g.AddComponent<FishPath>();
            if (e == BackgroundSet.Entry.LEAF) { g.AddComponent<Leaf>(); g.AddComponent<SessionSequentiable>(); }
            // Both button tiles get a button with a callback invoker; the dormant one also gets
            // its dormant part.
            if (e == BackgroundSet.Entry.BUTTON_BASIC || e == BackgroundSet.Entry.BUTTON_DORMANT) { g.AddComponent<SessionButton>(); g.AddComponent<CallbackInvoker>(); }
            if (e == BackgroundSet.Entry.BUTTON_DORMANT) g.AddComponent<ButtonDormant>();
            return g;
        }).ToArray();

        // One extra template per shape type below Size; indices 0 and 1 are walls with no Shape
        // and no collider.
        ExtraPrefabs = Enumerable.Range(0, (int)ShapeType.Size).Select(i =>
        {
            var type = (ShapeType)i;
            if (i < 2) return Prefab(i == 0 ? "wallSolid" : "wallBreak", typeof(SpriteRenderer), typeof(SessionSequentiable));
            var g = Prefab("extra" + type, typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(SessionSequentiable));
            g.AddComponent<Shape>().Type = type;
            if (type == ShapeType.Avatar) g.AddComponent<TrailRenderer>();
            // Crates and rocks get the polygon collider and explosion parts so they can break
            // apart.
            if (type == ShapeType.Crate || type == ShapeType.Rock)
            {
                g.AddComponent<PolygonCollider2D>();
                g.AddComponent<ChildrenMemory>();
                g.AddComponent<Explodable>();
                g.AddComponent<ExplosionForce>();
            }
            // A star gets its open-side image, its own sprite and its particles as children.
            if (type == ShapeType.Star)
            {
                g.AddComponent<StarOpenSide>().openSideImage = Go("openSide", g);
                g.AddComponent<AttachedRenderers>().renderers = new[] { Add<SpriteRenderer>("starImage", g) };
                g.AddComponent<StarAttachedParticles>().particles = new[] { Particles("starParticles", g) };
            }
            return g;
        }).ToArray();
    }

    /// <summary>A board power-up: one child sprite per form, each with its hover hint; its piece type is past every real one.</summary>
    GameObject PowerUpPrefab(bool battle)
    {
        // A sorting group keeps the piece's form sprites drawn together.
        var g = Prefab(battle ? "pibBattle" : "pibBasic", typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(SessionSequentiable), typeof(UnityEngine.Rendering.SortingGroup));
        g.AddComponent<Shape>().Type = ShapeType.Size;
        // Three forms for the battle power-up, four for the basic one, each inactive with its own
        // sprite and hover hint.
        var forms = Enumerable.Range(0, battle ? 3 : 4).Select(i =>
        {
            var f = Go("form" + i, g, false);
            f.AddComponent<SpriteRenderer>();
            f.AddComponent<HintHover>();
            return f;
        }).ToArray();
        if (battle)
        {
            // Only the battle power-up has the highlight particles, inactive at first.
            var b = g.AddComponent<PowerUpBasicBattle>();
            b.shapes = forms;
            b.HLParticles = Go("HLParticles", g, false);
        }
        else g.AddComponent<PowerUpBasicShape>().shapes = forms;
        return g;
    }

    /// <summary>
    /// Maps each tile entry to its tile type; any entry not listed is Normal.
    /// </summary>
    static BackgroundTileType TileType(BackgroundSet.Entry e)
    {
        switch (e)
        {
            case BackgroundSet.Entry.TILE_BACKGROUND: return BackgroundTileType.Basic;
            case BackgroundSet.Entry.EGG_TARGET: return BackgroundTileType.GoldenEggTarget;
            case BackgroundSet.Entry.TINTABLE: return BackgroundTileType.Tinted;
            case BackgroundSet.Entry.SMELLY_BACKGROUND: return BackgroundTileType.FishPath;
            case BackgroundSet.Entry.FORBID_FISHPATH_BACKGROUND: return BackgroundTileType.ForbidFishPath;
            case BackgroundSet.Entry.ELECTRICALPATH_BACKGROUND: return BackgroundTileType.ElectricalPath;
            case BackgroundSet.Entry.STRIPE: return BackgroundTileType.Stripe;
            case BackgroundSet.Entry.STRIPE_SOURCE: return BackgroundTileType.StripeSource;
            case BackgroundSet.Entry.TELEPORT_SOURCE: return BackgroundTileType.TeleportSource;
            case BackgroundSet.Entry.TELEPORT_DESTINATION: return BackgroundTileType.TeleportDestination;
            case BackgroundSet.Entry.BUTTON_BASIC: return BackgroundTileType.Button;
            case BackgroundSet.Entry.ROYAL_PATH: return BackgroundTileType.RoyalPath;
            case BackgroundSet.Entry.ROYAL_ATTRACTOR: return BackgroundTileType.RoyalAttractor;
            case BackgroundSet.Entry.ROYAL_TURNIP_TARGET: return BackgroundTileType.RoyalTurnipTarget;
            case BackgroundSet.Entry.BUTTON_DORMANT: return BackgroundTileType.ButtonDormant;
            case BackgroundSet.Entry.LOOP_PATH: return BackgroundTileType.LoopPath;
            default: return BackgroundTileType.Normal;
        }
    }

    void BuildBoard()
    {
        // The board sits under Root, with one candy, tile and extra set each, and no hint objects.
        Board = Add<SessionBoard>("Board", Root);
        var candySet = ScriptableObject.CreateInstance<CandySet>();
        candySet.CandyPrefabs = CandyPrefabs;
        var bkSet = ScriptableObject.CreateInstance<BackgroundSet>();
        bkSet.tiles = TilePrefabs;
        var extraSet = ScriptableObject.CreateInstance<ExtraSet>();
        extraSet.tiles = ExtraPrefabs;
        Board.candySets = new[] { candySet };
        Board.bkSets = new[] { bkSet };
        Board.extraSets = new[] { extraSet };
        Board.hints = new GameObject[0];
        // The Oracle is created here, empty, because the analyzer, goals and other board parts
        // refer to it; BuildOracle fills its fields later.
        Oracle = Add<Oracle>("Oracle", Root);

        // Each controller gets its own object under Root and a reference back to the board.
        Board.cellHover = Add<CellHover>("CellHover", Root);
        Board.cellHover.board = Board;
        Board.cellSelector = Add<CellSelector>("CellSelector", Root);
        Board.cellSelector.board = Board;
        Board.swapper = Add<Swapper>("Swapper", Root);
        Board.swapper.board = Board;
        Board.filler = Add<BoardFiller>("BoardFiller", Root);
        Board.filler.board = Board;
        Board.swapArea = Add<SwapArea>("SwapArea", Root);
        Board.swapArea.board = Board;
        Board.neighborMatches = Add<NeighborMatches>("NeighborMatches", Root);
        Board.neighborMatches.board = Board;
        Board.decoExt = Add<DecoExt>("DecoExt", Root);
        Board.decoExt.board = Board;
        Board.callbacks = Add<SessionCallbacks>("Callbacks", Root);
        Board.callbacks.board = Board;
        Board.stripes = Add<CandyStripe>("Stripes", Root);
        Board.stripes.board = Board;

        var analyzer = Board.analyzer = Add<BoardAnalyzer>("BoardAnalyzer", Root);
        analyzer.board = Board;
        analyzer.oracle = Oracle;
        // A straight line from 0 to 1, also used as the cannon easing below.
        analyzer.bounce = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
        analyzer.pathFinder = Add<PathFinder>("PathFinder", Root);
        analyzer.pathFinder.board = Board;
        analyzer.pathFinderExt = Add<PathFinderExt>("PathFinderExt", Root);
        analyzer.pathFinderExt.board = Board;
        analyzer.pathFinderLoop = Add<PathFinderLoop>("PathFinderLoop", Root);
        analyzer.pathFinderLoop.board = Board;
        // The key and egg hint managers share one swapHint template, so the arrows of both carry
        // the same name.
        analyzer.swapKeyHint = Add<SwapHintManager>("SwapKeyHint", Root);
        analyzer.swapKeyHint.board = Board;
        analyzer.swapKeyHint.shapesManager = Oracle;
        analyzer.swapKeyHint.SwapHintPrefab = Prefab("swapHint", typeof(SpriteRenderer));
        analyzer.swapEggHint = Add<SwapHintManagerGlass>("SwapEggHint", Root);
        analyzer.swapEggHint.board = Board;
        analyzer.swapEggHint.shapesManager = Oracle;
        analyzer.swapEggHint.SwapHintPrefab = analyzer.swapKeyHint.SwapHintPrefab;
        // The missing-goal highlighter gets detonator templates, a pool of pending-goal marks and
        // a hidden helper box.
        var missing = analyzer.missingGoalHL = Add<MissingGoalHL>("MissingGoalHL", Root);
        missing.board = Board;
        missing.detonatorSparks = Prefab("sparks", typeof(Detonator));
        missing.detonatorShockwave = Prefab("shockwave", typeof(Detonator));
        missing.hlPool = Pool("PendingGoalPool", missing.gameObject, Prefab("pendingGoal", typeof(SpriteRenderer), typeof(PendingGoalHL), typeof(SessionSequentiable)));
        missing.helperBox = Go("HelperBox", missing.gameObject, false);

        // The candy remover gets one explosion template, four battle trail pools and a pool for
        // each of its other effects.
        var candyOut = Board.candyOut = Add<CandyOut>("CandyOut", Root);
        candyOut.board = Board;
        candyOut.ExplosionPrefabs = new[] { Fx("explosion") };
        candyOut.battleAttackPool = Trails("BattleAttack", candyOut.gameObject);
        candyOut.battleBossAttackPool = Trails("BossAttack", candyOut.gameObject);
        candyOut.battleBossAttackShooterPool = Trails("BossAttackShooter", candyOut.gameObject);
        candyOut.battleBossAttackFrontalPool = Trails("BossAttackFrontal", candyOut.gameObject);
        candyOut.cannonEase = analyzer.bounce;
        candyOut.doorAnimPool = Pool("DoorAnim", candyOut.gameObject, Fx("doorAnim"));
        candyOut.coinsPool = Pool("Coins", candyOut.gameObject, Fx("coins"));
        candyOut.shockwavePool = Pool("Shockwave", candyOut.gameObject, Fx("shockwaveFx"));
        candyOut.bossBombPool = Pool("BossBomb", candyOut.gameObject, Fx("bossBomb"));
        candyOut.bombExplosionPool = Pool("BombExplosion", candyOut.gameObject, Fx("bombExplosion"));
        candyOut.bossFishPool = Pool("BossFish", candyOut.gameObject, Fx("bossFish"));
        candyOut.starPool = Pool("Star", candyOut.gameObject, Fx("starFx"));
        candyOut.sparksPool = Pool("Sparks", candyOut.gameObject, Fx("sparksFx"));
        candyOut.repairerHammerPool = Pool("Hammer", candyOut.gameObject, Fx("hammer"));

        Board.potentialMatches = Add<PotentialMatches>("PotentialMatches", Root);
        Board.potentialMatches.board = Board;
        Board.potentialMatchesHL = Add<PotentialMatchesHL>("PotentialMatchesHL", Root);
        Board.potentialMatchesHL.board = Board;
        // The hint highlighter draws copies of a plain sprite template.
        Board.potentialMatchesHL.HLPrefab = Prefab("hint", typeof(SpriteRenderer));

        var powerUps = Board.powerUps = Add<PowerUps>("PowerUps", Root);
        powerUps.board = Board;
        powerUps.DetonatorHeatwavePrefab = Prefab("heatwave", typeof(Detonator));
        powerUps.mouseHL = Add<SessionMouseHL>("MouseHL", Root);
        // Four cursor entries, each inactive until its power is armed.
        powerUps.mouseHL.entries = Enumerable.Range(0, 4).Select(i => new MouseHLEntry { main = Go("mouseHL" + i, powerUps.mouseHL.gameObject, false) }).ToArray();
        var inBoard = Board.powerUpsInBoard = Add<PowerUpsInBoard>("PowerUpsInBoard", Root);
        inBoard.board = Board;
        // Pool 0 makes basic power-ups and pool 1 battle ones.
        inBoard.Pools = new[] { PowerUpPrefab(false), PowerUpPrefab(true) }.Select(p => Pool(p.name, inBoard.gameObject, p)).ToArray();
        // Four hover hints each for basic and battle power-ups, all inactive.
        inBoard.basicHints = Many("basicHint", inBoard.gameObject, 4);
        inBoard.battleHints = Many("battleHint", inBoard.gameObject, 4);
        var dash = Board.powerUpsDashboard = Add<PowerDashboard>("PowerDashboard", Root);
        dash.board = Board;
        dash.powerUps = powerUps;
        dash.container = Go("Container", dash.gameObject);
        // Four dashboard buttons, each with a Text child that shows its stock and an inactive
        // hint.
        dash.powerUpButtons = Enumerable.Range(0, 4).Select(i =>
        {
            var b = UiButton("power" + i, dash.container).gameObject;
            Add<Text>("count", b);
            b.AddComponent<PowerUpInDashboard>().hint = Go("hint", b, false);
            return b;
        }).ToArray();

        var goals = Board.goals = Add<SessionGoalManager>("Goals", Root);
        goals.board = Board;
        goals.oracle = Oracle;
        goals.Container = Go("Container", goals.gameObject);
        goals.trail = Trails("GoalTrails", goals.gameObject);
        // One goal template per goal type, with a count label and a hidden done mark.
        goals.GoalPrefabs = Enum.GetValues(typeof(SessionGoalManager.SessionGoalType)).Cast<SessionGoalManager.SessionGoalType>().Select(t =>
        {
            var g = Prefab("goal" + t);
            Label("count", g);
            g.AddComponent<GoalReachedMarker>().mark = Go("done", g, false);
            return new SessionGoalManager.GoalEntry { goal = t, prefab = g };
        }).ToArray();

        var tutorial = Board.tutorial = Add<Tutorial>("Tutorial", Root);
        tutorial.board = Board;
        // The full-screen closer starts inactive and knows its tutorial.
        var fill = Add<ClickCloseTutorial>("FillScreen", tutorial.gameObject, false);
        fill.tutorial = tutorial;
        tutorial.FillScreen = fill.gameObject;
        tutorial.MaskPool = Pool("Masks", tutorial.gameObject, Prefab("mask", typeof(SpriteRenderer)));
        tutorial.messages = Add<TutorialMessages>("Messages", tutorial.gameObject);
        // One message object per tutorial message type.
        tutorial.messages.messages = Many("message", tutorial.messages.gameObject, Enum.GetValues(typeof(TutorialMessages.MessageType)).Length);
        tutorial.ShowTutorialButton = Go("ShowTutorial", tutorial.gameObject, false);
        tutorial.introWindows = Many("intro", tutorial.gameObject, 3);

        // Built here because the battle parts need the board and the Oracle, both already created.
        BuildBattle();

        var borders = Board.borders = Add<SessionCellBorders>("CellBorders", Root);
        borders.board = Board;
        // A pool of cell borders, then eight pools of border pieces.
        borders.cellBorderPool = Pool("CellBorder", borders.gameObject, Prefab("cellBorder", typeof(SessionCellBorder)));
        borders.borderPools = Enumerable.Range(0, 8).Select(i => Pool("border" + i, borders.gameObject, Prefab("border" + i, typeof(SpriteRenderer)))).ToArray();
        var tubes = Board.tubeBorders = Add<SessionTubeBorders>("TubeBorders", Root);
        tubes.board = Board;
        // Tube borders: a border pool, a fill pool and twelve pools of tube pieces.
        tubes.cellBorderPool = Pool("TubeBorder", tubes.gameObject, Prefab("tubeBorder", typeof(SessionTubeBorder)));
        tubes.fillPool = Pool("TubeFill", tubes.gameObject, Prefab("tubeFill", typeof(SpriteRenderer)));
        tubes.borderPools = Enumerable.Range(0, 12).Select(i => Pool("tube" + i, tubes.gameObject, Prefab("tube" + i, typeof(SpriteRenderer)))).ToArray();

        Board.sfx1 = Add<SFX1>("SFX1", Root);
        Board.sfx1.shakeCamera = Camera;
        // 52 empty effect assets fill the effect list.
        Board.sfx1.effects = Enumerable.Range(0, 52).Select(i => ScriptableObject.CreateInstance<EffekseerEffectAsset>()).ToArray();

        var sound = Board.sound = Add<SessionsAudioManager>("Sound", Root);
        // One audio source per misc sound type.
        sound.misc = Enum.GetValues(typeof(SessionsAudioManager.MiscType)).Cast<SessionsAudioManager.MiscType>()
            .Select(t => new SessionsAudioManager.MiscEntry { type = t, source = Sound(t.ToString(), sound.gameObject) }).ToArray();
        sound.steps = Sound("steps", sound.gameObject, true);
        sound.meow = Sound("meow", sound.gameObject);
        sound.manualMatch = Sound("manualMatch", sound.gameObject);
        sound.autoMatch = Sound("autoMatch", sound.gameObject);
        sound.explosion = Sound("explosion", sound.gameObject);
        sound.bossWasHit = Sound("bossWasHit", sound.gameObject);
        sound.playerWasHit = Sound("playerWasHit", sound.gameObject);

        Board.lineHL = Add<LineHL>("LineHL", Root);
        Board.lineHL.board = Board;
        Board.lineHL.lineRenderer = Add<LineRenderer>("Line", Board.lineHL.gameObject);
        Board.elementHL = Add<ElementHL>("ElementHL", Root);
        Board.elementHL.board = Board;
        Board.elementHL.marker = Go("Marker", Board.elementHL.gameObject, false);

        var help = Board.contextHelper = Add<ContextHelper>("ContextHelper", Root);
        // Adding a RectTransform turns the helper's Transform into a RectTransform.
        help.gameObject.AddComponent<RectTransform>();
        help.board = Board;
        // The help entry template is a UI image that reacts to hover.
        help.basePrefab = Prefab("helpEntry", typeof(RectTransform), typeof(Image), typeof(ContextHelpEntryHover));
        help.toggleShow = Go("ToggleShow", Root);
        help.buttonShow = Go("ButtonShow", Root);
        help.buttonHide = Go("ButtonHide", Root);
        help.buttonHide.AddComponent<RectTransform>();
        help.hintMessage = Go("HintMessage", Root);
        help.welcomeMessage = Go("WelcomeMessage", Root);
        help.imgArrow = Add<Image>("Arrow", Root).gameObject;
        // One entry per help type, each with an inactive icon and hint; crate, fish, cat avatar,
        // key, door and absorbable are tied to their shape, grass and button to their tile type,
        // the rest to 0.
        help.entries = Enum.GetValues(typeof(ContextHelper.ContextHelpType)).Cast<ContextHelper.ContextHelpType>().Select(t => new ContextHelper.ContextEntry
        {
            type = t,
            icon = Add<Image>("icon" + t, Root, false),
            hintMessage = Go("hint" + t, Root, false),
            linkedShape = t == ContextHelper.ContextHelpType.CRATE ? ShapeType.Crate : t == ContextHelper.ContextHelpType.FISH ? ShapeType.SmellyFish
                        : t == ContextHelper.ContextHelpType.CAT_AVATAR ? ShapeType.Avatar : t == ContextHelper.ContextHelpType.KEY ? ShapeType.Key
                        : t == ContextHelper.ContextHelpType.DOOR ? ShapeType.Door : t == ContextHelper.ContextHelpType.ABSORBABLE ? ShapeType.Absorbable : 0,
            linkedBackground = t == ContextHelper.ContextHelpType.GRASS ? BackgroundTileType.Tinted : t == ContextHelper.ContextHelpType.BUTTON ? BackgroundTileType.Button : 0,
        }).ToArray();

        var stars = Board.starDisplay = Add<StarDisplay>("StarDisplay", Root);
        stars.board = Board;
        stars.emptyCompletion = Go("EmptyCompletion", stars.gameObject);
        stars.starCompletion = Go("StarCompletion", stars.gameObject);
        // Four empty and four filled star objects.
        stars.empty = Many("empty", stars.gameObject, 4);
        stars.star = Many("star", stars.gameObject, 4);

        var picker = Board.levelPicker = Add<LevelPicker>("LevelPicker", Root);
        picker.oracle = Oracle;
        // The two picker panels start hidden; each holds a container, the minigame one split into
        // three.
        picker.PanelLevels = Go("PanelLevels", picker.gameObject, false);
        picker.PanelMinigames = Go("PanelMinigames", picker.gameObject, false);
        picker.ContainerLevels = Go("ContainerLevels", picker.PanelLevels);
        picker.ContainerMinigames = Go("ContainerMinigames", picker.PanelMinigames);
        picker.SubContainerMinigamesHO = Go("HO", picker.ContainerMinigames);
        picker.SubContainerMinigamesHalves = Go("Halves", picker.ContainerMinigames);
        picker.SubContainerMinigamesPuzzles = Go("Puzzles", picker.ContainerMinigames);
        // The level entry template has a caption, a button, a lock icon, a completed mark and four
        // empty and four filled stars.
        var level = Prefab("levelEntry");
        var entry = level.AddComponent<LevelPickerEntry>();
        entry.caption = Label("caption", level);
        entry.button = level.AddComponent<Button>();
        entry.lockIcon = Go("lock", level);
        entry.completed = Go("completed", level);
        entry.empty = Many("empty", level, 4);
        entry.star = Many("star", level, 4);
        picker.LevelPickerPrefab = level;
        // The minigame entry template is the same but without stars.
        var mini = Prefab("minigameEntry");
        var miniEntry = mini.AddComponent<MinigamePickerEntry>();
        miniEntry.caption = Label("caption", mini);
        miniEntry.button = mini.AddComponent<Button>();
        miniEntry.lockIcon = Go("lock", mini);
        miniEntry.completed = Go("completed", mini);
        picker.MinigamePickerPrefab = mini;
    }

    void BuildBattle()
    {
        var boss = Board.boss = Add<SessionBoss>("Boss", Root);
        boss.board = Board;
        boss.chain = Add<SessionBossChain>("Chain", boss.gameObject);
        // Three pools of chain items.
        boss.chain.ChainItemPools = Enumerable.Range(0, 3).Select(i => Pool("chainItem" + i, boss.chain.gameObject, Fx("chainItem" + i))).ToArray();
        boss.avatar = Add<SessionBattleAvatar>("Avatar", boss.gameObject);
        // Seven boss avatars, all inactive.
        boss.avatar.avatars = Many("bossAvatar", boss.avatar.gameObject, 7);
        boss.energyBar = FillBar("Energy", boss.gameObject);
        boss.nextAttackObject = Go("NextAttack", boss.gameObject);
        Add<Text>("NextAttackText", boss.nextAttackObject);
        boss.defeatDebris = Go("Debris", boss.gameObject);
        boss.effActivation = Emitter("EffActivation", boss.gameObject);
        boss.effBigHit = Emitter("EffBigHit", boss.gameObject);
        boss.effFrontalBlastBegin = Emitter("EffFrontalBlast", boss.gameObject);
        boss.effFrontalRegularAttackBegin = Emitter("EffFrontalRegular", boss.gameObject);
        boss.aura = Go("Aura", boss.gameObject);
        Particles("AuraParticles", boss.aura);
        // No boss definitions are given.
        boss.definitions = new Boss[0];

        var player = Board.player = Add<SessionPlayer>("Player", Root);
        player.board = Board;
        player.oracle = Oracle;
        player.avatar = Add<SessionBattleAvatar>("Avatar", player.gameObject);
        // A single player avatar, inactive.
        player.avatar.avatars = Many("playerAvatar", player.avatar.gameObject, 1);
        player.energyBar = FillBar("Energy", player.gameObject);
        player.healBar = FillBar("Heal", player.gameObject);
        player.attackBoostBar = FillBar("AttackBoost", player.gameObject);
        player.buttonHeal = UiButton("Heal", player.gameObject);
        player.buttonAttackBoost = UiButton("AttackBoostButton", player.gameObject);
        player.attackBoostTextCaption = Add<Text>("AttackBoostCaption", player.gameObject);
        player.attackBoostIcon = Go("AttackBoostIcon", player.gameObject);
        player.healTextCaption = Add<Text>("HealCaption", player.gameObject);
        player.defeatDebris = Go("Debris", player.gameObject);
        player.CaptionBg1 = Go("CaptionBg1", player.gameObject);
        player.CaptionBg2 = Go("CaptionBg2", player.gameObject);

        // Two helpers, each with its index and the charged action of the same number.
        Board.battleAuxs = Enumerable.Range(0, 2).Select(i =>
        {
            var aux = Add<BattleAux>("BattleAux" + i, Root);
            aux.index = i;
            aux.board = Board;
            aux.avatar = Go("Avatar", aux.gameObject);
            aux.bg = Go("Bg", aux.gameObject);
            aux.nameImage = Go("Name", aux.gameObject);
            aux.attackSFX = Emitter("AttackSFX", aux.gameObject);
            aux.dialogBubble = Go("Bubble", aux.gameObject);
            aux.dialogText = Label("DialogText", aux.dialogBubble);
            aux.actionBar = FillBar("ActionBar", aux.gameObject);
            aux.onChargedAction = (BattleAux.OnChargedAction)i;
            return aux;
        }).ToArray();
    }

    void BuildOracle()
    {
        // The Oracle's fields point at board parts already built.
        var o = Oracle;
        o.board = Board;
        o.powerDashboard = Board.powerUpsDashboard;
        o.levelPicker = Board.levelPicker;
        o.tutorial = Board.tutorial;
        o.timer = Add<SessionsTimer>("Timer", Root);
        o.timer.label = Label("TimerLabel", o.timer.gameObject);
        o.moveCounter = Add<SessionsMoveCounter>("MoveCounter", Root);
        o.moveCounter.board = Board;
        o.moveCounter.label = Label("MovesLabel", o.moveCounter.gameObject);

        // Every victory label sits in its own row object.
        var win = o.victoryWindow = Add<SessionWindowVictory>("VictoryWindow", Root);
        win.gameObject.AddComponent<MovementController>();
        win.dashboard = Board.powerUpsDashboard;
        win.level = RowLabel("Level", win.gameObject);
        win.levelTutorial = RowLabel("LevelTutorial", win.gameObject);
        win.moves = RowLabel("Moves", win.gameObject);
        win.targetMoves = RowLabel("TargetMoves", win.gameObject);
        win.time = RowLabel("Time", win.gameObject);
        win.targetTime = RowLabel("TargetTime", win.gameObject);
        win.matchedIconsCount = RowLabel("Matched", win.gameObject);
        win.powerUpCount = RowLabel("PowerUps", win.gameObject);
        win.gotBonusCoins = RowLabel("BonusCoins", win.gameObject);
        win.gotBonusCoins.gameObject.AddComponent<NumberCounter>();
        win.gotEarnedCoins = RowLabel("EarnedCoins", win.gameObject);
        win.buttonHideout = Go("Hideout", win.gameObject);
        win.totalCoins = Label("TotalCoins", win.gameObject);
        win.totalCoinsIcon = Go("TotalCoinsIcon", win.gameObject);
        win.hideoutSFX = Emitter("HideoutSFX", win.gameObject);
        win.purchasesAvailable = Go("PurchasesAvailable", win.gameObject);
        var bonus = win.bonusPowerUp = Add<BonusPowerUp>("BonusPowerUp", win.gameObject);
        bonus.audioManager = Board.sound;
        bonus.particles = Particles("Particles", bonus.gameObject);
        bonus.background = Go("Background", bonus.gameObject);
        bonus.text = Go("Text", bonus.gameObject);
        bonus.powerups = Many("bonus", bonus.gameObject, 4);
        var extra = win.extraCoins = Add<VictoryExtraCoins>("ExtraCoins", win.gameObject);
        extra.remainingCaption = Label("Caption", extra.gameObject);
        extra.remaining = Label("Remaining", extra.gameObject).gameObject.AddComponent<NumberCounter>();
        extra.awarded = Label("Awarded", extra.gameObject).gameObject.AddComponent<NumberCounter>();
        // The window is hidden only after all its parts are in place.
        win.gameObject.SetActive(false);

        // The defeat window starts hidden, with three descriptions, a plain retry panel and two
        // retry panels with tiers.
        var defeat = o.defeatWindow = Add<SessionWindowDefeat>("DefeatWindow", Root, false);
        defeat.Description = Many("description", defeat.gameObject, 3);
        defeat.RetryPanelNormal = Go("RetryNormal", defeat.gameObject, false);
        defeat.RetryPanelMoves = RetryPanel("RetryMoves", defeat.gameObject);
        defeat.RetryPanelTime = RetryPanel("RetryTime", defeat.gameObject);

        o.particlesVictoryMessage = Go("VictoryParticles", Root, false);
        var message = Label("VictoryMessage", Root);
        message.gameObject.AddComponent<FadeController>();
        o.victoryMessage = message.gameObject;
        o.victoryMessage.SetActive(false);
        var background = o.background = Add<SessionsBackground>("Background", Root);
        // One more background than BACKGROUND_TUTORIAL, so that index is valid.
        background.backgrounds = Many("background", background.gameObject, SessionsBackground.BACKGROUND_TUTORIAL + 1);
        background.decorations = Many("decoration", background.gameObject, 3);
        var id = Label("LevelID", Root).gameObject;
        id.AddComponent<RollingTextFade>();
        // The level id has its fade and particles on the same object.
        o.levelID = id.AddComponent<SessionLevelID>();
        o.levelID.fade = id.GetComponent<RollingTextFade>();
        o.levelID.particles = Particles("Particles", id);
        o.overlay = Add<Image>("Overlay", Root, false);
        o.overlay.gameObject.AddComponent<FadeController>();
        o.fireworks = Many("firework", Root, 3);

        var vstars = o.stars = Add<VictoryStars2>("VictoryStars", Root);
        vstars.starsPool = Pool("Stars", vstars.gameObject, Prefab("victoryStar", typeof(SpriteRenderer)));
        vstars.emptyStarsPool = Pool("EmptyStars", vstars.gameObject, Prefab("victoryEmptyStar", typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(StarHover)));
        // Four star hints, each with a RectTransform.
        vstars.hints = Many("starHint", vstars.gameObject, 4).Select(h => { h.AddComponent<RectTransform>(); return h; }).ToArray();

        // Five windows, all hidden at start.
        o.quitWindow = Go("QuitWindow", Root, false);
        o.skipWindow = Go("SkipWindow", Root, false);
        o.resetWindow = Go("ResetWindow", Root, false);
        o.gotoHideoutWindow = Go("GotoHideoutWindow", Root, false);
        o.windowGamemodeChangedNotification = Go("ModeChangedWindow", Root, false);
        // The more-options menu starts hidden; its two buttons open the level and minigame lists.
        More = o.moreoptions = Add<MenuMoreOptions>("MoreOptions", Root, false);
        More.oracle = o;
        More.gotoTimHideoutButton = Go("GotoHideout", More.gameObject);
        UiButton("Levels", More.gameObject).onClick.AddListener(More.ShowLevelsWindow);
        UiButton("Minigames", More.gameObject).onClick.AddListener(More.ShowMinigamesWindow);
        o.options = BuildOptions();
        o.lblLevel = Label("LblLevel", Root);
        o.lblCoins = Label("LblCoins", Root);
        o.btnSkipLevel = UiButton("SkipLevel", Root).gameObject;
        o.btnSkipLevelLoading = Go("SkipLevelLoading", Root);
        o.btnSkipLevelLoadingFill = Add<Image>("SkipLevelLoadingFill", o.btnSkipLevelLoading);
        o.btnSkipLevelLoadedSFX = Emitter("SkipLevelLoadedSFX", Root);
        o.btnMoreOptions = UiButton("BtnMoreOptions", Root).gameObject;
        // The more-options button calls the Oracle's request handler.
        o.btnMoreOptions.GetComponent<Button>().onClick.AddListener(o.OnMoreOptionsRequest);
        o.btnHelpBook = Go("BtnHelpBook", Root);
        o.captionBar = Go("CaptionBar", Root);
        var music = Go("Music", Root);
        // Ten looping music sources; the Oracle keeps only their names, music-0 to music-9.
        o.music = Enumerable.Range(0, 10).Select(i => Sound("music-" + i, music, true).name).ToArray();
        foreach (string track in new[] { "victory", "battle", "defeat-bg" }) Sound(track, music, true);
        o.defeatSound = Sound("DefeatSound", Root);

        o.potentialMoveHL = Add<PotentialMoveHL>("PotentialMoveHL", Root);
        o.potentialMoveHL.board = Board;
        o.potentialMoveHL.cursor = Go("Cursor", o.potentialMoveHL.gameObject, false);
        o.potentialCellHL = Add<PotentialCellHL>("PotentialCellHL", Root);
        o.potentialCellHL.board = Board;
        // The cell-highlight pool copies the cellHL template, whose live copies the old-generation
        // test counts by name.
        o.potentialCellHL.hlPool = Pool("CellHL", o.potentialCellHL.gameObject, Prefab("cellHL", typeof(SpriteRenderer)));
        o.potentialPathHL = Add<PotentialPathHL>("PotentialPathHL", Root);
        o.potentialPathHL.board = Board;
        o.potentialPathHL.hlPool = Pool("PathHL", o.potentialPathHL.gameObject, Prefab("pathHL", typeof(SpriteRenderer)));
        // Both begin windows start hidden.
        o.winTimedBegin = Add<WinTimedBegin>("WinTimedBegin", Root, false);
        o.winTimedBegin.oracle = o;
        o.winTimedBegin.text = Label("Text", o.winTimedBegin.gameObject);
        o.winLimitedMovesBegin = Add<WinLimitedMovesBegin>("WinLimitedMovesBegin", Root, false);
        o.winLimitedMovesBegin.oracle = o;
        o.winLimitedMovesBegin.text = Label("Text", o.winLimitedMovesBegin.gameObject);

        Book = Add<TutorialBook>("TutorialBook", Root);
        Book.oracle = o;
        Book.book = Go("Book", Book.gameObject, false);
        Book.buttonPrevious = Go("Previous", Book.book);
        Book.buttonNext = Go("Next", Book.book);
        Book.labelPageNumber1 = Add<Text>("Page1", Book.book);
        Book.labelPageNumber2 = Add<Text>("Page2", Book.book);
        // Five inactive book entries, their source text reading page 1 to page 5.
        Book.entries = Enumerable.Range(0, 5).Select(i =>
        {
            var e = Add<TutorialBookEntry>("entry" + i, Book.book, false);
            e.gameObject.AddComponent<RectTransform>();
            e.sourceText = Label("Source", e.gameObject);
            e.sourceText.text = "page " + (i + 1);
            e.text = Label("Text", e.gameObject);
            return e.gameObject;
        }).ToArray();
    }

    /// <summary>
    /// A hidden panel of three tier buttons, each with a hidden hint and a cost label.
    /// </summary>
    GameObject RetryPanel(string name, GameObject parent)
    {
        var panel = Go(name, parent, false);
        for (int i = 0; i < 3; i++)
        {
            var b = UiButton("tier" + i, panel);
            var e = b.gameObject.AddComponent<ButtonAdvancedRetryEntry>();
            e.hint = Go("hint", b.gameObject, false);
            e.textCost = Label("cost", b.gameObject);
        }
        return panel;
    }

    SessionM3OptionsManager BuildOptions()
    {
        // The status, game-mode and options containers all start hidden; the sliders, toggles and
        // dropdown sit in the options container.
        var m = Add<SessionM3OptionsManager>("Options", Root);
        m.oracle = Oracle;
        m.containerStatus = Go("Status", m.gameObject, false);
        m.containerGameMode = Go("GameMode", m.gameObject, false);
        m.containerOptions = Go("OptionsWindow", m.gameObject, false);
        m.sliderHints = Add<Slider>("Hints", m.containerOptions);
        m.sliderMorphSpeed = Add<Slider>("MorphSpeed", m.containerOptions);
        m.toggleGeneratePowerUps = Add<Toggle>("GeneratePowerUps", m.containerOptions);
        m.toggleDestroyCrates = Add<Toggle>("DestroyCrates", m.containerOptions);
        m.toggleAutoMorph = Add<Toggle>("AutoMorph", m.containerOptions);
        m.toggleShowContextHelp = Add<Toggle>("ShowContextHelp", m.containerOptions);
        m.toggleShowHoverHints = Add<Toggle>("ShowHoverHints", m.containerOptions);
        m.dropdownGameMode = Add<TMP_Dropdown>("GameModeDropdown", m.containerOptions);
        // The mode toggles sit in a row of their own: the game-mode window captions them before it shows its container.
        var modes = Go("GameModeToggles", m.gameObject);
        // Each mode toggle gets a Caption label.
        Toggle Mode(int i) { var t = Add<Toggle>("Mode" + i, modes); Label("Caption", t.gameObject); return t; }
        m.toggleGameMode1 = Mode(1);
        m.toggleGameMode2 = Mode(2);
        m.toggleGameMode3 = Mode(3);
        m.labelAttack = Label("Attack", m.containerStatus);
        m.labelHP = Label("HP", m.containerStatus);
        m.labelPowerRate = Label("PowerRate", m.containerStatus);
        m.labelLevel = Label("Level", m.containerStatus);
        m.labelData = Label("Data", m.containerStatus);
        // One hover-able star icon per star a level can give, in a filled set and an empty set.
        GameObject[] StarIcons(string name) => Many(name, m.containerStatus, SessionPlayerProfile.PlayerProfile.MAX_STARS_PER_LEVEL)
            .Select(g => { g.AddComponent<StarHoverUI>(); return g; }).ToArray();
        m.stars = StarIcons("star");
        m.starsEmpty = StarIcons("starEmpty");
        // Three star hints.
        m.starHints = Many("starHint", m.containerStatus, 3);
        return m;
    }

    void BuildEditor()
    {
        // The editor and the Oracle refer to each other.
        var e = Editor = Add<BoardLayoutEditor>("LayoutEditor", Root);
        e.board = Board;
        e.oracle = Oracle;
        Oracle.layoutEditor = e;
        e.missingGoalHL = Board.analyzer.missingGoalHL;
        e.EditPanel = Go("EditPanel", e.gameObject, false);
        e.EditToolsPanel = Go("EditToolsPanel", e.gameObject);
        e.SaveLoadLevelPanel = Go("SaveLoadLevelPanel", e.gameObject, false);
        e.SaveLoadAcademyLevelPanel = Go("SaveLoadAcademyPanel", e.gameObject, false);
        e.GoalsLevelPanel = Go("GoalsPanel", e.gameObject, false);
        e.LevelItemsPanel = Go("LevelItemsPanel", e.gameObject, false);
        // The level item button is a template under Prefabs, with a Caption text.
        e.LevelItemButton = UiButton("levelItemButton", Prefabs);
        Add<Text>("Caption", e.LevelItemButton.gameObject);
        e.InfoText = Add<Text>("InfoText", e.EditPanel);
        e.CurrentItemText = Add<Text>("CurrentItemText", e.EditPanel);
        // Every dropdown sits on the hidden edit panel.
        Dropdown Drop(string n) => Add<Dropdown>(n, e.EditPanel);
        e.TilesetDropdown = Drop("Tileset");
        e.BackgroundDropdown = Drop("Background");
        e.ExtraSetDropdown = Drop("ExtraSet");
        e.ColumnChangeDropdown = Drop("ColumnChange");
        e.TutorialDropdown = Drop("Tutorial");
        e.BossDropdown = Drop("Boss");
        e.PowerUpsDropdown = Drop("PowerUps");
        e.AcademyDropdown = Drop("Academy");
        e.OffsetXInput = Add<InputField>("OffsetX", e.EditPanel);
        e.OffsetYInput = Add<InputField>("OffsetY", e.EditPanel);
        // No resize buttons are given.
        e.ResizeButtons = new Button[0];
    }
}
