/*
 * Lets a thrown rock deflect off or stop at surfaces on layer 21 and pass every other layer
 * untouched. The server and the client use the same rule, and IsDone reports a stop.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Core;
using UnityEngine;

public class RockProjectileImpactBehaviour : NetworkEntityComponentBase, IProjectileImpactBehavior
{
    public IList<IEntityEffect> EntityEffects { get; set; } 
    public bool SoftHit { get; set; }

    private bool _isDone;



    public Vector3 ImpactServer(HitInfo hitInfo, Vector3 velocity, GameObject source)
    {
        if (hitInfo.Transform.gameObject.layer == 21)
        {
            // The dot product uses the unnormalised velocity, so the cut-off scales with speed. At
            // 10 m/s a head-on surface gives 10 and stops the rock, while velocity (10,0,0)
            // grazing a floor with normal (0,1,0) gives 0 and returns (10,1,0).
            if (Mathf.Abs(Vector3.Dot(hitInfo.Normal, velocity)) > 0.5f)
            {
                _isDone = true;
                return Vector3.zero;
            }

          return velocity += hitInfo.Normal;
        }

        return velocity;
    }

    public Vector3 ImpactClient(HitInfo hit, Vector3 velocity, GameObject source)
    {
        if (hit.Transform.gameObject.layer == 21)
        {
            if (Mathf.Abs(Vector3.Dot(hit.Normal, velocity)) > 0.5f)
            {
                _isDone = true;
                return Vector3.zero;
            }

            return velocity += hit.Normal;
        }

        return velocity;
        
    }

    public bool IsDone()
    {
        return _isDone;
    }

    public void Initialize()
    {
        
    }
}
