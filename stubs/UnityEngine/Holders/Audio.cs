// Stand-in for the Unity engine (UnityEngine): audio sources, clips and the listener as plain holders of their
// values (no sound is played).
using System;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        /// <summary>Length in seconds (0: no sound data here).</summary>
        public float length { get; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public float panLevel { get; set; } = 1f;
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;

        public void Play()
        {
        }

        public void PlayDelayed(float delay)
        {
        }

        public void PlayOneShot(AudioClip clip)
        {
        }

        public void Stop()
        {
        }
    }

    public class AudioListener : Behaviour
    {
        /// <summary>The master volume.</summary>
        public static float volume { get; set; } = 1f;
    }
}
