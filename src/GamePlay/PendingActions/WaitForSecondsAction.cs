/*
 * Pending action whose only work is to wait Seconds of scaled game time, three by default.
 */
using System.Collections;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.GamePlay.PendingActions
{
    public class WaitForSecondsAction : PendingAction
    {
        public float Seconds = 3;

        protected override IEnumerator DoThings()
        {
            yield return new WaitForSeconds(Seconds);
        }
    }
}
