/*
 * Drives a rigidbody vehicle once per physics step from InputControls and reports results in
 * Output. FixedUpdate runs the whole chain in order: rest and sleep checks, wheel contact updates,
 * a shared traction coefficient from averaged slip, per-wheel forces, an averaged ground normal,
 * then throttle force or air torque, air stabilisation, steering torque and the simulated gearbox
 * in UpdateGears. Collision callbacks set a chassis-contact flag that the next FixedUpdate
 * consumes and clears. Awake creates two park clamps parented outside the vehicle; Park and UnPark
 * drive them and OnDestroy removes them. WheelArray and _handBrakeWheels are read but never
 * assigned in this class, so a derived class must fill them.
 */
using UnityEngine;

public abstract class VehicleMotorBase : MonoBehaviour, IVehicleMotor
{
    public bool DebugMode;
    /// <summary>
    /// Wheels that still count as grounded through RearCast when their normal contact misses; they
    /// raise the grounded count but add no ground normal.
    /// </summary>
    public CustomWheelCollider[] BackwardsCastingWheels;

    protected bool _crashing;
    private bool _chassisGrounded;
    private bool _chassisGroundedLastFrame;
    private Vector3 _chassisNormal;
    protected bool _grounded;
    protected bool _wheelsGrounded;
    protected float _groundedWeight;
    private float _crashImmunityTimer = -1f;

    /// <summary>
    /// Per-second rates at which _groundedWeight moves toward 1 when grounded and toward 0 in the
    /// air; with 3 and 1.25 a full swing takes about 0.33 s and 0.8 s.
    /// </summary>
    public float GroundedOnSpeed			= 3f;
	public float GroundedOffSpeed			= 1.25f;
    
	protected bool _driveWheelsGrounded;

	protected PDController _airPitchStabilizer;
	protected PDController _airRollStabilizer;

	public float AirPitchStabilizerStrength = 0f;
	public float AirPitchStabilizerDamping	= 0f;
	/// <summary>
	/// Passed negated as the first argument to the pitch controller's Update, so the default -10
	/// becomes 10 degrees, set against the signed pitch angle.
	/// </summary>
	public float AirPitchNeutralOffset		= -10f;
	public float AirStabilizerPitchMax		= float.MaxValue;

	public float AirRollStabilizerStrength	= 0f;
	public float AirRollStabilizerDamping	= 0f;
	public float AirStabilizerRollMax		= float.MaxValue;

    public CustomWheelCollider[] DriveWheels;
    
    protected Vector3 _averageNormal;


    protected CustomWheelCollider[] WheelArray;

    [System.NonSerialized]
    public float TractionScale = 1f;

    public AnimationCurve SteeringAngleAtSpeed;
    
    [System.NonSerialized]
	public float SteerTorque;
	[System.NonSerialized]
	public float ThrottleTorque;
	[System.NonSerialized]
	public float TopSpeed;
	public AnimationCurve SidewaysTractionCurve;

	public Transform AccelForcePoint;
    public AnimationCurve AccelCurve;
	    
    public Transform CenterOfMass;
    
	public float AirTorquePitch				= 100f;
	public float AirTorqueRoll				= 0f;
	public float AirTorqueYaw				= 100f;

    /// <summary>
    /// Not serialized, so it starts at 4; SetGearCount changes it together with the gear band
    /// table, which Awake builds from this value.
    /// </summary>
    [System.NonSerialized]
    public int GearCount                    = 4;
    /// <summary>
    /// Scales the axle sibling's suspension compression that each wheel receives as anti-roll
    /// input.
    /// </summary>
    public float AntiRollBarRatio           = 1f;
    
    /// <summary>
    /// Forward speed at which steering torque reaches full strength; the torque fades linearly to
    /// zero at standstill and changes sign when moving backwards.
    /// </summary>
    public float SteeringForcePeak          = 5f;

	public float AirAngularDrag = 3f;

    /// <summary>
    /// Shared ratio handed to both clamps when parking.
    /// </summary>
    public float ParkClampMassRatio = 0.5f;

    public Vector3 InteriaTensor        = new Vector3(100f, 100f, 100f);
	    
	private float _nextGearChangeTimeout = -1f;
	private float _timeTillGearChanged = -1f;
    
    private float _groundAngularDrag;
    
    private GearCache[] _gearCache;
	private ParkClamp[] _parkClamps;
    
