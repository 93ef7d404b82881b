// Stand-in for UnityEngine.ParticleSystem and UnityEngine.ParticleSystemRenderer (Unity engine): Play and Stop
// keep the playing state (for child systems too); no particles are simulated or drawn.
namespace UnityEngine
{
    [RequireComponent(typeof(ParticleSystemRenderer))]
    public sealed class ParticleSystem : Component
    {
        bool _playing;

        public bool isPlaying => _playing;
        public bool isStopped => !_playing;

        public void Play() => Play(true);
        public void Play(bool withChildren)
        {
            foreach (var p in Systems(withChildren)) p._playing = true;
        }

        public void Stop() => Stop(true);
        public void Stop(bool withChildren)
        {
            foreach (var p in Systems(withChildren)) p._playing = false;
        }

        ParticleSystem[] Systems(bool withChildren)
            => withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };

        internal override void CopyState(Object from)
        {
            base.CopyState(from);
            if (from is ParticleSystem p) _playing = p._playing;
        }
    }

    public sealed class ParticleSystemRenderer : Renderer
    {
    }
}
