// Test fixture: the older match-3 generation's objects on top of the Session scene (tests/SessionScene.cs), as
// their inspectors wire them to the oracle and the board: the rival battle with its two panels and attack
// effects, the lose and win windows found by name, the old options panel, the level select and the charge
// powers with their cursor and cell highlights.
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class OldGenerationScene
{
    /// <summary>
    /// The Session scene underneath. Its Root parents every object Go creates without an explicit
    /// parent.
    /// </summary>
    public SessionScene S;
    public BattleManager Battle;
    public M3Rival Hero, Enemy;
    public RivalAttackSFX HeroSFX, EnemySFX;
    public LevelYouLost YouLost;
    public LevelCompleteM3 Complete;
    public M3OptionsManager Options;
    public LevelSelect Select;
    public PowerUpManager Powers;
    public MouseHL MouseHL;
    public BoardCellHL CellHL;
    public ObjectPool CellHLPool;
    /// <summary>
    /// Avril1 goes only to BattleAvril1; every other battle field shares OtherRivals.
    /// </summary>
    public M3BattleRivalParameters Avril1, OtherRivals;
    /// <summary>
    /// Injected into SourceCellHL's private hover field.
    /// </summary>
    public GameObject SourceHover;

    /// <summary>Builds the Session scene with the old objects and starts it at the profile's level.</summary>
    public static OldGenerationScene Play()
    {
        // The old objects are built before S.Start() runs the scene, and Settle follows it.
        var o = new OldGenerationScene { S = SessionScene.Build() };
        o.BuildAll();
        o.S.Start();
        o.S.Settle();
        return o;
    }

    /// <summary>
    /// Attaches to S.Root when no parent is given, keeping the local transform.
    /// </summary>
    GameObject Go(string name, GameObject parent = null, bool active = true)
    {
        var g = new GameObject(name);
        g.transform.SetParent((parent ?? S.Root).transform, false);
        g.SetActive(active);
        return g;
    }

    T Add<T>(string name, GameObject parent = null, bool active = true) where T : Component => Go(name, parent, active).AddComponent<T>();

    /// <summary>
    /// Fills the four parameters in order. For example, Avril1 gets 100 energy, 30 attack, 50
    /// maximum fury and a fill rate of 25.
    /// </summary>
    static M3BattleRivalParameters Params(int energy, int attack, int fury, int rate)
    {
        var p = ScriptableObject.CreateInstance<M3BattleRivalParameters>();
        (p.MaxEnergy, p.Attack, p.MaxFury, p.FuryFillRate) = (energy, attack, fury, rate);
        return p;
    }

    /// <summary>
    /// The icon and hit-point label start inactive. All seven portraits share one 4 by 4 texture
    /// with a bottom-left pivot, each named after its rival.
    /// </summary>
    M3Rival Rival(string name)
    {
        var r = Add<M3Rival>(name);
        var g = r.gameObject;
        r.Icon = Add<Image>("Icon", g, false);
        r.Name = Add<TextMeshProUGUI>("Name", g);
        r.EnergyBg = Add<Image>("EnergyBg", g);
        r.EnergyFill = Add<Image>("EnergyFill", g);
        r.EnergyCaption = Add<TextMeshProUGUI>("EnergyCaption", g);
        r.EnergyLabel = Add<TextMeshProUGUI>("EnergyLabel", g);
        r.FuryBg = Add<Image>("FuryBg", g);
        r.FuryFill = Add<Image>("FuryFill", g);
        r.FuryCaption = Add<TextMeshProUGUI>("FuryCaption", g);
        r.FuryLabel = Add<TextMeshProUGUI>("FuryLabel", g);
        r.HitPointsLabel = Add<TextMeshProUGUI>("HitPoints", g, false);
        var blank = new Texture2D(4, 4);
        Sprite Icon(string n) { var s = Sprite.Create(blank, new Rect(0, 0, 4, 4), Vector2.zero); s.name = n; return s; }
        (r.JakeIcon, r.AvrilIcon, r.LewisIcon, r.ThelmaIcon, r.ArkadiuszIcon, r.MedussaIcon, r.PlayerIcon) =
            (Icon("jake"), Icon("avril"), Icon("lewis"), Icon("thelma"), Icon("arkadiusz"), Icon("medussa"), Icon("player"));
        return r;
    }

    RivalAttackSFX Sfx(string name, M3Rival from, M3Rival to)
    {
        var x = Add<RivalAttackSFX>(name);
        x.speed = 0.5f;
        x.projectile = Go("Projectile", x.gameObject, false);
        x.defeatExplosion = Go("DefeatExplosion", x.gameObject, false);
        x.source = from.Icon.transform;
        x.target = to.Icon.transform;
        return x;
    }

    void BuildAll()
    {
        // Adds SessionSequentiable to the swap-hint prefab from the board's analyzer.
        S.Board.analyzer.swapKeyHint.SwapHintPrefab.AddComponent<SessionSequentiable>();
        // The absorber prefab is found by casting ShapeType.Absorber to an index into
        // ExtraPrefabs.
        var absorber = S.ExtraPrefabs[(int)ShapeType.Absorber];
        absorber.AddComponent<Absorber>();
        var charger = absorber.AddComponent<NeoCharger>();
        charger.callbackInvoker = absorber.AddComponent<CallbackInvoker>();
        charger.Fill = Add<SpriteRenderer>("Fill", absorber).gameObject;
        charger.Mask = Go("Mask", absorber);
        charger.Icon = Add<SpriteRenderer>("Icon", absorber).gameObject;
        var source = Add<SourceCellHL>("SourceCellHL");
        source.shapesManager = S.Oracle;
        SourceHover = Go("Hover", source.gameObject);
        // Reflection on a private instance field. If the field is renamed, GetField returns null
        // and SetValue throws NullReferenceException.
        typeof(SourceCellHL).GetField("hover", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(source, SourceHover);

        var sound = Add<SoundManager>("SoundManager");
        // An empty clip array, not null.
        sound.clips = new AudioClip[0];
        // A second, untagged camera named "CUI Main Camera", so Camera.main still resolves to the
        // Session camera.
        new GameObject("CUI Main Camera").AddComponent<Camera>();

        Hero = Rival("PlayerRival");
        Enemy = Rival("EnemyRival");
        var b = Battle = Go("BattleManager", null, false).AddComponent<BattleManager>();
        b.shapesManager = S.Oracle;
        b.goalManager = S.Board.goals;
        (b.PlayerRival, b.EnemyRival) = (Hero.gameObject, Enemy.gameObject);
        Avril1 = Params(100, 30, 50, 25);
        OtherRivals = Params(500, 5, 100, 1);
        b.BattleJake1 = b.BattleJake2 = b.BattleAvril2 = b.BattleLewis1 = b.BattleLewis2 = b.BattleThelma1 =
            b.BattleThelma2 = b.BattleArkadiusz = b.BattleMedussa = OtherRivals;
        b.BattleAvril1 = Avril1;
        // Seven names, with the player at index 0 followed by the six rivals.
        b.RivalNames = new[] { "You", "Jake", "Avril", "Lewis", "Thelma", "Arkadiusz", "Medussa" };
        HeroSFX = b.HeroAttackSFX = Sfx("HeroAttackSFX", Hero, Enemy);
        EnemySFX = b.EnemyAttackSFX = Sfx("EnemyAttackSFX", Enemy, Hero);
        // Every public GameObject field still null gets an inactive child named after the field.
        // PlayerRival and EnemyRival are already assigned, so they are skipped.
        foreach (var f in typeof(BattleManager).GetFields().Where(f => f.FieldType == typeof(GameObject) && f.GetValue(b) == null))
            f.SetValue(b, Go(f.Name, b.gameObject, false));
        b.shaker = b.gameObject.AddComponent<ShakeBehavior>();
        b.soundManager = sound;
        b.gameObject.SetActive(true);

        YouLost = Add<LevelYouLost>("YouLost");
        // The lose panel child starts inactive.
        Go("LevelYouLostPanel", YouLost.gameObject, false);

        var c = Complete = Add<LevelCompleteM3>("LevelComplete");
        Add<Image>("LevelCompletePanel", c.gameObject, false);
        c.shapesManager = S.Oracle;
        c.window = Add<Image>("Window", c.gameObject, false);
        c.message = Add<TextMeshProUGUI>("Message", c.gameObject, false).gameObject;
        // Six inactive star objects: the first three become gray stars, the last three coloured
        // ones.
        GameObject[] stars = Enumerable.Range(0, 6).Select(i => Go("Star" + i, c.gameObject, false)).ToArray();
        (c.GrayStar1, c.GrayStar2, c.GrayStar3, c.Star1, c.Star2, c.Star3) = (stars[0], stars[1], stars[2], stars[3], stars[4], stars[5]);
        (c.LevelTrack, c.Moves, c.MovesTarget, c.PowerUpsCount) = (Add<TextMeshProUGUI>("LevelTrack", c.window.gameObject),
            Add<TextMeshProUGUI>("Moves", c.window.gameObject), Add<TextMeshProUGUI>("MovesTarget", c.window.gameObject), Add<TextMeshProUGUI>("PowerUps", c.window.gameObject));
        // The sparkle template lives under S.Prefabs and carries FreeFirefly.
        c.SparklePrefab = Go("sparkle", S.Prefabs);
        c.SparklePrefab.AddComponent<FreeFirefly>();

        var m = Options = Add<M3OptionsManager>("M3OptionsManager");
        m.shapesManager = S.Oracle;
        m.container = Go("Container", m.gameObject, false);
        m.sliderHints = Add<Slider>("Hints", m.container);
        // Lets the hints slider reach 19.
        m.sliderHints.maxValue = 19;
        (m.buttonSelectLevel, m.buttonSlowAction) = (Go("SelectLevel", m.container), Go("SlowAction", m.container));
        (m.labelAttack, m.labelHP, m.labelPowerRate) = (Add<TextMeshProUGUI>("Attack", m.container), Add<TextMeshProUGUI>("HP", m.container), Add<TextMeshProUGUI>("PowerRate", m.container));

        var sel = Select = Go("LevelSelect", null, false).AddComponent<LevelSelect>();
        (sel.shapesManager, sel.board) = (S.Oracle, S.Board);
        sel.panel = Go("Panel", sel.gameObject, false);
        sel.field = Add<Dropdown>("Field", sel.panel);
        sel.gameObject.SetActive(true);

        MouseHL = Go("MouseHL", null, false).AddComponent<MouseHL>();
        // Four widgets and four extra widgets, all active children of MouseHL.
        MouseHL.widgets = Enumerable.Range(0, 4).Select(i => Go("widget" + i, MouseHL.gameObject)).ToArray();
        MouseHL.extraWidgets = Enumerable.Range(0, 4).Select(i => Go("extra" + i, MouseHL.gameObject)).ToArray();
        MouseHL.gameObject.SetActive(true);
        CellHL = Add<BoardCellHL>("BoardCellHL");
        CellHL.board = S.Board;
        CellHL.pool = CellHLPool = Add<ObjectPool>("CellHLPool");
        typeof(ObjectPool).GetField("prefab", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
            .SetValue(CellHLPool, Go("cellHL", S.Prefabs));

        var p = Powers = Go("PowerUpManager", null, false).AddComponent<PowerUpManager>();
        p.container = Go("Container", p.gameObject);
        // Each "ButtonN" sits inside a "BTNN" holder under container, N from 1 to 6. PowerButton
        // depends on these names.
        for (int i = 1; i <= 6; i++) Add<Button>("Button" + i, Go("BTN" + i, p.container));
        p.ButtonCancel = Go("Cancel", p.gameObject);
        p.ChargeLevelBar = Add<Image>("ChargeBar", p.gameObject);
        p.PowerUpUnlockerText = Add<TextMeshProUGUI>("Unlocker", p.gameObject);
        (p.battleManager, p.mouseHL, p.boardCellHL, p.shapesManager, p.soundManager) = (Battle, MouseHL, CellHL, S.Oracle, sound);
        // Links the level-complete window to the power-up manager.
        c.powerUpManager = p;
        p.gameObject.SetActive(true);
    }

    /// <summary>
    /// Zero-based: i = 0 finds BTN1/Button1 and i = 5 finds BTN6/Button6. Outside 0 to 5, Find
    /// returns null and the call throws.
    /// </summary>
    public Button PowerButton(int i) => Powers.container.transform.Find("BTN" + (i + 1)).Find("Button" + (i + 1)).GetComponent<Button>();
}