    public abstract float GetLongnitudinalSlip();
    public abstract float GetLateralSlip();
    public abstract float GetRearRPM();
    public abstract float GetFrontRPM();
    
    protected Rigidbody _rigidbody;
    protected CustomWheelCollider[] _handBrakeWheels;
    protected float _steerRotationAmount;
    private int _currentGear;
	protected float _speedPercent;
    /// <summary>
    /// Shared by every wheel each step and read by UpdateGears, which treats values below 0.5 as
    /// slipping.
    /// </summary>
    private float _wheelTractionCoeficient;
    
    protected bool _isParked;
    /// <summary>
    /// Seconds spent below 1 unit/s; sleeping needs more than 0.3 s of it and parking more than 0.5
    /// s.
    /// </summary>
    protected float _timeAtRest;

    protected IVehicleController _controller;

    protected bool _isSleeping;
    
    protected Transform _transform;

    /// <summary>
    /// Velocity from the previous step, used by HandleCollision to undo sudden jumps.
    /// </summary>
    private Vector3 _lastVelocity;
    
	[System.NonSerialized]
	public VehicleInputControl InputControls;
    [System.NonSerialized]
	public VehicleOutputData Output;

    [System.NonSerialized]
	public bool Powered;

    /// <summary>
    /// Input and output objects exist from construction, before Awake runs.
    /// </summary>
    protected VehicleMotorBase()
    {
        InputControls = new VehicleInputControl();
        Output = new VehicleOutputData();
    }
    
    protected virtual void Awake()
    {
        _rigidbody = GetComponent<Rigidbody>();
        _controller = GetComponent<IVehicleController>();
        _transform = transform;
        
        Transform[] parkClamps = new Transform[] { new GameObject("ParkClampA").transform, new GameObject("ParkClampB").transform };

        _parkClamps = new ParkClamp[2];

        for (int i = 0; i < parkClamps.Length; i++)
        {
            Transform clampTransform = parkClamps[i];

            ParkClamp clamp = clampTransform.gameObject.AddComponent<ParkClamp>();
            
            clamp.Init(this);
            
            // The clamps live under the pool object rather than the vehicle, so they don't move
            // with the vehicle's hierarchy and OnDestroy has to destroy them explicitly.
            clampTransform.parent = Singleton<NetworkObjectPool>.Instance.transform;

            _parkClamps[i] = clamp;
        }
        
        // Builds the gear band table before the first UpdateGears reads it.
        SetGearCount(GearCount);

        _airPitchStabilizer = new PDController(AirPitchStabilizerStrength, AirPitchStabilizerDamping);
        _airRollStabilizer = new PDController(AirRollStabilizerStrength, AirRollStabilizerDamping);

        // GetComponentsInChildren includes this object, so the driver's VehiclePassenger also
        // triggers OnEnter and OnExit besides SleepWheels below.
        VehiclePassenger[] passengers = GetComponentsInChildren<VehiclePassenger>();

        for (int i = 0; i < passengers.Length; i++)
        {
            passengers[i].PostOnEnter += OnEnter;
            passengers[i].PostOnExit += OnExit;
        }

        VehiclePassenger driver = GetComponent<VehiclePassenger>();
        driver.PostOnExit += SleepWheels;
        
        // Keeps the configured angular drag as the fully grounded value that FixedUpdate blends
        // toward.
        _groundAngularDrag = _rigidbody.angularDrag;
    }

    protected virtual void OnEnable()
    {
        // Re-enabling restores a high depenetration limit; SetRigidbodyOverrides lowers it to 0.5
        // while occupied.
        _rigidbody.maxDepenetrationVelocity = 100f;
    }

    protected void OnDestroy()
    {
        for (int i = 0; i < _parkClamps.Length; i++)
        {
            ParkClamp parkClamp = _parkClamps[i];
            
            if (parkClamp != null)
            {
                Destroy(parkClamp.gameObject);
            }
        }
    }

    /// <summary>
    /// Marks every wheel sleeping and recalculates its contacts; runs when the driver exits and
    /// when the vehicle falls asleep.
    /// </summary>
    private void SleepWheels()
    {
        for (int i = 0; i < WheelArray.Length; i++)
        {
            CustomWheelCollider wheel = WheelArray[i];

            wheel.Input.IsSleeping = true;
            wheel.CalculateContacts();
        }
    }

