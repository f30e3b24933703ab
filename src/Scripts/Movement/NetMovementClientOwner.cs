/*
 * Runs client-side prediction for the locally owned player. Each tick simulates the character
 * motor from the recorded input, saves the result into two time-indexed histories, and smooths the
 * visible position with a render offset. When the server reports a state for an earlier tick that
 * differs from the saved one, ReadOwnerUpdate rewinds to that tick, applies the server state and
 * replays up to the current entity time. It then keeps the visible position where it was by moving
 * the offset transform, which Update shrinks back toward zero. UpdateToTick interpolates the
 * rendered position and the animation inputs between two consecutive saved ticks.
 */
using Assets.Scripts.Core;
using uLink;
using UnityEngine;

public class NetMovementClientOwner : NetworkEntityComponentBase
{
    /// <summary>
    /// Its local position holds the gap between the predicted and the displayed position.
    /// ReduceOffset decays it, and corrections and ticks rewrite it.
    /// </summary>
    public Transform OffsetTransform;

    public Transform FrameExtrapolateTransform;

    /// <summary>
    /// Fraction of the remaining offset removed per second; see ReduceOffset.
    /// </summary>
    public float CorrectionSpeed = 3f;

    private Transform _transform;

    private CharacterMotorSimple _character;

    private FPSInputController _controller;

    private NetworkEntityManagerPlayerOwner _networkManagerOwner;

    private CharacterAnimationInputs _animInputs;

    private Vector3 _lastRenderPosition;

    private Vector3 _lastRenderDirection;

    /// <summary>
    /// Position, velocity, crouch and perspective for each entity tick. Local prediction writes it,
    /// and server corrections overwrite it.
    /// </summary>
    private readonly HistoryBufferSeq<NetMovementServerPlayerOwned.ServerOwnedState> _serverOwnedHistory;

    /// <summary>
    /// Motor state for each tick, used to restore the character on rewind and to interpolate
    /// animation.
    /// </summary>
    private readonly HistoryBufferSeq<CharMotorRewindDependantState> _rewindDependantHistory;

    public Vector3 ActualFirePosition;

    public Quaternion ActualFireRotation;

    private CamPivot _camPivot;

    private Transform _fireTransform;

    public NetMovementClientOwner()
    {
        _serverOwnedHistory = new HistoryBufferSeq<NetMovementServerPlayerOwned.ServerOwnedState>();
        _rewindDependantHistory = new HistoryBufferSeq<CharMotorRewindDependantState>();
    }

    protected override void NetworkStart()
    {
        _character = GetComponent<CharacterMotorSimple>();
        _networkManagerOwner = GetComponent<NetworkEntityManagerPlayerOwner>();
        _controller = GetComponent<FPSInputController>();
        _animInputs = GameObjectExtensions.GetComponentByInterface<CharacterAnimationInputs>(gameObject);
        _fireTransform = GetComponentInChildren<CamPivot>().transform;
        _camPivot = GetComponentInChildren<CamPivot>();
		_transform = transform;
        base.NetworkStart();
		_transform.localRotation = Quaternion.identity;
        // Seeds tick 0 so that interpolation and rewind have a starting state before the first
        // Tick.
        NetMovementServerPlayerOwned.ServerOwnedState serverOwnedState = _serverOwnedHistory.GetForSave(0).Data;
		serverOwnedState.Position = _transform.position;
        serverOwnedState.Velocity = Vector3.zero;
        serverOwnedState.IsCrouching = _character.State.IsCrouching;
        serverOwnedState.IsFirstPerson = (_character.State.Perspective == EPerspective.FirstPerson);
    }

    private void Update()
    {
        ReduceOffset();
    }

