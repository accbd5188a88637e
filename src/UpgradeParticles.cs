using UnityEngine;

public class UpgradeParticles : MonoBehaviour {

    ParticleSystem System;

    ParticleSystem.Particle[] Particles;

    Transform upgradeTransform;

    public float speedMultiplier = 0.1f;
    public float rotationSpeedMultiplier = 1f;

    public float startTime = 1f;

    public float returnTime = 0.5f;
    // Update is called once per frame
    void Update () {
        InitializeIfNeeded();

        // The upgrade object rotates about z at rotationSpeedMultiplier degrees per second.
        upgradeTransform.Rotate(0, 0, Time.deltaTime * rotationSpeedMultiplier);
    }

    void LateUpdate()
    {
        InitializeIfNeeded();

        // GetParticles is allocation free because we reuse the Particles buffer between updates
        int numParticlesAlive = System.GetParticles(Particles);

        // Change only the particles that are alive
        for (int i = 0; i < numParticlesAlive; i++)
        {
            // Particles are left alone until their remaining lifetime drops below startTime.
            if(Particles[i].remainingLifetime < startTime) {
                // Position is used as a direction from the origin, which assumes particles are
                // simulated relative to this object.
                Vector3 direction = Particles[i].position;
                // Particles push outward first, then are pulled back for the final returnTime
                // seconds, so returnTime should be below startTime.
                if(Particles[i].remainingLifetime < returnTime) {
                    Particles[i].velocity -= direction * speedMultiplier * Time.deltaTime;
                } else {
                    Particles[i].velocity += direction * speedMultiplier * Time.deltaTime;
                }
            }
        }

        // Apply the particle changes to the Particle System
        System.SetParticles(Particles, numParticlesAlive);
    }

    private void InitializeIfNeeded()
    {
        if (System == null)
            System = GetComponent<ParticleSystem>();
        // The buffer grows whenever maxParticles rises, so GetParticles never gets a buffer too
        // small for the system.
        if (Particles == null || Particles.Length < System.main.maxParticles)
            Particles = new ParticleSystem.Particle[System.main.maxParticles];
        if(upgradeTransform == null)
            upgradeTransform = GetComponent<Transform>();
    }
}
