/*
 * Moves the transform along velocity times deltaTime with no collision, sets rotation straight to
 * targetRotation without using turnSpeed, and returns velocity unchanged.
 */
using UnityEngine;

public class CharacterControllerAerial : NetworkEntityComponentBase, ICharacterControllerAerial
{
    public bool IsDebug = true;

    public Vector3 Move(Vector3 velocity, Quaternion targetRotation, float deltaTime, float turnSpeed)
    {
        transform.position += velocity*deltaTime;       
        transform.rotation = targetRotation;
        return velocity;
    }
}
