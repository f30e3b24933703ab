/*
 * Projectile launch from position, rotation, velocity and source; isOwner defaults to false and
 * initialTime to zero.
 */
using UnityEngine;

public interface IProjectile
{
	void Launch(Vector3 fromPosition, Quaternion initialRotation, Vector3 initialVelocity, GameObject source, bool isOwner = false, float initialTime = 0f);

	IProjectileImpactBehavior GetImpactBehavior();

	GameObject GetGameObject();

	void SetData(bool owner, GameObject source);
}