    protected virtual void FixedUpdate()
    {
        // SqrSpeed is still the previous step's value here, since it is refreshed further down;
        // under 1 means slower than 1 unit/s.
        _timeAtRest = Output.SqrSpeed < 1f ? _timeAtRest + Time.fixedDeltaTime : 0f;
        
        bool wasSleeping = _isSleeping;

        // Entering sleep needs 0.3 s at rest plus the controller's agreement; once asleep, only
        // the controller decides when to wake.
        _isSleeping = (_isSleeping || _timeAtRest > 0.3f) && _controller.IsSleeping();

        if (_isSleeping)
        {
            // Unparking, wheel sleep and rigidbody sleep happen only on the step sleep begins;
            // later sleeping steps return at once, leaving SqrSpeed frozen.
            if (!wasSleeping)
            {
                UnPark();
                SleepWheels();

                _rigidbody.Sleep();
            }

            return;
        }
        
        _lastVelocity = _rigidbody.velocity;
        Output.SqrSpeed = _rigidbody.velocity.sqrMagnitude;

        if (!Powered)
        {
            return;
        }

        // PREP
        Vector3 total = Vector3.zero;
        int grounded = 0;
        int normalCount = 0;
        Output.LocalSpeed = _transform.InverseTransformDirection(_rigidbody.velocity);
        Output.Speed = Mathf.Sqrt(Output.SqrSpeed);
        
        // UPDATE COLLIDERS
        for (int i = 0; i < WheelArray.Length; i++)
        {
            CustomWheelCollider wheel = WheelArray[i];

            wheel.Input.IsSleeping = false;
            wheel.CalculateContacts();
            total += wheel.Output.TireSlip;
            
            // Brakes are cleared every step; only the handbrake loop below sets them again.
            wheel.Input.BrakeAmount = 0f;

            if (wheel.Output.IsGrounded)
            {
                grounded++;
            }
        }

        for (int i = 0; i < BackwardsCastingWheels.Length; i++)
        {
            if (!BackwardsCastingWheels[i].Output.IsGrounded &&
                BackwardsCastingWheels[i].RearCast())
            {
                grounded++;
            }
        }
        
        // Parks after 0.5 s at rest with near-zero throttle while occupied; any non-zero throttle
        // releases an existing park.
        if (_timeAtRest > 0.5f && Mathf.Abs(InputControls.Throttle) < 0.1f && !_controller.IsEmpty())
        {
            Park();
        }
        else if(_isParked && !Mathf.Approximately(InputControls.Throttle, 0f))
        {
            UnPark();
        }

        // With the handbrake on, both sideways x and z slip feed the curve through their combined
        // length; otherwise only sideways x slip does.
        Vector3 averageSlip = total / WheelArray.Length;

        // The curve result is clamped to 0.01..1, then scaled by the grounded fraction; e.g. 0.8
        // with 2 of 4 wheels grounded gives 0.4, which UpdateGears treats as slipping.
        _wheelTractionCoeficient = Mathf.Clamp(SidewaysTractionCurve.Evaluate(Mathf.Abs(InputControls.Handbrake ? new Vector2(averageSlip.x, averageSlip.z).magnitude : averageSlip.x)), 0.01f, 1f);

        if (WheelArray.Length > 0)
        {
            float percentGrounded = (float)grounded / WheelArray.Length;
            _wheelTractionCoeficient = _wheelTractionCoeficient * percentGrounded;
        }
        if (InputControls.Handbrake)
        {
            for (int i = 0; i < _handBrakeWheels.Length; i++)
            {
                _handBrakeWheels[i].Input.BrakeAmount = 1f;
            }
        }

        // Starting value for the normal sum: zero when any wheel counted as grounded, up when none
        // did.
        if (grounded == 0)
        {
            _averageNormal = Vector3.up;
        }
        else
        {
            _averageNormal = Vector3.zero;
        }

        for (int i = 0; i < WheelArray.Length; i++)
        {
            var wheel = WheelArray[i];
            wheel.Input.WheelTractionCoeficient = _wheelTractionCoeficient;

            if (wheel.AxleSibling != null)
            {
                wheel.Input.AntiRollCompressionAmount = wheel.AxleSibling.Output.SuspensionCompression *
                                                        AntiRollBarRatio;
            }
            // The tuned TractionScale applies only with a driver; vehicles without one use 1.
            wheel.Input.TractionScale = !_controller.HasDriver() ? 1f : TractionScale;
            wheel.Input.SuspensionScale = 1f;
            wheel.ApplyForces();
            if (wheel.Output.IsGrounded)
            {
                _averageNormal += wheel.Output.GroundNormal;
                normalCount++;
            }
            else
            {
                // spin the wheel freely while it's in the air
                wheel.Output.RPM += InputControls.Throttle * Time.fixedDeltaTime * 400f;
                // Airborne wheels gain up to 400 RPM per second at full throttle, capped at ±400.
                wheel.Output.RPM = Mathf.Clamp(wheel.Output.RPM, -400f, 400f);

            }

        }

        float steerAngle = InputControls.SteerAngle;

        // When throttle opposes the current direction below 2 units/s, steering is mirrored; e.g.
        // rolling forward at 1 with throttle -1 flips the angle, and at a standstill Mathf.Sign
        // returns 1, so pulling away in reverse flips it too.
        if (Mathf.Abs(InputControls.Throttle) > 0.1f && !Mathf.Approximately(Mathf.Sign(Output.LocalSpeed.z), Mathf.Sign(InputControls.Throttle)) && Mathf.Abs(Output.LocalSpeed.z) < 2f)
        {
            steerAngle = -steerAngle;
        }
        
        _driveWheelsGrounded = false;
        
        for (int i = 0; i < DriveWheels.Length; i++)
        {
            if (DriveWheels[i].Output.IsGrounded)
            {
                _driveWheelsGrounded = true;
                break;
            }
        }
        
        // Uses the flag the collision callbacks set after the previous physics step, then clears
        // it so only contact reported since now counts next time.
        _chassisGrounded = _chassisGroundedLastFrame;

        _wheelsGrounded = grounded > 0;

        _grounded = _wheelsGrounded || _chassisGrounded;
        
        _groundedWeight = Mathf.MoveTowards(_groundedWeight, _grounded ? 1 : 0, _grounded ? GroundedOnSpeed * Time.fixedDeltaTime : GroundedOffSpeed * Time.fixedDeltaTime);

        _chassisGroundedLastFrame = false;
        
        if (_grounded)
        {
            // With no wheel normal collected, the chassis contact normal is added to the starting
            // value; otherwise wheel normals are averaged, falling back to up when grounding came
            // only from rear casts.
            if (_chassisGrounded && normalCount == 0)
            {
                _averageNormal += _chassisNormal;
                _averageNormal = _averageNormal / (normalCount + 1);
            }
            else
            {
                _averageNormal = normalCount > 0 ? _averageNormal / normalCount : Vector3.up;
            }
        }
        
        // Blends from AirAngularDrag at weight 0 to the original drag at weight 1.
        _rigidbody.angularDrag = Mathf.Lerp(AirAngularDrag, _groundAngularDrag, _groundedWeight);
        
        // TopSpeed is treated as km/h and converted to units/s; e.g. 180 gives 50, so a forward
        // speed of 25 gives 0.5.
        _speedPercent = Mathf.InverseLerp(0, TopSpeed / 3.6f, Mathf.Abs(Output.LocalSpeed.z));
        
        // Drive force is withheld during a gear shift, with the handbrake on, or with no drive
        // wheel touching.
        if (_driveWheelsGrounded && Mathf.Abs(InputControls.Throttle) > 0.05f && !InputControls.Handbrake && Powered &&
            _timeTillGearChanged < 0f)
        {
            // Reversing uses five times the speed percent, so the reverse lookup reaches its end
            // at a fifth of top speed; e.g. 0.1 becomes 0.5.
            bool reverse = InputControls.Throttle < 0f && Output.LocalSpeed.z < 0f;

            float percent = reverse ? Mathf.Clamp01(_speedPercent * 5f) : _speedPercent;

            // AccelCurve is read at 1 - percent, so its right end is the standstill value; below
            // 2.5 units/s the force gets a 1.5× boost.
            float force = InputControls.Throttle * ThrottleTorque *
                          AccelCurve.Evaluate(1f - percent) *
                          (Mathf.Abs(Output.LocalSpeed.z) < 2.5f ? 1.5f : 1f);

            // Pushes along forward flattened onto the averaged ground plane, scaled by mass and
            // step time, at AccelForcePoint.
            Vector3 cross = Vector3.ProjectOnPlane(_transform.forward, _averageNormal).normalized;

            _rigidbody.AddForceAtPosition(force * cross * Time.fixedDeltaTime * _rigidbody.mass, AccelForcePoint.position);
        }
        // AIR CONTROLS
        else
        {
            // Air torque fades in as _groundedWeight drops: throttle pitches, steer yaws and
            // rolls, all scaled by 1 - weight.
            if (Powered && _groundedWeight < 1f)
            {
                if (Mathf.Abs(InputControls.Throttle) > 0.1f || Mathf.Abs(InputControls.SteerAngle) > 0.1f)
                {
                    Vector3 random = new Vector3(
                        -InputControls.Throttle * AirTorquePitch * Time.fixedDeltaTime,
                        InputControls.SteerAngle * AirTorqueYaw * Time.fixedDeltaTime,
                        -InputControls.SteerAngle * AirTorqueRoll * Time.fixedDeltaTime);
                    _rigidbody.AddRelativeTorque(random * (1f - _groundedWeight), ForceMode.Force);
                }
            }
        }

        UpdateAirStabilizer();

        if (_wheelsGrounded && Mathf.Abs(InputControls.SteerAngle) > 0.05f && Powered)
        {
            // Maps forward speed from -SteeringForcePeak..SteeringForcePeak onto -1..1: with 5,
            // speed 2.5 gives 0.5, 5 or more gives 1 and -5 gives -1, so turning follows travel
            // direction.
            float forceWeight = Mathf.InverseLerp(-SteeringForcePeak, SteeringForcePeak, Output.LocalSpeed.z) * 2f - 1f;

            _rigidbody.AddTorque(_averageNormal * steerAngle * forceWeight * SteerTorque);
        }

        // Uses total speed, so the visual steer amount ignores direction, but it applies the
        // possibly mirrored steerAngle.
        _steerRotationAmount = SteeringAngleAtSpeed.Evaluate(Output.Speed) * steerAngle;
        
        UpdateGears();

        if (_crashImmunityTimer > 0f)
        {
            _crashImmunityTimer -= Time.fixedDeltaTime;
        }
    }

