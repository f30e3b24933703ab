/*
 * Client-side display of a networked vehicle. It decodes streamed state into steering, throttle,
 * RPM and skid targets, eases the shown values toward them each frame, and places and spins the
 * wheel renderers by raycasting from each wheel's rest position. UpdateStateClient sets Powered
 * and the lights, and S reads per-tick input bytes only while powered and never on the server.
 * Update smooths values every frame, but wheel, armature, tyre smoke and animator work runs only
 * while powered. Seat enter and exit events, wired in Awake, capture the driver's animation inputs
 * and zero the targets.
 */
using UnityEngine;

[System.Serializable]
public class ClientWheelData
{
	public Transform ColliderTransform;
	public Transform RendererTransform;

	public bool IsFront;
	public bool Flip;

	public WheelCache WheelCache = new WheelCache();

	public float Radius = .1f;
	public float MaxRadius = 1f;

    public void SetRadius(float radius)
    {
        // Clamps into [0, MaxRadius]: with MaxRadius 1, SetRadius(1.4) stores 1 and
        // SetRadius(-0.2) stores 0.
        this.Radius = Mathf.Clamp(radius, 0f, MaxRadius);
    }
}

public class VehicleClientSimple : RefTrackedBehavior<VehicleClientSimple>
{
	public VehiclePassenger DriverSeat;

	[Header("Optional Animated Transforms")] 
	public Transform RearSuspensionTransform;

	public Transform RearSuspensionLookTarget;

	public Transform SteeringTransform;
	public Transform FrontSuspensionMesh;
	public Transform FrontSuspensionTarget;

	public ClientWheelData[] Wheels;
	public ParticleSystem UnhealthyParticleSystem;
    [System.NonSerialized]
	public string ClientClaimString;
    [System.NonSerialized]
	public bool ClientClaimed;

	[System.NonSerialized]
	public float EngineRPM;
	[System.NonSerialized]
	public float ThrottleAmount;
	[System.NonSerialized]
	public bool Powered;

	[UnityEngine.Serialization.FormerlySerializedAs("SuspensionDistnace")]
	public float SuspensionDistance = .6f;

	public Vector2 SteeringRange = new Vector2(25f, 5f);
	private Vector3 _averageNormal = Vector3.up;
	public Vector3 AverageNormal { get { return _averageNormal; } }

	private VehicleLight[] _lights;

	private WheelEffect _wheelEffect;

	private Transform _transform;

	private float _rearRpm;
	private float _currentAngle;
	private float _frontRpm;

	private float _steerTarget;
	private float _targetEngineRPM;
	private float _throttleTarget;

	private VehicleAttachmentManager _attachmentManager;

	private CharacterAnimationInputs _animationInputs;

	private bool _lightsOn;
	private float _rearSkid;
	private float _rearSkidAverage;

	private VehiclePlayerAnimator _playerAnimator;

	private bool _grounded;
	private int _groundedCount;

	private Vector3 _positionCache;

	void Awake()
	{
		_transform = transform;

		_wheelEffect = _transform.GetComponentInChildren<WheelEffect>();

		_attachmentManager = GetComponent<VehicleAttachmentManager>();
		_playerAnimator = GetComponent<VehiclePlayerAnimator>();

		for (int i = 0; i < Wheels.Length; i++)
		{
			ClientWheelData wheel = Wheels[i];
			// UpdateWheel builds each ray origin from this stored rest position rather than the
			// collider's current local position, rotated by the vehicle rotation and offset by its
			// position.
			wheel.WheelCache.BasePosition = wheel.ColliderTransform.localPosition;
		}

		_lights = GetComponentsInChildren<VehicleLight>();

		DriverSeat.PostOnEnter += OnEnterVehicle;
		DriverSeat.OnExit += OnExitVehicle;
	}

	public void SetWheelRadius(int wheelIndex, float radius)
	{
	    ClientWheelData wheel = Wheels[wheelIndex];
		wheel.SetRadius(radius);
	}

	public override void OnNetInstantiate()
	{
		base.OnNetInstantiate();

		if (UnhealthyParticleSystem != null)
		{
			UnhealthyParticleSystem.Stop();
		}

		_targetEngineRPM = 0;
		EngineRPM = 0;
		ThrottleAmount = 0;
		_steerTarget = 0;
		_frontRpm = 0;
		_rearRpm = 0;
		_currentAngle = 0;
		_throttleTarget = 0;
		_rearSkid = 0;
		_rearSkidAverage = 0;
		_lightsOn = false;
		for (int i = 0; i < _lights.Length; i++)
		{
			_lights[i].SetPowered(false);
		}
		Powered = false;
	}

	public void Unhealthy()
	{
		if (UnhealthyParticleSystem != null)
		{
			UnhealthyParticleSystem.Play();
		}
	}

	public void Healthy()
	{
		if (UnhealthyParticleSystem != null)
		{
			UnhealthyParticleSystem.Stop();
		}
	}

