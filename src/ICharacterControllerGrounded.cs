/*
 * Grounded movement: Move reports grounding and the ground plane through out parameters, with
 * optional snapping, plus height and stand-up checks.
 */
using UnityEngine;

public interface ICharacterControllerGrounded
{
	Vector3 Move(Vector3 velocity, float deltaTime, out bool IsGrounded, out Vector3 groundPlane, bool snapToGround);
	void EmptyMove();
	EMaterialType GetGroundedMaterial();

	void SetHeight(float p);
	bool CanStandUp(float p);
}