    /// <summary>
    /// Measures pitch as the signed angle between forward and its horizontal projection (positive
    /// nose up) and roll as the signed tilt of up from world up, taken in the plane perpendicular
    /// to that horizontal forward. Each angle runs through its controller; the result fades to zero
    /// as up sinks to or below the horizon and as the vehicle grounds, is clamped, and is applied
    /// as world torque about forward and right.
    /// </summary>
    private void UpdateAirStabilizer()
    {
        Vector3 poleA = Vector3.ProjectOnPlane(_transform.forward, Vector3.up).normalized;
        float forwardAngle = Vector3.Angle(_transform.forward, poleA) * Mathf.Sign(Vector3.Dot(_transform.forward, Vector3.up));

        Vector3 poleB = Vector3.ProjectOnPlane(_transform.up, poleA).normalized;
        float sideAngle = (Vector3.Angle(poleB, Vector3.up) * Mathf.Sign(-Vector3.Dot(_transform.right, Vector3.up)));

        float lowerMul = Mathf.Clamp01(Vector3.Dot(transform.up, Vector3.up));

        float sideForce = _airRollStabilizer.Update(0f, sideAngle, Time.fixedDeltaTime);
        sideForce = sideForce * lowerMul * (1f - _groundedWeight);
        sideForce = Mathf.Clamp(sideForce, -AirStabilizerRollMax, AirStabilizerRollMax);

        float forwardForce = _airPitchStabilizer.Update(-AirPitchNeutralOffset, forwardAngle, Time.fixedDeltaTime);
        forwardForce = forwardForce * lowerMul * (1f - _groundedWeight);
        forwardForce = Mathf.Clamp(forwardForce, -AirStabilizerPitchMax, AirStabilizerPitchMax);

        Vector3 eulers = _transform.forward * -sideForce + _transform.right * -forwardForce;

        _rigidbody.AddTorque(eulers, ForceMode.Force);
    }

