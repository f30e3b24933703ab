/*
 * Flies a creature: Simulate turns forward, backward, jump and crouch input into a velocity with
 * acceleration toward AimTarget, braking, timed flaps, diving, altitude-scaled gravity and
 * speed-based friction, then passes it and a target rotation to the ICharacterControllerAerial
 * found on the object. A coroutine started in Awake measures altitude with a downward ray, lifts
 * the creature out of the ground, tilts the target rotation to the surface when low, and raises
 * OnLanded on touchdown, which zeroes velocity. NetworkStart must run before Simulate, since it
 * fetches the controller.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class CharacterMotorAerialSimple : NetworkEntityComponentBase, IVelocityProvider
{
    public float AirDecceleration;
    public float AirAcceleration = 0.1f;
    public float BaseTurnSpeed = 3;
    public float DesiredAltitude = 70;
    public float DiveStrength = 0.1f;
    public float FlapSpeed = 1;
    public float FlapStrength = 1;
    public float Gravity = -1;
    public float MaxAirSpeed = 10;

    public float SideFriction = 0.9f;

    

    public AnimationCurve TurnSpeed = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 1));

    [HideInInspector] public float CurrentAirSpeed;
    [HideInInspector] public float CurrentAltitude;
    [HideInInspector] public float CurrentBrakingPower;
    [HideInInspector] public float CurrentFriction;
    [HideInInspector] public float CurrentTurnSpeed;

    public bool IsCurrentlyGrounded;
    public float LowAltitudeThreshold = 3;

    [HideInInspector] public Vector3 ObjectSpaceVelocity;

    [HideInInspector] public UnityEvent OnLanded;

    private Quaternion _targetRotation;
    /// <summary>
    /// Counts down from 1 after each flap; another flap is allowed once it reaches zero.
    /// </summary>
    private float _timeSinceLastFlap;
    public Vector3 AimTarget;

    private ICharacterControllerAerial _controller;

    /// <summary>
    /// Created once and reused by every wait of the grounding coroutine.
    /// </summary>
    private WaitForSeconds longWait = new WaitForSeconds(1);
    private WaitForSeconds medWait = new WaitForSeconds(0.25f);

    private Vector3 _currentVelocity;
    public InputControls _inputControls;
    private Transform _transform;

    public void Simulate(float time)
    {
        var controls = InputControls;
        // No movement until an aim target is set.
        if (AimTarget == Vector3.zero)
        {
            return;
        }

        ObjectSpaceVelocity = _transform.rotation*CurrentVelocity;

        var rotationSpeed = 0f;
        // Without Forward, aimVec below is zero.
        if (controls.Forward)
        {
            rotationSpeed = AirAcceleration;
        }

        if (controls.Backward)
        {
            // Braking eases toward AirDecceleration by 10 percent per call while held and decays
            // toward zero by 20 percent otherwise.
            CurrentBrakingPower = Mathf.Lerp(CurrentBrakingPower, AirDecceleration, 0.1f);
        }
        else
        {
            CurrentBrakingPower = Mathf.Lerp(CurrentBrakingPower, 0.0f, 0.2f);
        }

        // 1 at rest, falling to 0 at speed 10; e.g. speed 4 gives 0.6, so the added vector is 60
        // percent of the way from the facing to AimTarget, scaled by AirAcceleration.
        var normalFlyingSpeed = 1 - Mathf.Clamp(CurrentVelocity.magnitude/10, 0, 1);
        var aimVec = Vector3.Lerp(this.transform.forward, AimTarget, normalFlyingSpeed) * rotationSpeed;
        
        CurrentVelocity += aimVec;
        // 1 on the ground, 0 at altitude 5 or more; altitude 2 gives 0.6, so flaps recharge 1.6
        // times faster and gravity is scaled to 0.4.
        var velocityMeter = 1 - Mathf.Clamp(CurrentAltitude, 0.0f, 5.0f)/5.0f;
      
        _timeSinceLastFlap -= Time.deltaTime*FlapSpeed*(1 + velocityMeter);

        // Crouch dives only when Jump is not held.
        if (controls.Jump)
        {
            if (_timeSinceLastFlap <= 0)
            {
                CurrentVelocity += Vector3.up*FlapStrength;
                _timeSinceLastFlap = 1;
            }
        }
        else if (controls.Crouch)
        {
            CurrentVelocity -= new Vector3(0, DiveStrength, 0);
        }

        CurrentVelocity += new Vector3(0, (Gravity)*(1f - velocityMeter), 0);

        // On the ground, horizontal velocity is dropped and only upward vertical speed kept; in
        // the air the heading faces AimTarget's horizontal part, or world forward when that is
        // zero.
        if (IsGrounded)
        {
            CurrentVelocity = new Vector3(0, Mathf.Clamp(CurrentVelocity.y, 0, float.MaxValue), 0);
        }
        else
        {
            var dir = (new Vector3(AimTarget.x, 0, AimTarget.z)).normalized;
            if (dir.sqrMagnitude == 0)
            {
                dir = new Vector3(0, 0, 1);
            }
            _targetRotation = Quaternion.LookRotation(dir);
        }

        // With MaxAirSpeed 10, speed 2.5 samples the curve at 2.
        CurrentTurnSpeed = BaseTurnSpeed*TurnSpeed.Evaluate(CurrentVelocity.magnitude/(MaxAirSpeed/8));

        ApplyFriction();
         CurrentAirSpeed = CurrentVelocity.magnitude;
            

        // Zero velocity skips moving, so neither rotation nor DirectionVector is updated.
        if (CurrentVelocity.sqrMagnitude <= 0)
            return;

        var objectRotation = base.transform.rotation;
        // Turn speed, clamped to 0..1, is the fraction of the way rotated toward the target each
        // call.
        objectRotation = Quaternion.Lerp(objectRotation, _targetRotation, Mathf.Clamp(CurrentTurnSpeed, 0, 1));      
        CurrentVelocity = _controller.Move(CurrentVelocity, objectRotation, time, CurrentTurnSpeed);
        // The resulting up axis is stored back through InputControls for the DirectionVector
        // property.
        controls.DirectionVector = objectRotation * Vector3.up;
        InputControls = controls;
    }

    public Vector3 DirectionVector
    {
        get { return InputControls.DirectionVector; }
    }

    public float Speed { get; set; }

    public InputControls InputControls
    {
        get { return _inputControls; }
        set { _inputControls = value; }
    }

    public Vector3 CurrentVelocity
    {
        get { return _currentVelocity; }
        set { _currentVelocity = value; }
    }

    public void DisableMovement()
    {
    }

    public bool IsAlignToGroundX
    {
        get { return false; }
    }

    public bool MotorActive()
    {
        return true;
    }

    public bool IsGrounded
    {
        get { return IsCurrentlyGrounded; }
    }

    public void UpdateCharacterDirection(bool p)
    {
    }

    public void EnableMovement()
    {
    }

    public Vector3 GetVelocity()
    {
        return CurrentVelocity;
    }

    public void ApplyForce(Vector3 force)
    {
        CurrentVelocity += force;
    }

    protected override void NetworkStart()
    {
        base.NetworkStart();
        // Only the owning client points the camera at this creature.
        if ((uLink.Network.isClient) && (networkView.isMine))
        {
            UnityEngine.Object.FindObjectOfType<CameraManager>().SetTarget(gameObject);
        }
        _transform = base.transform;
        _controller = this.GetComponentByInterface<ICharacterControllerAerial>();
    }

    private void Awake()
    {
        CurrentVelocity = Vector3.zero;
        InputControls = new InputControls();

        _transform = base.transform;
        OnLanded.AddListener(OnCreatureLanded);
        StartCoroutine(UpdateGrounded());
    }

    private void OnCreatureLanded()
    {
        CurrentVelocity = Vector3.zero;
    }

    private IEnumerator UpdateGrounded()
    {
        while (true)
        {
            int layerMask = LayerMaskManager.PlayerAerial;

            RaycastHit hit;
            // The ray starts 100 above and reaches 600, covering ground from 100 above to 500
            // below the creature.
            if (Physics.Raycast(new Ray(_transform.position + Vector3.up*100, Vector3.down), out hit, 600, layerMask))
            {
                // Below the surface hit, the creature is lifted onto it, so altitude is never
                // negative.
                if (_transform.position.y < hit.point.y)
                {
                    _transform.position = new Vector3(_transform.position.x, hit.point.y, _transform.position.z);
                }
                CurrentAltitude = (_transform.position - hit.point).y;

                if (CurrentAltitude < 5.0f)
                {
     
                    // Within 5 of the ground the target rotation turns so its up axis matches the
                    // surface normal.
                    _targetRotation = Quaternion.FromToRotation(_targetRotation * Vector3.up, hit.normal) * _targetRotation;
                }
            }
            else
            {
                // No ground counts as altitude 500, above every threshold.
                CurrentAltitude = 500;
            }
            bool lastGrounded = IsCurrentlyGrounded;
            IsCurrentlyGrounded = CurrentAltitude < 0.01f;

            // OnLanded fires only on the change from airborne to grounded (altitude under 0.01).
            if (IsCurrentlyGrounded != lastGrounded && IsCurrentlyGrounded)
            {
                OnLanded.Invoke();
            }


            // Polls once a second above 10, four times a second between 5 and 10, and every frame
            // below.
            if (CurrentAltitude > 10)
            {
                yield return longWait;
            }
            else if (CurrentAltitude > 5)
            {
                yield return medWait;
            }
            else
            {
                yield return null;
            }
        }
    }

    private void ApplyFriction()
    {
        // Keeps 1 - (speed / MaxAirSpeed) squared, clamped to 0..1: with MaxAirSpeed 10, speed 5
        // keeps 75 percent. Braking scales it further by 1 - CurrentBrakingPower.
        CurrentFriction = Mathf.Clamp01(1 - (Mathf.Pow(CurrentVelocity.magnitude/MaxAirSpeed, 2)));
        CurrentVelocity *= CurrentFriction*(1 - CurrentBrakingPower);

        var velocity = Mathfx.QuakeClip(CurrentVelocity, base.transform.right, 1);
        // The horizontal velocity moves halfway toward its clip against the right axis; the
        // vertical part is kept.
        CurrentVelocity = Vector3.Lerp(CurrentVelocity, new Vector3(velocity.x, CurrentVelocity.y, velocity.z), 0.5f);
    }
}
