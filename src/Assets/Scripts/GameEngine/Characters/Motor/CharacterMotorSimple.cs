/*
 * Simulates one networked character's movement per tick. Simulate first toggles perspective,
 * refreshes cached look rotations and then either feeds input to a vehicle or runs the on-foot
 * steps: facing, jump and crouch, controller height, friction, acceleration with ladder or gravity
 * handling, the collision move, and finally the crouch and sight springs that produce fall damage.
 * Flags, counters and spring values live in a CharMotorRewindDependantState owned by this
 * component, while velocity is kept in _currentVelocity. The rotation caches filled in Simulate
 * are read later by UpdateCharacterDirection and UpdateVelocity, so they must be set first.
 * Vehicle exit and fall damage run only on the server.
 */
using System;

using UnityEngine;
using uLink;
using UnityEngine.Events;

public class CharacterMotorSimple : NetworkEntityComponentBase, IVelocityProvider
{
  [HideInInspector]
  public Vector3 DirectionVectorOffset;    // Offset added to InputControls.DirectionVector; Is used for transforming direction ex. jumppad
  [HideInInspector]
  public Vector3 EffectiveVelocity;
  public bool CanMove;

  // Prefs
  public Transform PlayerCamera;           // Used for moving camera independent from hirarchy.
  public Transform PlayerRotationTransform;//used for rotating the player independant of the camera.
  public float AirAccel = 0.1f;
  public float BackpedalSpeedMultiplier = 0.8f;

  /// <summary>
  /// Fetched in Awake; Simulate and the height helpers use it without a check, and only
  /// NetworkStart and MotorRotationChangedFix test it for null.
  /// </summary>
  private CharacterControllerSlow _controller;
  public SpringFloat CrouchHeightSpring = new SpringFloat(1.0f);
  public float CrouchSpeed = 0.4f;
  [HideInInspector]
  public bool CrouchToggle = true;

  // Fall damage 
  public float FallDamageMinClip = 30f;
  public float FallDamageMultiplier = 3f;
  public float FallDamageReduction = 20f;
  public float FallImpactMultiplier = 100f;
  /// <summary>
  /// Controller heights picked by IsCrouching in VerifyControllerHeight and in the spawn check in
  /// NetworkStart.
  /// </summary>
  public float StandingCharacterControllerHeight = 2;
  public float CrouchingCharacterControllerHeight = 1;

  public Vector3 GravityVector = new Vector3(0.0f, -9.8f, 0.0f);
  public float GroundAccel = 10.0f;
  public float LadderAccel = 20.0f;

  // Speed
  public float AirSpeedModifier = 0.1f;
  public float LadderSpeed = 0.3f;

  // Friction
  public float GroundFriction = 6f;
  public float LadderFriction = 12.0f;
  public Vector3 JumpImpulseVector = new Vector3(0, 20.0f, 0);
  public float RunSpeed = 10;
  public float SightedSpeed = 0.3f;
  public SpringFloat SightedSpring = new SpringFloat(1.0f);
  public float SprintSpeed = 1.3f;
  /// <summary>
  /// Lower bound on the speed used for ground and ladder friction, so even slow movement brakes by
  /// a fixed amount (see the example in ApplyFriction).
  /// </summary>
  public float StopSpeed = 100.0f;
  public float WallFriction = 20.0f;

  // State
  [HideInInspector]
  public Vector3 _currentVelocity = Vector3.zero;
  [HideInInspector]
  public InputControls InputControls;
  private Vector3 _movingVector;
  /// <summary>
  /// Created once in the constructor and cleared by Reset in NetworkStart; it holds the per-tick
  /// flags, counters and spring values that the simulation reads and writes.
  /// </summary>
  private readonly CharMotorRewindDependantState _state;
  private EntityStats _stats;
  private Transform _transform;

  // Stuck Detection
  private Vector3 _lastPosition;
  /// <summary>
  /// Time.time of the last noticeable position change; UpdateVertical allows a jump without ground
  /// contact once this is more than 5 seconds old.
  /// </summary>
  private float _lastMovement;

  public LadderCollider Ladder;
  private bool _lockPerspective;

  public bool HasSightedWeapon = false;

  public VehiclePassenger InsideVehicle;

