/*
 * Plays SfxToPlay at Volume whenever the Toggle on this same object turns on. Turning it off, an
 * empty name, or a missing Toggle means no sound.
 */
using SellaRo.Assets.Scripts.Client.Audio;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.Common.Helpers.UI
{
	internal class PlaySfxOnToggleOn : MonoBehaviour
	{
		[Range(0f, 1f)] public float Volume = 1f;

		public string SfxToPlay = "ButtonClick";

		private void Awake()
		{
			var toggle = GetComponent<Toggle>();
			if (toggle != null)
			{
				toggle.onValueChanged.AddListener(PlaySfx);
			}
		}

		private void PlaySfx(bool isOn)
		{
			if (isOn && !string.IsNullOrEmpty(SfxToPlay))
			{
				SFXPlayer.Instance.PlayOneShot(SfxToPlay, Volume);
			}
		}
	}
}
