/*
 * Makes a projectile explode once when it hits something. On the server it plays the explosion
 * particles at the hit point, pushes the struck rigidbody, and finds colliders within 5 units. It
 * applies every configured entity effect to each of those colliders that carries EntityStats, and
 * adds explosion force to their non-kinematic rigidbodies. On the client it only turns the
 * particles to face the hit and plays them. Both sides share the _hasBlown flag, which
 * NetworkStart resets through Initialize, so later impacts do nothing and IsDone reports true.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

public class ExplosiveProjectileImpactBehavior : NetworkEntityComponentBase, IProjectileImpactBehavior
{
    public ParticleSystem ExplosionSystem;

    /// <summary>
    /// One instance is reused for every target, with all of its fields rewritten before that
    /// target's effects run.
    /// </summary>
    private readonly EntityEffectSourceData _effectSource;
    public IList<IEntityEffect> EntityEffects { get; set; }
    public bool SoftHit { get; set; }

    private bool _hasBlown;

    public ExplosiveProjectileImpactBehavior()
    {
        _effectSource = new EntityEffectSourceData();
        EntityEffects = new List<IEntityEffect>();
    }

    public void Initialize()
    {
        _hasBlown = false;
    }

    protected override void NetworkStart()
    {
        base.NetworkStart();
        Initialize();
    }

    public Vector3 ImpactServer(HitInfo hit, Vector3 velocity, GameObject source)
    {
        // Blocks repeat impacts until Initialize clears the flag.
        if (_hasBlown)
        {
            return Vector3.zero;
        }
        _hasBlown = true;

        Vector3 localHit = hit.Point;
        Vector3 localNormal = hit.Normal;
        
        ExplosionSystem.transform.position = localHit;
        ExplosionSystem.transform.rotation = Quaternion.LookRotation(localNormal);
        ExplosionSystem.Play();

        Collider[] overlaps = Physics.OverlapSphere(localHit, 5);
        Rigidbody localBody = hit.Transform.GetComponentInAncestors<Rigidbody>();
        if (localBody != null && !localBody.isKinematic)
        {
            localBody.AddForceAtPosition(velocity.normalized * 300000f, hit.Point);
        }

        for (int i = 0; i < overlaps.Length; i++)
        {
            EntityStats stat = overlaps[i].transform.GetComponent<EntityStats>();
            if (stat != null)
            {
                // Fallback location 5 units above the target with a downward normal, used when the
                // ray below misses.
                Vector3 location = overlaps[i].transform.position + (Vector3.up * 5);
                Vector3 normal = Vector3.down;
                RaycastHit directionHit;

                // The ray starts 1 unit behind the blast and aims at the collider's bounds centre,
                // reaching up to 6 units. For example, a centre 3 units away needs 4 units of ray,
                // so the hit point and normal replace the fallback.
                Vector3 dir = overlaps[i].bounds.center - localHit;
                dir.Normalize();
                Debug.DrawRay(localHit + (-dir*1),dir,Color.red,5);
                if (overlaps[i].Raycast(new Ray(localHit + (-dir * 1), dir), out directionHit, 6))
                {
                    location = directionHit.point;
                    normal = directionHit.normal;
                }

                _effectSource.EntitySource = source;
                _effectSource.Location = location;
                _effectSource.Normal = normal;
                _effectSource.HasLocation = true;
                for (var er = 0; er < EntityEffects.Count; er++)
                {
                   EntityEffects[er].Apply(stat, _effectSource, EHitboxItem.None, 1);
                }
            }

            // Runs for every overlapped collider, including ones without EntityStats.
            Rigidbody body = overlaps[i].transform.GetComponentInAncestors<Rigidbody>();
            if (body != null && !body.isKinematic)
            {
                body.AddExplosionForce(150 * 100, localHit, 6, 1);
            }
        }
        return Vector3.zero;
    }

    public Vector3 ImpactClient(HitInfo hit, Vector3 velocity, GameObject source)
    {
        if (_hasBlown)
        {
            return Vector3.zero;
        }
        _hasBlown = true;
        
        // Only the rotation is set, and the position is left where the system already is.
        ExplosionSystem.transform.rotation = Quaternion.LookRotation(hit.Normal);
        ExplosionSystem.Play();

        return Vector3.zero;
    }

    public bool IsDone()
    {
        return _hasBlown;
    }
}