    /// <summary>
    /// Resets a pooled vehicle for reuse: gearbox timers, gear, power, parking, rest time, motion,
    /// crash state and each wheel. _isSleeping is cleared last, so the rest check starts over and
    /// sleep again needs 0.3 s at rest.
    /// </summary>
    public void OnNetInstantiate()
    {
        _nextGearChangeTimeout = -1;
		_timeTillGearChanged = -1;
        _currentGear = 0;
        Powered = false;
        _isParked = false;
        UnPark();
        _timeAtRest = 0f;
        _rigidbody.angularVelocity = Vector3.zero;
        _rigidbody.velocity = Vector3.zero;
        _rigidbody.WakeUp();

        StopCrash();
        
        for (int i = 0; i < WheelArray.Length; i++)
        {
            var wheel = WheelArray[i];
            wheel.OnNetInstantiate();
        }

        _isSleeping = false;
    }

    public void OnNetDestroy()
    {
        UnPark();
    }

    /// <summary>
    /// Simulates engine RPM percent and load, checked in this order: neutral idle, an in-progress
    /// shift, slip, then the current gear's band; its only effect on forces is that an active shift
    /// blocks throttle force in FixedUpdate.
    /// </summary>
    public void UpdateGears()
    {
        if (!Powered)
        {
            Output.EngineRPMPercent = 0f;
            Output.EngineLoad = 0f;
            return;
        }

        // E.g. 0.6 of top speed with 4 gears gives floor(2.4) = 2; full speed gives 4, clamped to
        // 3.
        var speedGearInt = Mathf.Min(Mathf.FloorToInt(_speedPercent * GearCount), GearCount - 1);

		// Called from FixedUpdate, where Time.deltaTime returns the fixed step.
		_nextGearChangeTimeout -= Time.deltaTime;
		
		Output.EngineLoad = InputControls.Throttle;
		
		//Neutral or Breaking
        if (_currentGear == 0 && Mathf.Abs(InputControls.Throttle) < 0.01f)
        {
			Output.EngineRPMPercent -= 1f * Time.deltaTime;
			Output.EngineRPMPercent = Mathf.Clamp01(Output.EngineRPMPercent);
			return;
        }

        // Shifting !!!
        if (_timeTillGearChanged >= 0f)
        {
            _timeTillGearChanged -= Time.deltaTime;
            if (_timeTillGearChanged >= 0f)
            {
				Output.EngineLoad = 0f;
				Output.EngineRPMPercent -= 0.4f * Time.deltaTime;
				return;
            }
            _currentGear = speedGearInt;
        }

        // check to see if we're slipping
        if (_wheelTractionCoeficient < 0.5f)
        {
            Output.EngineRPMPercent += 0.5f * Time.deltaTime * Mathf.Abs(InputControls.Throttle);
            if (Output.EngineRPMPercent > 1f)
            {
                Output.EngineRPMPercent = 0.8f;
            }

            return;
        }

        // traction is good, check to see if we can shift or (still) have enough torque;
        if (_currentGear < 0 || _currentGear >= _gearCache.Length)
        {
            // we're going waaay out of bounds;
            return;
        }

        GearCache gear = _gearCache[_currentGear];
        // Inside the band RPM maps to 0.5..1; e.g. gear 1's band 0.25..0.625 at 0.4375 gives 0.75.
        // Outside it, a shift starts unless one began within the last 2 s.
        if (_speedPercent > gear.MinSpeed && _speedPercent < gear.MaxSpeed)
        {
            // we got grip and torque, we don't need to change a thing;
            Output.EngineRPMPercent = 0.5f + 0.5f * Mathf.InverseLerp(gear.MinSpeed, gear.MaxSpeed, _speedPercent);
        }
        else if(_nextGearChangeTimeout <= 0f)
        {
            _nextGearChangeTimeout = 2f;
			_timeTillGearChanged = 0.5f;
			Output.EngineLoad = 0f;
        }
    }
    
