using Assets.Scripts.Core;
using uLink;
using UnityEngine;

public class NetMovementClientOwner : NetworkEntityComponentBase
{
    public Transform OffsetTransform;

    public Transform FrameExtrapolateTransform;

    public float CorrectionSpeed = 3f;

    private Transform _transform;

    private CharacterMotorSimple _character;

    private FPSInputController _controller;

    private NetworkEntityManagerPlayerOwner _networkManagerOwner;

    private CharacterAnimationInputs _animInputs;

    private Vector3 _lastRenderPosition;

    private Vector3 _lastRenderDirection;

    private readonly HistoryBufferSeq<NetMovementServerPlayerOwned.ServerOwnedState> _serverOwnedHistory;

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
        int num = System.Math.Max(0, (int)EntityTimeFluid);
        double num2 = EntityTimeFluid - (double)num;
        bool flag = _character.InsideVehicle == null;
        int time = num + 1;
        int time2 = num;
        NetMovementServerPlayerOwned.ServerOwnedState timeAllowNull = _serverOwnedHistory.GetTime(time2, true);
        NetMovementServerPlayerOwned.ServerOwnedState timeAllowNull2 = _serverOwnedHistory.GetTime(time, true);
        CharMotorRewindDependantState timeAllowNull3 = _rewindDependantHistory.GetTime(time2, false);
        CharMotorRewindDependantState timeAllowNull4 = _rewindDependantHistory.GetTime(time, false);
        if (timeAllowNull == null || timeAllowNull == timeAllowNull2)
        {
            return;
        }
        _lastRenderDirection = _controller.GetDirectionVector();
        _character.DirectionVectorOffset = _lastRenderDirection;
        _character.UpdateCharacterDirection(true);
        Vector3 zero = Vector3.zero;
        float num3 = timeAllowNull3.CrouchHeight;
        float num4 = timeAllowNull3.SightedAmount;
        if (timeAllowNull2 != null)
        {
            _lastRenderPosition = Vector3.Lerp(timeAllowNull.Position, timeAllowNull2.Position, (float)num2);
            if (_lastRenderPosition.IsNan())
            {
                Debug.Log("_lastRenderPosition velocity nan" + _lastRenderPosition);
            }
            if (OffsetTransform.localPosition.IsNan())
            {
                Debug.Log("OffsetTransform velocity nan" + _lastRenderPosition);
            }
            if (flag)
            {
                FrameExtrapolateTransform.position = _lastRenderPosition + OffsetTransform.localPosition;
            }
            else
            {
                FrameExtrapolateTransform.localPosition = Vector3.zero;
            }
            zero = Vector3.Lerp(timeAllowNull3.PreMoveVelocity, timeAllowNull4.PreMoveVelocity, (float)num2);
            num3 = Mathf.Lerp(timeAllowNull3.CrouchHeight, timeAllowNull4.CrouchHeight, (float)num2);
            num4 = Mathf.Lerp(timeAllowNull3.SightedAmount, timeAllowNull4.SightedAmount, (float)num2);
        }
        else
        {
            DebugHelper.Dump("Capping out client buffer", 187, DebugLoggingLevel.High);
        }
        if (!flag)
        {
            zero = Vector3.zero;
            num3 = 1f;
        }
        _animInputs.SetTargetDirection(_lastRenderDirection);
        _animInputs.SetCrouchHeight(num3);
        _animInputs.SetSightedAmount(num4);
        _animInputs.SetVelocity(zero);
        _animInputs.SetIsGrounded(timeAllowNull3.IsGrounded, timeAllowNull3.TicksSinceJump < 3);
        _camPivot.SetCrouchHeight(num3);
        _camPivot.SetSightedAmount(num4);
        _animInputs.SetSprinting(timeAllowNull3.IsSprinting);
    }

    private void ReduceOffset()
    {
        Vector3 localPosition = OffsetTransform.localPosition;
        if (localPosition != Vector3.zero)
        {
            localPosition = Vector3.MoveTowards(localPosition, Vector3.zero, CorrectionSpeed * Time.deltaTime * (float)localPosition.magnitude);
            OffsetTransform.localPosition = localPosition;
        }
    }

    public void ReadOwnerUpdate(int messageTime, uLink.BitStream stream, BitPacker packer, uLink.NetworkMessageInfo info)
    {
        Vector3 a = stream.ReadVector3();
        Vector3 vector = stream.ReadVector3();
        bool flag = packer.ReadBit();
        bool flag2 = packer.ReadBit();
        if (_character.InsideVehicle != null)
        {
            return;
        }
        int entityTime = networkManager.EntityTime;
        Vector3 position = OffsetTransform.position;
        int num = messageTime - entityTime;
        if (num < -100 || num < -200)
        {
            _transform.position = a;
            _character.CurrentVelocity = vector;
        }
        else
        {
            NetMovementServerPlayerOwned.ServerOwnedState serverOwnedState = _serverOwnedHistory.GetForSave(messageTime).Data;
            if (Vector3.SqrMagnitude(serverOwnedState.Position - a) < 0.01f && Vector3.SqrMagnitude(serverOwnedState.Velocity - vector) < 0.01f && serverOwnedState.IsCrouching == flag && serverOwnedState.IsFirstPerson == flag2)
            {
                return;
            }
            if (InstantDebug.IsDebug)
            {
                DebugHelper.Dump("Executing a correction: " + num, 12, DebugLoggingLevel.High);
            }
            serverOwnedState.Position = a;
            serverOwnedState.Velocity = vector;
            serverOwnedState.IsCrouching = flag;
            serverOwnedState.IsFirstPerson = flag2;
            _networkManagerOwner.Rewind(messageTime);
            _transform.position = a;
            _character.CurrentVelocity = vector;
            _character.State.IsCrouching = flag;
            _character.State.Perspective = (flag2 ? EPerspective.FirstPerson : EPerspective.ThirdPerson);
            while (networkManager.EntityTime < entityTime)
            {
                _networkManagerOwner.Replay();
            }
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
        CharMotorRewindDependantState timeAllowNull = _rewindDependantHistory.GetTime(time, false);
        _character.State.SetValuesFrom(timeAllowNull);
        NetMovementServerPlayerOwned.ServerOwnedState timeAllowNull2 = _serverOwnedHistory.GetTime(time, false);
        _character.CurrentVelocity = timeAllowNull2.Velocity;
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
        NetMovementServerPlayerOwned.ClientOwnedState timeAllowNull = _networkManagerOwner.ClientOwnedHistory.GetTime(networkManager.EntityTime - 1, false);
        if (timeAllowNull == null)
        {
            Debug.LogError(string.Format("Buffer from NetworkEntityManagerPlayerOwner.ClientOwnedHistory.GetTime({0}) was null!", networkManager.EntityTime - 1), this);
            Debug.Log("Head time is " + _networkManagerOwner.ClientOwnedHistory.HeadTime);
        }
        else
        {
            _character.InputControls = timeAllowNull.InputControls;
        }
        Vector3 position = _transform.position;
        _character.Simulate(tickSize);
        Vector3 position2 = _transform.position;
        Vector3 vector = position2 - position;
        Vector3 vector2 = _transform.TransformVector(-OffsetTransform.localPosition);
        Debug.DrawLine(position2, position2 - vector, Color.magenta);
        Debug.DrawLine(position2, position2 + vector2, Color.cyan);
        if (!isRewind)
        {
            if (Mathf.Abs(vector2.x) > Mathf.Abs(vector2.x + vector.x))
            {
                vector2.x = Mathf.Max(Mathf.Abs(vector2.x) - Mathf.Abs(vector.x), 0f) * Mathf.Sign(vector2.x);
            }
            if (Mathf.Abs(vector2.z) > Mathf.Abs(vector2.z + vector.z))
            {
                vector2.z = Mathf.Max(Mathf.Abs(vector2.z) - Mathf.Abs(vector.z), 0f) * Mathf.Sign(vector2.z);
            }
            if (Mathf.Abs(vector2.y) > Mathf.Abs(vector2.y + vector.y))
            {
                vector2.y = Mathf.Max(Mathf.Abs(vector2.y) - Mathf.Abs(vector.y), 0f) * Mathf.Sign(vector2.y);
            }
            OffsetTransform.position = _transform.position - vector2;
        }
        SaveServerHistory();
        SaveRewindState();
    }

    public void StampFirePositions(ref InputControls controls)
    {
        _character.DirectionVectorOffset = controls.DirectionVector;
        _character.UpdateCharacterDirection(true);
        ActualFirePosition = _fireTransform.position;
        ActualFireRotation = _fireTransform.rotation;
    }
}
