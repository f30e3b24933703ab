/*
 * Aerial movement step from velocity, target rotation, delta time and turn speed, returning a
 * Vector3.
 */
using UnityEngine;

public interface ICharacterControllerAerial
{
	Vector3 Move(Vector3 velocity, Quaternion targetRotation, float deltaTime, float turnSpeed);
}
