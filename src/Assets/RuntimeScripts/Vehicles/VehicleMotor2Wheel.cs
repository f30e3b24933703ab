/*
 * Holds serializable input, output and gear records, and a two-wheeled motor built on
 * VehicleMotorBase. Each physics step the motor turns the front wheel to the steer angle. Unless
 * it is crashing, sleeping or unpowered, it then applies a PD-driven roll torque toward a target
 * lean, an optional wheelie pitch torque, and yaw damping while only one wheel touches the ground.
 * ReturnToUpright runs a coroutine that holds the body with heavy drag and rolls it level before
 * parking. A passenger entering cancels that coroutine and restores the cached drag.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Linq;

[Serializable]
public class VehicleInputControl
{
    public bool Handbrake;
    public float SteerAngle;
    public bool Brake;
    public float Throttle;
    public bool Mono;
}

[Serializable]
public class VehicleOutputData
{
    public float EngineRPMPercent;
    public float EngineLoad;
    public Vector3 LocalSpeed;
    public float Speed;
    public float SqrSpeed;
}

[Serializable]
public class GearCache
{
    public int GearNumber;
    public float AccelForce;
    public float MinSpeed;
    public float MaxSpeed;
}

public class VehicleMotor2Wheel : VehicleMotorBase
{
    public CustomWheelCollider WheelColFront;
    public CustomWheelCollider WheelColBack;

    #region getup variables
    private bool _gettingUp;
    private Coroutine _balanceRoutine;
    private PDController _getUpController;
    private PDController _balanceController;
    public float BalanceStrength = 200f;
    public float BalanceDamping = 20f;
    /// <summary>
    /// Bounds the target roll to twice this value either way, so 20 gives ±40 degrees. It also
    /// scales both the steering lean and the slip-driven extra lean.
    /// </summary>
    public float MaxAdditiveLean = 20.0f;

    /// <summary>
    /// Limits how far the target roll moves per physics step: at 90 and a 0.02 s step it moves at
    /// most 1.8 degrees.
    /// </summary>
    [Tooltip("in degrees per second")]
    public float MaxBalanceSpeed = 90f;
    private float _targetBalance;
    public AnimationCurve BalanceRate;
    private float _dragCache = .07f;

    public float MinMovingSpeed = 2.5f;
    public float RestAngle = -10f;
    #endregion getup variables

    #region Mono Control (wheelie)
    private PDController _monoControl;
    private float _monoWeight;
    private float _monoPitch = -40f;
    private float _monoPitchDanger = -90f;
    /// <summary>
    /// Zero until the wheelie first comes within 15 degrees of _monoPitch; after that it holds the
    /// Time.time at which it did.
    /// </summary>
    private float _monoTime;
    public float MonoControlStrength;
    public float MonoControlDamping;
    public float MonoDriveTorque;
    #endregion Mono Control

    protected override void Awake()
    {
        base.Awake();

        // wheel array is how we iterate over the wheels of the vehicle generically
        WheelArray = new CustomWheelCollider[]
        {
            WheelColFront,
            WheelColBack
        };

        _handBrakeWheels = new CustomWheelCollider[]
        {
            WheelColBack
        };

        foreach (CustomWheelCollider c in WheelArray)
        {
            c.InitializeWheel(_transform);
        }

        _balanceController = new PDController(BalanceStrength, BalanceDamping);
        _getUpController = new PDController(BalanceStrength * .33f, BalanceDamping);

        _monoControl = new PDController(MonoControlStrength, MonoControlDamping);

        var passengers = GetComponentsInChildren<VehiclePassenger>();

        for (int i = 0; i < passengers.Length; i++)
        {
            passengers[i].PostOnEnter += OnEnter;
        }

        // Caches the inspector drag before the get-up routine replaces it with 9000.
        _dragCache = _rigidbody.drag;
    }

    public void OnEnter()
    {
        // Stops any running get-up coroutine before clearing the flag; otherwise the coroutine
        // would keep applying torque and later park the vehicle under the rider.
        if (_balanceRoutine != null)
        {
            StopCoroutine(_balanceRoutine);
            _balanceRoutine = null;
        }
        _gettingUp = false;
        _rigidbody.drag = _dragCache;
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();

        // Set before the early return, so the front wheel still follows steering while crashed,
        // asleep or unpowered.
        WheelColFront.transform.localEulerAngles = new Vector3(0, _steerRotationAmount, 0);

        // only run code below if we are not crashing, sleeping, or unpowered
        if (_crashing || _isSleeping || !Powered)
        {
            return;
        }

        UpdateRollBalance();

        // The wheelie only runs without the handbrake; otherwise its weight decays, for example
        // from 1 to 0 in one second, and the timer resets.
        if (InputControls.Mono && !InputControls.Handbrake)
        {
            UpdateMonoControl();
        }
        else
        {
            _monoWeight = Mathf.MoveTowards(_monoWeight, 0f, 1f * Time.fixedDeltaTime);
            _monoTime = 0f;
        }

        if (_wheelsGrounded)
        {
            if (!WheelColFront.Output.IsGrounded || !WheelColBack.Output.IsGrounded)
            {
                // add some drag - this bikes only use one wheel so when one
                // gets in the air, yaw becomes uncontrollable
                var localAngularVelocity = _transform.InverseTransformVector(_rigidbody.angularVelocity);
                // Each step with one wheel off the ground keeps only 45% of the local yaw rate;
                // pitch and roll are untouched.
                localAngularVelocity.y = (localAngularVelocity.y * .45f);
                _rigidbody.angularVelocity = _transform.TransformVector(localAngularVelocity);
            }
        }
    }

    private void UpdateRollBalance()
    {
        // project local up of our body onto floor to get the angle we need
        Vector3 normalForwardPlane = Vector3.ProjectOnPlane(_averageNormal, _transform.forward);
        normalForwardPlane.Normalize();

        // get the sign(+/-) to determine which way the bike is tilted when on ground
        float localUpRightDot = Vector3.Dot(Vector3.up, _transform.right);
        localUpRightDot = Mathf.Sign(localUpRightDot);

        Quaternion forwardLookingRotation = Quaternion.LookRotation(_transform.forward);
        // The angle to a rotation with the same forward and world up is the roll about the forward
        // axis, signed by which side is tilted up.
        float rotationAngle = Quaternion.Angle(forwardLookingRotation, _transform.rotation) * localUpRightDot;

        float targetBalAngle = GetTargetRoll(normalForwardPlane, localUpRightDot);

        // With MinMovingSpeed 2.5 the threshold is 6.25 on squared speed. At rest the target is
        // RestAngle, and at the threshold it is the steering target. Because the blend runs on
        // squared speed, the halfway point is a speed of about 1.77.
        if (GetVelocity().sqrMagnitude <= (MinMovingSpeed * MinMovingSpeed))
        {
            // set this based on angle
            targetBalAngle = Mathf.Lerp(targetBalAngle, RestAngle, Mathf.InverseLerp(MinMovingSpeed * MinMovingSpeed, 0f, GetVelocity().sqrMagnitude));
        }

        _targetBalance = Mathf.MoveTowards(_targetBalance, targetBalAngle, MaxBalanceSpeed * Time.fixedDeltaTime);
        _targetBalance = Mathf.Clamp(_targetBalance, -MaxAdditiveLean * 2f, MaxAdditiveLean * 2f);
        // Scaled by _groundedWeight here and again in the torque below, so a weight of 0.5 yields
        // a quarter of the controller output.
        float rpidUpdate = _balanceController.Update(_targetBalance, rotationAngle, Time.fixedDeltaTime) * _groundedWeight;

        // groundedWeight will lessen the assist, a power slide generally has some grounding, we want to reduce some bal
        if (_groundedWeight > 0f && !_controller.IsEmpty())
        {
            // The torque applies only with a rider aboard, and it fades to nothing as the body
            // lies on its side or turns over, because dotUp clamps at zero.
            float dotUp = Mathf.Clamp01(Vector3.Dot(_transform.up, Vector3.up));
            _rigidbody.AddRelativeTorque(Vector3.forward * rpidUpdate * _groundedWeight * dotUp);
        }
    }

    /// <summary>
    /// Drives the signed roll against world up toward zero with the get-up controller. Within 3
    /// degrees it stops spin, restores drag, parks and clears _gettingUp, which ends BalanceRoutine
    /// at its next check.
    /// </summary>
    private void BalanceRealign()
    {
        Vector3 planeNormal = Vector3.ProjectOnPlane(Vector3.up, transform.forward);
        float angle = Vector3.Angle(transform.up, planeNormal);

        Vector3 cross = Vector3.Cross(transform.up, planeNormal);
        float dir = Mathf.Sign(Vector3.Dot(cross, transform.forward));
        angle *= dir;

        float getupTorque = -_getUpController.Update(0f, angle, Time.fixedDeltaTime);
        if(Mathf.Abs(angle) < 3f)
        {
            _rigidbody.angularVelocity = Vector3.zero;
            _rigidbody.drag = _dragCache;
            Park();
            _gettingUp = false;
            return;
        }

        _rigidbody.AddRelativeTorque(Vector3.forward * getupTorque);
    }

    public void ReturnToUpright(float timer)
    {
        if (!_gettingUp)
        {
            _balanceRoutine = StartCoroutine(BalanceRoutine(timer));
        }
    }

    /// <summary>
    /// Wakes the body, turns off sleep mode, unparks and sets drag to 9000 so the bike barely
    /// slides. It then calls BalanceRealign once per frame until upright or until timer seconds
    /// pass. A timeout restores drag and parks the same way.
    /// </summary>
    private IEnumerator BalanceRoutine(float timer)
    {
        _gettingUp = true;

        float entryTime = Time.time;
        _rigidbody.WakeUp();
        var controler = _controller as VehicleControllerBase;
        controler.SetSleepMode(false);
        _timeAtRest = 0f;
        UnPark();
        _rigidbody.drag = 9000f;

        while (Time.time - entryTime < timer)
        {
            BalanceRealign();
            if (!_gettingUp)
            {
                _balanceRoutine = null;
                yield break;
            }

            yield return null;
        }

        _rigidbody.angularVelocity = Vector3.zero;
        _rigidbody.drag = _dragCache;
        Park();

        _gettingUp = false;
    }

    /// <summary>
    /// Ramps the wheelie weight while throttle is positive and measures pitch against the ground
    /// plane. Nose up is negative, since the dot with world up is positive. The pitch is driven
    /// toward a target that starts at _monoPitch. Releasing the throttle fades the weight and
    /// resets the timer.
    /// </summary>
    private void UpdateMonoControl()
    {
        if (InputControls.Throttle > 0f)
        {
            _monoWeight = Mathf.MoveTowards(_monoWeight, 1f, 1f * Time.fixedDeltaTime);
        }
        else
        {
            _monoWeight = Mathf.MoveTowards(_monoWeight, 0f, 1f * Time.fixedDeltaTime);
            _monoTime = 0f;
            return;
        }

        var planeFor = Vector3.ProjectOnPlane(transform.forward, _averageNormal);
        
        float sign = Mathf.Sign(-Vector3.Dot(transform.forward, Vector3.up));
        float pitch = Vector3.Angle(planeFor, transform.forward) * sign;
        var targetDif = Mathf.Abs(_monoPitch - pitch);
        
        if (targetDif < 15f && Mathf.Approximately(0f, _monoTime))
        {
            _monoTime = Time.time;
        }
        var wingWheelie = !Mathf.Approximately(0f, _monoTime);
        
        // The timer starts once pitch lies between -55 and -25. Two seconds later the target is
        // -65, and from four seconds on Lerp clamps it at -90.
        float target = Mathf.Lerp(_monoPitch, _monoPitchDanger, wingWheelie ? (Time.time - _monoTime) / 4f : 0f);

        float update = _monoControl.Update(target, pitch, Time.fixedDeltaTime);


        if (_grounded)
        {
            // Once the timer runs, positive controller outputs are dropped. The torque is scaled
            // by grounded weight, throttle and the ramped weight.
            if (!wingWheelie || !(update > 0f))
            {
                _rigidbody.AddTorque(transform.right * update * _groundedWeight * InputControls.Throttle * _monoWeight);
            }
            
        }
    }

    private float GetTargetRoll(Vector3 camberUp, float leanSign)
    {
        float evalRate = BalanceRate.Evaluate(_speedPercent);
        float lateralSlip = GetLateralSlip();

        // the extra lean depends on the share of lateral slip in the total slip
        var steeringTotalSlip = Mathf.Abs(lateralSlip) + Mathf.Abs(GetLongnitudinalSlip());
        // Signed share of lateral slip in total slip, or zero when both slips are about zero; for
        // example, lateral -0.3 and longitudinal 0.1 give -0.75.
        var steeringWeight = Mathf.Approximately(0f, steeringTotalSlip) ? 0f : Mathf.Sign(lateralSlip) * (Mathf.Abs(lateralSlip) / (steeringTotalSlip));

        // With MaxAdditiveLean 20, a curve value of 0.5 and a weight of -0.75, the clamp gives 1,
        // so the extra lean is -0.75 × 60 = -45 degrees.
        float extraLean = steeringWeight * Mathf.Clamp01(evalRate * 3f) * (MaxAdditiveLean * 3f);


        float normalLeanAngle = Vector3.Angle(camberUp, Vector3.up);

        // The else branch is taken only when SteerAngle approximately equals -leanSign, that is
        // full steering of ±1 toward that side. Zero or partial steering always lands here.
        if (!Mathf.Approximately(-leanSign, InputControls.SteerAngle))
        {
            // if we are leaning away from steering direction,
            // use the camber angle only,

            // limit lean away angle to related camberUp angle
            if (normalLeanAngle > 15f)
            {
                // With camber over 15 degrees the lean is cut to a tenth and the slip lean is
                // dropped.
                return -InputControls.SteerAngle * (MaxAdditiveLean / 10f) * evalRate;
            }
            else
            {
                return -InputControls.SteerAngle * MaxAdditiveLean * evalRate + extraLean;
            }
        }
        else
        {
            // else lean towards steering direction too much, and compensate for camber.
            // We compensate because otherwise we always lean too far and that feels too unsmooth.

            float compensation = Vector3.Angle(Vector3.up, camberUp) * leanSign;

            return compensation + (-InputControls.SteerAngle * MaxAdditiveLean * evalRate) + extraLean;
        }
    }

    /// <summary>
    /// The lateral slip of the rear wheel of the 2wheeled vehicle.
    /// </summary>
    public override float GetLateralSlip()
    {
        // Only the rear tire is consulted: x is its lateral slip and z its longitudinal slip.
        return WheelColBack.Output.TireSlip.x;
    }

    public override float GetLongnitudinalSlip()
    {
        return WheelColBack.Output.TireSlip.z;
    }

    /// <summary>
    /// The angular speed of the rear wheel of the 2wheeled vehicle in rotations per minute.
    /// </summary>
    public override float GetRearRPM()
    {
        return WheelColBack.Output.RPM;
    }

    /// <summary>
    /// The angular speed of the front wheel of the 2wheeled vehicle in rotations per minute.
    /// </summary>
    public override float GetFrontRPM()
    {
        return WheelColFront.Output.RPM;
    }
}
