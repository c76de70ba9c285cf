/*
 * Scales the emission rate of a set of particle systems by one weather strength, picked at random
 * with weights when the scene starts. Awake records each system's authored constant rate, so
 * scaling always starts from that value rather than from a rate already scaled. Start picks the
 * strength and applies it once.
 */
using System.Collections.Generic;
using Common.Assets.Scripts.Common;
using UnityEngine;

namespace Assets.Scripts.Client.Common
{
    public class WeatherController : MonoBehaviour
    {
        private float _strenght;

        [Range(0, 1f)]
        public List<float> AvailableStrengths = new List<float>();

        [Range(1, 100)]
        public List<int> StrengthWeigths = new List<int>();

        public List<ParticleSystem> WeatherParticleSystems = new List<ParticleSystem>();

        private readonly List<float> _originalEmitRate = new List<float>();

        private void Awake()
        {
            _originalEmitRate.Clear();
            foreach (var weatherParticleSystem in WeatherParticleSystems)
            {
                // Only the curve's constant is read; index i here pairs with index i of
                // WeatherParticleSystems in SetRain.
                _originalEmitRate.Add(weatherParticleSystem.emission.rateOverTime.constant);
            }
        }

        private void Start()
        {
            _strenght = AvailableStrengths.PickRandom(false, StrengthWeigths);

            SetRain();
        }

        private void SetRain()
        {
            for (int i = 0; i < _originalEmitRate.Count; i++)
            {
                var emission = WeatherParticleSystems[i].emission;
                // Example: an authored 200 per second with strength 0.5 gives 100. Assigning
                // through the copied module struct still changes the system, as Unity's emission
                // modules work.
                emission.rateOverTime = _originalEmitRate[i] * _strenght;
            }
        }
    }
}