    /// <summary>
    /// Does nothing if already parked; otherwise sets the two clamps with Vector3.back and
    /// Vector3.forward and the shared mass ratio.
    /// </summary>
    protected void Park()
    {
        if (_isParked)
        {
            return;
        }
        _isParked = true;

        _parkClamps[0].SetClamp(Vector3.back, ParkClampMassRatio);
        _parkClamps[1].SetClamp(Vector3.forward, ParkClampMassRatio);
    }
    
    /// <summary>
    /// Breaks both clamps whatever the current state, which is why sleep, reuse and removal can all
    /// call it.
    /// </summary>
    public void UnPark()
    {
        for (int i = 0; i < _parkClamps.Length; i++)
        {
            ParkClamp clamp = _parkClamps[i];
            clamp.Break();
        }
        _isParked = false;
    }

    /// <summary>
    /// Any occupant entering applies the rigidbody overrides and restarts the rest timer; an
    /// unpowered vehicle is parked at once.
    /// </summary>
    private void OnEnter()
    {
        SetRigidbodyOverrides();

        _timeAtRest = 0f;
        if (!Powered)
        {
            Park();
        }
    }

    /// <summary>
    /// Restores Unity's computed centre of mass and inertia only once the last occupant has left.
    /// </summary>
    public void OnExit()
    {
        if (_controller.IsEmpty())
        {
            SetRealRigidbody();
        }
    }
    
