// Stand-in for DG.Tweening.TweenSettingsExtensions and TweenExtensions (DOTween): chained settings (ease, loops,
// delay, target, id, callbacks) and control (Play, Pause, Restart, Complete, Kill, state queries); null-safe.
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        // Settings are ignored once a tween sits inside a Sequence, as DOTween locks them.
        static bool Open(Tween t) => t != null && t.active && t.parent == null;

        public static T SetEase<T>(this T t, Ease ease) where T : Tween { if (Open(t)) { t.ease = ease; t.curve = null; } return t; }
        public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween { if (Open(t) && animCurve != null) t.curve = animCurve; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween => SetLoops(t, loops, LoopType.Restart);
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (Open(t)) { t.loops = loops < -1 ? -1 : loops == 0 ? 1 : loops; t.loopType = loopType; }
            return t;
        }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { if (Open(t)) t.delay = delay; return t; }
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween { if (Open(t)) t.autoKill = autoKillOnCompletion; return t; }
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { if (Open(t)) t.unscaled = isIndependentUpdate; return t; }
        public static T SetId<T>(this T t, object objectId) where T : Tween { if (t != null) t.id = objectId; return t; }
        public static T SetTarget<T>(this T t, object target) where T : Tween { if (t != null) t.target = target; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onComplete = action; return t; }
        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onKill = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onUpdate = action; return t; }
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onStart = action; return t; }
    }

    public static class TweenExtensions
    {
        public static T Play<T>(this T t) where T : Tween
        {
            if (t != null && t.active && t.parent == null && !t.isComplete) t.isPlaying = true;
            return t;
        }
        public static T Pause<T>(this T t) where T : Tween
        {
            if (t != null && t.active && t.parent == null) t.isPlaying = false;
            return t;
        }
        public static void Restart(this Tween t, bool includeDelay = true) => DOTween.Restart(t, includeDelay);
        public static void Complete(this Tween t) => DOTween.Complete(t);
        public static void Kill(this Tween t, bool complete = false) => DOTween.Kill(t, complete);
        public static bool IsActive(this Tween t) => t != null && t.active;
        public static bool IsComplete(this Tween t) => t != null && t.active && t.isComplete;
        public static bool IsPlaying(this Tween t) => t != null && t.active && t.isPlaying;
        /// <summary>
        /// DOTween returns a YieldInstruction from a coroutine started on its own component. This
        /// stub returns a CustomYieldInstruction that the coroutine polls each frame. It stops
        /// waiting once the tween completes or is killed, and at once for a null tween.
        /// </summary>
        public static CustomYieldInstruction WaitForCompletion(this Tween t) => new TweenWait(t);

        sealed class TweenWait : CustomYieldInstruction
        {
            readonly Tween _t;
            public TweenWait(Tween t) { _t = t; }
            public override bool keepWaiting => _t != null && _t.active && !_t.isComplete;
        }
    }
}
