// Stand-in for UnityEngine.AudioClip (Unity engine): a named clip with a length; holds no samples.
using System;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        int _samples, _channels, _frequency;

        AudioClip() { name = ""; }

        // Length in seconds.
        public float length => _frequency > 0 ? (float)_samples / _frequency : 0f;

        /// <summary>
        /// The stream flag is ignored here, while Unity makes a streamed clip when it is set.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            if (lengthSamples <= 0) throw new ArgumentException("Length of created clip must be larger than 0");
            if (channels <= 0) throw new ArgumentException("Number of channels in created clip must be greater than 0");
            if (frequency <= 0) throw new ArgumentException("Frequency in created clip must be greater than 0");
            return new AudioClip { name = name, _samples = lengthSamples, _channels = channels, _frequency = frequency };
        }

        internal override void CopyState(Object from)
        {
            base.CopyState(from);
            if (from is AudioClip c) { _samples = c._samples; _channels = c._channels; _frequency = c._frequency; }
        }
    }
}