    public void UpdateToTick(double EntityTimeFluid)
    {
        // Splits fluid time into a tick and a fraction, e.g. 41.25 gives tick 41 and fraction
        // 0.25, blending ticks 41 and 42. A negative time clamps the tick to 0.
        int tick = System.Math.Max(0, (int)EntityTimeFluid);
        double fraction = EntityTimeFluid - tick;
        bool outsideVehicle = _character.InsideVehicle == null;
        int toTime = tick + 1;
        int fromTime = tick;
        NetMovementServerPlayerOwned.ServerOwnedState fromServerState = _serverOwnedHistory.GetTime(fromTime, true);
        NetMovementServerPlayerOwned.ServerOwnedState toServerState = _serverOwnedHistory.GetTime(toTime, true);
        CharMotorRewindDependantState fromMotorState = _rewindDependantHistory.GetTime(fromTime, false);
        CharMotorRewindDependantState toMotorState = _rewindDependantHistory.GetTime(toTime, false);
        // Nothing is updated when there is no saved state for the current tick, or when both
        // lookups return the same object.
        if (fromServerState == null || fromServerState == toServerState)
        {
            return;
        }
        _lastRenderDirection = _controller.GetDirectionVector();
        _character.DirectionVectorOffset = _lastRenderDirection;
        _character.UpdateCharacterDirection(true);
        Vector3 velocity = Vector3.zero;
        float crouchHeight = fromMotorState.CrouchHeight;
        float sightedAmount = fromMotorState.SightedAmount;
        if (toServerState != null)
        {
            _lastRenderPosition = Vector3.Lerp(fromServerState.Position, toServerState.Position, (float)fraction);
            if (_lastRenderPosition.IsNan())
            {
                Debug.Log("_lastRenderPosition velocity nan" + _lastRenderPosition);
            }
            if (OffsetTransform.localPosition.IsNan())
            {
                Debug.Log("OffsetTransform velocity nan" + _lastRenderPosition);
            }
            if (outsideVehicle)
            {
                // The display position is the interpolated history position plus the current
                // correction offset. Inside a vehicle the transform is pinned to its parent
                // instead.
                FrameExtrapolateTransform.position = _lastRenderPosition + OffsetTransform.localPosition;
            }
            else
            {
                FrameExtrapolateTransform.localPosition = Vector3.zero;
            }
            velocity = Vector3.Lerp(fromMotorState.PreMoveVelocity, toMotorState.PreMoveVelocity, (float)fraction);
            crouchHeight = Mathf.Lerp(fromMotorState.CrouchHeight, toMotorState.CrouchHeight, (float)fraction);
            sightedAmount = Mathf.Lerp(fromMotorState.SightedAmount, toMotorState.SightedAmount, (float)fraction);
        }
        else
        {
            // With no state for the next tick the position is not moved this frame. Velocity stays
            // zero, and crouch and sight use the earlier tick.
            DebugHelper.Dump("Capping out client buffer", 187, DebugLoggingLevel.High);
        }
        if (!outsideVehicle)
        {
            velocity = Vector3.zero;
            crouchHeight = 1f;
        }
        _animInputs.SetTargetDirection(_lastRenderDirection);
        _animInputs.SetCrouchHeight(crouchHeight);
        _animInputs.SetSightedAmount(sightedAmount);
        _animInputs.SetVelocity(velocity);
        // Counts as just jumped during the first three ticks after a jump.
        _animInputs.SetIsGrounded(fromMotorState.IsGrounded, fromMotorState.TicksSinceJump < 3);
        _camPivot.SetCrouchHeight(crouchHeight);
        _camPivot.SetSightedAmount(sightedAmount);
        _animInputs.SetSprinting(fromMotorState.IsSprinting);
    }

    private void ReduceOffset()
    {
        Vector3 localPosition = OffsetTransform.localPosition;
        if (localPosition != Vector3.zero)
        {
            // The step is proportional to the remaining length, so the offset decays smoothly. For
            // example, with CorrectionSpeed 3 at 60 fps, a 1-unit offset shrinks by 0.05 this
            // frame.
            localPosition = Vector3.MoveTowards(localPosition, Vector3.zero, CorrectionSpeed * Time.deltaTime * localPosition.magnitude);
            OffsetTransform.localPosition = localPosition;
        }
    }

