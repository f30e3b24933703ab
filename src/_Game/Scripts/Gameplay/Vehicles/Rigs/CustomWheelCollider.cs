/*
 * Raycast wheel model run each physics step. CalculateContacts casts from the wheel along the
 * vehicle's down axis and fills Output with grounding, the ground normal, suspension compression,
 * tire slip and RPM. ApplyForces then uses that Output to push the vehicle's Rigidbody at the
 * contact point with a spring-damper along the ground normal, plus sideways grip and braking.
 * InitializeWheel must run first: without the vehicle transform the wheel never reports contact,
 * and without the Rigidbody no forces are applied. The owner writes Input before each step, and
 * SetEnabled(false) and OnNetInstantiate reset the state.
 */
using UnityEngine;

public class CustomWheelCollider : MonoBehaviour
{
    public class WheelInput
    {
        public bool IsSleeping;
        public float BrakeAmount;
        public float WheelTractionCoeficient = 1f;
        /// <summary>
        /// Half of this amount is subtracted from the suspension compression before the spring
        /// force is computed.
        /// </summary>
        public float AntiRollCompressionAmount;
        /// <summary>
        /// Multiplied with WheelTractionCoeficient to give the grip of the sideways friction in
        /// ApplyForces.
        /// </summary>
        public float TractionScale = 1f;
        public float SuspensionScale = 1f;
    }

    public class WheelOutput
    {
        public bool IsGrounded;
        public Vector3 TireSlip;
        public float SuspensionCompression;
        public Vector3 GroundNormal = Vector3.up;
        public float RPM;
    }

    public float SuspensionSpring = 9000f;
    public float SuspensionDampening = 200f;
    /// <summary>
    /// Compression is measured against this travel; a value of 0 or less makes any hit count as
    /// full compression.
    /// </summary>
    public float SuspensionDistance = 0.01f;
    public float Radius = 0.4f;

    [System.NonSerialized]
    public CustomWheelCollider AxleSibling;

    [System.NonSerialized]
    public WheelInput Input = new WheelInput();
    [System.NonSerialized]
    public WheelOutput Output = new WheelOutput();

    private Transform _vehicle;
    private Rigidbody _rigidbody;
    private bool _enabled = true;
    private float _lastCompression;
    private Vector3 _contactPoint;

    public void InitializeWheel(Transform vehicle)
    {
        _vehicle = vehicle;
        _rigidbody = vehicle.GetComponent<Rigidbody>();
    }

    public void SetEnabled(bool enabled)
    {
        _enabled = enabled;
        if (!enabled)
        {
            Output.IsGrounded = false;
            Output.SuspensionCompression = 0f;
            Output.TireSlip = Vector3.zero;
        }
    }

    public void OnNetInstantiate()
    {
        // New objects replace the old ones, so anything holding the previous Input or Output no
        // longer sees updates.
        Input = new WheelInput();
        Output = new WheelOutput();
        _lastCompression = 0f;
    }

