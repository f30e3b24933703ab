/*
 * Ends a rocket's flight on its first impact in either the server or the client path and leaves
 * the velocity unchanged. IsDone then stops the projectile's ticks until Initialize clears the
 * flag.
 */
using System.Collections.Generic;
using UnityEngine;

public class RocketProjectileImpactBehavior : NetworkEntityComponentBase, IProjectileImpactBehavior
{
    public IList<IEntityEffect> EntityEffects { get; set; }

    private bool _hasHit;

    public bool SoftHit { get; set; }

    public void Initialize()
    {
        _hasHit = false;
    }

    public Vector3 ImpactServer(HitInfo hit, Vector3 velocity, GameObject source)
    {
        _hasHit = true;

        if (hit.Transform.parent == null)
        {
            return velocity;
        }

        return velocity;
    }

    public Vector3 ImpactClient(HitInfo hit, Vector3 velocity, GameObject source)
    {
        _hasHit = true;

        return velocity;
    }

    public bool IsDone()
    {
        return _hasHit;
    }
}
