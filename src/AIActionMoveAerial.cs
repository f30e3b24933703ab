/*
 * Each think first checks arrival within tolerance (Completed) and then a 60-second clock
 * (Impossible), stopping the adapter in both cases. Otherwise it rebuilds the flight controls from
 * scratch. Initialize must find the aerial adapter or the action is Impossible. SetData restarts
 * the clock and rejects a target whose height is NaN.
 */
using UnityEngine;

/// <summary>
/// Fly straight at a point: aim at it, flap below it, drop above it and slow down close to it.
/// </summary>
public class AIActionMoveAerial : AIBaseAction, IAIIntention, IIntentionMove
{
    private const float TimeLimit = 60f;

    private AIControlAdapterAerialMovement _adapter;
    private Vector3 _target;
    private float _distanceTolerance;
    private EAIIntentionUrgency _urgency;
    private float _timer;

    public AIActionMoveAerial()
    {
    }

    public override void Initialize(AIEntity entity)
    {
        base.Initialize(entity);
        _adapter = _entity.GetComponent<AIControlAdapterAerialMovement>();
        _timer = 0f;
        if (!_adapter)
        {
            Debug.LogError("No aerial movement adapter found on entity in AIActionMoveAerial!");
            _status = EAIActionStatus.Impossible;
        }
    }

    public void SetData(Vector3 targetPosition, float distanceTolerance, EAIIntentionUrgency urgency, params bool[] parameters)
    {
        _target = targetPosition;
        _distanceTolerance = distanceTolerance;
        _urgency = urgency;
        _timer = 0f;
        if (float.IsNaN(targetPosition.y))
        {
            _status = EAIActionStatus.Impossible;
        }
    }

    public override EThinkSpeed Think(float deltaTime)
    {
        if (_status != EAIActionStatus.Running)
        {
            return EThinkSpeed.Normal;
        }

        var position = _entity.transform.position;
        // The distance is 3D, so the creature must also match the target's altitude to arrive.
        var distance = Vector3.Distance(position, _target);
        if (distance <= _distanceTolerance)
        {
            _adapter.Stop();
            _status = EAIActionStatus.Completed;
            return EThinkSpeed.Frame;
        }

        _timer += deltaTime;
        if (_timer > TimeLimit)
        {
            _adapter.Stop();
            _status = EAIActionStatus.Impossible;
            return EThinkSpeed.Normal;
        }

        _adapter.ResetControls();
        _adapter.SetAimTarget(_target);
        _adapter.FlyForward();
        // The creature flaps only when the target is strictly above; a target at the same height
        // makes it drop.
        if (_target.y > position.y)
        {
            _adapter.Flap();
        }
        else
        {
            _adapter.Drop();
        }

        // Urgency values ordered below Urgent slow down inside five times the tolerance; a
        // tolerance of 5 slows within 25 units.
        if (_urgency < EAIIntentionUrgency.Urgent && distance < _distanceTolerance * 5f)
        {
            _adapter.Slow();
        }

        return EThinkSpeed.Frame;
    }

    protected override string GetDebugMessage()
    {
        return string.Format("Target:{0}\nTimer:{1}", _target, _timer.ToString("F"));
    }
}
