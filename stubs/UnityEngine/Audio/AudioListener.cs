// Stand-in for UnityEngine.AudioListener (Unity engine): the global volume and pause flag, kept; hears nothing.
namespace UnityEngine
{
    public sealed class AudioListener : Behaviour
    {
        static float _volume = 1f;

        static AudioListener()
        {
            EngineLoop.Resetting += () => { _volume = 1f; pause = false; };
        }

        public static float volume
        {
            get => _volume;
            set => _volume = Mathf.Clamp01(value);
        }

        public static bool pause { get; set; }
    }
}
