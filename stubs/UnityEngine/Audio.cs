// Stand-in for the Unity engine (UnityEngine): AudioSource keeps what it is told to play; nothing is heard.
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool isPlaying { get; private set; }

        /// <summary>The one-shots played so far, with the volume each was heard at.</summary>
        public readonly List<(AudioClip clip, float volume)> OneShots = new List<(AudioClip, float)>();

        public void Play() => isPlaying = clip != null;
        public void Stop() => isPlaying = false;
        public void PlayOneShot(AudioClip clip, float volumeScale = 1) => OneShots.Add((clip, mute ? 0 : volume * volumeScale));
    }
}
