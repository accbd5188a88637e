// Stands in for the Unity engine: a particle system that holds the particles the host gives it and ages them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public class MainModule
        {
            public int maxParticles = 1000;
        }

        public struct Particle
        {
            public Vector3 position, velocity;
            public float remainingLifetime;
        }

        public readonly MainModule main = new MainModule();
        List<Particle> particles = new List<Particle>();

        public int GetParticles(Particle[] buffer)
        {
            int count = Math.Min(particles.Count, buffer.Length);
            particles.CopyTo(0, buffer, 0, count);
            return count;
        }

        public void SetParticles(Particle[] buffer, int size) => particles = buffer.Take(size).ToList();

        // Each frame a particle's lifetime falls and it moves by its velocity; at 0 it goes.
        internal void Age()
        {
            particles = particles.Select(p => {
                p.remainingLifetime -= Time.deltaTime;
                p.position += p.velocity * Time.deltaTime;
                return p;
            }).Where(p => p.remainingLifetime > 0).ToList();
        }
    }
}
