/*
 * Plays one named sound effect through the shared SFX player when the object first starts, waiting
 * DelaySecond seconds first only when that value is positive.
 */
using System.Collections;
using SellaRo.Assets.Scripts.Client.Audio;
using UnityEngine;

namespace Assets.Scripts.Client.Common.Helpers
{
	public class PlaySfxOnStart : MonoBehaviour
	{
		public string ClipName;
		public float VolumeScale = 1f;
		public float DelaySecond;
		public bool ScaleDownVolumeWhenConflict;

		IEnumerator Start ()
		{
			if (DelaySecond > 0f)
			{
				yield return new WaitForSeconds(DelaySecond);
			}

			SFXPlayer.Instance.PlayOneShot(ClipName, VolumeScale, ScaleDownVolumeWhenConflict);
		}
	}
}
