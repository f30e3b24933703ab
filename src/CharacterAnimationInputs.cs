/*
 * Drives a character's animators from movement, aim, weapon and grounding inputs sent in through
 * setters. It keeps one active animator, chosen from the first-person, low-LOD and high-LOD rigs.
 * On a switch it copies parameters across and parks the unused LOD roots in
 * DisabledTransformStore. Each frame, Update turns stored velocity into the facing direction's
 * frame and smooths it with springs and lerps. It then writes animator parameters, sprint layer
 * weights, bow clip positions and aim poses. Mesh visibility calls go to the third-person
 * CharacterMeshManager and, for the owner, also to the first-person one.
 */
using System;

using Pathfinding;

using UnityEngine;

public class CharacterAnimationInputs : HurtMonoBehavior, IMovementResultHandler
{
	public Transform AimObject;
	public float    CrouchWeight;
	public float    MaxDecreaseSpeedChangeSpeed = 10f;
	public float    MaxIncreaseSpeedChangeSpeed = 15f;
	public float    MaxResetAngleSpeed          = 100f;
	public Vector2  jumpMinMax                  = new Vector2(0, 0);

	private Vector3 _currentDirection;
	private Vector3 _currentVelocity;
	private float _drawbackAmount;
	private float _drawbackEffective;
	public AnimationCurve DrawingAmountCurve;
	private Animator      _firstPersonAnimator;

	/// <summary>
	/// Fetched lazily and only when IsOwner is set, so it stays null for other players; the bow
	/// hashes in Awake are computed only if it is non-null at that moment.
	/// </summary>
	private Animator           FirstPersonAnimator {
		get {
			if (IsOwner && _firstPersonAnimator == null) {
				_firstPersonAnimator = Singleton<FirstPersonManager>.Instance.Animator;
			}
			return _firstPersonAnimator;
		}
	}

	public                     bool       IsGrounded;
	private                    float      _ungroundedTime;
	private                    bool       _isGroundedEffective;
	public                     AnimationCurve JumpCurve;
	public                     float      JumpWeight;
	public                     float      PoseRotation;
	public                     float      SightedAmount;
	public                     AnimationCurve SprintCurve;
	public                     float      SprintWeight;
	public                     MuzzleFlash ThirdHighMuzzleFlashGameObject;
	public                     MuzzleFlash ThirdLowMuzzleFlashGameObject;
	public                     MuzzleFlash FirstMuzzleFlashGameObject;
	private                    MuzzleFlash _currentMuzzleFlash;
	public                     string[]   ULDRNames;
	public                     int[]      ULDRWeaponIndexes;
	public                     SpringVector3 VelocitySpring;
	/// <summary>
	/// One entry per ULDRNames element, each holding four state hashes in the order Up, Down, Left,
	/// Right; Update indexes it by _animationWeaponType, so the weapon type must stay below
	/// ULDRNames.Length.
	/// </summary>
	private                    int[][]    _ULDRNameHashs;
	private                    int        _animationWeaponType;
	private                    int        _bowFireHash;
	private                    string     _bowFireString;
	private                    Animator   _currentAnimator;
	private                    int        _drawbackHash;
	private                    bool       _fireStatus;
	private                    GameObject _firstPersonGameObject;
	private                    CharacterMeshManager _thirdPersonMeshManager;
	private                    CharacterMeshManager _firstPersonMeshManager;
	private                    int        _nullHash;
	private                    int        _sightedHash;
	private                    int        _sprintLayer;
	private                    SpringFloat _upDownSpring;
	public                     bool       IsOwner;
	private                    bool       _isSprinting;
	public                     Transform  HighLodBase;
	public                     Transform  LowLodBase;
	public                     Animator   HighAnimator;
	public                     Animator   LowAnimator;
	public                     bool       UseLowLod;
	private                    bool       _useLowLodLast;
	private                    bool       _isFirstPerson;
	private                    bool       _inVehicle;

