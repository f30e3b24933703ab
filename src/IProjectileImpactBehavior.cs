/*
 * Projectile impact handling on server and client, with effects, a soft-hit flag and a completion
 * check.
 */
using System.Collections.Generic;
using UnityEngine;

public interface IProjectileImpactBehavior
{
	IList<IEntityEffect> EntityEffects { get; set; }
	bool SoftHit { get; set; }
	Vector3 ImpactServer(HitInfo hitInfo, Vector3 velocity, GameObject source);
	Vector3 ImpactClient(HitInfo hit, Vector3 velocity, GameObject source);
	bool IsDone();
}
