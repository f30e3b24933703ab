/*
 * Drives a creature's animator and sounds on clients. Movement code reports velocity through the
 * IMovementResultHandler setters, and Update turns it into a rate-limited Speed value, alert
 * sounds and a scheduled attack trigger. Server instances skip Update, and OnNetInstantiate starts
 * the ambient sound loop only on clients.
 */
using UnityEngine;
using System.Collections;

using ControlFreak2;

public class ForestJalvavoAnimationInputs : HurtMonoBehavior, ICreatureAnimationInputs, IMovementResultHandler
{
	public Animator Animator;

	public Vector3 CurrentVelocity;
	public Vector3 CurrentDirection;

	public bool IsGrounded;

	public float CurrentSpeed;

	/// <summary>
	/// Scheduled attack time set by AttackAtTime; it becomes -1 after the trigger fires, meaning
	/// none is pending.
	/// </summary>
	private float _attackTime;

	public float MaxIncreaseSpeedChangeSpeed = 15f;
	public float MaxDecreaseSpeedChangeSpeed = 10f;

	/// <summary>
	/// Lead time: the attack trigger fires this many seconds before the scheduled time.
	/// </summary>
	public float AttackAnimationTime;

	public float _lastTurnSpeed;

	public float MaxResetAngleSpeed = 100;
	public float MaxLeanAngle = 45;

	public bool PlayConstantlyWhileMoving;

	private float _timeSinceLastAttack;

	public AudioSource SoundSource;
	public ESoundGroupType AmbientSound;
	public ESoundGroupType AlertSound;
	public ESoundGroupType AttackSound = ESoundGroupType.TokarSpit;

	void OnNetInstantiate()
	{
		CurrentVelocity = Vector3.zero;

		if (!uLink.Network.isServer)
		{
			SoundSource.loop = false;
			StartCoroutine(AmbientSoundLoop());
		}
	}

	void OnEnable()
	{
		if (SoundSource)
		{
			SoundSource.enabled = true;
		}
	}

	public void Die()
	{
		if (!Animator.enabled)
		{
			return;
		}
		Animator.SetTrigger("Dead");
		SoundSource.enabled = false;
	}

	public void SetCrouchHeight(float value)
	{
		
	}

	public void SetSightedAmount(float sightedAmount)
	{
		
	}

	public void SetTrigger(string trigger)
	{
		if (!Animator.enabled)
		{
			return;
		}
		Animator.SetTrigger(trigger);
	}

	public void ClearResting()
	{
		Animator.SetBool("Eating", false);
	}

	/// <summary>
	/// When no Animator is assigned yet, this call only looks it up, and the resting state isn't
	/// applied.
	/// </summary>
	public void SetResting(bool isResting)
	{
		if (Animator == null)
		{
			Animator = GetComponentInChildren<Animator>();
			return;
		}

		if (!Animator.isActiveAndEnabled)
		{
			return;
		}
		Animator.SetBool("Eating", isResting);
		if (isResting)
		{
			Animator.SetBool("Charging", false);
		}
	}

	public void SetLean(float p)
	{
		
	}

	public void Respawn()
	{
		if (!Animator.enabled)
		{
			return;
		}
		Animator.SetTrigger("idleBreathe");
	}

	void Update()
	{
		if (uLink.Network.isServer)
		{
			return;
		}

		if (Animator == null)
		{
			Animator = GetComponentInChildren<Animator>();
			return;
		}

		if (!Animator.enabled)
		{
			return;
		}

		var actualSpeed = CurrentVelocity.magnitude;
		var oldSpeed = CurrentSpeed;

		// MaxDecreaseSpeedChangeSpeed limits the change per frame in both directions; with a step
		// of 10, going from 0 to 25 gives 10, 20, then 25.
		if (Mathf.Abs(CurrentSpeed - actualSpeed) < MaxDecreaseSpeedChangeSpeed)
		{
			CurrentSpeed = actualSpeed;
		}
		else
		{
			CurrentSpeed += MaxDecreaseSpeedChangeSpeed * (CurrentSpeed < actualSpeed ? 1 : -1);
		}

		if (!SoundSource.isPlaying && Animator.gameObject.activeSelf 
            && SoundSource != null && SoundSource.enabled)
		{
			// With PlayConstantlyWhileMoving, alerts replay whenever the source is idle at speed 4
			// or more; otherwise there is only a 50% chance, on the frame speed first reaches 4.
			if (PlayConstantlyWhileMoving && CurrentSpeed >= 4)
			{
				SoundSource.clip = Singleton<AudioClipManager>.Instance.GetRandomClipFromGroup(AlertSound);
				SoundSource.Play();

			}
			else if ( oldSpeed < 4 && CurrentSpeed >= 4 && UnityEngine.Random.value > 0.5f)
			{
				SoundSource.clip = Singleton<AudioClipManager>.Instance.GetRandomClipFromGroup(AlertSound);
				SoundSource.Play();
			}
		}

		Animator.SetFloat("Speed", CurrentSpeed);

		// Fires once, on the first frame after the scheduled time minus AttackAnimationTime: 11.5
		// for an attack at 12 with 0.5.
		if (_attackTime > 0f && _attackTime - AttackAnimationTime < Time.time)
		{
			Animator.SetBool("Charging", true);
			Animator.SetTrigger("Attack");
			_attackTime = -1f;
			_timeSinceLastAttack = 0f;
		}

		// Charging clears once more than two seconds have passed since the attack fired.
		if (_timeSinceLastAttack > 2f)
		{
			Animator.SetBool("Charging", false);
		}

		_timeSinceLastAttack += Time.deltaTime;
	}

	public void AttackAtTime(float time)
	{
		_attackTime = time;
	}

	/// <summary>
	/// After one frame, starts an ambient clip if nothing is playing, then rechecks every 20 to 49
	/// whole seconds, as the integer Random.Range excludes its maximum.
	/// </summary>
	public IEnumerator AmbientSoundLoop()
	{
		yield return null;
		while (true)
		{
			if (!SoundSource.isPlaying && SoundSource.enabled)
			{
				SoundSource.clip = Singleton<AudioClipManager>.Instance.GetRandomClipFromGroup(AmbientSound);
				SoundSource.Play();
			}

			yield return new WaitForSeconds(UnityEngine.Random.Range(20, 50));
		}
		
	}

	#region IMovementResultHandler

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
	/// Always uses dirt footstep sounds.
	/// </summary>
	public void PlayFootstep()
	{
		if (SoundSource.isActiveAndEnabled)
		{
			SoundSource.PlayOneShot(Singleton<AudioClipManager>.Instance.GetRandomFootstepSound(EMaterialType.Dirt), 1f);
		}
	}

    public void PlayAttack()
    {
        if (SoundSource.isActiveAndEnabled)
        {
            SoundSource.PlayOneShot(
                Singleton<AudioClipManager>.Instance.GetRandomClipFromGroup(this.AttackSound), 0.3f);
        }
    }

	#endregion
}