	public void Awake()
	{
		// Both LOD roots start active; UpdateVisiblePlayer later parks whichever one is not in
		// use.
		LowLodBase.gameObject.SetActive(true);
		HighLodBase.gameObject.SetActive(true);
		_thirdPersonMeshManager = GetComponent<CharacterMeshManager>();
		var move = GetComponent<CharacterMotorSimple>();
		move.OnJump += OnJump;
		_ULDRNameHashs = new int[ULDRNames.Length][];
		if (FirstPersonAnimator != null) {
			_firstPersonMeshManager = Singleton<FirstPersonManager>.Instance.GetComponent<CharacterMeshManager>();
			_firstPersonGameObject = FirstPersonAnimator.gameObject;
			FirstMuzzleFlashGameObject = _firstPersonGameObject.transform.GetComponentInChildrenDisabled<MuzzleFlash>();
			_drawbackHash = Animator.StringToHash("BowDraw");
			_sightedHash = Animator.StringToHash("BowRaise");
			_bowFireString = "BowFireReload";
			_bowFireHash = Animator.StringToHash(_bowFireString);
			_nullHash = Animator.StringToHash("BOW_NULL");
		}
		for (int i = 0; i < ULDRNames.Length; i++) {
			string s = ULDRNames[i];
			_ULDRNameHashs[i] = new[] { Animator.StringToHash(s + "Up"), Animator.StringToHash(s + "Down"), Animator.StringToHash(s + "Left"), Animator.StringToHash(s + "Right") };
		}
		// The range -1.1..1.1 lets the spring overshoot the ±1 pose that aim pitches of ±90
		// degrees produce.
		_upDownSpring = new SpringFloat(1) { Mass = 1, Damping = 20, Stiffness = 300, TargetValue = 1, MinValue = -1.1f, MaxValue = 1.1f };
		if (HighAnimator && LowAnimator && HighLodBase && LowLodBase) {
		} else {
			Debug.LogWarning("One of the animator slots is empty...");
		}
	}

	public void OnNetInstantiate()
	{
		CrouchWeight          = 0;
		_currentDirection     = Vector3.zero;
		_currentVelocity      = Vector3.zero;
		_drawbackAmount       = 0;
		_drawbackEffective    = 0;
		_ungroundedTime       = 0;
		IsGrounded            = false;
		_isGroundedEffective  = false;
		JumpWeight            = 0;
		PoseRotation          = 0;
		SightedAmount         = 0;
		_animationWeaponType  = 0;
		_fireStatus           = false;
		_upDownSpring.CurrentValue = .5f;
		_upDownSpring.TargetValue  = .5f;
		_isSprinting          = false;
		UseLowLod             = false;
		_useLowLodLast        = false;
		_isFirstPerson        = FirstPersonAnimator != null;
		// Clearing the current animator makes the next UpdateVisiblePlayer call treat the chosen
		// animator as new and run the full switch.
		_currentAnimator      = null;
		UpdateVisiblePlayer();
	}

	public void UpdateVisiblePlayer()
	{
		// Priority is first person, then low LOD, then high LOD; the muzzle flash is chosen before
		// the early return, so it follows the mode even when the animator is unchanged.
		Animator inAnimator         = _isFirstPerson ? FirstPersonAnimator : UseLowLod ? LowAnimator : HighAnimator;
		_currentMuzzleFlash    = _isFirstPerson ? FirstMuzzleFlashGameObject : UseLowLod ? ThirdLowMuzzleFlashGameObject : ThirdHighMuzzleFlashGameObject;
		if (inAnimator == _currentAnimator) {
			return;
		}
		if (!(_isFirstPerson)) {
			Singleton<DisabledTransformStore>.Instance.SetStored(inAnimator.transform, false);
		} else {
			FirstPersonAnimator.gameObject.SetActive(true);
		}
		if (_currentAnimator != null) {
			// Copying from the outgoing animator lets the new rig carry on with the same parameter
			// values instead of starting from defaults.
			inAnimator.CopyParameters(_currentAnimator);

		}
		if (IsOwner) {
			// The owner's first-person rig is hidden whenever third person is chosen.
			FirstPersonAnimator.gameObject.SetActive(_isFirstPerson);
		}
		// An LOD root is parked in the store exactly when its animator is not the chosen one; in
		// first person both are parked.
		Singleton<DisabledTransformStore>.Instance.SetStored(LowLodBase, LowAnimator != inAnimator);
		Singleton<DisabledTransformStore>.Instance.SetStored(HighLodBase, HighAnimator != inAnimator);
		_currentAnimator = inAnimator;
		// Remembering the LOD that was applied lets Update notice a UseLowLod change and switch
		// again.
		_useLowLodLast = UseLowLod;
	}