  /// <summary>
  /// Look caches refreshed in Simulate only while CanControl is set; with controls disabled they
  /// keep their last values.
  /// </summary>
  [HideInInspector]
	public Quaternion RotationToLookQuaternionXCache;
  [HideInInspector]
	public Vector3 LookRotationEulerCache;
  [HideInInspector]
	public Quaternion RotationToLookDirectionCache;

  /// <summary>
  /// Both objects must exist before any Unity callback runs; _state is readonly, so it can only be
  /// assigned here.
  /// </summary>
  public CharacterMotorSimple() {
    this.InputControls = new InputControls();
    _state = new CharMotorRewindDependantState();
  }

  public CharMotorRewindDependantState State { get { return _state; } }
  public Vector3 CurrentVelocity { get { return _currentVelocity; } set { _currentVelocity = value; } }

  public bool IsGrounded { get { return _state.IsGrounded; } set { _state.IsGrounded = value; } }

  public UnityAction OnJump;

  /// <summary>
  /// Converts seconds to ticks in DisableSprintTimeout: 1 second is 20 ticks.
  /// </summary>
  private int _tickrate;

  /// <summary>
  /// Set on the first failed exit so the alert is sent once; cleared when input reaches the vehicle
  /// again.
  /// </summary>
  private bool _cantExitFlag = false;

  private bool CanControl;
  
  private void Awake()
  {
    _stats = GetComponent<EntityStats>();
    _currentVelocity = Vector3.zero;
    _tickrate = 20;
    _state.Perspective = EPerspective.FirstPerson;
    _transform = transform;
    _controller = GetComponent<CharacterControllerSlow>();
  }

  // Use this for initialization
  protected override void NetworkStart() {
    base.NetworkStart();

    if (uLink.Network.isClient) {
      if (networkView.isMine) {
        FindObjectOfType<CameraManager>().SetTarget(gameObject);
      }
    }

    DirectionVectorOffset = Vector3.zero;
    EffectiveVelocity = Vector3.zero;
    CanMove = true;
    CanControl = true;
    ChangePerspective(_state.Perspective);
    CrouchHeightSpring.TargetValue = 1.0f;
    CrouchHeightSpring.CurrentValue = 1.0f;

    SightedSpring.CurrentValue = 0;
    SightedSpring.TargetValue = 0;

    _currentVelocity = Vector3.zero;
    this.InputControls = new InputControls();
    _movingVector = Vector3.zero;
    _state.Reset();
    _lastPosition = Vector3.zero;
    _lastMovement = 0;
    InsideVehicle = null;
    RotationToLookQuaternionXCache = Quaternion.identity;
    LookRotationEulerCache = Vector3.zero;
    RotationToLookDirectionCache = Quaternion.identity;

    // automatically fix the height of the character if the controller is too 
    if(_controller != null && !_controller.CanStandUp(StandingCharacterControllerHeight)) {
      _state.IsCrouching = true;
      _controller.SetHeight(_state.IsCrouching ? CrouchingCharacterControllerHeight : StandingCharacterControllerHeight);
    }
  }

