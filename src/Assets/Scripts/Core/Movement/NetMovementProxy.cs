/*
 * Plays back another entity's movement on a client from server snapshots. ReadServerUpdate decodes
 * one snapshot per integer tick into a history slot and applies jump and sprint to the animator
 * right away. UpdateToTick later finds the two stored snapshots around a fractional tick and
 * interpolates position and direction between them. UpdateAnimationInputs then pushes crouch,
 * sight, velocity and facing to the character and animator, and UpdateCharacterDirection splits
 * the facing into a yaw on the body and a pitch on the camera.
 */
using System;
using UnityEngine;
using uLink;
using BitStream = uLink.BitStream;
using NetworkMessageInfo = uLink.NetworkMessageInfo;

/*
 * Provides functions for outside use as well as Movement-Specific history relating
 * to the temporal properties of the Movement object.
 */
public class NetMovementProxyState : IResetable
{
    public Vector3 GroundNormal;
    public Vector3 Position;
    public Vector3 Direction;
    public bool IsGrounded;
    public bool IsCrouching;
    public bool IsSighted;

    public void Reset()
    {
        GroundNormal = Vector3.zero;
        Position = Vector3.zero;
        Direction = Vector3.zero;
        IsGrounded = false;
        IsCrouching = false;
    }
}

public class NetMovementProxy : NetworkEntityComponentBase
{
    private CharacterAnimationInputs _movementAnimationInputs;
    private Transform _transform;
    public Transform CamTransform;
    public HistoryBufferNonSeq<NetMovementProxyState> _history;

    public Transform _offsetTransform;

    public bool IsGrounded;

    private bool _isCrouching;
    private bool _isSighted;
    private Vector3 _direction;
    public bool AlignToGroundZ;
    public bool AlignToGroundX;

	public bool UseVelocityForRotation;
	private Vector3 _currentVelocity;

	private CharacterMotorSimple _character;
	private Vector3 _lastDerivedDirection;

	/// <summary>
	/// Seconds per tick, set to 0.05 in Awake. It turns a per-tick position change into a velocity.
	/// </summary>
	private float _tickSize;

    private BitPacker _packer;

    public void Awake()
    {
        _packer = new BitPacker();
        _history = new HistoryBufferNonSeq<NetMovementProxyState>();
        _transform = GetComponent<Transform>();
        _movementAnimationInputs = gameObject.GetComponent<CharacterAnimationInputs>();
		_character = gameObject.GetComponent<CharacterMotorSimple>();
		_tickSize = 0.05f;
    }


    protected override void NetworkStart()
    {
        base.NetworkStart();
		_currentVelocity = Vector3.zero;
        IsGrounded = false;
        _isCrouching = false;
        _isSighted = false;
        _direction = Vector3.zero;
		_currentVelocity = Vector3.zero;
		_lastDerivedDirection = Vector3.zero;
        _history.Clear();
    }


    /*
     * Format-----
     * Vec3:    Direction
     * Vec3:    Position
     * Bits:    isSprinting, isJumping, isGrounded, isCrouching, isSighted
     * Vec3:    Ground normal (only when aligning to ground)
     */

    public void ReadServerUpdate(int time, BitStream stream, NetworkMessageInfo info)
    {
        var direction = stream.ReadVector3();
        var position = stream.ReadVector3();
        // A snapshot is dropped when the animation inputs are missing or when the position's x
        // coordinate is NaN.
        if (_movementAnimationInputs == null || Single.IsNaN(position.x))
        {
            return; //straggler or destroyed
        }
        // When GetForSave gives null, the snapshot is dropped and the history is left untouched.
        NetMovementProxyState state = _history.GetForSave(time);
        if (state == null)
        {
            //outdated
            return;
        }
        _packer.Reset();
        // The five bits come in the order the server's proxy writer packs them: sprinting,
        // jumping, grounded, crouching, sighted.
        _packer.ReadFromStream(stream);
        var isSprinting = _packer.ReadBit();
        var isJumping = _packer.ReadBit();
        state.IsGrounded = _packer.ReadBit();
        state.IsCrouching = _packer.ReadBit();
        state.IsSighted = _packer.ReadBit();
        // The ground normal is read only when AlignToGroundX is set, so this flag has to agree
        // with what the writer sends.
        if (AlignToGroundX)
        {
            state.GroundNormal = stream.ReadVector3();
        }
        // Jump and sprint act on the animator as soon as they arrive and are not stored, so they
        // are not interpolated.
        if (isJumping)
        {
            _movementAnimationInputs.SetTrigger("JumpTrigger");
        }
        state.Position = position;
        state.Direction = direction;
        _movementAnimationInputs.SetIsGrounded(state.IsGrounded, isJumping);
        _movementAnimationInputs.SetSprinting(isSprinting);
    }

    /*
     * Time value is a generic offseted trackTime in Seconds
     */