	public void OnNetDestroy()
	{
		Singleton<DisabledTransformStore>.Instance.SetStored(LowLodBase, false);
		Singleton<DisabledTransformStore>.Instance.SetStored(HighLodBase, false);
	}

	private void Update()
	{
		// Without an active animator no parameters can be written, so the whole frame is skipped.
		if (_currentAnimator == null || !_currentAnimator.isActiveAndEnabled) {
			return;
		}
		// The LOD check comes before the vehicle return, so LOD switches still happen while
		// seated.
		if (UseLowLod != _useLowLodLast) {
			UpdateVisiblePlayer();
		}
		if (_inVehicle) {
			return;
		}

		UpdateIsGrounded();
		// Direction is flattened to the ground plane; a zero direction falls back to world forward
		// so LookRotation gets a usable vector.
		var currentDirectionXZ = _currentDirection;
		var currentVelocityXZ  = _currentVelocity;
		currentDirectionXZ.y = 0;
		currentDirectionXZ.Normalize();
		if (currentDirectionXZ == Vector3.zero) {
			currentDirectionXZ = Vector3.forward;
		}
		SetBool("Grounded", _isGroundedEffective);
		SetBool("Landed", IsGrounded);
		currentVelocityXZ.y = 0;
		var worldToLocalVelocityRotation = Quaternion.identity;
		// The rotation is built only when there is horizontal movement; any exception from
		// LookRotation is swallowed and leaves identity, so velocity is then used in world space.
		if (currentVelocityXZ != Vector3.zero) {
			try {
				if (Mathf.Approximately(currentDirectionXZ.sqrMagnitude, 0)) {
					currentDirectionXZ = _currentDirection;
				}
				if (Mathf.Approximately(currentDirectionXZ.sqrMagnitude, 0)) {
					currentDirectionXZ = Vector3.forward;
				}
				worldToLocalVelocityRotation = Quaternion.LookRotation(currentDirectionXZ);
			} catch {
			}
		}
		// Speed is read from the spring before this frame's update, so it lags one frame; NaN is
		// mapped to 0 because SetFloat would reject it.
		float currentVelocityMagnitude = VelocitySpring.CurrentValue.magnitude;
		currentVelocityMagnitude = float.IsNaN(currentVelocityMagnitude) ? 0 : currentVelocityMagnitude;
		SetFloat("Speed", currentVelocityMagnitude);

		// Expresses velocity relative to facing: moving straight along the facing direction at 4
		// gives local (0, y, 4). Rotation is only about Y, so the vertical part is unchanged.
		VelocitySpring.TargetValue = Quaternion.Inverse(worldToLocalVelocityRotation)*_currentVelocity;
		VelocitySpring.Update(Time.deltaTime);
		SetFloat("VelocityX",VelocitySpring.CurrentValue.x);
		// VelocityY uses the unsmoothed target, while X and Z use the smoothed spring value.
		SetFloat("VelocityY",VelocitySpring.TargetValue.y);
		SetFloat("VelocityZ",VelocitySpring.CurrentValue.z);
		// jumpMinMax keeps the lowest and highest vertical velocity seen so far.
		var jumpFactor = VelocitySpring.TargetValue.y;
		if (jumpMinMax.x > jumpFactor) {
			jumpMinMax.x = jumpFactor;
		}
		if (jumpMinMax.y < jumpFactor) {
			jumpMinMax.y = jumpFactor;
		}

		// The curve is sampled at a tenth of vertical velocity, so vy = 5 samples at 0.5; the
		// result is then held within 0..0.833.
		JumpWeight = JumpCurve.Evaluate(jumpFactor*0.1f);
		JumpWeight = Mathf.Clamp(JumpWeight, 0, 0.833f);
		// Sprint layer index per rig: 5 for high LOD, 4 for low LOD, 3 for first person;
		// OnVehicleEnter zeroes the same indices.
		if (!_isFirstPerson && !UseLowLod) {
			_sprintLayer = 5;
		} else if (!_isFirstPerson && UseLowLod) {
			_sprintLayer = 4;
		} else {
			_sprintLayer = 3;
		}
		// Moves a fraction 8·dt of the gap per frame, so at dt = 0.016 the drawback closes about
		// 12.8% of the distance to its target.
		_drawbackEffective = Mathf.Lerp(_drawbackEffective, _drawbackAmount, 8f*Time.deltaTime);
		// First-person bow (weapon type 2) scrubs layer 1 with Play. A pending shot first starts
		// the fire clip at 0. Once that clip is playing, the flag clears when sighting drops below
		// 0.8 or the clip passes normalized time 1. Without a shot, the draw clip follows the
		// drawback while it is in (0.01, 2) and sighting exceeds 0.9. Otherwise the raise clip
		// follows SightedAmount. Other weapon types hold the null state.
		if (_isFirstPerson) {
			if (_animationWeaponType == 2) {
				if (_fireStatus) {
					if (!_currentAnimator.GetCurrentAnimatorStateInfo(1).IsName(_bowFireString)) {
						PlaySafe(_currentAnimator, _bowFireHash, 1, 0);
					} else if (_currentAnimator.GetCurrentAnimatorStateInfo(1).IsName(_bowFireString) && (SightedAmount < .8f)) {
						_fireStatus = false;
					} else if (_currentAnimator.GetCurrentAnimatorStateInfo(1).normalizedTime > 1)  {
						_fireStatus = false;
					}
				} else if (CheckRange(_drawbackEffective, .01f, 2) && SightedAmount > .9) {
					PlaySafe(_currentAnimator, _drawbackHash, 1, _drawbackEffective);
				} else {
					PlaySafe(_currentAnimator, _sightedHash, 1, SightedAmount);
				}
			} else {
				PlaySafe(_currentAnimator, _nullHash, 1, 0);
			}
		} else {
			// Third person gets the smoothed drawback directly, bypassing SetFloat, which would
			// otherwise remap it through DrawingAmountCurve again.
			_currentAnimator.SetFloat("DrawbackAmount", _drawbackEffective);
		}
		// The target is 1 only while sprinting faster than 5 units/s; the lerp at 20·dt reaches it
		// within a few frames.
		SprintWeight = Mathf.Lerp(SprintWeight, _isSprinting ? currentVelocityMagnitude > 5 ? 1 : 0 : 0, 20f*Time.deltaTime);
		_currentAnimator.SetLayerWeight(_sprintLayer, SprintWeight);

		// Euler x comes back in 0..360 and is wrapped to -180..180. It is then negated and scaled
		// so x = 315 (-45) gives a target of 0.5, and looking 90 down gives -1.
		var angle = AimObject.rotation.eulerAngles.x;
		angle = angle > 180 ? angle-360 : angle;
		angle = angle < -180 ? angle+360 : angle;
		_upDownSpring.TargetValue = -angle*(1f/90);
		_upDownSpring.Update(Time.deltaTime);
		PoseRotation = _upDownSpring.CurrentValue;
		if (!_isFirstPerson) {
			_currentAnimator.SetFloat("PoseUpDown", PoseRotation);
			// A non-positive pose scrubs the Down state by its magnitude and a positive one scrubs
			// Up; PlaySafe clamps spring overshoot such as 1.1 back to 1.
			if (PoseRotation <= 0) {
				PlaySafe(_currentAnimator, _ULDRNameHashs[_animationWeaponType][1], 1, -PoseRotation);
			} else {
				PlaySafe(_currentAnimator, _ULDRNameHashs[_animationWeaponType][0], 1, PoseRotation);
			}
		}
	}