  /// <summary>
  /// The on-foot order matters: friction and acceleration still read the contact flags from the
  /// previous Move, then ResetCollideFlags clears them and Move writes new ones.
  /// </summary>
  public void Simulate(float time) {
    // change perspective, only do this locally (Not for the rewind simulation)
    if (InputControls.ChangePerspective) {
      // Only off the server, and only inside a vehicle, is the local view angle converted between
      // the vehicle-relative and world frames before the switch.
      if (InsideVehicle != null && !uLink.Network.isServer) {
        FPSInputController fpsInputController = GetComponent<FPSInputController>();

        // when switching from 1st to 3rd person, reset the local aim angle
        if (_state.Perspective == EPerspective.FirstPerson) {
          Vector3 direction = fpsInputController.GetDirectionVector();
          Quaternion rotation = Quaternion.LookRotation(direction);

          // rotate to vehicle orientation
          fpsInputController.ResetViewAngle(InsideVehicle.GetVehicleTransform().rotation * rotation);
        }
        // when switching from 3rd to 1st, take the third person camera forward
        else if (_state.Perspective == EPerspective.ThirdPerson) {
          Vector3 direction = InsideVehicle.GetVehicleCamera().forward;

          // inverse by vehicle
          Vector3 localDirection = InsideVehicle.transform.InverseTransformVector(direction);

          Quaternion rotation = Quaternion.LookRotation(localDirection);

          fpsInputController.ResetViewAngle(rotation);
        }
      }

      // Adds one modulo 2 on the enum's integer value, so only values 0 and 1 are reachable.
      ChangePerspective((EPerspective)(((int)_state.Perspective + 1) % 2));
    }

    // A zero DirectionVector ends the whole tick here, so vehicle input, springs and fall damage
    // are skipped too.
    if (!CanMove
      || InputControls.DirectionVector == Vector3.zero) {
      // we can't move, or don't want to
      return;
    }
		
		UpdateStuck();

		if(CanControl){
			RotationToLookDirectionCache = Quaternion.LookRotation(InputControls.DirectionVector); // cache this
			LookRotationEulerCache = RotationToLookDirectionCache.eulerAngles;
			RotationToLookQuaternionXCache = Quaternion.AngleAxis(LookRotationEulerCache.y, Vector3.up);
		}
		
    if (InsideVehicle != null) {
      SimulateVehicle(time);
    }
    else {
      if (!CanControl) {
        // we cant use control, but be able to face properly (aimed from vehicle or somthing)
        InputControls = new InputControls { DirectionVector = InputControls.DirectionVector };
      }
      else {
        UpdateCharacterDirection();
        UpdateVertical(time);
      }

      VerifyControllerHeight();
      ApplyFriction(time);
      UpdateVelocity(time, RotationToLookQuaternionXCache);
      ResetCollideFlags();

      _state.PreMoveVelocity = _currentVelocity;

      // Move returns the velocity left after collisions and writes fresh ground contact into the
      // state.
      _currentVelocity = _controller.Move(_currentVelocity, time, out _state.IsGrounded, out _state.GroundNormal, Ladder == null);

      // Example: landing at y -20 and stopping at 0 gives a change of +20, times 100 is 2000, and
      // being grounded adds nothing, so CrouchVelocity drops by 2000 and IntegrateSprings turns
      // that into fall damage.
      float appliedImpact = (_currentVelocity - _state.PreMoveVelocity).y * FallImpactMultiplier + (_state.IsGrounded ? 0 : GravityVector.y * time);

      _state.CrouchVelocity -= appliedImpact;

      // While crouched on a ladder, no impact builds up in the crouch spring.
      if (Ladder != null && _state.IsCrouching) {
        _state.CrouchVelocity = 0;
      }

      IntegrateSprings(time);
    }
  }

  /// <summary>
  /// Stands in for the on-foot path inside a vehicle: it updates the sight spring itself, because
  /// IntegrateSprings isn't called here.
  /// </summary>
  private void SimulateVehicle(float time) {
    SightedSpring.RK4Spring(HasSightedWeapon && InputControls.Secondary ? 1 : 0, ref _state.SightedAmount, ref _state.SightedVelocity, time);
    UpdateCharacterDirection();

    if (uLink.Network.isServer) {

      // A disconnected owner is forced out; if no exit point is found, 1000 damage marked as fall
      // damage is applied instead.
      if (networkView.owner.isConnected == false) {
        Vector3 exitPosition;

        bool canExit = InsideVehicle.CanExit(out exitPosition, true) && InsideVehicle.ExitAvailable();
        if (canExit == false) {
          new EntityEffectFluid(EEntityFluidEffectType.Damage, EEntityEffectFluidModifierType.AddValuePure, -1000, 0).OverrideSourceData(EntityEffectSourceData.FallDamage).Apply(_stats, EHitboxItem.None);
        }
        else {
          ExitVehicle(exitPosition);
        }
      }

      // We can leave!
      else if (InputControls.Use == true && InsideVehicle.ExitAvailable()) {
        // A tick that takes this branch forwards no input to the vehicle.
        Vector3 exitPosition;
        bool canExit = InsideVehicle.CanExit(out exitPosition, false);
        if (canExit == true) {
          ExitVehicle(exitPosition);
        }
        else {
          if (_cantExitFlag == false) {
            _cantExitFlag = true;
            Singleton<AlertManager>.Instance.GenericTextNotificationServer("Alerts/Can't Exit Vehicle", networkView.owner);
          }
        }
      }
      else {
        InsideVehicle.SendInput(ref InputControls);
        _cantExitFlag = false;
      }
    }
  }

