/*
 * Pending action that optionally waits DelaySeconds, then plays the named clip once through the
 * shared SFXPlayer with VolmeScale and the conflict flag.
 */
using System.Collections;
using SellaRo.Assets.Scripts.Client.Audio;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.GamePlay.PendingActions
{
    public class PlaySFX : PendingAction
    {
        public string ClipName;
        public float VolmeScale = 1;
        public float DelaySeconds;
        public bool ScaleDownWhenConflict;

        protected override IEnumerator DoThings()
        {
            // A zero or negative delay skips the wait entirely.
            if (DelaySeconds > 0)
            {
                yield return new WaitForSeconds(DelaySeconds);
            }

            SFXPlayer.Instance.PlayOneShot(ClipName, VolmeScale, ScaleDownWhenConflict, 0.2f);
        }
    }
}
