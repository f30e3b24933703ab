/*
 * Drives a creature's Animator on clients from movement results. SetVelocity stores the velocity,
 * and Update eases CurrentSpeed toward its magnitude, writes the "Speed" parameter, starts an
 * alert sound when speed passes 4, and fires a delayed "Attack" trigger set up by AttackAtTime.
 * The server returns from Update at once, and several interface setters have no body.
 */
using System;
using uLink;
using UnityEngine;

public class GenericAnimationInputs : HurtMonoBehavior, ICreatureAnimationInputs, IMovementResultHandler
{
    public Animator Animator;

    public float MaxIncreaseSpeedChangeSpeed = 15f;
    public float MaxDecreaseSpeedChangeSpeed = 10f;
    public float MaxResetAngleSpeed = 100f;
    public float MaxLeanAngle = 45f;

    public Vector3 CurrentVelocity;
    
    public Vector3 CurrentDirection;
    public bool IsGrounded;

    public float CurrentSpeed;

    private float _attackTime;

    public float AttackAnimationTime;

    public float _lastTurnSpeed;

    public bool DoAttackInUpdate = true;

	public bool PlayConstantlyWhileMoving;

    private ICreatureSoundManager _soundManager;

    private void Awake()
    {
        // Looked up once; Die and Update dereference it without a null check.
        _soundManager = gameObject.GetComponentByInterface<ICreatureSoundManager>();
    }

    /// <summary>
    /// Clears any velocity so a newly network-instantiated creature starts from rest.
    /// </summary>
    void OnNetInstantiate() {
        CurrentVelocity = Vector3.zero;
    }

	public void Die()
	{
		if(!Animator.enabled)
		{
			return;
		}

		Animator.SetTrigger("Dead");
		// The matching sound manager re-enables this source in its OnEnable.
		_soundManager.GetAudioSource().enabled = false;
	}

    public void SetCrouchHeight(float value)
    {
    }

	public void SetSightedAmount(float sightedAmount)
	{
	}

	public void SetTrigger(string trigger)
	{
		if(!Animator.enabled)
		{
			return;
		}
		Animator.SetTrigger(trigger);
	}

    public void ClearResting()
    {
        Animator.SetBool("Eating", false);
	}

	public void SetResting(bool isResting)
	{
        // A missing Animator is fetched here and the call returns, so the value of that first call
        // is not applied.
        if (Animator == null)
        {
            Animator = GetComponentInChildren<Animator>();
            return;
        }

		if(!Animator.isActiveAndEnabled)
		{
			return;
		}

		Animator.SetBool("Eating", isResting);
	}

	public void SetLean(float p)
	{
	}

    public void Respawn()
    {
		if(!Animator.enabled)
		{
			return;
		}

        Animator.SetTrigger("idleBreathe");
	}

	void Update()
	{
        if (uLink.Network.isServer)
            return;

        // Fetches the Animator lazily and skips animating for that frame.
        if (Animator == null)
	    {
	        Animator = GetComponentInChildren<Animator>();
	        return;
	    }

		if(!Animator.isActiveAndEnabled)
		{
			return;
		}

        float previous = CurrentSpeed;
	
		// Velocity
		float velocityDistance = CurrentVelocity.magnitude;

	    float initial = CurrentSpeed;

	    // Each frame the speed moves at most MaxDecreaseSpeedChangeSpeed, whether rising or
	    // falling: from 0 toward 25 with a step of 10 it goes 10, 20, then 25, since 20 is within
	    // 10 of 25.
	    if (Mathf.Abs(CurrentSpeed - velocityDistance) < MaxDecreaseSpeedChangeSpeed)
	    {
	        CurrentSpeed = velocityDistance;
	    }
	    else
	    {
	        CurrentSpeed += MaxDecreaseSpeedChangeSpeed * (CurrentSpeed < velocityDistance ?
	                                  1 : -1);
	    }

	    var audioSource = _soundManager.GetAudioSource();

        // Alerts only start on a silent source. With PlayConstantlyWhileMoving they start whenever
        // speed is at least 4; otherwise only on the frame speed crosses from below 4, and then
        // half the time.
        if (!audioSource.isPlaying)
        {
            if (Animator.gameObject.activeSelf)
            {
                if (PlayConstantlyWhileMoving && CurrentSpeed >= 4.0f)
                    _soundManager.PlayAlert();
                else if (initial < 4f && CurrentSpeed >= 4.0f && UnityEngine.Random.value > 0.5f)
                    _soundManager.PlayAlert();
            }
        }
	
		// Velocity
		if(Math.Abs(CurrentSpeed - previous) > 0.01f)
		{
			// Written only when the speed changed by more than 0.01, to avoid redundant parameter
			// writes.
			Animator.SetFloat("Speed", CurrentSpeed);
		}
		
		// Fires as soon as Time.time passes the target minus AttackAnimationTime: AttackAtTime(10)
		// with 0.4 triggers on the first frame after 9.6. Setting -1 disarms it, and a target of 0
		// or less never fires.
		if(_attackTime > 0 && (_attackTime - AttackAnimationTime) < Time.time && DoAttackInUpdate)
		{
			Animator.SetTrigger("Attack");
			_attackTime = -1f;
		}
	}

	public void AttackAtTime(float time)
	{
		_attackTime = time;
	}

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
}
