/*
 * Plays one named sound effect through the shared SFX player each time this component becomes
 * enabled, including its first activation.
 */
using SellaRo.Assets.Scripts.Client.Audio;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.Common.Helpers
{
	internal class PlaySfxOnEnable : MonoBehaviour
	{
		public string ClipName;
		public float VolumeScale = 1f;
		public bool ScaleDownVolumeWhenConflict;

		private void OnEnable()
		{
			SFXPlayer.Instance.PlayOneShot(ClipName, VolumeScale, ScaleDownVolumeWhenConflict);
		}
	}
}
