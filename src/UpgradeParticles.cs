/*
 * Spins its object around z and steers the live particles of its particle system, pushing them
 * outward late in life and pulling them back at the very end. Components and the particle buffer
 * are fetched lazily on first use.
 */
using UnityEngine;

public class UpgradeParticles : MonoBehaviour {

    ParticleSystem upgradeParticleSystem;

    ParticleSystem.Particle[] particles;

    Transform upgradeTransform;

    public float speedMultiplier = 0.1f;
    public float rotationSpeedMultiplier = 1f;

    public float startTime = 1f;

    public float returnTime = 0.5f;
    // Update is called once per frame
    void Update () {
        InitializeIfNeeded();

        upgradeTransform.Rotate(0, 0, Time.deltaTime * rotationSpeedMultiplier);
    }

    void LateUpdate()
    {
        InitializeIfNeeded();

        // GetParticles is allocation free because we reuse the particles buffer between updates
        int numParticlesAlive = upgradeParticleSystem.GetParticles(particles);

        // Change only the particles that are alive
        for (int i = 0; i < numParticlesAlive; i++)
        {
            // Particles are steered along their position vector: with startTime 1 and returnTime
            // 0.5, one with 0.8 s left speeds away from the origin, and one with 0.3 s left is
            // pulled back.
            if(particles[i].remainingLifetime < startTime) {
                Vector3 direction = particles[i].position;
                if(particles[i].remainingLifetime < returnTime) {
                    particles[i].velocity -= direction * speedMultiplier * Time.deltaTime;
                } else {
                    particles[i].velocity += direction * speedMultiplier * Time.deltaTime;
                }
            }
        }

        // Apply the particle changes to the Particle System
        upgradeParticleSystem.SetParticles(particles, numParticlesAlive);
    }

    private void InitializeIfNeeded()
    {
        if (upgradeParticleSystem == null)
            upgradeParticleSystem = GetComponent<ParticleSystem>();
        // The buffer is regrown when maxParticles exceeds it, so GetParticles can return every
        // live particle.
        if (particles == null || particles.Length < upgradeParticleSystem.main.maxParticles)
            particles = new ParticleSystem.Particle[upgradeParticleSystem.main.maxParticles];
        if(upgradeTransform == null)
            upgradeTransform = GetComponent<Transform>();
    }
}
