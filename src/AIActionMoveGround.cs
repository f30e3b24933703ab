/*
 * Path finding is left to the adapter. This action issues MoveTowards at most once per
 * RequestInterval and counts only the calls the adapter accepts. Arrival is judged on horizontal
 * distance alone. Once five requests have been accepted, the next due request instead ends the
 * action as Impossible. For example, with acceptances at t = 0, 1, 2, 3 and 4 and no arrival, it
 * fails at t = 5.
 */
using UnityEngine;

/// <summary>
/// Walk to a point through the ground movement adapter's path finding, asking again whenever the adapter is free.
/// </summary>
public class AIActionMoveGround : AIBaseAction, IAIIntention, IIntentionMove, IIntentionNavigate
{
    private const float RequestInterval = 1f;
    private const int MaxRequests = 5;

    private IAIControlAdapter _adapter;
    private Vector3 _target;
    private float _distanceTolerance;
    private EAIIntentionUrgency _urgency;
    private int _requests;
    private float _nextRequest;

    public AIActionMoveGround()
    {
    }

    public Vector3 Target
    {
        get { return _target; }
    }

    public override void Initialize(AIEntity entity)
    {
        base.Initialize(entity);
        _adapter = _entity.gameObject.GetComponentByInterface<IAIControlAdapter>();
        _requests = 0;
        _nextRequest = 0f;
        if (_adapter == null)
        {
            Debug.LogError("No movement adapter found on entity in AIActionMoveGround!");
            _status = EAIActionStatus.Impossible;
        }
    }

    public void SetData(Vector3 targetPosition, float distanceTolerance, EAIIntentionUrgency urgency, params bool[] parameters)
    {
        _target = targetPosition;
        _distanceTolerance = distanceTolerance;
        _urgency = urgency;
        _requests = 0;
        _nextRequest = 0f;
        // Any NaN coordinate fails the action before its first think.
        if (float.IsNaN(targetPosition.x) || float.IsNaN(targetPosition.y) || float.IsNaN(targetPosition.z))
        {
            _status = EAIActionStatus.Impossible;
        }
    }

    /// <summary>
    /// The destination changes and the request budget restarts; tolerance, urgency and status are
    /// kept.
    /// </summary>
    public void RecalculatePath(Vector3 targetPosition)
    {
        _target = targetPosition;
        _requests = 0;
        _nextRequest = 0f;
    }

    public override EThinkSpeed Think(float deltaTime)
    {
        if (_status != EAIActionStatus.Running)
        {
            return EThinkSpeed.Normal;
        }

        // Height differences are ignored, so arrival counts on slopes or over ledges.
        if (Vector2.Distance(_entity.transform.position.xz(), _target.xz()) <= _distanceTolerance)
        {
            _status = EAIActionStatus.Completed;
            return EThinkSpeed.Frame;
        }

        if (Time.time >= _nextRequest)
        {
            if (_requests >= MaxRequests)
            {
                _status = EAIActionStatus.Impossible;
                return EThinkSpeed.Normal;
            }

            // A refused request is not counted but still waits the full interval before the next
            // try.
            if (_adapter.MoveTowards(_target, _urgency))
            {
                _requests++;
            }
            _nextRequest = Time.time + RequestInterval;
        }

        return EThinkSpeed.Normal;
    }

    protected override string GetDebugMessage()
    {
        return string.Format("Target:{0}\nRequests:{1}", _target, _requests);
    }
}