    public void CalculateContacts()
    {
        if (!_enabled || _vehicle == null)
        {
            Output.IsGrounded = false;
            return;
        }

        Vector3 down = -_vehicle.up;
        // The ray reaches the suspension travel plus the radius: 0.01 + 0.4 = 0.41 with the
        // defaults.
        float length = SuspensionDistance + Radius;
        RaycastHit hit;
        Output.IsGrounded = Physics.Raycast(transform.position, down, out hit, length, LayerMaskManager.VisualWheel, QueryTriggerInteraction.Ignore);

        if (!Output.IsGrounded)
        {
            Output.SuspensionCompression = 0f;
            Output.TireSlip = Vector3.zero;
            return;
        }

        Output.GroundNormal = hit.normal;
        _contactPoint = hit.point;
        // With length 0.41, a hit at 0.405 gives (0.41 - 0.405) / 0.01 = 0.5; a hit at 0.40 or
        // nearer clamps to 1.
        Output.SuspensionCompression = SuspensionDistance > 0f ? Mathf.Clamp01((length - hit.distance) / SuspensionDistance) : 1f;

        if (Input.IsSleeping || _rigidbody == null)
        {
            Output.TireSlip = Vector3.zero;
            return;
        }

        Vector3 pointVelocity = _rigidbody.GetPointVelocity(_contactPoint);
        Vector3 local = transform.InverseTransformDirection(pointVelocity);
        // The previous RPM turned into rim speed: 60 RPM on radius 0.4 is one turn per second,
        // about 2.51 per second.
        float surfaceSpeed = Output.RPM / 60f * 2f * Mathf.PI * Radius;
        // x is sideways sliding; z is how far the rim speed runs ahead of the ground speed along
        // the wheel's forward axis.
        Output.TireSlip = new Vector3(local.x, 0f, surfaceSpeed - local.z);
        // RPM is then set from the ground speed, so the next slip along z is measured against this
        // value after any braking in ApplyForces has lowered it.
        Output.RPM = local.z / (2f * Mathf.PI * Radius) * 60f;
    }

    public void ApplyForces()
    {
        if (!_enabled || !Output.IsGrounded || _rigidbody == null || Input.IsSleeping)
        {
            return;
        }

        float dt = Time.fixedDeltaTime;
        // With no stored compression (a fresh or reset wheel), damping is skipped rather than
        // computed from a jump up from 0.
        float compressionSpeed = dt > 0f && _lastCompression > 0f ? (Output.SuspensionCompression - _lastCompression) / dt : 0f;
        _lastCompression = Output.SuspensionCompression;

        // Compression 0.5 with anti-roll 0.2 and spring 9000 gives (0.5 - 0.1) × 9000 = 3600
        // before damping.
        float spring = (Output.SuspensionCompression - Input.AntiRollCompressionAmount * 0.5f) * SuspensionSpring
                       + compressionSpeed * SuspensionDampening;
        // Clamped at zero so the suspension only pushes the body away and never pulls it toward
        // the ground.
        spring = Mathf.Max(0f, spring) * Input.SuspensionScale;
        _rigidbody.AddForceAtPosition(Output.GroundNormal * spring, _contactPoint);

        Vector3 pointVelocity = _rigidbody.GetPointVelocity(_contactPoint);
        Vector3 sideways = transform.right;
        Vector3 forward = transform.forward;
        // Each wheel is given a quarter of the body's mass as its load.
        float load = _rigidbody.mass / 4f;
        float grip = Input.WheelTractionCoeficient * Input.TractionScale;

        // Sideways speed × load / dt is the force that would stop that speed in one step; a
        // quarter of it is applied, scaled by grip, with dt floored at 0.001.
        Vector3 friction = -sideways * Vector3.Dot(pointVelocity, sideways) * load * grip / Mathf.Max(dt, 0.001f) * 0.25f;
        if (Input.BrakeAmount > 0f)
        {
            friction -= forward * Vector3.Dot(pointVelocity, forward) * load * Input.BrakeAmount;
            // Braking also winds RPM toward 0 by BrakeAmount × 1000 per second.
            Output.RPM = Mathf.MoveTowards(Output.RPM, 0f, Input.BrakeAmount * 1000f * dt);
        }

        // Projected onto the ground plane, so friction never pushes into or away from the surface.
        _rigidbody.AddForceAtPosition(Vector3.ProjectOnPlane(friction, Output.GroundNormal), _contactPoint);
    }

    public bool RearCast()
    {
        if (!_enabled || _vehicle == null)
        {
            return false;
        }

        // Short ray behind the wheel along the vehicle's backward axis, 1.1 radii long, on the
        // same layer mask as the ground cast.
        return Physics.Raycast(transform.position, -_vehicle.forward, Radius * 1.1f, LayerMaskManager.VisualWheel, QueryTriggerInteraction.Ignore);
    }
}
