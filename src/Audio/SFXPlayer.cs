using System.Collections.Generic;
using Scripts.Client.Common;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.Audio
{
    /// <summary>
    /// Plays the sound effects of the "Sfx" bundle by clip name. Switching it off is kept in
    /// PlayerPrefs and silences every later sound.
    /// </summary>
    public class SFXPlayer : MonoBehaviour
    {
        public enum SfxGroup
        {
            UI,
            GamePlay
        }

        private const string VolumePlayerPref = "SfxVolume";

        private static SFXPlayer _instance;
        private readonly Dictionary<string, AudioClip> _clips = new Dictionary<string, AudioClip>();
        private readonly Dictionary<AudioClip, float> _playingUntil = new Dictionary<AudioClip, float>();
        private AudioSource _source;

        public static SFXPlayer Instance
        {
            get
            {
                if (_instance == null)
                {
                    var obj = new GameObject("SFXPlayer");
                    DontDestroyOnLoad(obj);
                    _instance = obj.AddComponent<SFXPlayer>();
                }

                return _instance;
            }
        }

        /// <summary>True once the clips are loaded.</summary>
        public bool Ready { get; private set; }

        public float OverallVolume
        {
            get { return PlayerPrefs.GetFloat(VolumePlayerPref, 1f); }
        }

        private void Awake()
        {
            _source = gameObject.AddComponent<AudioSource>();
        }

        public void Initialize()
        {
            ResourceManager.LoadAllAssetsAsync<AudioClip>("Sfx", string.Empty, clips =>
            {
                foreach (var clip in clips)
                {
                    _clips[clip.name] = clip;
                }

                Ready = true;
            });
        }

        public void Switch(bool on)
        {
            PlayerPrefs.SetFloat(VolumePlayerPref, on ? 1f : 0f);
            PlayerPrefs.Save();
        }

        /// <summary>The groups share one source; the group only says where the sound belongs.</summary>
        public void PlayOneShot(SfxGroup group, string clipName)
        {
            PlayOneShot(clipName);
        }

        /// <summary>
        /// A clip played again while it still plays is scaled down by scaleDownFactor when asked,
        /// so piled-up copies do not get loud.
        /// </summary>
        public void PlayOneShot(string clipName, float volumeScale = 1f, bool scaleDownWhenConflict = false, float scaleDownFactor = 0.5f)
        {
            AudioClip clip;
            if (OverallVolume <= 0 || clipName == null || !_clips.TryGetValue(clipName, out clip))
            {
                return;
            }

            float playingUntil;
            if (scaleDownWhenConflict && _playingUntil.TryGetValue(clip, out playingUntil) && Time.time <= playingUntil)
            {
                volumeScale *= scaleDownFactor;
            }

            _playingUntil[clip] = Time.time + clip.length;
            _source.PlayOneShot(clip, volumeScale * OverallVolume);
        }
    }
}
