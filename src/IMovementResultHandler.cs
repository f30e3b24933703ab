/*
 * Receives movement results: velocity, direction, grounding with a jump flag, crouch height,
 * sighting, rest, lean and death.
 */
using UnityEngine;

public interface IMovementResultHandler
{
	void SetVelocity(Vector3 velocity);
	void SetTargetDirection(Vector3 direction);
	void SetIsGrounded(bool isGrounded, bool fromJump);
	void Die();
	void SetCrouchHeight(float value);
	void SetSightedAmount(float sightedAmount);
	void SetResting(bool isResting);
	void SetLean(float p);
}
