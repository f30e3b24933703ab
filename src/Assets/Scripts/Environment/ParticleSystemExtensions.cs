/*
 * Shortcuts for a particle system's emission rate and enabled flag through its emission module.
 */
using UnityEngine;

public static class ParticleSystemExtensions
{
    public static float GetEmissionRate(this ParticleSystem particleSystem)
    {
        return particleSystem.emission.rate.constantMax;
    }

    public static void SetEmissionRate(this ParticleSystem particleSystem, float rate)
    {
        // The module is a struct, but Unity's module setters write through to the particle system,
        // so assigning on this copy still takes effect.
        ParticleSystem.EmissionModule emission = particleSystem.emission;
        emission.rate = new ParticleSystem.MinMaxCurve(rate);
    }

    public static void EnableEmission(this ParticleSystem particleSystem, bool enabled)
    {
        ParticleSystem.EmissionModule emission = particleSystem.emission;
        emission.enabled = enabled;
    }
}
