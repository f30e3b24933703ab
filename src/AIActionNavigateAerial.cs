/*
 * Flies the entity to a target point through one move child action. Think creates the child only
 * when none exists. SetData and RecalculatePath throw the current child away, so the next running
 * Think builds a new one with the new goal. Think forwards to the child while the child runs, then
 * takes over its result.
 */
using UnityEngine;

/// <summary>
/// Reach a point in the air by flying towards it with a move child, renewed when the target changes.
/// </summary>
public class AIActionNavigateAerial : AIBaseAction, IAIIntention, IIntentionNavigate
{
    private Vector3 _target;
    private float _distanceTolerance;
    private EAIIntentionUrgency _urgency;

    public AIActionNavigateAerial()
    {
    }

    public Vector3 Target
    {
        get { return _target; }
    }

    public void SetData(Vector3 targetPosition, float distanceTolerance, EAIIntentionUrgency urgency, params bool[] parameters)
    {
        _target = targetPosition;
        _distanceTolerance = distanceTolerance;
        _urgency = urgency;
        DestroyAction(_childAction);
    }

    public void RecalculatePath(Vector3 targetPosition)
    {
        _target = targetPosition;
        DestroyAction(_childAction);
    }

    public override EThinkSpeed Think(float deltaTime)
    {
        if (_status != EAIActionStatus.Running)
        {
            return EThinkSpeed.Normal;
        }

        if (_childAction == null)
        {
            var moveAction = CreateAction<IIntentionMove>();
            if (moveAction == null)
            {
                // Without a move action for this entity there is no way to fly, so navigation ends
                // at once.
                _status = EAIActionStatus.Impossible;
                return EThinkSpeed.Normal;
            }
            moveAction.SetData(_target, _distanceTolerance, _urgency);
            _childAction = moveAction;
        }

        var thinkSpeed = _childAction.Think(deltaTime);
        var childStatus = _childAction.GetStatus();
        // When the child reports Completed or Impossible, it is discarded and its status becomes
        // this action's own. In that case Frame is returned instead of the child's think speed.
        if (childStatus != EAIActionStatus.Running)
        {
            DestroyAction(_childAction);
            _status = childStatus;
            return EThinkSpeed.Frame;
        }

        return thinkSpeed;
    }

    protected override string GetDebugMessage()
    {
        return string.Format("Target:{0}", _target);
    }
}
