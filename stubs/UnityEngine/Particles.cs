// Stand-in for the Unity engine (UnityEngine): the particles of a ParticleSystem. Emit adds particles that live
// startLifetime seconds of game time; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed partial class ParticleSystem
    {
        readonly List<Particle> _particles = new List<Particle>();
        uint _lastSeed;

        public float startLifetime { get; set; } = 5;

        public int particleCount
        {
            get
            {
                _particles.RemoveAll(p => p.remainingLifetime <= 0);
                return _particles.Count;
            }
        }

        public void Emit(int count)
        {
            for (int i = 0; i < count; i++) _particles.Add(new Particle { randomSeed = ++_lastSeed, deathTime = Time.time + startLifetime });
        }

        public int GetParticles(Particle[] particles)
        {
            var n = Mathf.Min(particleCount, particles.Length);
            _particles.CopyTo(0, particles, 0, n);
            return n;
        }

        public partial struct Particle
        {
            internal float deathTime;
            public uint randomSeed { get; set; }
            public float remainingLifetime => deathTime - Time.time;
        }
    }
}
