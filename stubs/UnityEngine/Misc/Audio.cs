// Stand-in for Unity's audio (Unity engine API): written from the game's calls. Nothing is heard; sources keep
// what they play, and every clip played is recorded (tests read AudioSource.Played).
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get { return 1f; } }
    }

    public class AudioSource : Behaviour
    {
        /// <summary>Stand-in-only: the name of every clip played, in order, across all sources.</summary>
        public static readonly List<string> Played = new List<string>();
        bool m_playing;
        static AudioSource() { Engine.ResetHooks += () => Played.Clear(); }

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool isPlaying { get { return m_playing && clip != null; } }
        public void Play() { m_playing = true; if (clip != null) Played.Add(clip.name); }
        public void Stop() { m_playing = false; }
        public void Pause() { m_playing = false; }
        public void PlayOneShot(AudioClip c) { if (c != null) Played.Add(c.name); }
        public void PlayOneShot(AudioClip c, float volumeScale) { PlayOneShot(c); }
    }
}