	public void GetUp()
	{
		// A negative dot of forward with world up means the nose points below the horizon, which
		// selects animator value 8 instead of 7. Nothing happens until a driver has entered and
		// set _animationInputs.
		float dot = Vector3.Dot(_transform.forward, Vector3.up);
		bool flip = dot < 0;
		if (_animationInputs != null)
		{
			_animationInputs.SetInt("vehicleindex", flip ? 8 : 7);
		}
	}

	public void Update()
	{
		float deltaTime = Time.deltaTime;
		// Each smoothed value closes 4 * deltaTime of its gap per frame. At 60 fps that is about
		// 6.7%, so a jump to a 25 degree steer target shows about 1.7 degrees after one frame.
		_currentAngle = Mathf.Lerp(_currentAngle, _steerTarget, 4f * deltaTime);
		EngineRPM = Mathf.Lerp(EngineRPM, _targetEngineRPM, 4f * deltaTime);
		ThrottleAmount = Mathf.Lerp(ThrottleAmount, _throttleTarget, 4f * deltaTime);

		_rearSkidAverage = Mathf.Lerp(_rearSkidAverage, _rearSkid, 4f * deltaTime);

		// The lerps and the cached position run before the power check, so after power loss the
		// zeroed targets still pull the shown values down. Everything below is skipped while
		// unpowered, leaving the wheels where they were.
		_positionCache = _transform.position;
		if (!IsPowered())
		{
			return;
		}

		_grounded = false;
		_averageNormal = Vector3.zero;
		_groundedCount = 0;

		for (int i = 0; i < Wheels.Length; i++)
		{
			ClientWheelData wheel = Wheels[i];
			UpdateWheel(wheel.RendererTransform, wheel.WheelCache, wheel.IsFront ? _frontRpm : _rearRpm, wheel.Radius, -wheel.ColliderTransform.up, wheel.IsFront, wheel.Flip);
		}
		// Only hit normals are averaged, and the result is not normalised. Two hits with (0,1,0)
		// and (0,0.8,0.6) give (0,0.9,0.3). With no hits the sum stays zero and world up is used.
		if (_averageNormal != Vector3.zero)
		{
			_averageNormal /= _groundedCount;
		}
		else
		{
			_averageNormal = Vector3.up;
		}

		UpdateSuspensionArmature();
		UpdateSteeringArmature();
		UpdateFrontSuspensionMesh();

		// This uses the smoothed skid, so after the skid flag goes from 0 to 1 it takes about 10
		// frames at 60 fps to pass 0.5 and start smoke and audio.
		if (_rearSkidAverage > .5f)
		{
			_wheelEffect.EmitTyreSmoke();

			if (!_wheelEffect.PlayingAudio)
			{
				_wheelEffect.PlayAudio();
			}
		}
		else
		{
			_wheelEffect.EndSkidTrail();
			_wheelEffect.StopAudio();
		}

		UpdateAnimationData();
	}

	void SetLights(bool p)
	{
		for (int i = 0; i < _lights.Length; i++)
		{
			VehicleLight light = _lights[i];
			light.SetBraking(p);
		}
	}

	void OnEnterVehicle()
	{
		CharacterMotorSimple motor = DriverSeat.GetCharacterMotor();
		_animationInputs = motor.GetComponent<CharacterAnimationInputs>();
	}

	void OnExitVehicle()
	{
		Powered = false;
		_rearRpm = 0;
		_frontRpm = 0;
		_rearSkid = 0;
		_steerTarget = 0;
		_throttleTarget = 0;
		_targetEngineRPM = 0;
	}

	void UpdateWheel(Transform wheel, WheelCache cache, float rpm, float radius, Vector3 suspensionDirection, bool steer = false, bool flip = false)
	{
		// -(90 - a) + 90 reduces to a, the angle between forward and the suspension direction. The
		// origin is pulled back along forward by radius / tan(a): near zero for a = 90, and about
		// 0.23 for a = 60 with radius 0.4.
		float vecAngle = -(90 - (Vector3.Angle(_transform.forward, suspensionDirection))) + 90f;
		float offset = radius / Mathf.Tan(Mathf.Deg2Rad * vecAngle);

		Vector3 direction = suspensionDirection;
		Vector3 rawPosition = (_transform.rotation * cache.BasePosition) + _positionCache;
		RaycastHit rayCastHit;
		Vector3 hitPoint;
		// The ray covers suspension travel plus radius on the VisualWheel mask. On a hit the wheel
		// centre sits one radius above the contact point along the vehicle's up; on a miss it
		// hangs at full travel.
		if (Physics.Raycast(rawPosition + (-_transform.forward * offset), direction, out rayCastHit, SuspensionDistance + radius, LayerMaskManager.VisualWheel))
		{
			hitPoint = rayCastHit.point + (_transform.up * radius);
			_grounded = true;
			_averageNormal += rayCastHit.normal;
			_groundedCount++;
		}
		else
		{
			hitPoint = rawPosition + (direction * SuspensionDistance);
		}

		hitPoint = wheel.parent.InverseTransformPoint(hitPoint);

		cache.LastPosition = Vector3.Lerp(cache.LastPosition, hitPoint, 20 * Time.deltaTime);

		wheel.localPosition = cache.LastPosition;

		// Spin adds rpm / 60 turns per second in degrees: 60 RPM adds 360 degrees per second, and
		// negative RPM spins backwards.
		cache.LastRotation = cache.LastRotation + (rpm / 60f) * 360f * Time.deltaTime;

		wheel.localRotation = Quaternion.Euler(cache.LastRotation, steer ? _currentAngle : 0, flip ? -180 : 0);
	}

