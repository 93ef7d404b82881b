// Stand-in for DG.Tweening.Tween, Tweener, Sequence and TweenerCore (DOTween): a tween keeps its own clock
// (delay, loops, ease) and applies its value through getter/setter delegates; a Sequence plays nested tweens,
// intervals and callbacks on one timeline. DOTween.cs advances the root tweens with the frame loop.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public abstract class Tween
    {
        public bool active { get; internal set; } = true;
        internal object target, id;
        internal float delay, delayElapsed, elapsed;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal UnityEngine.AnimationCurve curve;
        internal bool autoKill = true, isPlaying = true, isComplete, startedUp, unscaled;
        internal Sequence parent;
        internal TweenCallback onComplete, onKill, onUpdate, onStart;

        internal abstract float Duration { get; }
        internal float Full => loops < 0 ? float.PositiveInfinity : Duration * loops;
        internal virtual void Startup() { }
        // Shows the tween at position pos (0..Duration) of one loop; backward when the clock goes back (rewind).
        internal abstract void Apply(float pos, bool backward);
        internal float EaseAt(float f) => curve != null ? curve.Evaluate(f) : Easing.Evaluate(ease, f);

        float Eff(float pos, int loop) => loopType == LoopType.Yoyo && (loop & 1) == 1 ? Duration - pos : pos;
        int LoopOf(float e) => loops >= 0 && e >= Full ? loops - 1 : (int)(e / Duration);

        // Moves the tween's clock (time since its start, delay excluded) to t, crossing loop ends in order.
        internal void GotoTime(float t, bool backward)
        {
            if (target is UnityEngine.Object o && o == null) throw new TargetGone();
            if (!startedUp) { startedUp = true; Startup(); DOTween.Fire(onStart); }
            float d = Duration, full = Full;
            if (t >= full - 1e-4f) t = full;
            if (t < 0f) t = 0f;
            if (d <= 0f) { Apply(0f, backward); t = 0f; }
            else
            {
                int from = LoopOf(elapsed), to = LoopOf(t);
                for (int k = from; k < to; k++)
                {
                    Apply(Eff(d, k), false);
                    if (loopType == LoopType.Restart) Apply(0f, true);
                }
                Apply(Eff(t - to * d, to), backward);
            }
            elapsed = t;
            DOTween.Fire(onUpdate);
            bool done = !backward && loops >= 0 && t >= full;
            if (done && !isComplete) { isComplete = true; DOTween.Fire(onComplete); }
            else if (!done) isComplete = false;
        }
    }

    internal sealed class TargetGone : Exception { }

    /// <summary>
    /// Unlike DOTween's Tweener, this one adds nothing to Tween, so ChangeStartValue,
    /// ChangeEndValue and ChangeValues are not available.
    /// </summary>
    public abstract class Tweener : Tween { }

    public sealed class Sequence : Tween
    {
        struct Item { public float at; public Tween tween; public TweenCallback callback; }
        readonly List<Item> _items = new List<Item>();
        float _duration, _lastAt, _lastEff = -1f;

        internal Sequence() { ease = Ease.Linear; }
        internal override float Duration => _duration;

        public Sequence Append(Tween t) => Insert(_duration, t);
        public Sequence Join(Tween t) => Insert(_lastAt, t);
        public Sequence Insert(float atPosition, Tween t)
        {
            if (t == null || !t.active || t.parent != null || t == this) return this;
            t.parent = this; t.autoKill = false;
            if (t.loops < 0) t.loops = 1;
            atPosition += t.delay; t.delay = 0f;
            _lastAt = atPosition;
            Add(new Item { at = atPosition, tween = t });
            _duration = Math.Max(_duration, atPosition + t.Full);
            return this;
        }
        public Sequence AppendInterval(float interval) { _lastAt = _duration; _duration += interval; return this; }
        public Sequence PrependInterval(float interval)
        {
            for (int i = 0; i < _items.Count; i++) { var it = _items[i]; it.at += interval; _items[i] = it; }
            _duration += interval; _lastAt = 0f;
            return this;
        }
        public Sequence AppendCallback(TweenCallback callback) => InsertCallback(_duration, callback);
        public Sequence InsertCallback(float atPosition, TweenCallback callback)
        {
            if (callback == null) return this;
            _lastAt = atPosition;
            Add(new Item { at = atPosition, callback = callback });
            _duration = Math.Max(_duration, atPosition);
            return this;
        }

        void Add(Item item)
        {
            int i = _items.Count;
            while (i > 0 && _items[i - 1].at > item.at) i--;
            _items.Insert(i, item);
        }

        internal override void Apply(float pos, bool backward)
        {
            float d = _duration;
            float to = d > 0f ? Math.Clamp(EaseAt(pos / d) * d, 0f, d) : 0f;
            bool back = backward || to < _lastEff;
            if (backward && to <= 0f) to = -1f;   // a full rewind: everything back before its start
            if (!back)
            {
                for (int i = 0; i < _items.Count; i++)
                {
                    var it = _items[i];
                    if (it.at > to) break;
                    if (it.tween == null) { if (it.at > _lastEff && DOTween.silent == 0) DOTween.Fire(it.callback); }
                    else if (_lastEff < it.at + it.tween.Full || !it.tween.startedUp)
                        it.tween.GotoTime(Math.Min(to - it.at, it.tween.Full), false);
                }
            }
            else
            {
                for (int i = _items.Count - 1; i >= 0; i--)
                {
                    var it = _items[i];
                    if (it.tween != null && it.tween.startedUp && it.at <= _lastEff && to < it.at + it.tween.Full)
                        it.tween.GotoTime(Math.Max(0f, to - it.at), true);
                }
            }
            _lastEff = to;
        }

        internal void ForEachNested(Action<Tween> action)
        {
            foreach (var it in _items) if (it.tween != null) action(it.tween);
        }
    }
}

namespace DG.Tweening.Core
{
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        readonly Func<T1> _getter;
        readonly Action<T1> _setter;
        readonly Func<T1, float, T1> _evaluate;
        readonly float _duration;
        T1 _start;

        internal TweenerCore(Func<T1> getter, Action<T1> setter, Func<T1, float, T1> evaluate, float duration)
        {
            _getter = getter; _setter = setter; _evaluate = evaluate; _duration = Math.Max(0f, duration);
        }
        internal override float Duration => _duration;
        internal override void Startup() => _start = _getter();
        internal override void Apply(float pos, bool backward)
            => _setter(_evaluate(_start, _duration > 0f ? EaseAt(pos / _duration) : backward ? 0f : 1f));
    }
}

namespace DG.Tweening.Plugins.Options
{
    /// <summary>
    /// These option structs carry no fields in this stub, unlike DOTween's, which hold plugin
    /// settings such as snapping or an axis constraint.
    /// </summary>
    public struct FloatOptions { }
    public struct VectorOptions { }
    public struct ColorOptions { }
    public struct QuaternionOptions { }
    public struct PathOptions { }
}
