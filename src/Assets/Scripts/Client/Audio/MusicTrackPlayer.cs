/*
 * Keeps one lazily created, scene-surviving player that loads every clip of the Music bundle into
 * a name-keyed table, then plays each requested track on its own looping AudioSource faded by a
 * coroutine. FadeinMusic finds a track only after Initialize has finished loading (Ready); until
 * then, and for unknown names, it does nothing. The on/off choice is stored in PlayerPrefs as
 * volume 1 or 0 and applied as mute.
 */
using System.Collections;
using System.Collections.Generic;
using Scripts.Client.Common;
using UnityEngine;

namespace Assets.Scripts.Client.Audio
{
    /// <summary>
    /// Plays the looping tracks of the "Music" bundle by name, fading them in and out. Switching it
    /// off is kept in PlayerPrefs and mutes the tracks.
    /// </summary>
    public class MusicTrackPlayer : MonoBehaviour
    {
        public enum MusicGroup
        {
            Menu,
            GamePlay
        }

        /// <summary>
        /// Read by Volume with a default of 1, so music counts as on until Switch stores a value.
        /// </summary>
        private const string VolumePlayerPref = "MusicVolume";

        private static MusicTrackPlayer _instance;
        /// <summary>
        /// A later clip with the same name replaces an earlier one.
        /// </summary>
        private readonly Dictionary<string, AudioClip> _tracks = new Dictionary<string, AudioClip>();
        /// <summary>
        /// Sources faded in and not yet faded out; Switch mutes only these.
        /// </summary>
        private readonly List<AudioSource> _playing = new List<AudioSource>();

        public static MusicTrackPlayer Instance
        {
            get
            {
                // Unity's null check is also true once the object has been destroyed, so a new
                // player is made then.
                if (_instance == null)
                {
                    var obj = new GameObject("MusicTrackPlayer");
                    DontDestroyOnLoad(obj);
                    _instance = obj.AddComponent<MusicTrackPlayer>();
                }

                return _instance;
            }
        }

        /// <summary>True once the tracks are loaded.</summary>
        public bool Ready { get; private set; }

        public float Volume
        {
            get { return PlayerPrefs.GetFloat(VolumePlayerPref, 1f); }
        }

        public void Initialize()
        {
            ResourceManager.LoadAllAssetsAsync<AudioClip>("Music", string.Empty, clips =>
            {
                foreach (var clip in clips)
                {
                    _tracks[clip.name] = clip;
                }

                Ready = true;
            });
        }

        public void Switch(bool on)
        {
            PlayerPrefs.SetFloat(VolumePlayerPref, on ? 1f : 0f);
            PlayerPrefs.Save();
            foreach (var source in _playing)
            {
                source.mute = !on;
            }
        }

        /// <summary>Starts the track from silence; the tracks of every group come from the one bundle.</summary>
        public void FadeinMusic(MusicGroup group, string trackName, float fadeSeconds = 1f)
        {
            AudioClip clip;
            if (!_tracks.TryGetValue(trackName, out clip))
            {
                return;
            }

            var source = gameObject.AddComponent<AudioSource>();
            source.clip = clip;
            source.loop = true;
            // A muted track still plays and fades, so switching music back on makes it heard at
            // once.
            source.mute = Volume <= 0;
            source.volume = 0;
            source.Play();
            _playing.Add(source);
            StartCoroutine(FadeVolume(source, 1, fadeSeconds));
        }

        /// <summary>Fades every playing track to silence, then stops it.</summary>
        public void FadeoutAll(float fadeSeconds)
        {
            foreach (var source in _playing)
            {
                StartCoroutine(FadeVolume(source, 0, fadeSeconds));
            }

            // The list is emptied at once; each fade coroutine keeps its own source and destroys
            // it at the end.
            _playing.Clear();
        }

        private IEnumerator FadeVolume(AudioSource source, float to, float seconds)
        {
            var from = source.volume;
            // With from 0, to 1 and 2 seconds, the volume is 0.5 after one second; the volume is
            // then set exactly to the target, and with 0 seconds it jumps there.
            for (var t = 0f; t < seconds; t += Time.deltaTime)
            {
                source.volume = Mathf.Lerp(from, to, t / seconds);
                yield return null;
            }

            source.volume = to;
            if (to <= 0)
            {
                source.Stop();
                Destroy(source);
            }
        }
    }
}
