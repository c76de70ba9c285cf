using System;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.Common
{
    /// <summary>
    /// Adds the seconds the app spent paused to PausedSeconds, so timers can count them too; the
    /// subclass folds them in and sets PausedSeconds back to 0.
    /// </summary>
    public abstract class PausableMonoBehaviour : MonoBehaviour
    {
        protected double PausedSeconds;

        private DateTime _pausedAt;

        private void OnApplicationPause(bool paused)
        {
            if (paused)
            {
                _pausedAt = DateTime.UtcNow;
            }
            else if (_pausedAt != default(DateTime))
            {
                PausedSeconds += (DateTime.UtcNow - _pausedAt).TotalSeconds;
                _pausedAt = default(DateTime);
            }
        }
    }
}
