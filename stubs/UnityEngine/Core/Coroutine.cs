// Stand-in for UnityEngine.Coroutine and the yield instructions (Unity engine): a coroutine steps through its
// enumerator, nested enumerators first, and waits on null, WaitForSeconds (scaled time),
// WaitForSecondsRealtime, WaitForEndOfFrame, another Coroutine or an AsyncOperation.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        readonly MonoBehaviour _owner;
        readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        object _waiting;
        float _resumeAt;
        internal IEnumerator Routine { get; }
        internal string MethodName { get; }
        internal bool Done { get; private set; }

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            _owner = owner; Routine = routine; _stack.Push(routine);
            MethodName = routine.GetType().Name.Split('>')[0].TrimStart('<');
        }

        internal void Stop() { Done = true; _stack.Clear(); }

        internal bool Ready(bool endOfFrame)
        {
            switch (_waiting)
            {
                case WaitForEndOfFrame _: return endOfFrame;
                case WaitForSeconds _: return !endOfFrame && Time.time >= _resumeAt;
                case WaitForSecondsRealtime _: return !endOfFrame && Time.realtimeSinceStartup >= _resumeAt;
                case Coroutine c: return !endOfFrame && c.Done;
                case AsyncOperation op: return !endOfFrame && op.isDone;
                // WaitForFixedUpdate and any other unlisted value land here and resume on the next
                // frame's update pass, as null does. Unity resumes WaitForFixedUpdate after the
                // physics step.
                default: return !endOfFrame;
            }
        }

        internal void Step()
        {
            while (!Done)
            {
                IEnumerator top = _stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { EngineLoop.Report(e); Finish(); return; }
                if (Done) return;
                if (!more)
                {
                    _stack.Pop();
                    if (_stack.Count == 0) { Finish(); return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested && !(y is WaitForSecondsRealtime)) { _stack.Push(nested); continue; }
                _waiting = y;
                if (y is WaitForSeconds w) _resumeAt = Time.time + w.Seconds;
                else if (y is WaitForSecondsRealtime r) _resumeAt = Time.realtimeSinceStartup + r.waitTime;
                return;
            }
        }

        void Finish() { Done = true; _owner._coroutines.Remove(this); }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;
        public WaitForSeconds(float seconds) { Seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        /// <summary>
        /// keepWaiting is always false in this stub. Unity's compares the real clock with the
        /// wait's end, but here Coroutine tracks that wait itself.
        /// </summary>
        public override bool keepWaiting => false;
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> _predicate;
        public WaitUntil(Func<bool> predicate) { _predicate = predicate; }
        public override bool keepWaiting => !_predicate();
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> _predicate;
        public WaitWhile(Func<bool> predicate) { _predicate = predicate; }
        public override bool keepWaiting => _predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        /// <summary>
        /// Only 0 or 1 here, whereas Unity reports the values in between while loading.
        /// </summary>
        public float progress => isDone ? 1f : 0f;
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
        Action<AsyncOperation> _completed;
        public event Action<AsyncOperation> completed
        {
            add { if (isDone) value(this); else _completed += value; }
            remove { _completed -= value; }
        }
        internal void Complete() { isDone = true; EngineLoop.Guard(() => _completed?.Invoke(this)); }
    }
}
