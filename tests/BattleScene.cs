// Test fixture on top of SessionScene: the parts of the "Session" scene that boss levels, board power-ups and
// tutorials use beyond it, wired as their prefabs and assets hold them: boss definitions, chain items, battle
// shooters and bullets, boss bombs and fish, the cat's hit effect. Battle levels are made by editing the loaded
// layout and re-applying it through the level editor's own boss dropdown handler.
using System;
using System.Linq;
using Effekseer;
using UnityEngine;
using UnityEngine.Rendering;
using Profile = SessionPlayerProfile.PlayerProfile;

public static class BattleScene
{
    public const string Id = "TESTER";

    /// <summary>Builds the Session scene with the battle parts and starts level `level` for a fresh profile.</summary>
    public static SessionScene Play(int level = 1, Action<Profile> setup = null)
    {
        GameContent.Use();
        EngineLoop.Reset();
        SessionScene.UseProfile(Id, p => { p.lastM3level = level; setup?.Invoke(p); });
        var s = SessionScene.Build();
        Arm(s);
        s.Start();
        return s;
    }

    /// <summary>
    /// Turns the loaded level into a fight with boss TYPE_1, whose definition `def` may change first (by default:
    /// 1000 energy, a RIVAL_ONLY attack for 150 every second move, a chain of two TYPE_1 items rebuilt one move after
    /// it breaks, no movement), with the cat at (0,4), a shooter on each given cell and the boss as the only goal.
    /// </summary>
    public static void Fight(this SessionScene s, Action<Boss> def = null, params (int, int)[] shooters)
    {
        def?.Invoke(s.Board.boss.definitions[0]);
        var l = s.Board.layout;
        l.Goals.Clear();
        l.Goals.Add(((int)SessionGoalManager.SessionGoalType.BOSS, 1));
        l.Avatar.Add((0, 4));
        l.BattleShooter.AddRange(shooters);
        s.Editor.OnBossChanged((int)SessionBoss.Type.TYPE_1);
        s.Settle();
    }

    static Boss Definition()
    {
        var b = ScriptableObject.CreateInstance<Boss>();
        (b.MaxEnergy, b.NextAttackDelay, b.NextAttackDelta, b.AttackPower, b.ShooterAttackPower) = (1000, 2, 1, 100, 0.5f);
        (b.MinChainSize, b.MaxChainSize, b.ChainType, b.ChainRefillWaitingTurns) = (2, 2, SessionBoss.ChainType.TYPE_1, 1);
        b.attackDefinition = new[] { new Boss.AttackDefinition { type = SessionBoss.AttackType.RIVAL_ONLY, probability = 1f, magnitude = 150 } };
        b.Movements = new SessionBoss.MovementType[0];
        return b;
    }

