/*
 * Varies the emission rate every frame with a sum of sines and cosines of time × Frequency; the
 * component removes itself if no ParticleSystem is present.
 */
using UnityEngine;

public class ParticleRandomEmission : MonoBehaviour
{
    private ParticleSystem _particleSystem;
    private float _initialEmissionRate;

    public float Frequency = 10f;

    private void Update()
    {
        if (!_particleSystem)
        {
            _particleSystem = GetComponent<ParticleSystem>();
            if (!_particleSystem)
            {
                Destroy(this);
                return;
            }
            _initialEmissionRate = _particleSystem.GetEmissionRate();
        }
        var vOffset = Time.time * Frequency;
        var value = Mathf.Sin(vOffset) + Mathf.Cos(vOffset) + Mathf.Sin(vOffset * 2) + Mathf.Cos(vOffset * 2);
        // Each term is at most 1, so after dividing by 4 and clamping, emission stays between 0
        // and the rate read on the first update, and is 0 whenever the sum is negative.
        value = Mathf.Clamp(value/4f, 0f, 1f)*_initialEmissionRate;
        _particleSystem.SetEmissionRate(value);
    }
}
