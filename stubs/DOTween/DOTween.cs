// Stand-in for DG.Tweening.DOTween and its enums (DOTween): keeps the root tweens, advances them once a frame
// from UnityEngine.EngineLoop.Updating (scaled or unscaled time), kills them by target or id, and evaluates
// the easing curves.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Only ten of DOTween's eases exist in this stub, and their numbers differ from the library's:
    /// DOTween's Ease begins with Unset before Linear, so Linear is 0 here but not there.
    /// </summary>
    public enum Ease { Linear, InQuad, OutQuad, OutCubic, OutQuart, InCirc, OutCirc, OutElastic, InOutElastic, OutBounce }
    /// <summary>
    /// This stub has no Incremental loop type, which DOTween's LoopType has next to Restart and
    /// Yoyo.
    /// </summary>
    public enum LoopType { Restart, Yoyo }
    public enum LogBehaviour { Verbose = 1 }
    public enum RotateMode { Fast = 0, LocalAxisAdd = 3 }
    public enum PathType { Linear, CatmullRom }
    public enum PathMode { Full3D = 1 }

    public static class DOTween
    {
        static readonly List<Tween> _roots = new List<Tween>();
        static bool _hooked;
        internal static int silent;   // > 0 while Complete skips a Sequence's own callbacks

        /// <summary>
        /// This stub ignores all three settings and only hooks the frame update. DOTween's Init
        /// applies recycling, safe mode and log behaviour, and returns an object for further setup.
        /// </summary>
        public static void Init(bool? recycleAllByDefault = null, bool? useSafeMode = null, LogBehaviour? logBehaviour = null) => Hook();

        /// <summary>
        /// In this stub the two capacities only presize the list of root tweens, and never below
        /// its current count. DOTween uses them to size its separate pools of tweeners and
        /// sequences.
        /// </summary>
        public static void SetTweensCapacity(int tweenersCapacity, int sequencesCapacity)
            => _roots.Capacity = Math.Max(_roots.Count, tweenersCapacity + sequencesCapacity);

        public static Sequence Sequence() => Register(new Sequence());

        public static int KillAll(bool complete = false)
        {
            int n = 0;
            foreach (var t in _roots.ToArray()) if (t.active && t.parent == null) { Kill(t, complete); n++; }
            return n;
        }

        public static int Kill(object targetOrId, bool complete = false)
        {
            int n = 0;
            if (targetOrId == null) return 0;
            foreach (var t in _roots.ToArray()) if (Matches(t, targetOrId)) { Kill(t, complete); n++; }
            return n;
        }

        public static bool IsTweening(object targetOrId, bool alsoCheckIfIsPlaying = false)
        {
            if (targetOrId == null) return false;
            foreach (var t in _roots) if (Matches(t, targetOrId) && (!alsoCheckIfIsPlaying || t.isPlaying)) return true;
            return false;
        }

        static bool Matches(Tween t, object o) => t.active && t.parent == null
            && (ReferenceEquals(t.target, o) || (t.id != null && (ReferenceEquals(t.id, o) || t.id.Equals(o))));

        internal static T Register<T>(T t) where T : Tween { Hook(); _roots.Add(t); return t; }

        internal static TweenerCore<T1, T2, TO> To<T1, T2, TO>(object target, Func<T1> getter, Action<T1> setter,
            Func<T1, float, T1> evaluate, float duration) where TO : struct
            => Register(new TweenerCore<T1, T2, TO>(getter, setter, evaluate, duration) { target = target });

        static void Hook()
        {
            if (_hooked) return;
            _hooked = true;
            EngineLoop.Updating += Update;
            EngineLoop.Resetting += Reset;
        }

        static void Update()
        {
            foreach (var t in _roots.ToArray())
            {
                if (!t.active || !t.isPlaying || t.parent != null) continue;
                float dt = t.unscaled ? Time.unscaledDeltaTime : Time.deltaTime;
                if (t.delayElapsed < t.delay)
                {
                    t.delayElapsed += dt;
                    if (t.delayElapsed < t.delay) continue;
                    dt = t.delayElapsed - t.delay;
                    t.delayElapsed = t.delay;
                }
                if (Safely(t, () => t.GotoTime(t.elapsed + dt, false)) && t.isComplete && t.active)
                {
                    t.isPlaying = false;
                    if (t.autoKill) Kill(t, false);
                }
            }
            _roots.RemoveAll(t => !t.active || t.parent != null);
        }

        // Runs a move of a root tween; a destroyed target (or a failing setter) kills the tween, as safe mode does.
        static bool Safely(Tween t, Action move)
        {
            try { move(); return true; }
            catch (Exception e)
            {
                if (!(e is TargetGone)) EngineLoop.Report(e);
                Kill(t, false);
                return false;
            }
        }

        internal static void Complete(Tween t)
        {
            if (t == null || !t.active || t.parent != null || t.loops < 0) return;
            t.delayElapsed = t.delay;
            silent++;
            bool ok;
            try { ok = Safely(t, () => t.GotoTime(t.Full, false)); }
            finally { silent--; }
            if (!ok || !t.active) return;
            t.isPlaying = false;
            if (t.autoKill) Kill(t, false);
        }

        internal static void Kill(Tween t, bool complete)
        {
            if (t == null || !t.active || t.parent != null) return;
            if (complete) { Complete(t); if (!t.active) return; }
            Deactivate(t, true);
            _roots.Remove(t);
        }

        static void Deactivate(Tween t, bool callbacks)
        {
            t.active = false; t.isPlaying = false;
            if (t is Sequence s) s.ForEachNested(n => Deactivate(n, callbacks));
            if (callbacks) Fire(t.onKill);
        }

        internal static void Restart(Tween t, bool includeDelay)
        {
            if (t == null || !t.active || t.parent != null) return;
            if (t.startedUp && !Safely(t, () => t.GotoTime(0f, true))) return;
            t.elapsed = 0f; t.isComplete = false; t.isPlaying = true;
            t.delayElapsed = includeDelay ? 0f : t.delay;
        }

        internal static void Fire(TweenCallback callback)
        {
            if (callback == null) return;
            try { callback(); }
            catch (Exception e) { EngineLoop.Report(e); }
        }

        static void Reset()
        {
            foreach (var t in _roots) Deactivate(t, false);
            _roots.Clear();
            silent = 0;
        }
    }

    internal static class Easing
    {
        const float Amp = 1.70158f, TwoPi = (float)(2 * Math.PI);

        internal static float Evaluate(Ease ease, float t)
        {
            if (t <= 0f) return 0f;
            if (t >= 1f) return 1f;
            switch (ease)
            {
                case Ease.InQuad: return t * t;
                case Ease.OutQuad: return -t * (t - 2f);
                case Ease.OutCubic: { float u = t - 1f; return u * u * u + 1f; }
                case Ease.OutQuart: { float u = t - 1f; return -(u * u * u * u - 1f); }
                case Ease.InCirc: return -(MathF.Sqrt(1f - t * t) - 1f);
                case Ease.OutCirc: { float u = t - 1f; return MathF.Sqrt(1f - u * u); }
                case Ease.OutElastic:
                {
                    const float p = 0.3f;
                    float s = p / TwoPi * MathF.Asin(1f / Amp);
                    return Amp * MathF.Pow(2f, -10f * t) * MathF.Sin((t - s) * TwoPi / p) + 1f;
                }
                case Ease.InOutElastic:
                {
                    const float p = 0.45f;
                    float s = p / TwoPi * MathF.Asin(1f / Amp), u = t * 2f - 1f;
                    return u < 0f
                        ? -0.5f * (Amp * MathF.Pow(2f, 10f * u) * MathF.Sin((u - s) * TwoPi / p))
                        : Amp * MathF.Pow(2f, -10f * u) * MathF.Sin((u - s) * TwoPi / p) * 0.5f + 1f;
                }
                case Ease.OutBounce:
                    if (t < 1f / 2.75f) return 7.5625f * t * t;
                    if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
                    if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
                    t -= 2.625f / 2.75f; return 7.5625f * t * t + 0.984375f;
                default: return t;
            }
        }
    }
}