    static Sprite Blank(string name)
    {
        var s = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero);
        s.name = name;
        return s;
    }

    static GameObject Child(GameObject parent, string name, params Type[] components)
    {
        var g = new GameObject(name, components);
        g.transform.SetParent(parent.transform, false);
        return g;
    }

    static GameObject Template(SessionScene s, string name) => s.Prefabs.transform.Find(name).gameObject;

    static SessionFillBar Bar(GameObject parent, string name)
    {
        var bar = Child(parent, name).AddComponent<SessionFillBar>();
        bar.Background = Child(bar.gameObject, "Background");
        bar.Fill = Child(bar.gameObject, "Fill");
        bar.Mask = Child(bar.gameObject, "Mask");
        return bar;
    }

    /// <summary>A charge meter that fires its callback and empties when full, as shooters and absorbers carry.</summary>
    static void Charger(GameObject g)
    {
        var charger = g.AddComponent<NeoCharger>();
        charger.Icon = Child(g, "Icon", typeof(SpriteRenderer));
        charger.Background = Child(g, "Background", typeof(SpriteRenderer));
        charger.Fill = Child(g, "Fill", typeof(SpriteRenderer));
        charger.Mask = Child(g, "Mask");
        charger.OnFiredParticles = Child(Child(g, "FiredPivot"), "Fired", typeof(ParticleSystem));
        charger.chargeMethod = NeoCharger.ChargeMethod.ByAdjacentMatches;
        charger.ChargeAction = NeoCharger.OnChargeAction.CallbackAndDischarge;
        charger.callbackInvoker = g.AddComponent<CallbackInvoker>();
    }

    /// <summary>Adds the boss definitions and completes the battle prefabs (and the absorber, whose charger works as the shooters'); call between Build and Start.</summary>
    public static void Arm(SessionScene s)
    {
        s.Board.boss.definitions = Enumerable.Range(0, 7).Select(i => Definition()).ToArray();
        for (int i = 0; i < 3; i++)
        {
            var item = Template(s, "chainItem" + i).AddComponent<SessionBossChainItem>();
            item.type = (SessionBossChainItem.ChainItemType)i;
            item.hlBackground = Child(item.gameObject, "hlBackground");
            item.hlArrow = Child(item.gameObject, "hlArrow");
        }
        Sprite[] bullets = Enumerable.Range(1, 3).Select(i => Blank("bullet" + i)).ToArray();

        var shooter = s.ExtraPrefabs[(int)ShapeType.BattleShooter];
        Charger(shooter);
        var b = shooter.AddComponent<BattleShooter>();
        b.OnKilledCallback = shooter.AddComponent<CallbackInvoker>();
        b.healthBar = Bar(shooter, "Health");
        b.killedLook = Child(shooter, "Killed");
        b.bullet = Child(shooter, "Bullet").AddComponent<SpriteRenderer>();
        b.bulletSprites = bullets;
        shooter.AddComponent<HintHover>();
        Charger(s.ExtraPrefabs[(int)ShapeType.Absorber]);
        s.ExtraPrefabs[(int)ShapeType.Absorber].AddComponent<Absorber>();
        s.ExtraPrefabs[(int)ShapeType.BattleBullet].AddComponent<BattleBullet>().sprites = bullets;

        // Boss bombs: placed by the layout (an extra) or thrown (CandyOut's pool); both carry the same parts.
        var digit = Child(s.Prefabs, "digit", typeof(SpriteRenderer));
        digit.AddComponent<SpriteNumber>().numbers = Enumerable.Range(0, 10).Select(i => Blank(i.ToString())).ToArray();
        foreach (var bomb in new[] { s.ExtraPrefabs[(int)ShapeType.BossBomb], Template(s, "bossBomb") })
        {
            if (bomb.GetComponent<Shape>() == null) bomb.AddComponent<Shape>().Type = ShapeType.BossBomb;
            var bb = bomb.AddComponent<BossBomb>();
            bb.Icon = Child(bomb, "Icon", typeof(SpriteRenderer));
            bb.particles1 = Child(bomb, "Particles1");
            bb.particles2 = Child(bomb, "Particles2");
            bb.numberRenderer = Child(bomb, "Number").AddComponent<NumberRenderer>();
            bb.numberRenderer.numbers = new System.Collections.Generic.List<SpriteNumber>();
            bb.numberRenderer.genaricNumber = digit;
            bb.limit = 3;
            bb.callbacks = bomb.AddComponent<CallbackInvoker>();
            bomb.AddComponent<SortingGroup>();
            Child(bomb, "Effect", typeof(EffekseerEmitter));
        }
        var fish = Template(s, "bossFish");
        fish.AddComponent<Shape>().Type = ShapeType.SmellyFish;
        fish.AddComponent<TrailRenderer>();
        Child(fish, "Effect", typeof(EffekseerEmitter));
        Child(s.ExtraPrefabs[(int)ShapeType.Avatar], "HitEffect", typeof(EffekseerEmitter));
        Template(s, "pibBattle").transform.Find("HLParticles").gameObject.AddComponent<ParticleSystem>();
        foreach (var aux in s.Board.battleAuxs) aux.dialogBubble.AddComponent<UnityEngine.UI.Image>();
    }

    /// <summary>Points at the cell and lets a frame pass.</summary>
    public static void Hover(this SessionScene s, int row, int col)
    {
        Input.MoveMouse(s.Camera.WorldToScreenPoint(s.Board.GetBackground(row, col).transform.position));
        EngineLoop.Step();
    }

    /// <summary>Clicks the cell with `button` in one frame and stops there, before the board refills what the click emptied.</summary>
    public static void Tap(this SessionScene s, int row, int col, KeyCode button = KeyCode.Mouse0)
    {
        Input.MoveMouse(s.Camera.WorldToScreenPoint(s.Board.GetBackground(row, col).transform.position));
        Input.Press(button);
        EngineLoop.Step();
        Input.Release(button);
    }

    /// <summary>The number a boss bomb shows.</summary>
    public static string Countdown(GameObject bomb) =>
        string.Concat(bomb.GetComponent<BossBomb>().numberRenderer.numbers.Select(n => n.GetComponent<SpriteRenderer>().sprite.name));
}