	/// <summary>
	/// Stays grounded until 0.5 s after _ungroundedTime. The value is -1 while on the ground and
	/// Time.time after walking off. A jump stores 1, so once Time.time passes 1.5 the character
	/// reads as ungrounded at once.
	/// </summary>
	private void UpdateIsGrounded()
	{
		_isGroundedEffective = true;
		if (_ungroundedTime > 0) {
			var time = Time.time;
			if ((time - _ungroundedTime) > 0.5f) {
				_isGroundedEffective = false;
			}
		}
	}

	private void PlaySafe(Animator inAnimator, int nameHash, int layerIndex, float normalizedTime)
	{
		// Animator.Play gets a normalized time clamped to 0..1, so callers can pass raw weights.
		normalizedTime = Mathf.Clamp(normalizedTime, 0 , 1);
		normalizedTime = Mathf.Clamp(normalizedTime, 0, 1);
		inAnimator.Play(nameHash, layerIndex, normalizedTime);
	}

	internal void ResetTrigger(string code)
	{
		// Parameter setters drop the call while no animator is active, such as before
		// UpdateVisiblePlayer has run or while the rig is disabled.
		if (_currentAnimator != null && _currentAnimator.isActiveAndEnabled) {
			_currentAnimator.ResetTrigger(code);
		}
	}

