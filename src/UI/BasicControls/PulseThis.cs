/*
 * Scales its object in a triangle wave between its scale at Setup and that scale times the given
 * per-axis factors. Nothing moves until Setup gives a positive half-cycle time, and destroying it
 * then restores the starting scale.
 */
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.UI.BasicControls
{
    /// <summary>Grows the object to the given scale and back, over and over, each half cycle lasting the given time.</summary>
    public class PulseThis : MonoBehaviour
    {
        private Vector3 _originalScale;
        private Vector3 _pulseScale;
        private float _halfCycleSeconds;
        private float _time;

        public void Setup(float scaleX, float scaleY, float scaleZ, iTween.EaseType easeType, float halfCycleSeconds)
        {
            _originalScale = transform.localScale;
            _pulseScale = new Vector3(_originalScale.x * scaleX, _originalScale.y * scaleY, _originalScale.z * scaleZ);
            _halfCycleSeconds = halfCycleSeconds;
            _time = 0;
        }

        private void Update()
        {
            if (_halfCycleSeconds <= 0)
            {
                return;
            }
            _time += Time.deltaTime;
            // With a half cycle of 0.5 s at 1.3 s, 1.3/0.5 = 2.6 and mod 2 gives 0.6, so the phase
            // is 0.6 and growing. At 1.7 s the cycle is 1.4, so the phase is 2 - 1.4 = 0.6 and
            // shrinking.
            var cycle = _time / _halfCycleSeconds % 2f;
            var phase = cycle > 1f ? 2f - cycle : cycle;
            transform.localScale = Vector3.Lerp(_originalScale, _pulseScale, phase);
        }

        private void OnDestroy()
        {
            if (_halfCycleSeconds > 0)
            {
                transform.localScale = _originalScale;
            }
        }
    }
}
