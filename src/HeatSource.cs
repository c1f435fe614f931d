/*
 * Tracks a heat level that decays at decreaseHeatRate per second, clamped between 0 and
 * maximumHeatLevel, and stops the particle system at zero. Each instance adds itself to the static
 * AllHeatSources list in Update and removes itself on destroy. activateHeat refills the heat and
 * replays the particles. Particle alpha follows HeartHolder.TensionPercentage: below 20% tension
 * it fades quickly, otherwise it rises slowly.
 */
using UnityEngine;
using System.Collections.Generic;

public class HeatSource : MonoBehaviour {

    public float heatLevel = 1.0f;
    public float maximumHeatLevel = 10.0f;
    public float decreaseHeatRate;
    public static List<HeatSource> AllHeatSources = null;
    private ParticleSystem particleSystem;
    private ParticleSystem.Particle[] particles;
    private static float particlesAlpha;

	void Awake () {
        // Each instance's Awake replaces the shared list. Registering in Update re-adds every
        // active instance afterwards.
        AllHeatSources = new List<HeatSource>();
        particleSystem = this.GetComponent<ParticleSystem>();
        // GetParticles fills at most this buffer's 1000 entries.
        particles = new ParticleSystem.Particle[1000];
	}
	
	void Start () {
	
	}
	
	void Update () {

        if (!AllHeatSources.Contains(this))
            AllHeatSources.Add(this);

        heatLevel = heatLevel - decreaseHeatRate * Time.deltaTime;
        heatLevel = Mathf.Clamp(heatLevel, 0, maximumHeatLevel);

        if (heatLevel <= 0 && particleSystem)
            particleSystem.Stop();

        if (particleSystem)
            particleManagement();
	}

    void OnDestroy()
    {
        AllHeatSources.Remove(this);
    }

    public void activateParticles()
    {
        particleSystem.Play();
    }

    public void activateHeat()
    {
        heatLevel = maximumHeatLevel; 
        if(particleSystem)
            activateParticles();
    }

    void particleManagement()
    {
        if (HeartHolder.TensionPercentage < 0.2f)
        {
            // particlesAlpha is static, so every source steps it each frame. The falling rate of
            // 0.1 per step is much faster than the rising rate of 0.001.
            particlesAlpha = Mathf.Lerp(particlesAlpha, 0, 0.1f);
            int numParticlesAlive = particleSystem.GetParticles(particles);
            for (int i = 0; i < numParticlesAlive; i++)
            {
                Color color = particles[i].color;
                color.a = particlesAlpha;
                particles[i].color = color;
            }
            particleSystem.SetParticles(particles, numParticlesAlive);
        }
        else
        {
            particlesAlpha = Mathf.Lerp(particlesAlpha, 1, 0.001f);
            // Once alpha reaches 0.95, particles are left as emitted.
            if (particlesAlpha < 0.95f)
            {
                int numParticlesAlive = particleSystem.GetParticles(particles);
                for (int i = 0; i < numParticlesAlive; i++)
                {
                    Color color = particles[i].color;
                    color.a = particlesAlpha;
                    particles[i].color = color;
                }
                particleSystem.SetParticles(particles, numParticlesAlive);
            }
        }
    }


}