    /// <summary>
    /// Applies the CenterOfMass position and fixed InteriaTensor and lowers depenetration speed;
    /// used while occupied and after a crash ends.
    /// </summary>
    public void SetRigidbodyOverrides()
    {
        _rigidbody.centerOfMass = CenterOfMass.localPosition;
        _rigidbody.inertiaTensor = InteriaTensor;
        _rigidbody.inertiaTensorRotation = Quaternion.identity;
            
        _rigidbody.maxDepenetrationVelocity = 0.5f;
    }

    public void SetRealRigidbody()
    {
        _rigidbody.ResetCenterOfMass();
        _rigidbody.ResetInertiaTensor();
    }

    public virtual void SetThrottleTorque(float value)
    {
        ThrottleTorque = value;
    }

    public virtual void SetSteerTorque(float value)
    {
        SteerTorque = value;
    }

    public virtual void SetTopSpeed(float value)
    {
        TopSpeed = value;
    }

    public virtual void SetTractionScale(float value)
    {
        TractionScale = value;
    }

    /// <summary>
    /// Bands overlap by half a gear width, so speeds near a boundary stay in the current gear; with
    /// 4 gears, over is 0.125 and gear 0 covers 0..0.375, gear 1 0.25..0.625, gear 3 0.75..1.125.
    /// </summary>
    public void SetGearCount(int value)
    {
        GearCount = value;
        
        _gearCache = new GearCache[GearCount];

        float over = 0.5f / GearCount;

        for (int i = 0; i < GearCount; i++)
        {
            _gearCache[i] = new GearCache()
            {
                GearNumber = i,
                MinSpeed = (i / (float)GearCount),
                MaxSpeed = ((i + 1) / (float)GearCount) + over // over lap a bit
            };
        }
    }

    public bool IsGrounded()
    {
        return _grounded;
    }

    public CustomWheelCollider GetWheel(int index)
    {
        return WheelArray[index];
    }

    public Vector3 GetNormal()
    {
        return _averageNormal;
    }
    
    public Vector3 GetVelocity()
    {
        return _rigidbody.velocity;
    }

    public VehicleOutputData GetOutputData()
    {
        return Output;
    }

    public Transform GetTransform()
    {
        return _transform;
    }

    /// <summary>
    /// When either clamp breaks, both are released and parking is cleared.
    /// </summary>
    public void OnParkClampBreak()
    {
        UnPark();
    }

    public VehicleInputControl GetInputControl()
    {
        return InputControls;
    }

    public void SetPowered(bool powered)
    {
        Powered = powered;
    }

    /// <summary>
    /// Switches to the unmodified mass properties once; StopCrash restores the overrides, and each
    /// call does nothing if already in that state.
    /// </summary>
    public void Crash()
    {
        if (_crashing) return;
        SetRealRigidbody();
        _crashing = true;
    }

    public void StopCrash()
    {
        if (!_crashing) return;
        SetRigidbodyOverrides();

        _crashing = false;
    }

    private void OnCollisionEnter(Collision collision)
    {
        HandleCollision(collision);
    }

    private void OnCollisionStay(Collision collision)
    {
        HandleCollision(collision);
    }

    /// <summary>
    /// Any contact counts as chassis grounding for the next step, storing the first contact's
    /// normal.
    /// </summary>
    private void HandleCollision(Collision collision)
    {
        if (collision.contacts.Length > 0)
        {
            _chassisNormal = collision.contacts[0].normal;
            
            _chassisGroundedLastFrame = true;
        }
        else
        {
            _chassisGroundedLastFrame = false;
            return;
        }
        
        // For colliders on layer 17, a velocity change of more than 10 units/s (100 squared) that
        // also raises speed is undone by restoring the previous step's velocity.
        if (collision.collider.gameObject.layer == 17)
        {
            Vector3 v = _rigidbody.velocity;
        
            Vector3 diff = v - _lastVelocity;
            if (diff.sqrMagnitude > 100f && v.sqrMagnitude > _lastVelocity.sqrMagnitude)
            {
                _rigidbody.velocity = _lastVelocity;
            }
        }
    }
    
    
}
