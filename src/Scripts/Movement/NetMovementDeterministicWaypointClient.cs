/*
 * Shows an AI agent following a waypoint path on the client, easing the displayed transform toward
 * the path's snapped position and its ground-aligned heading. Update moves the shared path state
 * to the current time. When that changes the state, Update recomputes the target pose and flags an
 * offset as pending. ReduceOffset then eases height and rotation toward the target each frame
 * until both settle, and passes lean and velocity to the animation handler while the agent is
 * visible.
 */
using System.Collections.Generic;
using UnityEngine;

public class NetMovementDeterministicWaypointClient : NetMovementDeterministicWaypointCommon
{
    public float PositionLerpCoeficient = 5f;

    public bool AlignToGroundX = true;

    public float RotationLerpCoeficient = 1.5f;

    private Vector3 _targetPosition;

    private Quaternion _targetRotation;

    private Vector3 _lastPosition;

    private Quaternion _lastRotation;

    private IMovementResultHandler _animInputs;

    private SimpleClientLod _lod;

    private bool _hasOffset;

    private Vector3 _velocity;

    public bool UseTilt;

    private float _lastYRot;

    public override void Awake()
    {
        base.Awake();
        _animInputs = GameObjectExtensions.GetComponentByInterface<IMovementResultHandler>(gameObject);
        _lod = GetComponentInChildren<SimpleClientLod>();
    }

    protected override void NetworkStart()
    {
        base.NetworkStart();
        _pathState.Position = Transform.position;
        AlignToSurface(false);
        // Starts exactly on the snapped path position, so there is no initial easing.
        Transform.position = _pathState.SnappedPosition;
        _lastRotation = Quaternion.identity;
        _hasOffset = false;
        _lastPosition = _pathState.SnappedPosition;
        _targetPosition = _pathState.SnappedPosition;
        _targetRotation = Quaternion.identity;
        _velocity = Vector3.zero;
        _lastYRot = 0f;
    }

    public void Update()
    {
        float time = Time.time;
        if (UpdateToTime(time))
        {
            CalculateAngle(Time.time);
            AlignToSurface(false);
            ReduceOffset();
            _targetPosition = _pathState.SnappedPosition;
            _hasOffset = true;
        }
        ReduceOffset();
    }

    public void ReduceOffset()
    {
        Vector3 position = Transform.position;
        if (_hasOffset)
        {
            // Hidden only when a LOD component exists and reports not visible. Hidden agents skip
            // direction and animation updates but still move.
            bool isHidden = !(_lod == null || _lod.Visible);
            if (!isHidden)
            {
                if (TargetLock != null)
                {
                    _pathState.Rotation = Quaternion.LookRotation(TargetLock.position - _targetPosition);
                }
                UpdateCharacterDirection();
            }
            // Counts as settled when the squared step to the target divided by frame time is below
            // 0.0001 and rotation is within 3 degrees. Settling snaps to the target and stops work
            // until the next path update sets _hasOffset again.
            _hasOffset = !(((_lastPosition - _targetPosition).sqrMagnitude / Time.deltaTime < 0.0001f) && Quaternion.Angle(_lastRotation, _targetRotation) < 3f);
            // Only height is eased, while x and z jump straight to the target. For example, with
            // coefficient 5 at 50 fps, y closes 10% of the gap this frame.
            Vector3 newPosition = new Vector3(_targetPosition.x, Mathf.Lerp(_lastPosition.y, _targetPosition.y, PositionLerpCoeficient * Time.deltaTime), _targetPosition.z);
            Quaternion q = Quaternion.Slerp(_lastRotation, _targetRotation, RotationLerpCoeficient * Time.deltaTime);
            if (!_hasOffset)
            {
                newPosition = _targetPosition;
                q = _targetRotation;
                _hasOffset = false;
                _velocity = Vector3.zero;
            }
            else
            {
                _velocity = (newPosition - position) / Time.deltaTime;
            }
            if (!isHidden && _animInputs != null)
            {
                // Yaw is wrapped into the 0–360 range, so DeltaAngle gives the signed turn since
                // the last frame. Divided by frame time, that turn becomes the lean rate.
                float yRotation = (360f + q.eulerAngles.y) % 360f;
                _animInputs.SetLean(Mathf.DeltaAngle(_lastYRot, yRotation) / Time.deltaTime);
                _animInputs.SetVelocity(_velocity);
                _lastYRot = yRotation;
            }
            if (_lastPosition != newPosition)
            {
                _lastPosition = newPosition;
                Transform.position = _lastPosition;
            }
            if (_lastRotation != q)
            {
                _lastRotation = q;
                Transform.rotation = _lastRotation;
            }
        }
    }

    public void UpdateCharacterDirection()
    {
        Quaternion yawRotation = Quaternion.AngleAxis(_pathState.Rotation.eulerAngles.y, Vector3.up);
        if (AlignToGroundX)
        {
            // Ground tilt comes from _groundNormal and the yaw's left axis through QuakeClip, and
            // the yaw is applied on top of it below.
            Vector3 upwards = Mathfx.QuakeClip(_groundNormal, yawRotation * Vector3.left, 1.011f);
            Quaternion groundAlignment = Quaternion.FromToRotation(Vector3.up, upwards);
            _targetRotation = groundAlignment;
        }
        else
        {
            _targetRotation = Quaternion.identity;
        }
        _targetRotation *= yawRotation;
    }

    public override float SetNewPath(List<Vector3> path, EAIIntentionUrgency urgency, float pathStartTime)
    {
        float result = base.SetNewPath(path, urgency, pathStartTime);
        // Evaluates the new path at once and flags an offset, so the next ReduceOffset eases
        // toward it.
        UpdateToTime(Time.time);
        _hasOffset = true;
        return result;
    }
}
