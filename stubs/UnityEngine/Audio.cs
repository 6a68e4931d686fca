// Stand-in for the Unity engine: audio types. No sound is made: a source "plays" its clip for the clip's length.
using System;

namespace UnityEngine
{
    public enum AudioType { UNKNOWN = 0, ACC = 1, AIFF = 2, IT = 10, MOD = 12, MPEG = 13, OGGVORBIS = 14, S3M = 17, WAV = 20, XM = 21, XMA = 22, VAG = 23, AUDIOQUEUE = 24 }

    public sealed class AudioClip : Object
    {
        internal Func<bool> ready = () => true;
        public float length { get; set; }
        public int samples { get; set; }
        public int channels { get; set; } = 1;
        public int frequency { get; set; } = 44100;
        public bool isReadyToPlay { get { return ready(); } }
    }

    public sealed class AudioSource : Behaviour
    {
        float startedAt = -1f;
        bool paused;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public float time { get; set; }
        public int priority { get; set; } = 128;

        public bool isPlaying
        {
            get
            {
                if (startedAt < 0f || paused || clip == null) return false;
                return loop || Time.time - startedAt < clip.length;
            }
        }

        public void Play() { startedAt = Time.time; paused = false; }
        /// <summary>
        /// The delay is ignored and play starts at once, whereas Unity waits that many samples
        /// first.
        /// </summary>
        public void Play(ulong delay) { Play(); }
        /// <summary>
        /// Both overloads do nothing, whereas Unity plays the clip once on this source.
        /// </summary>
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
        public void Stop() { startedAt = -1f; paused = false; }
        public void Pause() { paused = true; }
    }

    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }
}