	/// <summary>
	/// Maps a byte linearly onto [-max, max] with 250 as the top step: 0 gives -max, 125 gives 0
	/// and 250 gives max. With max 200, byte 200 decodes to 120.
	/// </summary>
	float UnQuantizeRPM(byte rpm, float max = 200.0f)
	{
		return (((float)rpm) / 250.0f) * (max * 2) - max;
	}

	/// <summary>
	/// Reads a fixed layout: one flag byte, then rear wheel, front wheel and engine RPM bytes.
	/// Engine RPM spans plus or minus 6500.
	/// </summary>
	public void S(uLink.BitStream stream)
	{
		if (!Powered)
		{
			return;
		}
		if (uLink.Network.isServer)
		{
			return;
		}
		byte bitField = stream.ReadByte();

		// Bits 0-1 hold the turn, and bit 3 (reverse) wins over bit 2 (forward) for throttle. Bit
		// 4 is the brakes, and any value of 32 or more sets rear skid. For 21 (binary 10101): turn
		// 1 gives straight, 21 % 16 = 5 gives throttle 1, 21 % 32 = 21 sets brakes, and skid stays
		// 0.
		int rawTurn = bitField % 4;
		_throttleTarget = ((bitField % 16) >= 8) ? -1 : (((bitField % 16) >= 4) ? 1 : 0);

		_rearSkid = (bitField >= 32) ? 1 : 0;

		_steerTarget = (rawTurn == 0 ? -SteeringRange.x : rawTurn == 1 ? 0f : SteeringRange.x);

		_rearRpm = UnQuantizeRPM(stream.ReadByte());
		_frontRpm = UnQuantizeRPM(stream.ReadByte());

		float engineRPM = UnQuantizeRPM(stream.ReadByte(), 6500f);

		_targetEngineRPM = engineRPM;

		bool doBreaks = (bitField % 32) >= 16;

		if (Powered)
		{
			if (doBreaks || _throttleTarget < 0)
			{
				SetLights(true);
			}
			else
			{
				SetLights(false);
			}
		}
		else
		{
			SetLights(false);
		}
	}

	void UpdateAnimationData()
	{
		_playerAnimator.SetIsGrounded(_grounded);
		_playerAnimator.SetDriftWeight(_rearSkid);
	}

	/// <summary>
	/// Reads two booleans in order, powered then lights. Lights are reapplied only when the flag
	/// changes, toggling the light attachment meshes and every light's powered state together.
	/// </summary>
	public void UpdateStateClient(uLink.BitStream stream, uLink.NetworkMessageInfo info)
	{
		if (uLink.Network.isServer)
		{
			return;
		}

		Powered = stream.ReadBoolean();
		bool lightsOn = stream.ReadBoolean();
		if (lightsOn != _lightsOn)
		{
			_attachmentManager.SetAttachmentVisible(EVehicleAttachment.Light, lightsOn);
			_lightsOn = lightsOn;
			for (int i = 0; i < _lights.Length; i++)
			{
				_lights[i].SetPowered(_lightsOn);
			}
		}

		if (!Powered)
		{
			_rearRpm = 0;
			_frontRpm = 0;
			_rearSkid = 0;
			_steerTarget = 0;
			_throttleTarget = 0;
			_targetEngineRPM = 0;
		}
	}

	public bool IsPowered()
	{
		return Powered;
	}

	void UpdateSuspensionArmature()
	{
		if (RearSuspensionTransform == null)
		{
			return;
		}

		Transform target = RearSuspensionLookTarget;

		RearSuspensionTransform.rotation = Quaternion.LookRotation(target.position - RearSuspensionTransform.position, transform.up);
	}

	void UpdateFrontSuspensionMesh()
	{
		if (FrontSuspensionMesh == null)
		{
			return;
		}

		FrontSuspensionMesh.position = FrontSuspensionTarget.position;
	}

	void UpdateSteeringArmature()
	{
		if (SteeringTransform == null)
		{
			return;
		}

		SteeringTransform.localRotation = Quaternion.Euler(Vector3.up * _currentAngle);
	}

	public void ApplyPaint()
	{
		this.RPC("ApplyPaint", uLink.RPCMode.Server);
	}

	public void TryClaim()
	{
		this.RPC("RPCToggleClaim", uLink.RPCMode.Server);
	}

	public void Invalidate()
	{
		this.RPC("RPCRequestClientSync", uLink.RPCMode.Server);
	}
}
