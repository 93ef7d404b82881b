// Stand-in for Effekseer (Effekseer for Unity plugin): effects are records of what was played, where,
// at what scale and speed, until they are stopped; nothing is drawn, and an effect has no length of
// its own, so it exists until Stop or EffekseerSystem.StopAllEffects.
using System.Collections.Generic;
using UnityEngine;

namespace Effekseer
{
    public class EffekseerEffectAsset : ScriptableObject
    {
    }

    internal sealed class PlayingEffect
    {
        internal EffekseerEffectAsset Asset;
        internal Vector3 Position;
        internal Vector3 Scale = Vector3.one;
        internal float Speed = 1f;
    }

    public struct EffekseerHandle
    {
        readonly int _id;

        internal EffekseerHandle(int id) { _id = id; }

        public bool exists => EffekseerSystem.Find(_id) != null;

        public void SetScale(Vector3 scale)
        {
            PlayingEffect effect = EffekseerSystem.Find(_id);
            if (effect != null) effect.Scale = scale;
        }

        internal void SetSpeed(float speed)
        {
            PlayingEffect effect = EffekseerSystem.Find(_id);
            if (effect != null) effect.Speed = speed;
        }

        internal void Stop() => EffekseerSystem.Remove(_id);
    }

    public static class EffekseerSystem
    {
        static readonly Dictionary<int, PlayingEffect> _playing = new Dictionary<int, PlayingEffect>();
        static int _nextId;

        static EffekseerSystem()
        {
            EngineLoop.Resetting += () => _playing.Clear();
        }

        internal static PlayingEffect Find(int id) => _playing.TryGetValue(id, out PlayingEffect effect) ? effect : null;
        internal static void Remove(int id) => _playing.Remove(id);

        internal static EffekseerHandle Start(EffekseerEffectAsset asset, Vector3 position, float speed)
        {
            int id = ++_nextId;
            _playing[id] = new PlayingEffect { Asset = asset, Position = position, Speed = speed };
            return new EffekseerHandle(id);
        }

        public static EffekseerHandle PlayEffect(EffekseerEffectAsset effectAsset, Vector3 location)
        {
            if (effectAsset == null)
            {
                Debug.LogError("[Effekseer] PlayEffect: the effect asset is null.");
                return new EffekseerHandle(0);
            }
            return Start(effectAsset, location, 1f);
        }

        public static void StopAllEffects() => _playing.Clear();
    }

    public class EffekseerEmitter : MonoBehaviour
    {
        readonly List<EffekseerHandle> _handles = new List<EffekseerHandle>();
        float _speed = 1f;

        public float speed
        {
            get => _speed;
            set
            {
                _speed = value;
                foreach (EffekseerHandle h in _handles) h.SetSpeed(value);
            }
        }

        public bool exists
        {
            get
            {
                _handles.RemoveAll(h => !h.exists);
                return _handles.Count > 0;
            }
        }

        public EffekseerHandle Play()
        {
            _handles.RemoveAll(h => !h.exists);
            // Unlike Effekseer's emitter, which plays the asset in its effectAsset field, this
            // stub has no such field and records the effect with a null asset.
            EffekseerHandle handle = EffekseerSystem.Start(null, transform.position, _speed);
            _handles.Add(handle);
            return handle;
        }

        public void Stop()
        {
            foreach (EffekseerHandle h in _handles) h.Stop();
            _handles.Clear();
        }

        void OnDestroy() => Stop();
    }
}