  /// <summary>
  /// The exit is applied through a scheduled network event that carries the vehicle's velocity and
  /// the exit point.
  /// </summary>
  private void ExitVehicle(Vector3 exitPosition) {
    InsideVehicle.BeginExit();

    networkManager.AddEvent(new NetworkEventExitVehicle {
      ExecutionTime = networkManager.EntityTime + Singleton<GameManager>.Instance.NetEventFutureTickOffset, // jump ahead in time so that we dont collide with clients.
      Vehicle = InsideVehicle.GetComponentInParent<uLink.NetworkView>(),
      Velocity = InsideVehicle.GetVelocity(),
      ExitPosition = exitPosition,
    }, true);
  }

  private void UpdateStuck() {
    Vector3 position = _transform.position;
    // A squared distance of 0.001 means roughly 0.03 units of movement per call counts as moving.
    if ((_lastPosition - position).sqrMagnitude > 0.001f) {
      // we are moving
      _lastMovement = UnityEngine.Time.time;
    }

    _lastPosition = position;
  }

  private void UpdateVelocity(float time, Quaternion xRotationToLook)
  {
    InputControls controls = InputControls;

    // convert inputcontrols to a vector
    _movingVector = new Vector3(IntFromBool(controls.StrafeLeft) * -1 + IntFromBool(controls.StrafeRight), 0, IntFromBool(controls.Backward) * -1 + IntFromBool(controls.Forward));

    // Firing blocks sprint for 0.1 s (2 ticks), strafing or backpedalling for 0.2 s (4 ticks);
    // DisableSprintTimeout never shortens an existing wait.
    if (controls.Primary) {
      DisableSprintTimeout(0.1f);
    }
    else if (controls.StrafeLeft || controls.StrafeRight || controls.Backward) {
      DisableSprintTimeout(0.2f);
    }

    if (_state.TicksTillSprint > 0) {
      _state.TicksTillSprint--;
    }

    // Called after the decrement, so a timeout that reaches 0 here allows sprint on this same
    // tick.
    float speedOffset = GetSpeedOffset();
    
    // convert movevector to world space
    if (_state.IsGrounded) {
      // Normalising keeps diagonals at the same speed: Forward plus StrafeRight is (1,0,1), which
      // becomes about (0.71,0,0.71). The yaw rotation is then tilted onto the ground normal from
      // the previous Move, so the motion follows slopes.
      _movingVector = Quaternion.FromToRotation(Vector3.up, _state.GroundNormal) *  (xRotationToLook * _movingVector.normalized);
    }
    else if (Ladder != null) {
      // On a ladder the full look rotation, including pitch, is used, so looking up tilts the
      // input direction up.
      _movingVector = RotationToLookDirectionCache * _movingVector.normalized;
    }
    else {
      _movingVector = (xRotationToLook * _movingVector.normalized);
    }

    // Example: RunSpeed 10 with sprint 1.3 targets 13; with GroundAccel 10 and time 0.05,
    // Accelerate adds at most 10*0.05*13 = 6.5 per tick.
    float accel = Ladder != null ? LadderAccel : (_state.IsGrounded ? GroundAccel : AirAccel);
    _currentVelocity = Accelerate(_movingVector, RunSpeed * speedOffset, _currentVelocity, accel, time);
    
    // Ladder handling waits more than 2 ticks after a jump, so a ladder jump's push is not undone
    // at once.
    if (Ladder != null && _state.TicksSinceJump > 2) {
      // we're on a ladder

      float dot = Vector3.Dot(_currentVelocity, Ladder.TransformedNormal);
      if (_state.IsGrounded == false || dot < 0) {

        Vector3 ladderOffset = Ladder.TransformedNormal * dot;

        Vector3 pos = Ladder.WorldToLadderSpaceMatrix.MultiplyPoint3x4(_transform.position);
        if (dot > 0 && pos.z >= Ladder.TargetWallOffset) {
          _currentVelocity -= ladderOffset;
        }
        else if (dot < 0) {
          ladderOffset *= 0.7f;
          _currentVelocity -= ladderOffset;
        }
        
        if (_transform.position.y > Ladder.TransformedPlatformHeight && dot > 0) {
          dot/=2.0f;
        }

        // Velocity along the ladder normal becomes vertical velocity: a component of -2 adds +2
        // upward. A positive component above the platform height is first halved, so the downward
        // pull there is weaker.
        _currentVelocity += -dot * Vector3.up;
      }
    }
    else if (_state.IsGrounded == false) {
      // Gravity is applied only when airborne and not climbing; during the first ticks after a
      // ladder jump it applies even beside a ladder.
      _currentVelocity += GravityVector * time;
    }
  }