	internal void SetTrigger(string code)
	{
		// A first-person bow shot is not sent as a trigger; it resets drawback and sighting and
		// sets _fireStatus so Update plays the fire clip.
		if (code=="Fire" && _animationWeaponType == 2 && _isFirstPerson) {
			_drawbackAmount = 0;
			SightedAmount   = 0;
			_fireStatus     = true;
			return;
		}
		if (_currentAnimator != null && _currentAnimator.isActiveAndEnabled) {
			_currentAnimator.SetTrigger(code);
		}
	}

	internal void SetBool(string code, bool value)
	{
		if (_currentAnimator != null && _currentAnimator.isActiveAndEnabled) {
			_currentAnimator.SetBool(code, value);
		}
	}

	public void SetFloat(string code, float value)
	{
		// NaN or infinite values are logged and dropped.
		if (float.IsNaN(value) || float.IsInfinity(value)) {
			Debug.LogError("Invalid values being set to animator");
			return;
		}
		// DrawbackAmount never reaches the animator from here; it is remapped through
		// DrawingAmountCurve and stored as the target Update lerps toward.
		if (code=="DrawbackAmount") {
			value = DrawingAmountCurve.Evaluate(value);
			_drawbackAmount = value;
			return;
		}
		if (_currentAnimator != null && _currentAnimator.isActiveAndEnabled) {
			
			_currentAnimator.SetFloat(code, value);
		}
	}

	public void SetInt(string code, int value)
	{
		if (_currentAnimator != null && _currentAnimator.isActiveAndEnabled) {
			_currentAnimator.SetInteger(code, value);
		}
	}

	/// <summary>
	/// Both bounds are exclusive: CheckRange(0.01f, 0.01f, 2) is false.
	/// </summary>
	public bool CheckRange(float num, float min, float max)
	{
		return (num > min) && (num < max);
	}

	public void SetAttachmentVisible(ECharacterMeshAttachment meshAttachment, bool visible)
    {
	    _thirdPersonMeshManager.SetAttachmentVisible(meshAttachment, visible);
	    // The first-person mesh manager is only assigned when a first-person animator existed in
	    // Awake, which requires IsOwner.
	    if (IsOwner) {
			_firstPersonMeshManager.SetAttachmentVisible(meshAttachment, visible);
		}
    }

    public void SetBodyPartVisible(ECharacterMeshBodyPart eCharacterMeshBodyPart, ECharacterMeshBodyPartItem eCharacterMeshBodyPartItem, bool visible, int materialVariant)
    {
        _thirdPersonMeshManager.SetBodyPartVisible(eCharacterMeshBodyPart, eCharacterMeshBodyPartItem, visible, materialVariant);
	    if (IsOwner) {
			_firstPersonMeshManager.SetBodyPartVisible(eCharacterMeshBodyPart, eCharacterMeshBodyPartItem, visible, materialVariant);
		}
	}

	public void TriggerMuzzleFlash(Vector3 gunOffset, Vector3 gunFpsOffset)
	{
		// Muzzle flashes are client-side only; the server returns at once.
		if (uLink.Network.isServer) {
			return;
		}
		if (_currentMuzzleFlash != null) {
			// The first-person flash takes the FPS offset and third-person flashes take the
			// world-rig offset.
			if (_currentMuzzleFlash == FirstMuzzleFlashGameObject) {
				_currentMuzzleFlash.transform.localPosition = gunFpsOffset;
			} else {
				_currentMuzzleFlash.transform.localPosition = gunOffset;
			}
			_currentMuzzleFlash.Shoot();
		} else {
			Debug.LogWarning("Muzzle Flash not assigned");
		}
	}

	public void Reset()
	{
		// Hides every attachment value, sends EquipGeneral, and returns to weapon type 0.
		var values = Enum.GetValues(typeof(ECharacterMeshAttachment));
		foreach (var value in values) {
			SetAttachmentVisible((ECharacterMeshAttachment) (int) value, false);
		}
		SetTrigger("EquipGeneral");
		SetWeaponType(0);
    }

