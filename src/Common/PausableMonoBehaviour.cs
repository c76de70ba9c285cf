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

        private float? _pausedAt;

        private void OnApplicationPause(bool paused)
        {
            if (paused)
            {
                _pausedAt = Time.realtimeSinceStartup;
            }
            else if (_pausedAt.HasValue)
            {
                PausedSeconds += Time.realtimeSinceStartup - _pausedAt.Value;
                _pausedAt = null;
            }
        }
    }
}