  /// <summary>
  /// Starts at 1 and keeps the smallest modifier that applies, so the strongest slowdown wins.
  /// Example: crouched and aiming gives min(0.3*0.7, 0.4) = 0.21. Sprint then replaces the result
  /// outright.
  /// </summary>
  float GetSpeedOffset()
  {
    _state.IsSprinting = false;
    float o = 1.0f;
    bool sighted = IsSighted();

    if (Ladder != null) {
      o = Mathf.Min(LadderSpeed, o);
    }
    else if (_state.IsGrounded == false) {
      o = Mathf.Min(AirSpeedModifier, o);
    }

    if (sighted) {
      if (_state.IsCrouching) {
        o = Mathf.Min(SightedSpeed*0.7f, o);
      }
      else {
        o = Mathf.Min(SightedSpeed, o);
      }
    }

    if (_state.IsCrouching) {
      o = Mathf.Min(CrouchSpeed, o);
    }

    if (InputControls.Backward) {
      o = Mathf.Min(BackpedalSpeedMultiplier, o);
    }

    // Sprint is not blocked by being airborne, so an airborne sprint uses 1.3 rather than the 0.1
    // air modifier.
    if (Ladder == null && InputControls.Sprint && _state.TicksTillSprint <= 0 && sighted == false && !_state.IsCrouching && InputControls.Backward == false) {
      o = SprintSpeed;
      _state.IsSprinting = true;
    }

    return o;
  }
  
  /// <summary>
  /// With useOffset, the rotations are computed from DirectionVectorOffset; otherwise the caches
  /// from Simulate are used. Yaw goes to the body transform and pitch to the camera.
  /// </summary>
  public void UpdateCharacterDirection(bool useOffset = false)
  {
    Vector3 targetDirection = useOffset ? DirectionVectorOffset : InputControls.DirectionVector;
		
		if (targetDirection == Vector3.zero) {
			return;
		}
		
    Quaternion rotation = useOffset ? Quaternion.LookRotation(targetDirection) : RotationToLookDirectionCache;

    if (InsideVehicle != null && InsideVehicle.LocksRotation()) {
      (PlayerRotationTransform ?? _transform).localRotation = Quaternion.identity;
    }
    else {
			Quaternion xRotation = useOffset ? Quaternion.AngleAxis(rotation.eulerAngles.y, Vector3.up) : RotationToLookQuaternionXCache;
			
      // rotate the parent transform
      (PlayerRotationTransform ?? _transform).localRotation = xRotation;
    }

    // rotate the perspective
    if (PlayerCamera != null) {
      // A rotation-locking vehicle resets the camera only in first person; third person keeps the
      // pitch.
      if (InsideVehicle != null && InsideVehicle.LocksRotation() && _state.Perspective == EPerspective.FirstPerson) {
				PlayerCamera.localRotation = Quaternion.identity;
			}
			else
			{
				Quaternion yRotation = useOffset ? Quaternion.AngleAxis(-rotation.eulerAngles.x, Vector3.left) : Quaternion.AngleAxis(-LookRotationEulerCache.x, Vector3.left);
				// rotate the child camera
				PlayerCamera.localRotation = yRotation;
			}
    }
  }
  
  public void SetDirectionVectorOffset(Vector3 newOffset) {
    DirectionVectorOffset = newOffset;
  }
  
  public void DisableControls() {
    CanControl = false;
  }
  
  public void EnableControls() {
    CanControl = true;
  }

  public void DisableMovement() {
    CanMove = false;
  }

  public bool MotorActive() {
    return true;
  }

  public void EnableMovement() {
    CanMove = true;
  }

  public Vector3 GetVelocity() {
    return _currentVelocity;
  }

  public void ApplyForce(Vector3 force) {
    _currentVelocity += force;
  }

  /// <summary>
  /// clippedCrouchVelocity is the change in crouch-spring velocity caused by this spring step. The
  /// crouch target is 0 when crouching and 1 when standing.
  /// </summary>
  public void IntegrateSprings(float time) {
    float prevVelocity = _state.CrouchVelocity;
    CrouchHeightSpring.RK4Spring(_state.IsCrouching ? 0 : 1, ref _state.CrouchHeight, ref _state.CrouchVelocity, time);
    float clippedCrouchVelocity = prevVelocity - _state.CrouchVelocity;
    ApplyFallDamage(clippedCrouchVelocity);
    SightedSpring.RK4Spring(HasSightedWeapon && InputControls.Secondary ? 1 : 0, ref _state.SightedAmount, ref _state.SightedVelocity, time);
  }

