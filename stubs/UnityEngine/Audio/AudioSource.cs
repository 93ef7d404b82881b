// Stand-in for UnityEngine.AudioSource (Unity engine): keeps the clip, volume and loop the game sets and whether
// it is playing; plays nothing. A non-looping clip with a length stops by itself once that length has passed.
namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        float _volume = 1f;
        bool _playing, _paused;
        float _startedAt, _pausedAt;
        float _oneShotEnd = float.NegativeInfinity;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }

        public float volume
        {
            get => _volume;
            set => _volume = Mathf.Clamp01(value);
        }

        // Audio runs on the real clock, as in Unity: Time.timeScale does not slow it down.
        static float Now => Time.unscaledTime;

        public bool isPlaying
        {
            get
            {
                if (_paused || !isActiveAndEnabled) return false;
                return MainPlaying() || Now < _oneShotEnd;
            }
        }

        bool MainPlaying()
        {
            if (!_playing) return false;
            AudioClip c = clip;
            if (c == null) return false;
            if (loop || c.length <= 0f) return true;
            return Now - _startedAt < c.length;
        }

        public void Play()
        {
            if (!CanPlay()) return;
            _playing = true;
            _paused = false;
            _startedAt = Now;
        }

        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);
        /// <summary>
        /// volumeScale is ignored in this stub, unlike Unity, which scales the one-shot's loudness
        /// by it. Only the clip's length counts here, and overlapping one-shots just push the end
        /// time out to the latest one.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null) { Debug.LogWarning("PlayOneShot was called with a null AudioClip."); return; }
            if (!CanPlay()) return;
            float end = Now + clip.length;
            if (end > _oneShotEnd) _oneShotEnd = end;
        }

        bool CanPlay()
        {
            if (isActiveAndEnabled) return true;
            Debug.LogWarning("Can not play a disabled audio source");
            return false;
        }

        public void Stop()
        {
            _playing = false;
            _paused = false;
            _oneShotEnd = float.NegativeInfinity;
        }

        public void Pause()
        {
            if (_paused || !isPlaying) return;
            _paused = true;
            _pausedAt = Now;
        }

        public void UnPause()
        {
            if (!_paused) return;
            float held = Now - _pausedAt;
            _startedAt += held;
            _oneShotEnd += held;
            _paused = false;
        }

        internal override void CopyState(Object from)
        {
            base.CopyState(from);
            if (!(from is AudioSource a)) return;
            clip = a.clip;
            loop = a.loop;
            _volume = a._volume;
        }
    }
}