	public void SetSprinting(bool p)
	{
		_isSprinting = p;
	}

	/// <summary>
	/// Clears the sprint layer on each rig at the index Update uses. Velocity floats are written
	/// only on initialized animators. SprintWeight is zeroed so it ramps from 0 again afterward.
	/// </summary>
	public void OnVehicleEnter()
	{
		if (FirstPersonAnimator != null) {
			FirstPersonAnimator.SetLayerWeight(3, 0);
			if (FirstPersonAnimator.isInitialized) {
				PlaySafe(FirstPersonAnimator, _nullHash, 1, 0);
				FirstPersonAnimator.SetFloat("VelocityX", 0);
				FirstPersonAnimator.SetFloat("VelocityZ", 0);
			}
		}
		if (HighAnimator != null) {
			HighAnimator.SetLayerWeight(5, 0);
			if (HighAnimator.isInitialized) {
				HighAnimator.SetFloat("VelocityX", 0);
				HighAnimator.SetFloat("VelocityZ", 0);
			}
		}
		if (LowAnimator != null) {
			LowAnimator.SetLayerWeight(4, 0);
			if (LowAnimator.isInitialized) {
				LowAnimator.SetFloat("VelocityX", 0);
				LowAnimator.SetFloat("VelocityZ", 0);
			}
		}
		SprintWeight = 0;
		SetSprinting(false);
	}

	public void Die()
	{
		_currentAnimator.SetTrigger("Die");
	}

	public void SetCrouchHeight(float target)
	{
		SetFloat("CrouchAmount", target);
	}

	public void SetSightedAmount(float sightedAmount)
	{
		SetFloat("SightedAmount", sightedAmount);
		// SightedAmount is kept locally as well because the first-person bow logic reads it in
		// Update.
		SightedAmount = sightedAmount;
	}

	public void SetResting(bool isResting)
	{
	}

	public void SetLean(float p)
	{
	}

	public void SetVelocity(Vector3 velocity)
	{
		if (GameObjectExtensions.IsNan(velocity)) {
			Debug.LogWarning("Nan velocity passed to animator");
		}
		_currentVelocity = velocity;
	}

	public void SetTargetDirection(Vector3 direction)
	{
		_currentDirection = direction;
	}

	public void SetIsGrounded(bool isGrounded, bool fromJump)
	{
		// Only the grounded-to-airborne transition records a time; landing stores -1, which
		// UpdateIsGrounded treats as grounded.
		if (!isGrounded && IsGrounded) {
			if (fromJump) {
				_ungroundedTime = 1;
			} else {
				_ungroundedTime = Time.time;
			}
		} else if (isGrounded) {
			_ungroundedTime = -1;
		}
		IsGrounded      = isGrounded;
	}

	/// <summary>
	/// The weapon type goes out as both an int and a float parameter, and it also selects the row
	/// of _ULDRNameHashs used for aim poses.
	/// </summary>
	public void SetWeaponType(int animationWeaponType)
	{
		this._animationWeaponType = animationWeaponType;
		SetInt("weaponType", _animationWeaponType);
		SetFloat("weaponTypeFloat", _animationWeaponType);
	}

	public void Respawn()
	{
		SetFirstPerson(true);
	}

	public void OnJump()
	{
		SetTrigger("JumpTrigger");
	}

	public void SetFirstPerson(bool enable)
	{
		// Only the owning player can switch camera mode; for others the call does nothing.
		if (!(IsOwner)) {
			return;
		}
		_isFirstPerson = enable;
		UpdateVisiblePlayer();
	}

    public int GetWeaponType() {
        return _animationWeaponType;
    }

    public void OnDestroy()
	{
		// Asks the store to destroy the LOD roots if it still holds them, and only when the store
		// exists.
		if (Singleton<DisabledTransformStore>.HasInstance()) {
			Singleton<DisabledTransformStore>.Instance.DestroyIfStored(HighLodBase);
			Singleton<DisabledTransformStore>.Instance.DestroyIfStored(LowLodBase);
		}
	}

    public void SetInVehicle(bool inVehicle) {
        _inVehicle = inVehicle;
    }
}