    public void ReadOwnerUpdate(int messageTime, uLink.BitStream stream, BitPacker packer, uLink.NetworkMessageInfo info)
    {
        // All fields are read before the vehicle check, so they are consumed even when the update
        // is ignored.
        Vector3 serverPosition = stream.ReadVector3();
        Vector3 serverVelocity = stream.ReadVector3();
        bool isCrouching = packer.ReadBit();
        bool isFirstPerson = packer.ReadBit();
        if (_character.InsideVehicle != null)
        {
            return;
        }
        int entityTime = networkManager.EntityTime;
        // World position of the offset transform before any correction. It is restored after the
        // replay so the visible character does not jump.
        Vector3 position = OffsetTransform.position;
        int timeDelta = messageTime - entityTime;
        // A message more than 100 ticks behind the current entity time is applied directly,
        // without a rewind.
        if (timeDelta < -100 || timeDelta < -200)
        {
            _transform.position = serverPosition;
            _character.CurrentVelocity = serverVelocity;
        }
        else
        {
            // Compares the message with what was predicted for messageTime. If position and
            // velocity are each within 0.1 units (0.01 squared) and the flags match, no correction
            // is made.
            NetMovementServerPlayerOwned.ServerOwnedState serverOwnedState = _serverOwnedHistory.GetForSave(messageTime).Data;
            if (Vector3.SqrMagnitude(serverOwnedState.Position - serverPosition) < 0.01f && Vector3.SqrMagnitude(serverOwnedState.Velocity - serverVelocity) < 0.01f && serverOwnedState.IsCrouching == isCrouching && serverOwnedState.IsFirstPerson == isFirstPerson)
            {
                return;
            }
            if (InstantDebug.IsDebug)
            {
                DebugHelper.Dump("Executing a correction: " + timeDelta, 12, DebugLoggingLevel.High);
            }
            // Overwrites the prediction for messageTime, so later reads of that tick see the
            // server's values.
            serverOwnedState.Position = serverPosition;
            serverOwnedState.Velocity = serverVelocity;
            serverOwnedState.IsCrouching = isCrouching;
            serverOwnedState.IsFirstPerson = isFirstPerson;
            _networkManagerOwner.Rewind(messageTime);
            _transform.position = serverPosition;
            _character.CurrentVelocity = serverVelocity;
            _character.State.IsCrouching = isCrouching;
            _character.State.Perspective = (isFirstPerson ? EPerspective.FirstPerson : EPerspective.ThirdPerson);
            // The loop relies on each Replay advancing networkManager.EntityTime until it is back
            // at the time the message arrived.
            while (networkManager.EntityTime < entityTime)
            {
                _networkManagerOwner.Replay();
            }
            // Restoring the world position turns the correction into a local offset that
            // ReduceOffset then decays. Above 5 units (25 squared) the offset is dropped and the
            // character snaps to its new place.
            OffsetTransform.position = position;
            if (OffsetTransform.localPosition.sqrMagnitude > 25f)
            {
                Debug.LogWarning("player correction offset is too large, reducing offset to 0");
                OffsetTransform.localPosition = Vector3.zero;
            }
        }
    }

    public void Rewind(int time)
    {
        // Restores motor state and velocity for the given tick. Position is not restored here.
        CharMotorRewindDependantState rewindState = _rewindDependantHistory.GetTime(time, false);
        _character.State.SetValuesFrom(rewindState);
        NetMovementServerPlayerOwned.ServerOwnedState serverState = _serverOwnedHistory.GetTime(time, false);
        _character.CurrentVelocity = serverState.Velocity;
    }

    public void BeginUpdate()
    {
    }

    public void EndUpdate()
    {
    }

