/*
 * Pooled effect that also exposes the ParticleSystem found on its own object.
 */
using UnityEngine;

public class ParticlePooledEffect : PooledEffect {
    private ParticleSystem _particleSystem;

    private void Awake() {
        // This returns null when the object has no ParticleSystem.
        _particleSystem = GetComponent<ParticleSystem>();
    }

    public ParticleSystem GetParticleSystem() {
        return _particleSystem;
    }
}
