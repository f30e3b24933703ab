/*
 * Drives the vehicle-related float parameters of every character animator registered while seated.
 * UpdateSpeed samples the vehicle's movement four times a second. Update smooths that sample into
 * speed, drift, grounded weight, turn rate and pitch, then writes each enabled parameter to each
 * active animator. HeadTurn now and then fires a random head trigger. Both coroutines start only
 * in OnNetInstantiate, and Update does nothing while no animator is registered.
 */
using UnityEngine;
using UnityEngine.Serialization;
using System.Collections;
using System.Collections.Generic;

public class VehiclePlayerAnimator : HurtMonoBehavior
{
    public bool SetDrift;
    public float DriftBlendSpeed = 3f;
    public string DriftFloatName;

    public bool SetGrounded;
    public float GroundOnSpeed = 3f;
    public float GroundOffSpeed = 1.25f;
    public string GroundedFloatName;

    [FormerlySerializedAs("SetInputVertical")]
    public bool SetPitch;
    [FormerlySerializedAs("InputVerticalFloatName")]
    public string PitchFloatName;

    [FormerlySerializedAs("SetInputHorizontal")]
    public bool SetTurnRate;
    [FormerlySerializedAs("InputBlendSpeed")]
    public float TurnRateBlendSpeed = 2f;
    [FormerlySerializedAs("InputHorizontalFloatName")]
    public string TurnRateFloatName;

    /// <summary>
    /// Speed moves toward _targetSpeed by Time.deltaTime * SpeedChaseAmount of the gap each frame.
    /// </summary>
    public float SpeedChaseAmount = 5f;
    private float _drift;
    private float _groundedWeight;
    private bool _grounded;
    private float _driftTarget;
    private Vector3 _localVelocity;
    public float Speed;
    private float _targetSpeed;
    private Vector3 _lastPosition;
    private List<CharacterAnimationInputs> _animators;
    private float _turnRateTarget;
    private float _turnRate;
    private VehicleClientSimple _vehicleClient;
    private Coroutine _headCoroutine;
    private Coroutine _speedCoroutine;
    private float _velocityDot;

    void Awake()
    {
        _animators = new List<CharacterAnimationInputs>();
        _lastPosition = transform.position;
        _vehicleClient = GetComponent<VehicleClientSimple>();
    }

    IEnumerator HeadTurn()
    {
        while (true)
        {
            // The wait grows with occupancy: two animators give 2 + 2*2 = 6 seconds. Each pass
            // then has a 30% chance (value > 0.7) of firing RandomHead.
            yield return new WaitForSeconds(2 + _animators.Count * 2);
            if (_animators.Count > 0)
            {
                CharacterAnimationInputs randAnim = _animators.Random();
                if (UnityEngine.Random.value > 0.7f && randAnim.isActiveAndEnabled)
                {
                    randAnim.SetTrigger("RandomHead");
                }
            }
        }                
    }

    IEnumerator UpdateSpeed()
    {
        WaitForSeconds waiter = new WaitForSeconds(0.25f);
        while (true)
        {
            // Movement over a 0.25 s sample times 4 gives units per second; 2 units moved gives 8.
            // _localVelocity is the same rate in vehicle space.
            _targetSpeed = (_lastPosition - transform.position).magnitude * 4f;

            _localVelocity = transform.InverseTransformVector(transform.position - _lastPosition) * 4;
            _lastPosition = transform.position;

            yield return waiter;
        }
    }

    public void OnNetInstantiate()
    {
        // Stopping the earlier coroutines before starting new ones keeps repeated instantiation
        // from running duplicates.
        _lastPosition = transform.position;
        if (_headCoroutine != null)
        {
            StopCoroutine(_headCoroutine);
        }
        if (_speedCoroutine != null)
        {
            StopCoroutine(_speedCoroutine);
        }
        _headCoroutine = StartCoroutine(HeadTurn());
        _speedCoroutine = StartCoroutine(UpdateSpeed());
    }

