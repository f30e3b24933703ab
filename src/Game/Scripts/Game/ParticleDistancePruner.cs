/*
 * Every frame, in play and in edit mode, removes particles farther than Distance from the emitter.
 * Live particles are copied into a reusable buffer and filtered into a list by squared distance.
 * The distance is measured from the local origin in Local simulation space and from this
 * transform's world position otherwise. The system is then cleared and the survivors are written
 * back.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(ParticleSystem))]
public class ParticleDistancePruner : MonoBehaviour
{
    public float Distance;
    private Transform _transform;
    private ParticleSystem _particleSystem;
    private ParticleSystem.Particle[] _particleBuffer;
    private List<ParticleSystem.Particle> _particleList;

    private void Update()
    {
        // Initialised lazily here rather than in Awake, and rebuilt whenever any cached reference
        // is lost.
        if (_particleSystem == null || _particleBuffer == null || _transform == null)
        {
            _particleSystem = GetComponent<ParticleSystem>();
            _particleBuffer = new ParticleSystem.Particle[_particleSystem.maxParticles];
            _transform = transform;
        }
        if (_particleSystem.particleCount == 0)
        {
            return;
        }
        if (_particleSystem.maxParticles > _particleBuffer.Length)
        {
            // The buffer only grows when maxParticles rises; it is never shrunk.
            _particleBuffer = new ParticleSystem.Particle[_particleSystem.maxParticles];
        }
        if (_particleList == null)
        {
            _particleList = new List<ParticleSystem.Particle>();
        }
        int count = _particleSystem.GetParticles(_particleBuffer);
        if (_particleBuffer == null)
        {
            return;
        }
        _particleList.Clear();
        for (int i = 0; i < count; i++)
        {
            _particleList.Add(_particleBuffer[i]);
        }
        // Iterating backwards keeps RemoveAt from shifting entries that have not yet been checked.
        for (int i = _particleList.Count - 1; i >= 0; i--)
        {
            if (_particleSystem.simulationSpace == ParticleSystemSimulationSpace.Local)
            {
                // Comparing squared values avoids a square root; e.g. with Distance 10, a particle
                // at (6,0,8) has a squared length of exactly 100, which is not above 100, so it is
                // kept.
                if (Vector3.SqrMagnitude(_particleList[i].position) > Distance*Distance)
                {
                    _particleList.RemoveAt(i);
                }
            }
            else
            {
                if (Vector3.SqrMagnitude(_particleList[i].position - _transform.position) > Distance*Distance)
                {
                    _particleList.RemoveAt(i);
                }
            }
        }
        _particleSystem.Clear();
        _particleSystem.SetParticles(_particleList.ToArray(), _particleList.Count);
    }

    private void OnDrawGizmosSelected()
    {
        // The gizmo only appears once Update has cached _transform.
        if (_transform)
        {
            Gizmos.DrawWireSphere(_transform.position, Distance);
        }
    }
}