    public void UpdateToTick(double EntityTimeFluid)
    {
        // The fractional tick is split into a whole tick and a fraction: 120.4 gives time 120 and
        // fraction 0.4.
        int time = (int) EntityTimeFluid;
        double fraction = EntityTimeFluid - time;
        // While the character is inside a vehicle, the proxy leaves the transform alone.
        if (_character != null && _character.InsideVehicle != null)
        {
            return;
        }
        HistoryBufferTimeContainerNonSeq<NetMovementProxyState> stateFrom, stateTo;
        bool validRebase = _history.FindTime(time + fraction, out stateTo, out stateFrom);
        bool fuck = stateTo != null && stateFrom != null;

        if(validRebase || fuck)
        {
            // If both bounds are the same entry, or less than 0.0001 ticks apart, there is nothing
            // to blend, so the newer state is applied directly.
            if (stateTo == stateFrom || Math.Abs(stateTo.Time - stateFrom.Time) < 0.0001f) //flush of last frames, etc
            {
                _transform.position = stateTo.Data.Position;
                _direction = stateTo.Data.Direction;
                _isCrouching = stateTo.Data.IsCrouching;
                _isSighted = stateTo.Data.IsSighted;
                UpdateAnimationInputs();
                return;
            }
        }

        if (validRebase || fuck) //meaning we're interpolating (>1 history)
        {
            // This is the tick gap between the two snapshots. The velocity below is the
            // displacement divided by gap × 0.05 s, so 1 unit over 2 ticks gives 10 units per
            // second.
            var interpolationTime = (stateTo == stateFrom ? 1d : stateTo.Time - stateFrom.Time);

//          This demands to be picked up in a "calculate" function, but since it's based on the target transform position, this can't be
//          predicted by the server. This is why I don't use lag compensation on targets.
            _currentVelocity = (stateTo.Data.Position - stateFrom.Data.Position) / (float)(interpolationTime*_tickSize);
            var distance = interpolationTime;
            // The blend factor is ticks elapsed since the older snapshot divided by the gap. With
            // the older snapshot at 118, the newer at 122 and time 120.4, it is 2.4 / 4 = 0.6.
            var elapsedTime = time - stateFrom.Time;
            var overshootTime = elapsedTime
                                + fraction;

            float value = (float) (overshootTime/distance);
            _transform.position = Vector3.Lerp(stateFrom.Data.Position, stateTo.Data.Position, value);
            _direction = Vector3.Lerp(stateFrom.Data.Direction, stateTo.Data.Direction, value);
            // Crouch and sight are on/off states, so they come from the older snapshot instead of
            // being blended.
            _isCrouching = stateFrom.Data.IsCrouching;
            _isSighted = stateFrom.Data.IsSighted;
            UpdateAnimationInputs();
            return;
        }
    }

    /// <summary>
    /// Writes the current crouch and sight flags into the character, advances its springs by the
    /// frame time, and passes the resulting crouch height and sighted amount to the animator.
    /// </summary>
    private void UpdateAnimationInputs()
    {
        if (_character != null)
        {
            _character.State.IsCrouching = _isCrouching;
            _character.HasSightedWeapon = _isSighted;
            _character.InputControls.Secondary = _isSighted;
            _movementAnimationInputs.SetCrouchHeight(_character.State.CrouchHeight);
            _movementAnimationInputs.SetSightedAmount(_character.State.SightedAmount);
            _character.IntegrateSprings(Time.deltaTime);
        }
        if (UseVelocityForRotation)
        {
			// Eases the stored facing 10% of the way toward the velocity direction on each call,
			// which smooths frame-to-frame changes in the derived velocity.
			_lastDerivedDirection = Vector3.Lerp(_lastDerivedDirection, _currentVelocity.normalized, 0.1f);
        }
        Vector3 deriveDirection = UseVelocityForRotation ? _lastDerivedDirection : _direction;
		_movementAnimationInputs.SetVelocity (_currentVelocity);
		_movementAnimationInputs.SetTargetDirection (deriveDirection);

        UpdateCharacterDirection(deriveDirection);
    }


    public void UpdateCharacterDirection(Vector3 direction)
	{
	    // A zero direction has no heading, so the body and camera keep their current rotation.
	    if (direction == Vector3.zero)
	    {
            return;
	    }

		Quaternion oldRot = Quaternion.LookRotation (direction);

        if (_character != null && _character.InsideVehicle != null && _character.InsideVehicle.LocksRotation())
        {
            _transform.localRotation = Quaternion.identity;
        }
        else
        {
            // Only the yaw goes on the body, so it stays upright. A vehicle that locks rotation
            // resets the local rotation instead.
            Quaternion yaw = Quaternion.AngleAxis(oldRot.eulerAngles.y, Vector3.up);
            _transform.localRotation = yaw;
        }
        if (CamTransform != null)
        {
            // Pitch is applied to the camera transform on its own, separate from the body yaw.
            Quaternion pitch = Quaternion.AngleAxis(-oldRot.eulerAngles.x, Vector3.left);
            CamTransform.localRotation = pitch;
        }
    }


}