    /// <summary>
    /// All animators should be non-null!
    /// </summary>
    public void RegisterAnimator(CharacterAnimationInputs animator)
    {
        // A duplicate is logged but still added, so it appears twice and needs two
        // DeregisterAnimator calls to be fully removed.
        if (_animators.Contains(animator))
        {
            Debug.LogError("VehiclePlayerAnimator already had this animator!", animator);
        }
        _animators.Add(animator);
        animator.SetInVehicle(true);
    }

    public void DeregisterAnimator(CharacterAnimationInputs animator)
    {
        if (!_animators.Remove(animator))
        {
            Debug.LogError("VehiclePlayerAnimator failed to remove this animator!", animator);
        }
        animator.SetInVehicle(false);
    }

    void Update()
    {
        if (_animators.Count == 0)
        {
            return;
        }

        Speed = Mathf.Lerp(Speed, _targetSpeed, Time.deltaTime * SpeedChaseAmount);
        _drift = Mathf.MoveTowards(_drift, _driftTarget, DriftBlendSpeed * Time.deltaTime);
        // Rising and falling use different rates: with the defaults, going from 0 to 1 takes about
        // 0.33 s and going from 1 to 0 takes 0.8 s.
        _groundedWeight = Mathf.MoveTowards(_groundedWeight, _grounded ? 1 : 0, _grounded ? GroundOnSpeed * Time.deltaTime : GroundOffSpeed * Time.deltaTime);

        Vector3 forward = Vector3.ProjectOnPlane(transform.forward, _vehicleClient.AverageNormal).normalized;
        Vector3 velocity = Vector3.ProjectOnPlane(transform.TransformVector(_localVelocity), _vehicleClient.AverageNormal).normalized;

        _velocityDot = Vector3.Dot(velocity, forward);

        // Unity's Mathf.Sign returns 1 for 0, so a stationary vehicle takes the forward branch.
        if (Mathf.Sign(_localVelocity.z) > 0)
        {
            // Turn rate grows as velocity diverges from facing: a dot of 0.99 or more gives 0, 0.7
            // or less gives 1, and 0.845 gives 0.5. The sign follows the sideways velocity. The
            // reverse branch mirrors this with negative dots.
            _turnRateTarget = Mathf.InverseLerp(0.99f, 0.7f, _velocityDot) * Mathf.Sign(-_localVelocity.x);
            _turnRate = Mathf.Lerp(_turnRate, _turnRateTarget, Time.deltaTime * TurnRateBlendSpeed);
        }
        else
        {
            _turnRateTarget = Mathf.InverseLerp(-0.99f, -0.7f, _velocityDot) * Mathf.Sign(-_localVelocity.x);
            _turnRate = Mathf.Lerp(_turnRate, _turnRateTarget, Time.deltaTime * TurnRateBlendSpeed);
        }

        Vector3 proj = Vector3.ProjectOnPlane(transform.forward, Vector3.up);
        // Angle between the forward vector and its horizontal projection, made negative when the
        // nose points up.
        float xAngle = Vector3.Angle(proj, transform.forward) * Mathf.Sign(-Vector3.Dot(transform.forward, Vector3.up));
        // Maps -75..75 degrees onto -1..1 and clamps beyond that range. Example: nose up 30
        // degrees gives xAngle -30, InverseLerp 0.3, and a pitch of -0.4.
        float pitch = Mathf.InverseLerp(-75, 75, xAngle) * 2 - 1;

        for (int i = 0; i < _animators.Count; i++)
        {
            CharacterAnimationInputs animator = _animators[i];
            if (animator.isActiveAndEnabled)
            {
                animator.SetFloat("VehicleSpeed", Speed);

                if (SetDrift)
                {
                    animator.SetFloat(DriftFloatName, _drift);
                }
                if (SetGrounded)
                {
                    animator.SetFloat(GroundedFloatName, _groundedWeight);
                }
                if (SetPitch)
                {
                    animator.SetFloat(PitchFloatName, pitch);
                }
                if (SetTurnRate)
                {
                    animator.SetFloat(TurnRateFloatName, _turnRate);
                }
            }
        }
    }

    public void SetDriftWeight(float value)
    {
        // Clamped to 0..1; Update eases _drift toward it at DriftBlendSpeed per second.
        _driftTarget = Mathf.Clamp01(value);
    }

    public void SetIsGrounded(bool value)
    {
        _grounded = value;
    }
}