    public void SaveRewindState()
    {
        CharMotorRewindDependantState data = _rewindDependantHistory.GetForSave(networkManager.EntityTime).Data;
        data.SetValuesFrom(_character.State);
    }

    public void SaveServerHistory()
    {
        NetMovementServerPlayerOwned.ServerOwnedState data = _serverOwnedHistory.GetForSave(networkManager.EntityTime).Data;
		data.Position = _transform.position;
        data.Velocity = _character.CurrentVelocity;
        data.IsCrouching = _character.State.IsCrouching;
        data.IsFirstPerson = (_character.State.Perspective == EPerspective.FirstPerson);
    }

    public void Tick(float tickSize, bool isRewind = false)
    {
        if (_character == null)
        {
            Debug.LogError("_character was null!", this);
        }
        if (_networkManagerOwner == null)
        {
            Debug.LogError("_networkManagerOwner was null!", this);
        }
        else if (_networkManagerOwner.ClientOwnedHistory == null)
        {
            Debug.LogError("_networkManagerOwner.ClientOwnedHistory was null!", this);
        }
        // The input for this tick is read from the client history entry saved one tick earlier.
        NetMovementServerPlayerOwned.ClientOwnedState clientState = _networkManagerOwner.ClientOwnedHistory.GetTime(networkManager.EntityTime - 1, false);
        if (clientState == null)
        {
            Debug.LogError(string.Format("Buffer from NetworkEntityManagerPlayerOwner.ClientOwnedHistory.GetTime({0}) was null!", networkManager.EntityTime - 1), this);
            Debug.Log("Head time is " + _networkManagerOwner.ClientOwnedHistory.HeadTime);
        }
        else
        {
            _character.InputControls = clientState.InputControls;
        }
        Vector3 positionBefore = _transform.position;
        _character.Simulate(tickSize);
        Vector3 positionAfter = _transform.position;
        Vector3 movement = positionAfter - positionBefore;
        // The offset's local position is negated and converted to world space through the root
        // transform, so it can be compared with this tick's movement.
        Vector3 offset = _transform.TransformVector(-OffsetTransform.localPosition);
        Debug.DrawLine(positionAfter, positionAfter - movement, Color.magenta);
        Debug.DrawLine(positionAfter, positionAfter + offset, Color.cyan);
        // Ticks with isRewind set skip this, so they leave the visible offset unchanged.
        if (!isRewind)
        {
            // On each axis, movement against the offset absorbs it without flipping its sign. For
            // example, offset.x 0.3 and movement.x -0.1 gives 0.2.
            if (Mathf.Abs(offset.x) > Mathf.Abs(offset.x + movement.x))
            {
                offset.x = Mathf.Max(Mathf.Abs(offset.x) - Mathf.Abs(movement.x), 0f) * Mathf.Sign(offset.x);
            }
            if (Mathf.Abs(offset.z) > Mathf.Abs(offset.z + movement.z))
            {
                offset.z = Mathf.Max(Mathf.Abs(offset.z) - Mathf.Abs(movement.z), 0f) * Mathf.Sign(offset.z);
            }
            if (Mathf.Abs(offset.y) > Mathf.Abs(offset.y + movement.y))
            {
                offset.y = Mathf.Max(Mathf.Abs(offset.y) - Mathf.Abs(movement.y), 0f) * Mathf.Sign(offset.y);
            }
            OffsetTransform.position = _transform.position - offset;
        }
        // Both histories are written for the current entity time after every tick, replayed ones
        // included.
        SaveServerHistory();
        SaveRewindState();
    }

    /// <summary>
    /// Applies the input's aim direction to the character, then records the pivot's resulting pose
    /// as the fire origin.
    /// </summary>
    public void StampFirePositions(ref InputControls controls)
    {
        _character.DirectionVectorOffset = controls.DirectionVector;
        _character.UpdateCharacterDirection(true);
        ActualFirePosition = _fireTransform.position;
        ActualFireRotation = _fireTransform.rotation;
    }
}
