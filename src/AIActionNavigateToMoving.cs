/*
 * Chases a tracked object to a point at a fixed offset from it, using a move child action. The
 * child is replaced whenever it stops running or whenever the offset point drifts more than the
 * tolerance from the goal last handed to it. Think ends the chase as Completed once the entity is
 * within the tolerance of the current offset point. It ends the chase as Impossible if the target
 * disappears, no move action can be created, or more than 30 seconds of thinking pass. SetData
 * resets the timer and discards any child.
 */
using UnityEngine;

/// <summary>
/// Follow a moving object to a point offset from it, moving again whenever the object drifts away from the last goal.
/// </summary>
public class AIActionNavigateToMoving : AIBaseAction, IAIIntention, IIntentionNavigateToMoving
{
    /// <summary>
    /// Seconds of Think time, summed from deltaTime, before the chase is given up as Impossible.
    /// </summary>
    private const float TimeLimit = 30f;

    private ITrackedObject _target;
    private Vector3 _offset;
    private float _distanceTolerance;
    private EAIIntentionUrgency _urgency;
    private Vector3 _currentGoal;
    private float _timer;

    public AIActionNavigateToMoving()
    {
    }

    public void SetData(ITrackedObject target, Vector3 offset, float distanceTolerance, EAIIntentionUrgency urgency)
    {
        _target = target;
        _offset = offset;
        _distanceTolerance = distanceTolerance;
        _urgency = urgency;
        _timer = 0f;
        DestroyAction(_childAction);
        // A target counts as missing if it is null or its Equals(null) returns true.
        if (target == null || target.Equals(null))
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

        if (_target == null || _target.Equals(null) || _target.GetGameObject() == null)
        {
            DestroyAction(_childAction);
            _status = EAIActionStatus.Impossible;
            return EThinkSpeed.Frame;
        }

        var goal = _target.GetGameObject().transform.position + _offset;
        // Arrival compares the xz() values of the two positions as 2D points rather than their
        // full 3D distance.
        if (Vector2.Distance(_entity.transform.position.xz(), goal.xz()) <= _distanceTolerance)
        {
            DestroyAction(_childAction);
            _status = EAIActionStatus.Completed;
            return EThinkSpeed.Frame;
        }

        // The timer counts only Thinks that neither lost the target nor arrived, and only SetData
        // resets it.
        _timer += deltaTime;
        if (_timer > TimeLimit)
        {
            DestroyAction(_childAction);
            _status = EAIActionStatus.Impossible;
            return EThinkSpeed.Normal;
        }

        // Example: with tolerance 1, a target that has moved the goal 1.5 units from the goal the
        // child was given causes a fresh child.
        if (_childAction != null && (_childAction.GetStatus() != EAIActionStatus.Running || Vector3.Distance(goal, _currentGoal) > _distanceTolerance))
        {
            DestroyAction(_childAction);
        }

        if (_childAction == null)
        {
            var moveAction = CreateAction<IIntentionMove>();
            if (moveAction == null)
            {
                _status = EAIActionStatus.Impossible;
                return EThinkSpeed.Normal;
            }
            // Records the goal handed to the child, so later drift is measured against it.
            _currentGoal = goal;
            moveAction.SetData(goal, _distanceTolerance, _urgency);
            _childAction = moveAction;
        }

        // The child's speed and status are ignored here. If the child has ended, the check above
        // notices on the next Think and starts a new child; this action does not finish.
        _childAction.Think(deltaTime);
        return EThinkSpeed.Frame;
    }

    protected override string GetDebugMessage()
    {
        return string.Format("Goal:{0}\nOff:{1}", _currentGoal, _offset);
    }
}
