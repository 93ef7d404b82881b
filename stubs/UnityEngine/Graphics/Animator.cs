// Stand-in for UnityEngine.Animator (Unity engine): keeps the state last played, the speed and the parameters
// the game sets; animates nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Animator : Behaviour
    {
        string _state = "";
        float _normalizedTime;
        readonly Dictionary<string, bool> _bools = new Dictionary<string, bool>();
        readonly HashSet<string> _triggers = new HashSet<string>();

        public float speed { get; set; } = 1f;

        public void Play(string stateName) => Play(stateName, -1, float.NegativeInfinity);
        public void Play(string stateName, int layer) => Play(stateName, layer, float.NegativeInfinity);
        // A normalizedTime of -Infinity keeps the current time when the state is already playing, else starts at 0.
        public void Play(string stateName, int layer, float normalizedTime)
        {
            if (float.IsNegativeInfinity(normalizedTime)) normalizedTime = stateName == _state ? _normalizedTime : 0f;
            _state = stateName ?? "";
            _normalizedTime = normalizedTime;
        }

        /// <summary>
        /// A trigger set here stays set until ResetTrigger is called. In Unity, a transition that
        /// uses the trigger also clears it.
        /// </summary>
        public void SetTrigger(string name) => _triggers.Add(name);
        public void ResetTrigger(string name) => _triggers.Remove(name);
        public void SetBool(string name, bool value) => _bools[name] = value;
        public bool GetBool(string name) => _bools.TryGetValue(name, out var v) && v;

        /// <summary>
        /// This stub ignores layerIndex and reports the last Play at once. Unity applies Play at
        /// the next animator update.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo(_state, _normalizedTime);

        internal override void CopyState(Object from)
        {
            base.CopyState(from);
            if (!(from is Animator a)) return;
            _state = a._state;
            _normalizedTime = a._normalizedTime;
            speed = a.speed;
            _bools.Clear(); foreach (var p in a._bools) _bools[p.Key] = p.Value;
            _triggers.Clear(); _triggers.UnionWith(a._triggers);
        }
    }

    public struct AnimatorStateInfo
    {
        readonly string _name;
        readonly float _normalizedTime;
        internal AnimatorStateInfo(string name, float normalizedTime) { _name = name; _normalizedTime = normalizedTime; }

        public float normalizedTime => _normalizedTime;
        public bool IsName(string name) => name == _name || name == "Base Layer." + _name;
    }
}
