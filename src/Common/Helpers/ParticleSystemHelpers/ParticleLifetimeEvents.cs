using System;
using System.Collections.Generic;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.Common.Helpers.ParticleSystemHelpers
{
    /// <summary>
    /// Raises ParticleBorn for each particle of the system that appeared since the last frame, and
    /// ParticleDead for each one that is gone; particles are told apart by their random seed.
    /// </summary>
    [RequireComponent(typeof(ParticleSystem))]
    public class ParticleLifetimeEvents : MonoBehaviour
    {
        public event Action<ParticleSystem.Particle> ParticleBorn;
        public event Action ParticleDead;

        private ParticleSystem _system;
        private ParticleSystem.Particle[] _particles = new ParticleSystem.Particle[0];
        private HashSet<uint> _alive = new HashSet<uint>();

        private void Awake()
        {
            _system = GetComponent<ParticleSystem>();
        }

        private void LateUpdate()
        {
            if (_particles.Length < _system.particleCount)
            {
                _particles = new ParticleSystem.Particle[_system.particleCount];
            }

            var count = _system.GetParticles(_particles);
            var alive = new HashSet<uint>();
            for (int i = 0; i < count; i++)
            {
                alive.Add(_particles[i].randomSeed);
                if (!_alive.Contains(_particles[i].randomSeed) && ParticleBorn != null)
                {
                    ParticleBorn(_particles[i]);
                }
            }

            _alive.ExceptWith(alive);
            for (int i = 0; i < _alive.Count && ParticleDead != null; i++)
            {
                ParticleDead();
            }

            _alive = alive;
        }
    }
}
