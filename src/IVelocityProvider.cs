/*
 * Reads velocity and applies a force vector.
 */
using UnityEngine;

public interface IVelocityProvider
{
	Vector3 GetVelocity();
	void ApplyForce(Vector3 force);
}