  /// <summary>
  /// Example: a clip of -50 passes the -30 threshold, and (-50 + 20) * 3 gives -90. Damage is
  /// applied only on the server and only when the entity has a fall-damage proxy effect.
  /// </summary>
  private void ApplyFallDamage(float clippedCrouchVelocity) {
    if (clippedCrouchVelocity < -FallDamageMinClip && uLink.Network.isServer) {
      IEntityFluidEffect falldamageProxyEffect = _stats.GetFluidEffect(EEntityFluidEffectType.FallDamageProxy);
      if (falldamageProxyEffect != null) {
        float dmg = clippedCrouchVelocity + FallDamageReduction;
        dmg *= FallDamageMultiplier;
        float appliedDamage = falldamageProxyEffect.AddValue(dmg, EntityEffectSourceData.FallDamage);
        // A broken leg, which halves pace, is added only when the amount the proxy actually
        // applied is below -50.
        if (appliedDamage < -50) {
          _stats.AddBinaryEffect(EEntityBinaryEffectType.BrokenLeg, new AppliedEntityBinaryEffect("StatBarsBrokenLeg", "EntityStats/BinaryEffects/BrokenLeg").SetDescriptionKey("EntityStats/BinaryEffects/Descriptions/BrokenLeg").AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Pace, EEntityEffectFluidModifierType.ImpactMultiplier, -0.50f, 0, true)).AutoExpire(20));
        }
      }
    }
  }

  private void UpdateVertical(float time)
  {
    // Capped at 255 so the counter stops instead of growing.
    if (_state.TicksSinceJump < 255) {
      _state.TicksSinceJump++;
    }

    bool oldcrouching = _state.IsCrouching;
    // Inside this block Crouch is true, so either branch leaves IsCrouching true; standing up
    // happens only through the block below.
    if (InputControls.Crouch) {
      if (CrouchToggle) {
        _state.IsCrouching |= InputControls.Crouch;
      }
      else {
        _state.IsCrouching = InputControls.Crouch;
      }
    }

    // CanStandUp is an expensive raycast. Try to do it as rarely as possible.
    if ((InputControls.Jump ||
			(InputControls.Crouch && oldcrouching)) && 
			_state.IsCrouching) {
			// Jumping while crouched, or pressing crouch again, tries to stand up instead of
			// jumping.
			if (_controller.CanStandUp(StandingCharacterControllerHeight)) {
				_state.IsCrouching = false;
			}
		}
		else if (InputControls.Jump && (_state.IsGrounded || (Time.time - _lastMovement) > 5.0f)) {
      // Debounce already-falling speed. This allows us to get "in the air" by any other means, and still jump "jump height" from then.
      float yVel = _currentVelocity.y;
      // Example: a y of -3 becomes 0 and 4.5 becomes 4, while -8 is kept, so the 20 impulse then
      // gives 12.
      if (Mathf.Abs(yVel) < 5.0f) {
        yVel = Mathf.Clamp(yVel, 0, 4);
      }

      _currentVelocity.y = yVel;

      _currentVelocity += JumpImpulseVector;

      _state.IsGrounded = false;
      _state.TicksSinceJump = 0;

      DisableSprintTimeout(1);

      if (OnJump != null) {
        OnJump();
      }
    }
    else if (InputControls.Jump && Ladder != null) {
      // ladder jump
      _currentVelocity += Ladder.TransformedNormal * 2.0f;

      // Reached only when the character is neither grounded nor stuck; resetting the counter also
      // pauses ladder climbing and ladder friction for the next ticks.
      _state.TicksSinceJump = 0;

      DisableSprintTimeout(1);

      if (OnJump != null) {
        OnJump();
      }
    }
  }

  /// <summary>
  /// Resizes only when the height actually differs, so repeated ticks leave the controller alone.
  /// </summary>
  void VerifyControllerHeight() {
    float actualCurrentHeight = _state.IsCrouching ? CrouchingCharacterControllerHeight : StandingCharacterControllerHeight;
    if(!Mathf.Approximately(_controller.CurrentHeight, actualCurrentHeight)) {
      _controller.SetHeight(actualCurrentHeight);
    }
  }

  /// <summary>
  /// Clears the previous tick's contact so nothing stale reaches Move's results.
  /// </summary>
  void ResetCollideFlags()
  {
    _state.GroundNormal = Vector3.zero;
    _state.IsGrounded = false;
    _state.IsTouchingWall = false;
  }

  public bool IsSighted()
  {
    return HasSightedWeapon && InputControls.Secondary;
  }

  void ApplyFriction(float time)
  {
    // Only apply friction on-ground or while touching walls, or ladder
    if (!_state.IsGrounded && !_state.IsTouchingWall && Ladder == null) {
      return;
    }

    Vector3 speed = _currentVelocity;

    if (_state.IsGrounded && Ladder == null) {
      // ignore vertical velocity while on ground
      speed.y = 0;
    }

    float speedMag = speed.magnitude;

    // Speeds below 0.1 snap the horizontal velocity to zero, which also avoids dividing by a
    // near-zero magnitude further down.
    if (speedMag < 0.1) {
      _currentVelocity.x = 0;
      _currentVelocity.z = 0;
      return;
    }

    float friction = 0;

    if (Ladder != null && _state.TicksSinceJump > 2) {
      float control = speedMag < StopSpeed ? StopSpeed : speedMag;
      
      friction += control * LadderFriction * time;
    }
    else if (_state.IsGrounded) {
      float control = speedMag < StopSpeed ? StopSpeed : speedMag;
      // Uses ternary precedence: crouching gives 1, otherwise 2 - CrouchHeight, so friction is up
      // to twice as strong while standing up. Example with the field defaults, time 0.05 and
      // CrouchHeight 1: 100*6*0.05 = 30, so 40 drops to 10 and anything under 30 stops.
      friction += control * GroundFriction * time * (_state.IsCrouching ? 1 : 2 - _state.CrouchHeight);
    }
    else if (_state.IsTouchingWall) {
      friction += speedMag * WallFriction * time;
    }

    float newSpeedMag = speedMag - friction;

    if (newSpeedMag < 0) {
      newSpeedMag = 0;
    }

    // Scaling the whole vector by the ratio keeps its direction; on ladders and walls the vertical
    // part is scaled too.
    newSpeedMag /= speedMag;

    _currentVelocity *= newSpeedMag;
  }

  /// <summary>
  /// Adds speed only along targetDirection, up to targetSpeed, and never removes speed. A zero
  /// direction adds nothing.
  /// </summary>
  Vector3 Accelerate(Vector3 targetDirection, float targetSpeed, Vector3 currentVelocity, float accel, float time)
  {
    float currentSpeed = Vector3.Dot(currentVelocity, targetDirection);

    float addSpeed = targetSpeed - currentSpeed;
    if (addSpeed <= 0) {
      return currentVelocity;
    }

    float accelSpeed = accel * time * targetSpeed;

    // cap
    if (accelSpeed > addSpeed) {
      accelSpeed = addSpeed;
    }

    return currentVelocity + accelSpeed * targetDirection;
  }

  public void Set_currentVelocity(Vector3 newVelocity) {
    _currentVelocity = newVelocity;
  }

  public void ChangePerspective(EPerspective perspective) {
    if (_lockPerspective) {
      return;
    }

    // Only the owning client moves the camera and animation; every peer stores the perspective.
    if (uLink.Network.isClient && networkView.isMine) {
      Singleton<CameraManager>.Instance.SetPerspective(perspective);
      GetComponent<CharacterAnimationInputs>().SetFirstPerson(perspective == EPerspective.FirstPerson);
    }
    _state.Perspective = perspective;
  }

  private int IntFromBool(bool val) {
    return val ? 1 : 0;
  }

  public void DisableSprintTimeout(float forTime) {
    // Example: 0.2 s is 4 ticks; keeping the larger value means a short timeout never cuts a
    // longer one.
    _state.TicksTillSprint = (byte)System.Math.Max(_state.TicksTillSprint, (int)(forTime * _tickrate));
  }

  public void LockPerspective(bool p) {
    _lockPerspective = p;
  }

	internal void MotorRotationChangedFix()
	{
		if(_controller != null)
		{
			_controller.EmptyMove();
		}
	}
}
