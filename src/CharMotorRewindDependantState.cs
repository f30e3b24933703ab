/*
 * Holds the motor values that a rewind must restore: crouch height and its velocity, ground
 * contact, sighting, sprint and jump tick counters, perspective and velocities. SetValuesFrom
 * copies every field from another instance in place, so a caller can keep one object and overwrite
 * it rather than swap references. Reset returns every field to a starting pose of zeroed numbers
 * and vectors, not crouching, not sprinting and first person, with grounded set to true so a fresh
 * state begins standing.
 */
using UnityEngine;
using uLink;

[System.Serializable]
public class CharMotorRewindDependantState
{
    public float CrouchHeight;
    public float CrouchVelocity;
    public float GroundAngle;
    public Vector3 GroundNormal;
    public Vector3 XZVelocity;
    public bool IsCrouching;
    public bool IsGrounded;
    public bool IsTouchingWall;
    public EPerspective Perspective;
    public Vector3 PreMoveVelocity;
    public float SightedAmount;
    public float SightedVelocity;
    /// <summary>
    /// Byte counters, so each holds 0 to 255.
    /// </summary>
    public byte TicksTillSprint;
    public byte TicksSinceJump;
    public bool IsSprinting;

    public CharMotorRewindDependantState()
    {
    }

    /// <summary>
    /// The argument must be non-null, or the first read throws.
    /// </summary>
    public void SetValuesFrom(CharMotorRewindDependantState state)
    {
        CrouchHeight = state.CrouchHeight;
        CrouchVelocity = state.CrouchVelocity;
        GroundAngle = state.GroundAngle;
        GroundNormal = state.GroundNormal;
        XZVelocity = state.XZVelocity;
        IsCrouching = state.IsCrouching;
        IsGrounded = state.IsGrounded;
        IsTouchingWall = state.IsTouchingWall;
        Perspective = state.Perspective;
        PreMoveVelocity = state.PreMoveVelocity;
        SightedAmount = state.SightedAmount;
        SightedVelocity = state.SightedVelocity;
        TicksTillSprint = state.TicksTillSprint;
        TicksSinceJump = state.TicksSinceJump;
        IsSprinting = state.IsSprinting;
    }

    internal void Reset()
    {
        CrouchHeight = 0.0f;
        CrouchVelocity = 0.0f;
        GroundAngle = 0.0f;
        GroundNormal = Vector3.zero;
        XZVelocity = Vector3.zero;
        IsCrouching = false;
        IsGrounded = true;
        IsTouchingWall = false;
        Perspective = EPerspective.FirstPerson;
        PreMoveVelocity = Vector3.zero;
        SightedAmount = 0.0f;
        SightedVelocity = 0.0f;
        TicksTillSprint = 0;
        TicksSinceJump = 0;
        IsSprinting = false;
    }
}
