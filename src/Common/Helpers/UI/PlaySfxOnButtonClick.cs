/*
 * Adds a click sound to the first Button found on this object or its children. It plays SfxToPlay
 * at Volume through the shared SFX player unless the name is empty.
 */
using SellaRo.Assets.Scripts.Client.Audio;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.Common.Helpers.UI
{
	public class PlaySfxOnButtonClick : MonoBehaviour
	{
		[Range(0f, 1f)] public float Volume = 1f;

		public string SfxToPlay = "ButtonClick";

		private void Awake()
		{
			var button = GetComponentInChildren<Button>();
			if (button != null)
			{
				button.onClick.AddListener(PlaySfx);
			}
		}

		private void PlaySfx()
		{
			if (!string.IsNullOrEmpty(SfxToPlay))
			{
				SFXPlayer.Instance.PlayOneShot(SfxToPlay, Volume);
			}
		}
	}
}
