// Stand-in for Hellmade.Sound.EazySoundManager (Eazy Sound Manager asset): records each sound it is
// asked to play, with its clip and volume, under the id it returns; plays nothing.
using System.Collections.Generic;
using UnityEngine;

namespace Hellmade.Sound
{
    public static class EazySoundManager
    {
        static readonly Dictionary<int, (AudioClip clip, float volume)> _sounds = new Dictionary<int, (AudioClip, float)>();
        static int _nextId;

        static EazySoundManager()
        {
            EngineLoop.Resetting += () => _sounds.Clear();
        }

        public static int PlaySound(AudioClip clip, float volume)
        {
            if (clip == null)
            {
                Debug.LogWarning("[EazySoundManager] PlaySound: the clip is null.");
                return -1;
            }
            int id = ++_nextId;
            _sounds[id] = (clip, volume);
            return id;
        }
    }
}
