// Stand-in for UnityEngine.MonoBehaviour (Unity engine): the Awake/OnEnable/Start/Update/LateUpdate/
// OnDisable/OnDestroy messages, coroutines and Invoke, all driven by EngineLoop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool _awoken, _started, _live;
        internal readonly List<Coroutine> _coroutines = new List<Coroutine>();
        internal readonly List<EngineLoop.Invocation> _invokes = new List<EngineLoop.Invocation>();

        public bool useGUILayout { get; set; }
        public static void print(object message) => Debug.Log(message);

        internal void Activated()
        {
            if (!_awoken)
            {
                _awoken = true;
                Messages.Call(this, "Awake");
                if (_destroyed || !_gameObject.activeInHierarchy) return;
            }
            if (_enabled && !_live) { _live = true; Messages.Call(this, "OnEnable"); EngineLoop.Register(this); }
        }
        internal void Deactivated()
        {
            if (_live) { _live = false; Messages.Call(this, "OnDisable"); }
            StopAllCoroutines();
        }
        internal void DisabledMessage() { if (_live) { _live = false; Messages.Call(this, "OnDisable"); } }
        internal void DestroyedMessage()
        {
            if (_awoken) Messages.Call(this, "OnDestroy");
            StopAllCoroutines();
            _invokes.Clear();
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!_gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine);
            _coroutines.Add(co);
            co.Step();
            return co;
        }
        public Coroutine StartCoroutine(string methodName) => StartCoroutine((IEnumerator)Messages.Invoke(this, methodName, null));
        public void StopCoroutine(Coroutine routine) { if (routine != null) { routine.Stop(); _coroutines.Remove(routine); } }
        public void StopCoroutine(IEnumerator routine)
        {
            foreach (var co in _coroutines.Where(c => c.Routine == routine).ToList()) StopCoroutine(co);
        }
        public void StopCoroutine(string methodName)
        {
            foreach (var co in _coroutines.Where(c => c.MethodName == methodName).ToList()) StopCoroutine(co);
        }
        public void StopAllCoroutines()
        {
            foreach (var co in _coroutines.ToList()) co.Stop();
            _coroutines.Clear();
        }

        public void Invoke(string methodName, float time) => _invokes.Add(new EngineLoop.Invocation(methodName, Time.time + time, -1));
        /// <summary>
        /// This stub stores a repeat rate of zero or less as given, while Unity throws for it. A
        /// negative rate here is the same value that Invoke passes for a call that runs once.
        /// </summary>
        public void InvokeRepeating(string methodName, float time, float repeatRate)
            => _invokes.Add(new EngineLoop.Invocation(methodName, Time.time + time, repeatRate));
        public void CancelInvoke() => _invokes.Clear();
        public void CancelInvoke(string methodName) => _invokes.RemoveAll(i => i.Method == methodName);
        public bool IsInvoking() => _invokes.Count > 0;
        public bool IsInvoking(string methodName) => _invokes.Any(i => i.Method == methodName);
    }
}
