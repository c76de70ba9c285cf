/*
 * Plays sound effects when particles are born or die, as reported by the required
 * ParticleLifetimeEvents component, and rate-limits each kind separately. A clip plays only if its
 * name is set and game time has passed that kind's next-allowed time, which is then pushed forward
 * by that kind's minimum interval.
 */
using SellaRo.Assets.Scripts.Client.Audio;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.Common.Helpers.ParticleSystemHelpers
{
	[RequireComponent(typeof (ParticleLifetimeEvents))]
	internal class PlaySfxOnParticleEvents : MonoBehaviour
	{
		[SerializeField]
		private string clipNameOnBorn;

		[SerializeField]
		private string clipNameOnDead;

		[SerializeField, Range(0f, 5f)]
		private float playSfxOnBornMinInterval;

		[SerializeField, Range(0f, 5f)]
		private float playSfxOnDeadMinInterval;

		[SerializeField, Range(0f, 1f)]
		private float volumeScale;

		[SerializeField, Range(0f, 1f)]
		private float scaleDownWhenConflict;

		private float sfxOnBornNextPlayTime;
		private float sfxOnDeadNextPlayTime;

		private void Awake()
		{
			var listener = GetComponent<ParticleLifetimeEvents>();
			listener.ParticleBorn += OnParticleBorn;
			listener.ParticleDead += OnParticleDead;
			sfxOnBornNextPlayTime = 0f;
			sfxOnDeadNextPlayTime = 0f;
		}

		private void OnParticleBorn(ParticleSystem.Particle particle)
		{
			if (!string.IsNullOrEmpty(clipNameOnBorn) && Time.time > sfxOnBornNextPlayTime)
			{
				SFXPlayer.Instance.PlayOneShot(clipNameOnBorn, volumeScale, true, scaleDownWhenConflict);
				// With an interval of 0.5 and a play at time 10.0, born particles stay silent
				// until Time.time exceeds 10.5.
				sfxOnBornNextPlayTime = Time.time + playSfxOnBornMinInterval;
			}
		}

		private void OnParticleDead()
		{
			if (!string.IsNullOrEmpty(clipNameOnDead) && Time.time > sfxOnDeadNextPlayTime)
			{
				SFXPlayer.Instance.PlayOneShot(clipNameOnDead, volumeScale, true, scaleDownWhenConflict);
				sfxOnDeadNextPlayTime = Time.time + playSfxOnDeadMinInterval;
			}
		}
	}
}
