// Stand-in for Unity's player loop (Unity engine): not a Unity type. The host and the tests call Step to run
// one frame: scene loads, Start, Update, coroutines, Invoke, tweens, LateUpdate, end of frame, Destroy.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal sealed class Invocation
        {
            public readonly string Method; public float At; public readonly float Repeat;
            public Invocation(string method, float at, float repeat) { Method = method; At = at; Repeat = repeat; }
        }

        static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
        static readonly List<(Object obj, float at)> _destroys = new List<(Object, float)>();

        /// <summary>Every exception that a game message, coroutine or callback threw, as Unity logs them.</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();
        /// <summary>Called once a frame after the coroutines and Invoke calls, before LateUpdate (tweens hook here).</summary>
        public static event Action Updating;
        /// <summary>Called at the very start of a frame, before scene loads (input feeds hook here).</summary>
        public static event Action FrameStarting;
        /// <summary>Called by Reset, so that the other stand-ins clear their own state.</summary>
        public static event Action Resetting;

        internal static void Register(MonoBehaviour mb) { if (!_behaviours.Contains(mb)) _behaviours.Add(mb); }
        internal static void ScheduleDestroy(Object obj, float delay) => _destroys.Add((obj, Time.time + delay));

        public static void Run(int frames, float deltaTime = 1f / 60f) { for (int i = 0; i < frames; i++) Step(deltaTime); }

        public static void Step(float deltaTime = 1f / 60f)
        {
            Time.Advance(deltaTime);
            FrameStarting?.Invoke();
            SceneManagement.SceneManager.ProcessPending();
            _behaviours.RemoveAll(b => b._destroyed);
            var live = _behaviours.ToList();
            foreach (var mb in live)
                if (!mb._started && mb.isActiveAndEnabled && !mb._destroyed)
                {
                    mb._started = true;
                    if (Messages.Invoke(mb, "Start", null) is System.Collections.IEnumerator e) mb.StartCoroutine(e);
                }
            foreach (var mb in live) if (mb._started && mb.isActiveAndEnabled && !mb._destroyed) Messages.Call(mb, "Update");
            foreach (var mb in live) ResumeCoroutines(mb, false);
            foreach (var mb in live) RunInvokes(mb);
            Guard(() => Updating?.Invoke());
            foreach (var mb in live) if (mb._started && mb.isActiveAndEnabled && !mb._destroyed) Messages.Call(mb, "LateUpdate");
            foreach (var mb in live) ResumeCoroutines(mb, true);
            var due = _destroys.Where(d => d.at <= Time.time).ToList();
            _destroys.RemoveAll(d => d.at <= Time.time);
            foreach (var d in due) if (!d.obj._destroyed) d.obj.DestroyNow();
            Input.EndFrame();
        }

        static void ResumeCoroutines(MonoBehaviour mb, bool endOfFrame)
        {
            if (mb._destroyed || mb._coroutines.Count == 0) return;
            foreach (var co in mb._coroutines.ToList())
                if (!co.Done && co.Ready(endOfFrame)) co.Step();
        }

        static void RunInvokes(MonoBehaviour mb)
        {
            if (mb._destroyed || mb._invokes.Count == 0) return;
            foreach (var inv in mb._invokes.ToList())
            {
                if (inv.At > Time.time || !mb._invokes.Contains(inv)) continue;
                if (inv.Repeat > 0) inv.At += inv.Repeat; else mb._invokes.Remove(inv);
                if (!mb._destroyed) Messages.Call(mb, inv.Method);
            }
        }

        internal static void Guard(Action action)
        {
            try { action(); }
            catch (Exception e) { Report(e); }
        }
        internal static void Report(Exception e)
        {
            if (e is System.Reflection.TargetInvocationException t && t.InnerException != null) e = t.InnerException;
            Exceptions.Add(e);
            Debug.LogException(e);
        }

        /// <summary>Destroys every object and scene and resets the clock: a fresh start for a test.</summary>
        public static void Reset()
        {
            foreach (var g in GameObject.AllLive()) if (g.transform.parent == null) g.DestroyNow();
            GameObject.ForgetAll();
            _behaviours.Clear();
            _destroys.Clear();
            Exceptions.Clear();
            Time.Reset();
            Input.Reset();
            Application.Reset();
            SceneManagement.SceneManager.Reset();
            Resetting?.Invoke();
        }
    }
}
