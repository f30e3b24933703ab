/*
 * Turns movement results into Animator booleans for an animated entity. Movement code feeds
 * velocity, direction and grounded state through the IMovementResultHandler setters, and Update
 * maps velocity and grounded state to Grounded, RandomLook and Flap. The Animator is looked up in
 * children when none is assigned. Die and Respawn set the Dead trigger or the grounded,
 * looking-around state directly.
 */
using UnityEngine;

public class RafagaAnimationInputs : HurtMonoBehavior, IMovementResultHandler
{
    public Animator Animator;
    public Vector3 CurrentDirection;
    public Vector3 CurrentVelocity;

    public bool IsGrounded;

    private EntityStats _stats;

    private float deltaYVelocity;

    public void Die()
    {
        Animator.SetTrigger("Dead");
    }

    public void SetCrouchHeight(float value)
    { }

    public void SetSightedAmount(float sightedAmount)
    { }

    public void SetResting(bool isResting)
    {
        if (Animator == null)
        {
            Animator = GetComponentInChildren<Animator>();
        }
    }

    public void SetLean(float p)
    { }

    public void SetVelocity(Vector3 velocity)
    {
        CurrentVelocity = velocity;
    }

    public void SetTargetDirection(Vector3 direction)
    {
        CurrentDirection = direction;
    }

    public void SetIsGrounded(bool isGrounded, bool fromJump)
    {
        IsGrounded = isGrounded;
    }

    /// <summary>
    /// Only the server subscribes to EntityStats events.
    /// </summary>
    private void Start()
    {
        if (uLink.Network.isServer)
        {
            _stats = GetComponent<EntityStats>();
            _stats.OnEventPublished += StatsOnEventPublished;
        }
    }

    private void StatsOnEventPublished(EntityEventData eventData, EntityEffectSourceData sourceData)
    { }

    public void Respawn()
    {
        IsGrounded = true;
        Animator.SetBool("Grounded", IsGrounded);
        Animator.SetBool("RandomLook", true);
    }

    private void Update()
    {
        // With no Animator, this frame only looks one up in children and sets nothing.
        if (Animator == null)
        {
            Animator = GetComponentInChildren<Animator>();
            return;
        }
        // Speeds are compared squared. Grounded below 1 unit/s is the rest state, and in the air,
        // anything under 3 units/s (9 squared) forces Flap.
        float currentVelocity = CurrentVelocity.sqrMagnitude;
        if (IsGrounded && currentVelocity < 1.0f)
        {
            Animator.SetBool("Grounded", true);
            Animator.SetBool("RandomLook", true);
            Animator.SetBool("Flap", false);
            return;
        }

        Animator.SetBool("Grounded", false);
        Animator.SetBool("RandomLook", false);

        // This stores current y velocity minus the previously stored value. For example, y
        // velocity 2 over a stored 0 gives 2, and the next frame at y 2 gives 0.
        deltaYVelocity = CurrentVelocity.y - deltaYVelocity;

        if (deltaYVelocity > 0.1f || currentVelocity < 3*3)
        {
            Animator.SetBool("Flap", true);
        }
        else
        {
            Animator.SetBool("Flap", false);
        }
    }
}
