/*
 * Acts as the server authority for a player-controlled character. ReadClientUpdate runs the
 * network clock forward to the message tick and installs the client's inputs on the motor. If
 * ticks had to be skipped, it also flags owner and proxy corrections, or only a time update when
 * the motor is inactive. Tick runs the motor simulation and copies its state into the animation
 * inputs and camera pivot, and the Write methods serialise position, velocity and flags and clear
 * the matching flags.
 */
using UnityEngine;
using uLink;
using BitStream = uLink.BitStream;
using NetworkMessageInfo = uLink.NetworkMessageInfo;

public class NetMovementServerPlayerOwned : NetworkEntityComponentBase 
{
    private Transform _transform;
    private CharacterMotorSimple _character;
    private IMovementResultHandler _animInputs;
	public bool NeedsOwnerUpdate;
    public bool NeedsTimeUpdate { get; set; }
    public bool NeedsProxyUpdate;

    private Assets.Scripts.Core.CamPivot _camPivot;
    private BitPacker _bitPacker;

    public class ServerOwnedState
    {
        public Vector3 Position;
        public Vector3 Velocity;
        public bool IsFirstPerson;
        public bool IsCrouching;
    }

    public class ClientOwnedState
    {
        public InputControls InputControls;
    }

	public NetMovementServerPlayerOwned () {
		NeedsOwnerUpdate = true;
	}

    private void Awake()
    {
        _bitPacker = new BitPacker();
        _camPivot = GetComponentInChildren<Assets.Scripts.Core.CamPivot>();
        _character = gameObject.GetComponentByInterface<CharacterMotorSimple>();
        _animInputs = gameObject.GetComponentByInterface<IMovementResultHandler>();
        _transform = transform;
        NeedsOwnerUpdate = false;
        NeedsProxyUpdate = false;
    }

    /// <summary>
    /// The field order must match NetMovementProxy.ReadServerUpdate: direction vector, position,
    /// then five packed bits.
    /// </summary>
    public void WriteProxyUpdate(BitStream stream)
    {
        stream.WriteVector3(_character.InputControls.DirectionVector);
        stream.WriteVector3(_transform.position);
        _bitPacker.Reset();
        _bitPacker.WriteBit(_character.State.IsSprinting);
        _bitPacker.WriteBit(_character.InputControls.Jump);
        _bitPacker.WriteBit(_character.IsGrounded);
        _bitPacker.WriteBit(_character.State.IsCrouching);
        // Sighted is sent only when the weapon is sighted and the secondary input is held at the
        // same time.
        _bitPacker.WriteBit(_character.HasSightedWeapon && _character.InputControls.Secondary);
        _bitPacker.WriteToStream(stream);
        NeedsProxyUpdate = false;
    }

    /// <summary>
    /// Writes two bits, crouching and then first person, into the caller's packer. No need flag is
    /// cleared here.
    /// </summary>
    public void WriteOwnerFlags(BitPacker packer)
    {
        packer.WriteBit(_character.State.IsCrouching);
        packer.WriteBit(_character.State.Perspective == EPerspective.FirstPerson);
    }

    public void WriteOwnerUpdate(BitStream stream)
    {
        stream.WriteVector3(_transform.position);
        stream.WriteVector3(_character.CurrentVelocity);
        NeedsOwnerUpdate = false;

    }


    public void ReadClientUpdate(int messageTime, ref InputControls input, NetworkMessageInfo info)
    {
        var fastForwarded = false;
        // Runs whole network ticks until the entity clock reaches the message time, so the inputs
        // apply at the tick they were sent for. A message for a tick already reached runs none.
        while (networkManager.EntityTime < messageTime)
        {
            networkManager.Tick();
            fastForwarded = true;
        }
        if (_character == null)
        {
            _character = GetComponent<CharacterMotorSimple>(); 
        }
        _character.InputControls = input;
        if (_character.MotorActive())
        {
            // The flags follow fastForwarded exactly, so a message that needed no catch-up also
            // sets them to false, overriding any earlier request.
            NeedsOwnerUpdate = fastForwarded;
            NeedsProxyUpdate = fastForwarded;
        }
        else
        {
            NeedsTimeUpdate = fastForwarded;
        }
        if (_character.InsideVehicle != null)
        { //shadow these inputs if inside a vehicle (a little funny)
            _character.InsideVehicle.SendInput(ref input);
        }
    }

    public void BeginRest()
    {
        //Only update this here, because the resting player is stationary
        if (_animInputs != null)
        {
            _animInputs.SetVelocity(Vector3.zero);
            // The jump argument is true while TicksSinceJump is under 3, the same test Tick uses.
            _animInputs.SetIsGrounded(true, _character.State.TicksSinceJump < 3);
            _animInputs.SetResting(true);
        }
    }

    public void EndRest()
    {
        if (_animInputs != null)
        {
            _animInputs.SetResting(false);
        }
    }

    public void Tick(float tickSize)
    {
        if (_character == null)
        {
            _character = GetComponent<CharacterMotorSimple>();
        }
        // The simulation runs first so that the animator and camera pivot receive this tick's
        // results.
        _character.Simulate(tickSize);
        if (_animInputs != null)
        {
            _animInputs.SetTargetDirection(_character.InputControls.DirectionVector);
            _animInputs.SetVelocity(_character.CurrentVelocity);
            _animInputs.SetIsGrounded(_character.State.IsGrounded, _character.State.TicksSinceJump < 3);
            _animInputs.SetCrouchHeight(_character.State.CrouchHeight);
            _animInputs.SetSightedAmount(_character.State.SightedAmount);

        }

        if (_camPivot != null)
        {
            _camPivot.SetCrouchHeight(_character.State.CrouchHeight);
            _camPivot.SetSightedAmount(_character.State.SightedAmount);

        }
    }






}
